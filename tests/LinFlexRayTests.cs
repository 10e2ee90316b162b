/*
 * Drives the LIN and FlexRay bus navigators against the simulated drivers DSLINDriver and
 * DSFLXDriver: frames put on a simulated bus are read back through linRx or flxRx, moved into a
 * ring buffer by a monitor thread, or refused by a full buffer, which ends the monitor. Each test
 * opens a nav on an adapter the constructor has just plugged in and checks what it reports and how
 * it behaves offline. The FlexRay part also checks that a started controller hands back the
 * configuration it was started with.
 */
using System.Reflection;
using CmnDSValueAccessCore;
using Xunit;

namespace CmnDSValueAccessCore.Tests
{
    public class LinFlexRayTests
    {
        /// <summary>
        /// xUnit creates a new instance for every test, so each test starts with both simulated
        /// buses emptied and one LIN adapter with serial 2001 and one FlexRay adapter SN3001
        /// plugged in; the FlexRay tests find controller indices 0 and 1 online on it and index 2
        /// offline.
        /// </summary>
        public LinFlexRayTests()
        {
            DSLINDriver.Bus.UnplugAll();
            DSLINDriver.PlugIn("TORNETEC", "DCI-LIN", 2001, 1);
            DSFLXDriver.Bus.UnplugAll();
            DSFLXDriver.PlugIn("TORNETEC", "DCI-FLX", "SN3001", 2);
        }

        /// <summary>
        /// Builds a LIN data frame with checksum 0x5A of the enhanced type and the given status
        /// bits; the payload goes into the fixed-size aucData buffer, which is why the method is
        /// unsafe, and its length sets ucDataLength.
        /// </summary>
        internal static unsafe DSSLinFrame LinData(byte id, byte status, params byte[] data)
        {
            DSSLinFrame f = new DSSLinFrame { ucId = id, ucDataLength = (byte)data.Length, ucChecksum = 0x5A, eChecksumType = DSELinChecksumType.Enhanced, ucStatus = status };
            for (int i = 0; i < data.Length; i++)
            {
                f.aucData[i] = data[i];
            }
            return f;
        }

