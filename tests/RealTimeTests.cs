/*
 * Checks the real-time system access against simulated platform applications, each with its own
 * byte memory and clock and found by board or application name. A variable is described by an
 * address info whose type sets the access width and how values are cut, with optional pointer
 * chains; failed accesses return 0 and log a diagnostic. Bus capture is driven by poking
 * monitoring words into memory and ticking the application. The multi-processor access routes each
 * call by the board name in the address info.
 */
using System;
using System.Collections.Generic;
using CmnDSValueAccessCore;
using torneTec.Common.DataTypes;
using torneTec.Router.Interop.DTA;
using Xunit;

namespace CmnDSValueAccessCore.Tests
{
    public class RealTimeTests
    {
        /// <summary>
        /// Applications are created through static calls and so outlive a test; this removes all of
        /// them before each test.
        /// </summary>
        public RealTimeTests()
        {
            DTAPlatformApplication.RemoveAll();
        }

        /// <summary>
        /// Builds an address info with Valid set; the type defaults to unsigned 32-bit, which
        /// readByAddr and writeByAddr use as the access width.
        /// </summary>
        internal static IVariableAddrInfo Var(string board, uint address, BaseType type = BaseType.bsUInt32)
        {
            DSCVariableAddrInfo v = new DSCVariableAddrInfo(board);
            v.AddressU32 = address;
            v.setType(type);
            v.Valid = true;
            return v;
        }

        /// <summary>
        /// Writes a 32-bit value in the running machine's byte order straight into application
        /// memory, without going through the access object.
        /// </summary>
        private static void Poke(DTAPlatformApplication app, uint address, uint value)
        {
            BitConverter.TryWriteBytes(app.Memory.AsSpan((int)address), value);
        }

        [Fact]
        public void VariablesAreWrittenAndReadByType()
        {
            DTAPlatformApplication board = DTAPlatformApplication.Create("DS1006");
            DSCRTSystemAccess rt = new DSCRTSystemAccess();
            Assert.Equal(1, rt.initForPHSBusPlatformWithDsDAQ("DS1006", false));
            Assert.False(rt.readWriteIsEmulated());

            // a value too wide for its type is cut as the type does
            var cases = new (BaseType type, long signedValue, ulong unsignedValue, double doubleValue, string expected, int size)[]
            {
                (BaseType.bsInt8, 0x1FF, 0, 0, "-1", 1),
                (BaseType.bsInt16, 0x18000, 0, 0, "-32768", 2),
                (BaseType.bsInt32, 0x180000000, 0, 0, "-2147483648", 4),
                (BaseType.bsInt64, long.MinValue, 0, 0, "-9223372036854775808", 8),
                (BaseType.bsUInt8, 0, 0x1FF, 0, "255", 1),
                (BaseType.bsUInt16, 0, 0x1FFFF, 0, "65535", 2),
                (BaseType.bsUInt32, 0, 0x1FFFFFFFF, 0, "4294967295", 4),
                (BaseType.bsUInt64, 0, ulong.MaxValue, 0, "18446744073709551615", 8),
                (BaseType.bsSingle, 0, 0, 1.1, ((double)1.1f).ToString(), 4),
                (BaseType.bsDouble, 0, 0, 1.1, "1.1", 8),
            };
            // Each case fills 16 bytes from 0x100 with 0xAA, writes a value too wide for its type
            // and reads it back. Only the value field matching the type is nonzero. For example,
            // 0x1FF as signed 8-bit keeps 0xFF, which reads as -1.
            foreach (var c in cases)
            {
                Array.Fill<byte>(board.Memory, 0xAA, 0x100, 16);
                IVariableAddrInfo w = Var("DS1006", 0x100, c.type);
                w.ValueS64 = c.signedValue;
                w.ValueU64 = c.unsignedValue;
                w.ValueDbl = c.doubleValue;
                Assert.Equal(1, rt.writeByAddr(w));
                // The byte just past the type's width must still be 0xAA, so a write touches at
                // most size bytes.
                Assert.Equal(0xAA, board.Memory[0x100 + c.size]);

                IVariableAddrInfo r = Var("DS1006", 0x100, c.type);
                Assert.Equal(1, rt.readByAddr(ref r));
                // The value read back is compared as text. The single-precision case expects 1.1
                // rounded to float and widened back to double.
                string read = r.isSupportedSignedIntType(c.type) ? r.ValueS64.ToString() : r.isSupportedUnsignedIntType(c.type) ? r.ValueU64.ToString() : r.ValueDbl.ToString();
                Assert.Equal(c.expected, read);
            }
            Assert.Equal("DS1006", rt.getSystemName());

            IVariableAddrInfo le = Var("DS1006", 0x10);
            le.ValueU64 = 0x11223344;
            Assert.Equal(1, rt.writeUINT32ByAddr(le));
            // The write stores low byte first. readUINT16ByAddr then reads 0x44, 0x33 as 0x3344,
            // while readByAddr uses the info's 32-bit type and gets the whole value.
            Assert.Equal(new byte[] { 0x44, 0x33, 0x22, 0x11 }, board.Memory[0x10..0x14]);
            Assert.Equal(1, rt.readUINT16ByAddr(ref le));
            Assert.Equal(0x3344ul, le.ValueU64);
            Assert.Equal(1, rt.readByAddr(ref le));
            Assert.Equal(0x11223344ul, le.ValueU64);

            // pointers: 0x200 -> 0x300, +8 -> 0x308 -> 0x400, +4 -> 0x404
            Poke(board, 0x200, 0x300);
            Poke(board, 0x308, 0x400);
            IVariableAddrInfo p = Var("DS1006", 0x200, BaseType.bsInt32);
            p.DereferenceDepthU16 = 2;
            p.Offset0U32 = 8;
            p.Offset1U32 = 4;
            p.ValueS64 = -5;
            Assert.Equal(1, rt.writeINT32ByAddr(p));
            Assert.Equal(-5, BitConverter.ToInt32(board.Memory, 0x404));
            // With depth 1 only the first pointer is followed: 0x200 holds 0x300, plus Offset0 8
            // gives 0x308, and the read returns what is stored there, 0x400.
            p.DereferenceDepthU16 = 1;
            Assert.Equal(1, rt.readINT32ByAddr(ref p));
            Assert.Equal(0x400, p.ValueS64);
        }

