/*
 * Runs CAN, LIN and FlexRay capture through the PC system access against in-process driver fakes,
 * whose buses are static. It also checks how the interface scanner lists plugged-in controllers.
 * Messages are put on a bus by serial number and then fetched with getCANorLINCapture.
 */
using System;
using CmnDSValueAccessCore;
using Xunit;

namespace CmnDSValueAccessCore.Tests
{
    public class PCSystemAccessTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so this reset runs before every test. It
        /// removes interfaces an earlier test plugged in, then plugs in CAN serial 1001 with two
        /// controllers and LIN 2001 and FlexRay 3001 with one controller each.
        /// </summary>
        public PCSystemAccessTests()
        {
            DCICanDriver.Bus.UnplugAll();
            DCICanDriver.PlugIn("TORNETEC", "DCI-CAN", 1001, 2);
            DSLINDriver.Bus.UnplugAll();
            DSLINDriver.PlugIn("TORNETEC", "DCI-LIN", 2001, 1);
            DSFLXDriver.Bus.UnplugAll();
            DSFLXDriver.PlugIn("TORNETEC", "DCI-FLX", "3001", 1);
        }

        private static DSTStructCanMsgTag CanMsg(uint id)
        {
            return new DSTStructCanMsgTag { ulIdentifier = id, ulDataLength = 0, lMsgType = DSTStructCanMsgTag.DSK_DATA_FRAME, sFormat = DSTStructCanMsgTag.DSK_STANDARD };
        }

        [Fact]
        public void CanCaptureThroughTheSystemAccess()
        {
            DSCPCSystemAccess pc = new DSCPCSystemAccess();
            // An adapter type name matching no plugged-in interface fails init even with a valid
            // serial; the accepted timing values 0x01 and 0x1C are reported back as 250000.
            Assert.Equal(0, pc.initForDsCanApi("TORNETEC", "OTHER", 1001, 0x00, 0x14, 0));
            Assert.Equal(1, pc.initForDsCanApi("TORNETEC", "DCI-CAN", 1001, 0x01, 0x1C, 1));
            Assert.Equal("DCI-CAN", pc.getSystemName());
            Assert.Equal("DCI-CAN", pc.getUsedAdapterTypeName());
            Assert.Equal(1001u, pc.getUsedHwSerialNumber());
            Assert.Equal(250000u, pc.getUsedBaudrate());
            Assert.Equal(1u, pc.getUsedControllerIndex());

            IBusMonitoringData[] md = { new DSCBusMonitoringData(1, eBusType.CAN) };
            // Get fails before prepare. The buffer has room for one frame, yet both frames put on
            // the bus come back.
            Assert.Equal(0, pc.getCANorLINCapture("PC", 0, md));
            Assert.Equal(1, pc.prepareCANorLINBusCapture("PC", 0, md, null, null, null, null));
            Assert.Equal(1, pc.startCANorLINBusCapture("PC", 0, md));
            DCICanDriver.PutOnBus(1001, CanMsg(0x10));
            DCICanDriver.PutOnBus(1001, CanMsg(0x11));
            Assert.Equal(1, pc.getCANorLINCapture("PC", 0, md));
            Assert.Equal(2u, md[0].MonitoringRingBuffer.Count);
            ICanFrame first = md[0].GetCopyOfCanFrame(0);
            Assert.Equal(0x10, first.FrameID);
            Assert.Equal(first.ApplicationTimestamp, md[0].TApp0);
            Assert.InRange(md[0].TAppMinusTHWSample, -1.0, 0.01);

            DCICanDriver.PutOnBus(1001, CanMsg(0x12));
            // flushToStart discards the pending 0x12 message. The next get leaves the buffer
            // empty, so the two earlier frames were replaced rather than kept.
            pc.flushToStart();
            Assert.Equal(1, pc.getCANorLINCapture("PC", 0, md));
            Assert.Equal(0u, md[0].MonitoringRingBuffer.Count);
            Assert.Equal(0, pc.getCANorLINCapture("PC", 0, new IBusMonitoringData[2]));

            long host = 0, target = 0, latency = 0;
            Assert.True(pc.getHostAndTargetTime(ref host, ref target, ref latency));
            Assert.InRange(host - target, -TimeSpan.TicksPerSecond, TimeSpan.TicksPerSecond);

            Assert.Equal(1, pc.stopCANorLINCapture("PC", 0));
            // After stop only get fails and the capture is still prepared; reset takes the access
            // offline and drops the prepared state.
            Assert.Equal(0, pc.getCANorLINCapture("PC", 0, md));
            Assert.Equal(1, pc.isPreparedCANorLINCapture("PC", 0));
            pc.reset();
            Assert.False(pc.isOnline());
            Assert.Equal(0, pc.isPreparedCANorLINCapture("PC", 0));
        }