        [Fact]
        public void LinFramesAndEventsReachTheNav()
        {
            using (LINAdapterBusNav nav = new LINAdapterBusNav("TORNETEC", "DCI-LIN", 2001, 0, 19200, 2, 1))
            {
                Assert.True(nav.isOnline());
                // The nav reports the adapter type as DCI_LIN although it was opened with DCI-LIN.
                Assert.Equal("DCI_LIN", nav.getUsedAdapterTypeName());
                Assert.Equal(19200u, nav.getUsedBaudrate());
                Assert.Equal(2001u, nav.getUsedHwSerialNumber());

                // The first frame carries both the checksum-error and framing-error status bits,
                // which come back as LINChecksumValid false and LINFramingError true; the second
                // is an event frame whose id and sub-id carry the event ID and sub-ID.
                DSLINDriver.PutOnBus(2001, LinData(0x21, DSSLinFrame.DSL_CHECKSUM_ERROR | DSSLinFrame.DSL_FRAMING_ERROR, 1, 2));
                DSLINDriver.PutOnBus(2001, new DSSLinFrame { ucFrameType = DSSLinFrame.DSL_EVENT, ucId = (byte)eLinEventID.WakeUp, ucSubId = (byte)eLinEventSubID.WakeUpSignalRecieved });
                DSLINDriver.PutOnBus(2001, LinData(0x22, 0, 7));
                uint n = 0;
                // linRx returns every queued frame in arrival order and sets n to their count,
                // here 3; NumRx reports the same count afterwards.
                ILinFrame[] rx = nav.linRx(ref n);
                Assert.Equal(3u, n);
                Assert.Equal(3u, nav.NumRx());
                Assert.Equal(eBusFrameType.LIN_DATA, rx[0].FrameType);
                Assert.Equal(0x21, rx[0].FrameID);
                Assert.Equal(new byte[] { 1, 2 }, rx[0].Payload[0..rx[0].DLC]);
                Assert.Equal(0x5A, rx[0].LINChecksum);
                Assert.True(rx[0].LINChecksumEnhanced && rx[0].LINFramingError);
                Assert.False(rx[0].LINChecksumValid || rx[0].LINDataLost || rx[0].LINSlaveNotResponding);
                // The application timestamp lies at most a second before the nav's target time.
                Assert.InRange(nav.getTargetTime() - rx[0].ApplicationTimestamp, -0.01, 1.0);
                Assert.Equal(eBusFrameType.LIN_EVENT, rx[1].FrameType);
                Assert.Equal(eLinEventID.WakeUp, rx[1].LINEventID);
                Assert.Equal(eLinEventSubID.WakeUpSignalRecieved, rx[1].LINEventSubID);
                Assert.Equal(0, rx[1].DLC);
                Assert.True(rx[2].LINChecksumValid);
                // A data frame reports the event ID None, and without error bits its checksum
                // counts as valid.
                Assert.Equal(eLinEventID.None, rx[2].LINEventID);

                DSLINDriver.PutOnBus(2001, LinData(0x21, 0, 1));
                // flushReceiveQueue discards the queued frame, so the next linRx finds none.
                Assert.True(nav.flushReceiveQueue());
                nav.linRx(ref n);
                Assert.Equal(0u, n);

                // A ring buffer of capacity 10 receives frames from the monitor thread; WaitFor
                // polls until both have arrived, and index 1 holding 0x31 shows they are stored in
                // arrival order.
                DSCBusFrameRingBuffer rb = new DSCBusFrameRingBuffer(10, eBusType.LIN);
                Assert.True(nav.startMonitoring(rb, 1));
                DSLINDriver.PutOnBus(2001, LinData(0x30, 0, 3));
                DSLINDriver.PutOnBus(2001, LinData(0x31, 0, 4));
                CanBusTests.WaitFor(() => 2 == rb.Count);
                Assert.True(nav.stopMonitoring());
                Assert.Equal(0x31, rb.GetCopyOfBusFrame(1).FrameID);

                // a full buffer that refuses a frame ends the monitor, reported to the error logger; it can then start again
                ListLogger logger = new ListLogger();
                DiagnosticOutput.SetErrorLogger(logger);
                // Capacity 1 with overwriting off: the first frame fills the buffer and the second
                // is refused.
                DSCBusFrameRingBuffer full = new DSCBusFrameRingBuffer(1, eBusType.LIN);
                full.AllowOverwrite = false;
                Assert.True(nav.startMonitoring(full, 1));
                DSLINDriver.PutOnBus(2001, LinData(0x30, 0, 3));
                DSLINDriver.PutOnBus(2001, LinData(0x31, 0, 4));
                // startMonitoring succeeds again only after the failed monitor has stopped, so
                // polling it both waits for that end and starts a new monitor on rb, which the
                // stopMonitoring below ends.
                Assert.True(CanBusTests.WaitFor(() => nav.startMonitoring(rb, 1)));
                DiagnosticOutput.SetErrorLogger(null);
                // The failure is logged exactly once, with code 0 and the nav's class name as
                // component.
                Assert.Equal("LINAdapterBusNav:0:MONITOR thread_func exception: Enqueue bus frame failed.", Assert.Single(logger.Lines));
                Assert.True(nav.stopMonitoring());

                nav.goOffline();
                Assert.False(nav.isOnline());
                // An offline nav refuses to start monitoring.
                Assert.False(nav.startMonitoring(rb, 1));
            }

            // Dispose stops the monitor before it frees the adapter
            LINAdapterBusNav other = new LINAdapterBusNav("TORNETEC", "DCI-LIN", 2001, 0, 19200, 2, 1);
            SlowBuffer slow = new SlowBuffer(eBusType.LIN);
            Assert.True(other.startMonitoring(slow, 1));
            DSLINDriver.PutOnBus(2001, LinData(0x32, 0, 5));
            Assert.True(slow.DisposeWhileInside(other));
            // After the dispose the nav no longer starts a monitor.
            Assert.False(other.startMonitoring(slow, 1));
        }