        /// <summary>
        /// Errors go to a list logger installed for this test; the finally block sets the error
        /// logger back to null.
        /// </summary>
        [Fact]
        public void AccessErrorsGiveZeroAndADiagnostic()
        {
            DTAPlatformApplication board = DTAPlatformApplication.Create("DS1006");
            ListLogger logger = new ListLogger();
            DiagnosticOutput.SetErrorLogger(logger);
            try
            {
                DSCRTSystemAccess rt = new DSCRTSystemAccess();
                rt.initForPHSBusPlatformWithDsDAQ("DS1006", false);
                IVariableAddrInfo invalid = Var("DS1006", 0x10);
                invalid.Valid = false;
                Assert.Equal(0, rt.readByAddr(ref invalid));
                Assert.Equal(0, rt.writeByAddr(invalid));
                // An invalid info fails both the read and the write, and each logs one line.
                Assert.Equal(2, logger.Lines.Count);
                Assert.Contains("Invalid addr info", logger.Lines[0]);

                IVariableAddrInfo outside = Var("DS1006", 0xFFFE);
                // Board memory ends at 0x10000, so a four-byte read at 0xFFFE runs past it and
                // fails. The eight-byte write at 0xFFFC fails as well and leaves the last four
                // bytes zero.
                Assert.Equal(0, rt.readUINT32ByAddr(ref outside));
                outside = Var("DS1006", 0xFFFC, BaseType.bsUInt64);
                outside.ValueU64 = ulong.MaxValue;
                Assert.Equal(0, rt.writeByAddr(outside));
                Assert.Equal(new byte[4], board.Memory[0xFFFC..]);
                IVariableAddrInfo pointer = Var("DS1006", 0x10, BaseType.bsPtrUInt32);
                // A pointer type as the variable's own type makes the read fail.
                Assert.Equal(0, rt.readByAddr(ref pointer));

                rt.reset();
                Assert.Null(rt.getSystemName());
                IVariableAddrInfo v = Var("DS1006", 0x10);
                Assert.Equal(0, rt.readByAddr(ref v));
                long host = 0, target = 0, latency = 0;
                Assert.False(rt.getHostAndTargetTime(ref host, ref target, ref latency));

                // Init with a board name that has no application still returns 1; the failure
                // appears on the first access, which returns 0 and logs the name.
                Assert.Equal(1, rt.initForPHSBusPlatformWithDsDAQ("DS9999", false));
                Assert.Equal(0, rt.readByAddr(ref v));
                Assert.Contains(logger.Lines, l => l.Contains("Cannot connect to DS9999"));
            }
            finally
            {
                DiagnosticOutput.SetErrorLogger(null);
            }
        }