        [Fact]
        public void LinAndFlexRayCaptureThroughTheSystemAccess()
        {
            DSCPCSystemAccess pc = new DSCPCSystemAccess();
            // The first LIN init differs from the accepted one only in its last two arguments and
            // is refused.
            Assert.Equal(0, pc.initForDsLinApi("TORNETEC", "DCI-LIN", 2001, 0, 19200, 3, 0));
            Assert.Equal(1, pc.initForDsLinApi("TORNETEC", "DCI-LIN", 2001, 0, 19200, 2, 1));
            Assert.Equal(19200u, pc.getUsedBaudrate());
            IBusMonitoringData[] md = { new DSCBusMonitoringData(10, eBusType.LIN) };
            pc.prepareCANorLINBusCapture("PC", 0, md, null, null, null, null);
            pc.startCANorLINBusCapture("PC", 0, md);
            DSLINDriver.PutOnBus(2001, LinFlexRayTests.LinData(0x05, 0, 9));
            Assert.Equal(1, pc.getCANorLINCapture("PC", 0, md));
            Assert.Equal(9, md[0].GetCopyOfLinFrame(0).Payload[0]);
            DSLINDriver.PutOnBus(2001, LinFlexRayTests.LinData(0x05, 0, 9));
            pc.flushToStart();
            pc.getCANorLINCapture("PC", 0, md);
            Assert.Equal(0u, md[0].MonitoringRingBuffer.Count);
            pc.reset();

            // FlexRay init fails for a serial that is not plugged in, and getFlxConfig fails until
            // a controller has been started. FlexRay reports a baud rate of 0.
            Assert.Equal(0, pc.initForDsFlxApi("TORNETEC", "DCI-FLX", "3002", 0));
            Assert.False(pc.getFlxConfig(new FlxConfig()));
            Assert.Equal(1, pc.initForDsFlxApi("TORNETEC", "DCI-FLX", "3001", 0));
            Assert.Equal(3001u, pc.getUsedHwSerialNumber());
            Assert.Equal(0u, pc.getUsedBaudrate());
            FlxConfig config = FlxConfig.Distinct(FlxChannelType.DS_FLX_CHANNEL_BOTH);
            Assert.True(pc.startFlxController(config));
            FlxConfig read = new FlxConfig();
            Assert.True(pc.getFlxConfig(read));
            Assert.Equal(config.sGMacroPerCycle, read.sGMacroPerCycle);

            // The monitoring slot is reused with a FlexRay buffer, and the same prepare, start and
            // get sequence now captures FlexRay frames.
            md[0] = new DSCBusMonitoringData(10, eBusType.FLX);
            Assert.Equal(1, pc.prepareCANorLINBusCapture("PC", 0, md, null, null, null, null));
            Assert.Equal(1, pc.startCANorLINBusCapture("PC", 0, md));
            DSFLXDriver.PutOnBus("3001", LinFlexRayTests.FlxData(3, DSEFlexRayChannel.DS_FLEXRAY_CHANNEL_A, 16));
            Assert.Equal(1, pc.getCANorLINCapture("PC", 0, md));
            Assert.Equal(16, md[0].GetCopyOfFlxFrame(0).Payload[15]);
            Assert.Equal(md[0].GetCopyOfFlxFrame(0).ApplicationTimestamp, md[0].TApp0);
            pc.reset();
            Assert.False(pc.isOnline());
            // An access that was never initialized cannot start a FlexRay controller.
            Assert.False(new DSCPCSystemAccess().startFlxController(config));
        }

        /// <summary>
        /// ScanCAN fills only the CAN list, with one entry per controller, so serial 1001 with two
        /// controllers gives two entries. Scan refreshes all three lists. ScanLIN leaves the
        /// FlexRay list untouched, and only ScanFLX notices the unplugged interface.
        /// </summary>
        [Fact]
        public void ScannerListsEveryControllerOfThePluggedInInterfaces()
        {
            PCBusInterfaceScanner scanner = new PCBusInterfaceScanner();
            scanner.ScanCAN();
            Assert.Equal(2, scanner.CANInterfaces.Count);
            Assert.Empty(scanner.LINInterfaces);
            Assert.Equal("TORNETEC DCI-CAN Serial:1001 Controller:1", scanner.CANInterfaces[1].Description);

            DCICanDriver.PlugIn("VECTOR", "VN1630", 77, 1);
            scanner.Scan();
            Assert.Equal(3, scanner.CANInterfaces.Count);
            Assert.Equal("VECTOR VN1630 Serial:77 Controller:0", scanner.CANInterfaces[2].Description);
            Assert.Equal("TORNETEC DCI-LIN Serial:2001 Controller:0", scanner.LINInterfaces[0].Description);
            Assert.Equal("3001", scanner.FLXInterfaces[0].HwSerialString);
            Assert.Equal("TORNETEC DCI-FLX Serial:3001 Controller:0", scanner.FLXInterfaces[0].Description);

            DSFLXDriver.Bus.UnplugAll();
            scanner.ScanLIN();
            Assert.Single(scanner.FLXInterfaces);
            scanner.ScanFLX();
            Assert.Empty(scanner.FLXInterfaces);
        }
    }
}