        [Fact]
        public void LinNavNeedsAKnownInterfaceAndProtocol()
        {
            // All six navs point at the plugged-in adapter or a variant of it: the pairs (1, 3)
            // and (2, 0) in the last two arguments go online together, so one adapter serves
            // several navs, while (2, 2), (1, 2), an unknown adapter name and the unplugged serial
            // 2002 stay offline.
            using (LINAdapterBusNav lin13 = new LINAdapterBusNav("TORNETEC", "DCI-LIN", 2001, 0, 9600, 1, 3))
            using (LINAdapterBusNav lin20 = new LINAdapterBusNav("TORNETEC", "DCI-LIN", 2001, 0, 9600, 2, 0))
            using (LINAdapterBusNav lin22 = new LINAdapterBusNav("TORNETEC", "DCI-LIN", 2001, 0, 9600, 2, 2))
            using (LINAdapterBusNav lin12 = new LINAdapterBusNav("TORNETEC", "DCI-LIN", 2001, 0, 9600, 1, 2))
            using (LINAdapterBusNav otherName = new LINAdapterBusNav("TORNETEC", "OTHER", 2001, 0, 9600, 2, 1))
            using (LINAdapterBusNav otherSerial = new LINAdapterBusNav("TORNETEC", "DCI-LIN", 2002, 0, 9600, 2, 1))
            {
                Assert.True(lin13.isOnline() && lin20.isOnline());
                Assert.False(lin22.isOnline() || lin12.isOnline() || otherName.isOnline() || otherSerial.isOnline());
                // Flushing on an offline nav returns false.
                Assert.False(lin22.flushReceiveQueue());
            }
        }

        /// <summary>
        /// Builds a FlexRay frame flagged as sync and startup frame with header CRC 0x155 and cycle
        /// count 5, whose payload byte i holds i + 1; with length 254 the last byte is 254.
        /// </summary>
        internal static unsafe DSSFlexRayFrame FlxData(ushort slot, DSEFlexRayChannel channel, byte length)
        {
            DSSFlexRayFrame f = new DSSFlexRayFrame { usSlotId = slot, usHeaderCrc = 0x155, ucCycleCount = 5, ucPayloadLength = length, ucFlags = DSSFlexRayFrame.DSF_SYNC | DSSFlexRayFrame.DSF_STARTUP, eChannel = channel };
            for (int i = 0; i < length; i++)
            {
                f.aucPayload[i] = (byte)(i + 1);
            }
            return f;
        }