        /// <summary>
        /// initForScalexio picks an application by path and initForScalexioMC one by id on the same
        /// device, and each write reaches only the application selected at that moment. Target time
        /// comes back in 100 ns ticks: 1.5 s × 10,000,000 = 15,000,000.
        /// </summary>
        [Fact]
        public void ScalexioApplicationsAndPlatformTime()
        {
            DTAPlatformApplication image = DTAPlatformApplication.Create("scalexio-1", "/apps/rig.sdf");
            DTAPlatformApplication mc = DTAPlatformApplication.Create("scalexio-1", "uuid-7");
            DSCRTSystemAccess rt = new DSCRTSystemAccess();
            Assert.Equal(1, rt.initForScalexio("scalexio-1", "/apps/rig.sdf"));
            IVariableAddrInfo v = Var("scalexio-1", 0x20, BaseType.bsUInt8);
            v.ValueU64 = 1;
            Assert.Equal(1, rt.writeByAddr(v));
            Assert.Equal(1, rt.initForScalexioMC("scalexio-1", "uuid-7"));
            v.ValueU64 = 2;
            Assert.Equal(1, rt.writeByAddr(v));
            Assert.Equal(1, image.Memory[0x20]);
            Assert.Equal(2, mc.Memory[0x20]);

            mc.Tick(1.5);
            long host = 0, target = 0, latency = -1;
            Assert.True(rt.getHostAndTargetTime(ref host, ref target, ref latency));
            Assert.Equal(15000000, target);
            Assert.True(latency >= 0);
            Assert.InRange(host - DateTime.Now.Ticks, -TimeSpan.TicksPerSecond, TimeSpan.TicksPerSecond);
        }

        /// <summary>
        /// Wraps one address info in the single-element array the capture calls take.
        /// </summary>
        internal static IVariableAddrInfo[] At(string board, uint address)
        {
            return new[] { Var(board, address) };
        }

        /// <summary>
        /// Prepares a capture whose ID, SERVICE, DATA1 and DATA2 words occupy consecutive 32-bit
        /// slots at at, at + 4, at + 8 and at + 12.
        /// </summary>
        internal static int Prepare(IRTSystemAccess rt, string board, int service, IBusMonitoringData[] md, uint at)
        {
            return rt.prepareCANorLINBusCapture(board, service, md, At(board, at), At(board, at + 4), At(board, at + 8), At(board, at + 12));
        }

        /// <summary>
        /// Writes one set of monitoring words to Prepare's slots and advances the clock 1 ms; an
        /// active capture then holds them as a frame stamped with the application time.
        /// </summary>
        internal static void Step(DTAPlatformApplication app, uint at, uint id, uint service, uint data1, uint data2)
        {
            Poke(app, at, id);
            Poke(app, at + 4, service);
            Poke(app, at + 8, data1);
            Poke(app, at + 12, data2);
            app.Tick(0.001);
        }

