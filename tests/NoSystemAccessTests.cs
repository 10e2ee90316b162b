/*
 * Exercises the emulated system access, which captures without hardware. For each bus type, the
 * same prepare, start and get sequence that a real capture uses yields a set of generated frames.
 * The capture steps are refused when called out of order, and host and target time both follow the
 * local clock.
 */
using System;
using CmnDSValueAccessCore;
using Xunit;

namespace CmnDSValueAccessCore.Tests
{
    public class NoSystemAccessTests
    {
        /// <summary>
        /// Runs the three capture calls in order for service 0 and fails unless each returns 1; the
        /// emulation accepts null for all four address arrays.
        /// </summary>
        private static IBusMonitoringData[] Capture(IRTSystemAccess access, eBusType busType)
        {
            IBusMonitoringData[] md = { new DSCBusMonitoringData(2000, busType) };
            Assert.Equal(1, access.prepareCANorLINBusCapture("PHS1", 0, md, null, null, null, null));
            Assert.Equal(1, access.startCANorLINBusCapture("PHS1", 0, md));
            Assert.Equal(1, access.getCANorLINCapture("PHS1", 0, md));
            return md;
        }

        [Fact]
        public void EmulatedCaptureGeneratesFramesPerBus()
        {
            DSCNoSystemAccess access = new DSCNoSystemAccess();
            // The system name reported later is the name passed to the init call.
            Assert.Equal(1, access.initForDsLinApi("TORNETEC", "LIN1", 1, 0, 19200, 2, 1));
            Assert.Equal("LIN1", access.getSystemName());
            IBusMonitoringData[] md = Capture(access, eBusType.LIN);
            Assert.Equal(1234u, md[0].MonitoringRingBuffer.Count);
            Assert.Equal(eBusFrameType.LIN_DATA, md[0].GetCopyOfLinFrame(0).FrameType);
            Assert.True(md[0].GetCopyOfLinFrame(1).ApplicationTimestamp > md[0].GetCopyOfLinFrame(0).ApplicationTimestamp);
            // The emulated LIN capture reports -1.0 as its application-minus-hardware sample.
            Assert.Equal(-1.0, md[0].TAppMinusTHWSample);

            Assert.Equal(1, access.initForDsFlxApi("TORNETEC", "FLX1", "42", 0));
            md = Capture(access, eBusType.FLX);
            Assert.Equal(254u, md[0].MonitoringRingBuffer.Count);
            // The last of the 254 FlexRay frames has DLC 253 and payload byte 252 equal to 252,
            // with a syntax error status.
            IFlxFrame flx = md[0].GetCopyOfFlxFrame(253);
            Assert.Equal(253, flx.DLC);
            Assert.Equal(252, flx.Payload[252]);
            Assert.Equal(1u, flx.BusID);
            Assert.Equal(eMessageStatus.SyntaxError, flx.MessageStatus);
            Assert.Equal(eBusFrameType.FLX_DATA, flx.FrameType);

            Assert.Equal(1, access.initForDsCanApi("TORNETEC", "CAN1", 1, 0x00, 0x14, 0));
            md = Capture(access, eBusType.CAN);
            Assert.Equal(1234u, md[0].MonitoringRingBuffer.Count);
            Assert.Equal(eBusFrameType.CAN_STD, md[0].GetCopyOfCanFrame(1233).FrameType);
            Assert.True(md[0].GetCopyOfCanFrame(1).ApplicationTimestamp > md[0].GetCopyOfCanFrame(0).ApplicationTimestamp);
            Assert.True(md[0].TApp0 >= 0.0);
        }

        /// <summary>
        /// Start, get and stop all return 0 before a prepare. A second prepare of an already
        /// prepared service returns 0, and a get with a two-entry monitoring array returns 0. After
        /// reset the service is no longer prepared.
        /// </summary>
        [Fact]
        public void CaptureStepsOutOfOrderAreRefused()
        {
            DSCNoSystemAccess access = new DSCNoSystemAccess();
            IBusMonitoringData[] md = { new DSCBusMonitoringData(10, eBusType.CAN) };
            Assert.Equal(1, access.initForPHSBusPlatformWithDsDAQ("PHS1", false));
            Assert.Equal(0, access.startCANorLINBusCapture("PHS1", 0, md));
            Assert.Equal(0, access.getCANorLINCapture("PHS1", 0, md));
            Assert.Equal(0, access.stopCANorLINCapture("PHS1", 0));
            Assert.Equal(1, access.prepareCANorLINBusCapture("PHS1", 0, md, null, null, null, null));
            Assert.Equal(1, access.isPreparedCANorLINCapture("PHS1", 0));
            Assert.Equal(0, access.prepareCANorLINBusCapture("PHS1", 0, md, null, null, null, null));
            Assert.Equal(1, access.startCANorLINBusCapture("PHS1", 0, md));
            Assert.Equal(1, access.isActiveCANorLINCapture("PHS1", 0));
            Assert.Equal(0, access.getCANorLINCapture("PHS1", 0, new IBusMonitoringData[2]));
            Assert.Equal(1, access.stopCANorLINCapture("PHS1", 0));
            Assert.Equal(0, access.isActiveCANorLINCapture("PHS1", 0));
            access.reset();
            Assert.Equal(0, access.isPreparedCANorLINCapture("PHS1", 0));
            Assert.True(access.readWriteIsEmulated());
        }

        [Fact]
        public void HostAndTargetTimeFollowTheLocalClock()
        {
            DSCNoSystemAccess access = new DSCNoSystemAccess();
            long host = 0, target = 0, latency = -1;
            // latency starts at -1, so the non-negative check shows the call wrote it; host must
            // also lie within one second of DateTime.Now ticks.
            Assert.True(access.getHostAndTargetTime(ref host, ref target, ref latency));
            Assert.True(latency >= 0);
            Assert.Equal(host, target);
            Assert.InRange(host - DateTime.Now.Ticks, -TimeSpan.TicksPerSecond, TimeSpan.TicksPerSecond);
        }
    }
}