        [Fact]
        public void FlexRayFramesReachTheNav()
        {
            using (FLXAdapterBusNav nav = new FLXAdapterBusNav("TORNETEC", "DCI-FLX", "SN3001", 1))
            using (FLXAdapterBusNav absent = new FLXAdapterBusNav("TORNETEC", "DCI-FLX", "SN3001", 2))
            {
                Assert.True(nav.isOnline());
                Assert.False(absent.isOnline());
                Assert.Equal("SN3001", nav.getUsedHwSerialNumber());
                // This nav returns its first constructor argument as adapter type name, unlike the
                // LIN nav, which returned its interface name.
                Assert.Equal("TORNETEC", nav.getUsedAdapterTypeName());
                Assert.Equal(1u, nav.getUsedControllerIndex());

                // Slot 17 goes out on channel B and slot 18 on channel A with 254 payload bytes,
                // so the checks below see IsChannelA false then true and the last payload byte
                // intact.
                DSFLXDriver.PutOnBus("SN3001", FlxData(17, DSEFlexRayChannel.DS_FLEXRAY_CHANNEL_B, 20));
                DSFLXDriver.PutOnBus("SN3001", FlxData(18, DSEFlexRayChannel.DS_FLEXRAY_CHANNEL_A, 254));
                uint n = 0;
                IFlxFrame[] rx = nav.flxRx(ref n);
                Assert.Equal(2u, n);
                Assert.Equal(2u, nav.NumRx());
                Assert.Equal(17, rx[0].FrameID);
                Assert.Equal(eBusFrameType.FLX_DATA, rx[0].FrameType);
                Assert.False(rx[0].IsChannelA);
                Assert.Equal(5, rx[0].CycleCount);
                Assert.Equal(0x155, rx[0].HeaderCRC);
                Assert.True(rx[0].IsSyncFrame && rx[0].IsStartupFrame);
                Assert.False(rx[0].IsNullFrame || rx[0].IsPayloadPreambleSet);
                Assert.Equal(20, rx[0].DLC);
                Assert.Equal(20, rx[0].Payload[19]);
                Assert.InRange(nav.getTargetTime() - rx[0].ApplicationTimestamp, -0.01, 1.0);
                Assert.True(rx[1].IsChannelA);
                Assert.Equal(254, rx[1].Payload[253]);

                DSCBusFrameRingBuffer rb = new DSCBusFrameRingBuffer(10, eBusType.FLX);
                Assert.True(nav.startMonitoring(rb, 1));
                DSFLXDriver.PutOnBus("SN3001", FlxData(40, DSEFlexRayChannel.DS_FLEXRAY_CHANNEL_A, 8));
                // The monitor moves the frame from slot 40 into the ring buffer; WaitFor polls
                // until it is there.
                CanBusTests.WaitFor(() => 1 == rb.Count);
                Assert.True(nav.stopMonitoring());
                Assert.Equal(40, rb.GetCopyOfBusFrame(0).FrameID);

                // a full buffer that refuses a frame ends the monitor, reported to the error logger; it can then start again
                ListLogger logger = new ListLogger();
                DiagnosticOutput.SetErrorLogger(logger);
                DSCBusFrameRingBuffer full = new DSCBusFrameRingBuffer(1, eBusType.FLX);
                // Capacity 1 with overwriting off refuses the frame from slot 42, which ends the
                // monitor.
                full.AllowOverwrite = false;
                Assert.True(nav.startMonitoring(full, 1));
                DSFLXDriver.PutOnBus("SN3001", FlxData(41, DSEFlexRayChannel.DS_FLEXRAY_CHANNEL_A, 8));
                DSFLXDriver.PutOnBus("SN3001", FlxData(42, DSEFlexRayChannel.DS_FLEXRAY_CHANNEL_A, 8));
                // startMonitoring succeeds again only once the failed monitor has ended, so
                // polling it waits for that and starts a new monitor on rb.
                Assert.True(CanBusTests.WaitFor(() => nav.startMonitoring(rb, 1)));
                DiagnosticOutput.SetErrorLogger(null);
                Assert.Equal("FLXAdapterBusNav:0:MONITOR thread_func exception: Enqueue bus frame failed.", Assert.Single(logger.Lines));
                Assert.True(nav.stopMonitoring());

                nav.goOffline();
                Assert.False(nav.isOnline());
                Assert.False(nav.startMonitoring(rb, 1));
            }

            // Dispose stops the monitor before it frees the adapter
            FLXAdapterBusNav other = new FLXAdapterBusNav("TORNETEC", "DCI-FLX", "SN3001", 0);
            SlowBuffer slow = new SlowBuffer(eBusType.FLX);
            Assert.True(other.startMonitoring(slow, 1));
            DSFLXDriver.PutOnBus("SN3001", FlxData(43, DSEFlexRayChannel.DS_FLEXRAY_CHANNEL_A, 8));
            Assert.True(slow.DisposeWhileInside(other));
            Assert.False(other.startMonitoring(slow, 1));
        }

        [Fact]
        public void FlexRayControllerRunsWithTheConfigurationItWasStartedWith()
        {
            using (FLXAdapterBusNav nav = new FLXAdapterBusNav("TORNETEC", "DCI-FLX", "SN3001", 0))
            {
                // Each pass starts the controller again on the already online nav with a
                // configuration built for one channel setting and reads it back; comparing every
                // interface property through the same PropertyInfo keeps the check independent of
                // reflection order.
                foreach (FlxChannelType channel in new[] { FlxChannelType.DS_FLX_CHANNEL_A, FlxChannelType.DS_FLX_CHANNEL_B, FlxChannelType.DS_FLX_CHANNEL_BOTH })
                {
                    FlxConfig started = FlxConfig.Distinct(channel);
                    Assert.True(nav.startController(started));
                    Assert.True(nav.isOnline());
                    FlxConfig read = new FlxConfig();
                    Assert.True(nav.getConfiguration(read));
                    foreach (PropertyInfo p in typeof(IFlxControllerConfig).GetProperties())
                    {
                        Assert.Equal(p.GetValue(started), p.GetValue(read));
                    }
                }
                nav.goOffline();
                // Once offline, both starting the controller and reading its configuration fail.
                Assert.False(nav.startController(new FlxConfig()));
                Assert.False(nav.getConfiguration(new FlxConfig()));
            }
        }
    }
}