        /// <summary>
        /// Capture state is kept per service number: CAN uses service 1 at 0x1000 and LIN service 2
        /// at 0x2000. Get fails until start, preparing an active service is refused, and -1 in
        /// isActive and stop means all services.
        /// </summary>
        [Fact]
        public void BusCaptureTurnsTheMonitoringWordsIntoFrames()
        {
            DTAPlatformApplication board = DTAPlatformApplication.Create("DS1006");
            DSCRTSystemAccess rt = new DSCRTSystemAccess();
            rt.initForPHSBusPlatformWithDsDAQ("DS1006", false);
            IBusMonitoringData[] can = { new DSCBusMonitoringData(10, eBusType.CAN) };
            IBusMonitoringData[] lin = { new DSCBusMonitoringData(10, eBusType.LIN) };
            Assert.Equal(0, rt.startCANorLINBusCapture("DS1006", 1, can));
            Assert.Equal(0, rt.getCANorLINCapture("DS1006", 1, can));
            Assert.Equal(0, rt.isPreparedCANorLINCapture("DS1006", 1));

            Assert.Equal(1, Prepare(rt, "DS1006", 1, can, 0x1000));
            Assert.Equal(1, Prepare(rt, "DS1006", 2, lin, 0x2000));
            Assert.Equal(1, rt.isPreparedCANorLINCapture("DS1006", 1));
            Assert.Equal(0, rt.isActiveCANorLINCapture("DS1006", -1));
            Assert.Equal(0, rt.getCANorLINCapture("DS1006", 1, can));
            Assert.Equal(1, rt.startCANorLINBusCapture("DS1006", 1, can));
            Assert.Equal(1, rt.startCANorLINBusCapture("DS1006", 2, lin));
            Assert.Equal(1, rt.isActiveCANorLINCapture("DS1006", 1));
            Assert.Equal(0, rt.prepareCANorLINBusCapture("DS1006", 1, can, At("DS1006", 0), At("DS1006", 0), At("DS1006", 0), At("DS1006", 0)));

            Step(board, 0x1000, 0x123, 3u << 1, 0x030201, 0);
            Step(board, 0x1000, 0x1ABCDE, 0x40000000u | (8u << 1) | 1u, 0x44332211, 0x88776655);
            Assert.Equal(1, rt.getCANorLINCapture("DS1006", 1, can));
            Assert.Equal(2u, can[0].MonitoringRingBuffer.Count);
            ICanFrame first = can[0].GetCopyOfCanFrame(0);
            Assert.Equal(0x123, first.FrameID);
            Assert.Equal(eBusFrameType.CAN_STD, first.FrameType);
            Assert.Equal(new byte[] { 1, 2, 3 }, first.Payload[0..first.DLC]);
            Assert.Equal(0.001, first.ApplicationTimestamp, 9);
            // TApp0 follows the first frame's application time, 0.001 s after one step.
            Assert.Equal(0.001, can[0].TApp0, 9);
            ICanFrame second = can[0].GetCopyOfCanFrame(1);
            Assert.Equal(eBusFrameType.CAN_EXT, second.FrameType);
            Assert.Equal(eDirection.TX, second.Direction);
            Assert.Equal(0x88, second.Payload[7]);

            // the LIN capture took the same two steps of the task
            Assert.Equal(1, rt.getCANorLINCapture("DS1006", 2, lin));
            Assert.Equal(2u, lin[0].MonitoringRingBuffer.Count);
            Assert.Equal(eBusFrameType.LIN_DATA, lin[0].GetCopyOfLinFrame(0).FrameType);

            // A get with no new step returns 1 and an empty buffer, so each get hands over only
            // the frames since the previous get.
            Assert.Equal(1, rt.getCANorLINCapture("DS1006", 1, can));
            Assert.Equal(0u, can[0].MonitoringRingBuffer.Count);

            Assert.Equal(1, rt.stopCANorLINCapture("DS1006", 1));
            Assert.Equal(0, rt.isActiveCANorLINCapture("DS1006", 1));
            // Service 2 is still running, so isActive for all services stays 1; stopping a stopped
            // or unknown service returns 0.
            Assert.Equal(1, rt.isActiveCANorLINCapture("DS1006", -1));
            Assert.Equal(0, rt.stopCANorLINCapture("DS1006", 1));
            Assert.Equal(0, rt.stopCANorLINCapture("DS1006", 5));
            Assert.Equal(1, rt.startCANorLINBusCapture("DS1006", 1, can));
            Assert.Equal(1, rt.stopCANorLINCapture("DS1006", -1));
            Assert.Equal(0, rt.isActiveCANorLINCapture("DS1006", -1));
            Step(board, 0x1000, 0x7, 0, 0, 0);
            // After stop -1 a further step is not captured, and get returns 0.
            Assert.Equal(0, rt.getCANorLINCapture("DS1006", 1, can));
        }

        /// <summary>
        /// The multi-processor access takes a list of boards, refuses an empty one, and reports the
        /// first as system name. Reads, writes and captures reach the board named in the address
        /// info or call, and names outside the list fail.
        /// </summary>
        [Fact]
        public void SeveralBoardsAreReachedByTheBoardNameOfTheAddrInfo()
        {
            DTAPlatformApplication one = DTAPlatformApplication.Create("DS1006-1");
            DTAPlatformApplication two = DTAPlatformApplication.Create("DS1006-2");
            DSCRTMPSystemAccess mp = new DSCRTMPSystemAccess();
            Assert.Equal(0, mp.initForPHSBusMPPlatformWithDsDAQ(new List<string>(), false));
            Assert.Equal(1, mp.initForPHSBusMPPlatformWithDsDAQ(new List<string> { "DS1006-1", "DS1006-2" }, false));
            Assert.Equal("DS1006-1", mp.getSystemName());

            IVariableAddrInfo v = Var("DS1006-2", 0x10, BaseType.bsInt16);
            v.ValueS64 = 300;
            Assert.Equal(1, mp.writeByAddr(v));
            Assert.Equal(300, BitConverter.ToInt16(two.Memory, 0x10));
            Assert.Equal(0, BitConverter.ToInt16(one.Memory, 0x10));
            v.ValueS64 = 0;
            Assert.Equal(1, mp.readINT16ByAddr(ref v));
            Assert.Equal(300, v.ValueS64);
            IVariableAddrInfo absent = Var("DS1006-3", 0x10);
            Assert.Equal(0, mp.readByAddr(ref absent));
            Assert.Equal(0, mp.writeUINT32ByAddr(absent));

            IBusMonitoringData[] md1 = { new DSCBusMonitoringData(10, eBusType.CAN) };
            IBusMonitoringData[] md2 = { new DSCBusMonitoringData(10, eBusType.CAN) };
            Assert.Equal(1, Prepare(mp, "DS1006-1", 0, md1, 0x1000));
            Assert.Equal(1, Prepare(mp, "DS1006-2", 0, md2, 0x1000));
            Assert.Equal(0, Prepare(mp, "DS1006-3", 0, md1, 0x1000));
            Assert.Equal(0, mp.startCANorLINBusCapture("DS1006-3", 0, md1));
            Assert.Equal(1, mp.startCANorLINBusCapture("DS1006-1", 0, md1));
            Assert.Equal(1, mp.startCANorLINBusCapture("DS1006-2", 0, md2));
            Step(two, 0x1000, 0x55, 1u << 1, 0xEE, 0);
            Assert.Equal(1, mp.getCANorLINCapture("DS1006-1", 0, md1));
            Assert.Equal(1, mp.getCANorLINCapture("DS1006-2", 0, md2));
            // Only board two was stepped, so md1 stays empty; a null board name with -1 covers
            // every board and service.
            Assert.Equal(0u, md1[0].MonitoringRingBuffer.Count);
            Assert.Equal(0x55, md2[0].GetCopyOfCanFrame(0).FrameID);
            Assert.Equal(1, mp.isActiveCANorLINCapture(null, -1));
            Assert.Equal(1, mp.stopCANorLINCapture(null, -1));
            Assert.Equal(0, mp.isActiveCANorLINCapture(null, -1));
            Assert.Equal(1, mp.isPreparedCANorLINCapture("DS1006-2", 0));

            two.Tick(2.0);
            long host = 0, target = 0, latency = 0;
            Assert.True(mp.getHostAndTargetTime(ref host, ref target, ref latency));
            // Target time stays 0 although board two was ticked by 2 s, so it is not taken from
            // board two.
            Assert.Equal(0, target);

            mp.reset();
            Assert.Null(mp.getSystemName());
            Assert.Equal(0, mp.readByAddr(ref v));
        }

        /// <summary>
        /// The name in the address info here is the application id, which picks one application of
        /// the device; a null id list is refused.
        /// </summary>
        [Fact]
        public void SeveralScalexioApplicationsOfOneDevice()
        {
            DTAPlatformApplication a = DTAPlatformApplication.Create("scalexio-1", "uuid-a");
            DTAPlatformApplication b = DTAPlatformApplication.Create("scalexio-1", "uuid-b");
            DSCRTMPSystemAccess mp = new DSCRTMPSystemAccess();
            Assert.Equal(1, mp.initForScalexioMCMultiApp("scalexio-1", new List<string> { "uuid-a", "uuid-b" }));
            IVariableAddrInfo v = Var("uuid-b", 0x40, BaseType.bsDouble);
            v.ValueDbl = 2.5;
            Assert.Equal(1, mp.writeFLOAT64ByAddr(v));
            Assert.Equal(2.5, BitConverter.ToDouble(b.Memory, 0x40));
            Assert.Equal(0.0, BitConverter.ToDouble(a.Memory, 0x40));
            Assert.Equal(0, mp.initForScalexioMCMultiApp("scalexio-1", null));
        }
    }
}
