/*
 * Tests of the CAN adapter bus nav over the virtual CAN bus of DCICanDriver. Each test starts from
 * one plugged-in interface, serial 1001, with two controllers, and opens navs on controllers 0 and
 * 1 so that frames one sends reach the other. The tests cover sending and receiving with error
 * frames and flushing; monitoring into a ring buffer until it is stopped, fails or is disposed;
 * navs whose interface is not plugged in; replays with their pass count, duration and end
 * notification; and the multimedia timer and sleeper. Notifications and SlowBuffer watch the nav's
 * threads, and WaitFor polls for their effects.
 */
using System;
using System.Diagnostics;
using System.Threading;
using CmnDSValueAccessCore;
using Xunit;

namespace CmnDSValueAccessCore.Tests
{
    /// <summary>
    /// Receives a nav's callbacks: ReplayFinished sets Finished, which tests wait on with a
    /// timeout, and InternalErrorOccured counts into Errors.
    /// </summary>
    internal class Notifications : IBusNavNotification
    {
        public ManualResetEventSlim Finished = new ManualResetEventSlim();
        public int Errors;

        public void InternalErrorOccured()
        {
            Errors++;
        }

        public void ReplayFinished()
        {
            Finished.Set();
        }
    }

    /// A monitor buffer that keeps the monitor thread inside each enqueue for a while.
    internal class SlowBuffer : DSCBusFrameRingBuffer
    {
        /// <summary>
        /// Volatile so that the test thread polling it sees each change the monitor thread makes.
        /// </summary>
        private volatile bool m_inside;

        public SlowBuffer(eBusType busType) : base(10, busType) { }

        public override bool EnqueueBusFrame(IBusFrame aFrame)
        {
            // The flag is cleared before the base enqueue, so it marks only the 200 ms sleep
            // during which Dispose must wait.
            m_inside = true;
            Thread.Sleep(200);
            m_inside = false;
            return base.EnqueueBusFrame(aFrame);
        }

        /// Disposes the nav that monitors into this buffer once its monitor thread is inside an enqueue;
        /// true if Dispose returned only after the thread had left.
        public bool DisposeWhileInside(IDisposable nav)
        {
            // Waits up to five seconds for the monitor thread to begin an enqueue; entered is
            // false if it never does.
            bool entered = CanBusTests.WaitFor(() => m_inside);
            nav.Dispose();
            // m_inside is false after Dispose only if the 200 ms sleep ended before Dispose
            // returned, given the thread was inside when Dispose began.
            return entered && !m_inside;
        }
    }

    public class CanBusTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this runs before every test. It empties
        /// the shared bus of what an earlier test left and plugs in vendor TORNETEC, interface
        /// DCI-CAN, serial 1001, with two controllers.
        /// </summary>
        public CanBusTests()
        {
            DCICanDriver.Bus.UnplugAll();
            DCICanDriver.PlugIn("TORNETEC", "DCI-CAN", 1001, 2);
        }

        /// <summary>
        /// Polls the condition every 5 ms for up to 5 s and returns its last value, so callers can
        /// assert on it or check the state separately afterwards.
        /// </summary>
        internal static bool WaitFor(Func<bool> condition)
        {
            Stopwatch sw = Stopwatch.StartNew();
            bool met;
            while (!(met = condition()) && sw.ElapsedMilliseconds < 5000)
            {
                Thread.Sleep(5);
            }
            return met;
        }

        [Fact]
        public void FramesSentByOneNavArriveAtTheOther()
        {
            // Controllers 0 and 1 of the same interface, so each nav receives what the other
            // sends. The test expects the pair 0x00, 0x14 to give 1000000 baud and 0x01, 0x1C to
            // give 250000.
            using (DCIAdapterBusNav a = new DCIAdapterBusNav("TORNETEC", "DCI-CAN", 1001, 0x00, 0x14, 0))
            using (DCIAdapterBusNav b = new DCIAdapterBusNav("TORNETEC", "DCI-CAN", 1001, 0x01, 0x1C, 1))
            {
                Assert.True(a.isOnline() && b.isOnline());
                Assert.Equal(1000000u, a.getUsedBaudrate());
                Assert.Equal(250000u, b.getUsedBaudrate());
                Assert.Equal("DCI-CAN", b.getUsedAdapterTypeName());
                Assert.Equal(1001u, b.getUsedHwSerialNumber());
                Assert.Equal(1u, b.getUsedControllerIndex());

                DSCCanFrame ext = BusFrameTests.Can(0x1ABCDE, 0, eDirection.TX, 0, 1, 2, 3, 4, 5, 6, 7, 8);
                ext.FrameType = eBusFrameType.CAN_EXT;
                // Frames go out with direction TX and arrive at b as RX. FrameType was set only on
                // the extended frame, so the first travels as a standard frame.
                Assert.True(a.canTx(BusFrameTests.Can(0x123, 0, eDirection.TX, 0, 0xAA, 0xBB)));
                Assert.True(a.canTx(ext));
                Assert.Equal(2u, a.NumTx());

                uint n = 0;
                // canRx sets n to the number of frames returned. n starts at 0 here, and the call
                // still yields both frames in the order they were sent.
                ICanFrame[] rx = b.canRx(ref n);
                Assert.Equal(2u, n);
                Assert.Equal(2u, b.NumRx());
                Assert.Equal(0x123, rx[0].FrameID);
                Assert.Equal(eBusFrameType.CAN_STD, rx[0].FrameType);
                Assert.Equal(eDirection.RX, rx[0].Direction);
                Assert.Equal(new byte[] { 0xAA, 0xBB }, rx[0].Payload[0..rx[0].DLC]);
                // The receive time stamp must lie no more than 10 ms after, and no more than 1 s
                // before, the target time read afterwards.
                Assert.InRange(b.getTargetTime() - rx[0].ApplicationTimestamp, -0.01, 1.0);
                Assert.Equal(eBusFrameType.CAN_EXT, rx[1].FrameType);
                Assert.Equal(0x1ABCDE, rx[1].FrameID);
                Assert.Equal(8, rx[1].Payload[7]);
                Assert.True(rx[1].ApplicationTimeticks >= rx[0].ApplicationTimeticks);

                // another node's error frame is counted
                DSTStructCanMsgTag error = new DSTStructCanMsgTag();
                error.lMsgType = DSTStructCanMsgTag.DSK_ERROR_FRAME;
                // PutOnBus sends a frame from no nav, like another node on serial 1001; b sees it
                // as a CAN_ERR frame and counts it.
                Assert.True(DCICanDriver.PutOnBus(1001, error));
                rx = b.canRx(ref n);
                Assert.Equal(1u, n);
                Assert.Equal(eBusFrameType.CAN_ERR, rx[0].FrameType);
                Assert.Equal(1u, b.NumRxErrorFrames());

                a.canTx(ext);
                // Flushing drops the extended frame a sent just before, so the next read returns
                // nothing.
                Assert.True(b.flushReceiveQueue());
                b.canRx(ref n);
                Assert.Equal(0u, n);

                b.goOffline();
                Assert.False(b.isOnline());
                // Once offline, b cannot flush, while a can still send with no other nav online to
                // receive.
                Assert.False(b.flushReceiveQueue());
                Assert.True(a.canTx(ext));
            }
        }

        [Fact]
        public void MonitoringFillsTheRingBufferUntilStopped()
        {
            using (DCIAdapterBusNav a = new DCIAdapterBusNav("TORNETEC", "DCI-CAN", 1001, 0x00, 0x14, 0))
            using (DCIAdapterBusNav b = new DCIAdapterBusNav("TORNETEC", "DCI-CAN", 1001, 0x00, 0x14, 1))
            {
                DSCBusFrameRingBuffer rb = new DSCBusFrameRingBuffer(100, eBusType.CAN);
                // A second start while the monitor runs is refused.
                Assert.True(b.startMonitoring(rb, 1));
                Assert.False(b.startMonitoring(rb, 1));
                for (int i = 0; i < 3; i++)
                {
                    a.canTx(BusFrameTests.Can(0x100 + i, 0, eDirection.TX, 0, (byte)i));
                }
                // The result is not asserted here; the count is checked after the monitor has
                // stopped, when no more frames can arrive.
                WaitFor(() => 3 == rb.Count);
                Assert.True(b.stopMonitoring());
                // The second stop finds no monitor running.
                Assert.False(b.stopMonitoring());
                Assert.Equal(3u, rb.Count);
                // The third frame sent had ID 0x102 and payload byte 2.
                Assert.Equal(0x102, rb.GetCopyOfBusFrame(2).FrameID);
                Assert.Equal(2, rb.GetCopyOfBusFrame(2).Payload[0]);

                // a full buffer that refuses a frame ends the monitor, reported to the error logger; it can then start again
                ListLogger logger = new ListLogger();
                DiagnosticOutput.SetErrorLogger(logger);
                // One slot without overwriting: 0x103 fills it and 0x104 is refused, which ends
                // the monitor.
                DSCBusFrameRingBuffer full = new DSCBusFrameRingBuffer(1, eBusType.CAN);
                full.AllowOverwrite = false;
                Assert.True(b.startMonitoring(full, 1));
                a.canTx(BusFrameTests.Can(0x103, 0, eDirection.TX, 0));
                a.canTx(BusFrameTests.Can(0x104, 0, eDirection.TX, 0));
                SlowBuffer slow = new SlowBuffer(eBusType.CAN);
                // WaitFor retries the start until the ended monitor lets a new one begin, which
                // also confirms that it ended.
                Assert.True(WaitFor(() => b.startMonitoring(slow, 1)));
                // The logger is removed before its lines are checked, and exactly the one failure
                // line is expected.
                DiagnosticOutput.SetErrorLogger(null);
                Assert.Equal("DCIAdapterBusNav:0:MONITOR thread_func exception: Enqueue bus frame failed.", Assert.Single(logger.Lines));

                // Dispose stops the monitor before it frees the adapter
                a.canTx(BusFrameTests.Can(0x105, 0, eDirection.TX, 0));
                // Frame 0x105 puts the monitor thread into the slow enqueue, so Dispose is called
                // while the thread is inside it.
                Assert.True(slow.DisposeWhileInside(b));
                // After Dispose, the nav refuses both monitoring and replay.
                Assert.False(b.startMonitoring(rb, 1));
                Assert.False(b.startReplay(1, 1.0, rb, 1));
            }
        }

        [Fact]
        public void InterfacesThatAreNotPluggedInStayOffline()
        {
            // Each nav misses the plugged-in interface in one way: another name, serial 999, or
            // controller 2 where only 0 and 1 exist.
            using (DCIAdapterBusNav wrongName = new DCIAdapterBusNav("TORNETEC", "OTHER", 1001, 0x00, 0x14, 0))
            using (DCIAdapterBusNav wrongSerial = new DCIAdapterBusNav("TORNETEC", "DCI-CAN", 999, 0x00, 0x14, 0))
            using (DCIAdapterBusNav wrongController = new DCIAdapterBusNav("TORNETEC", "DCI-CAN", 1001, 0x00, 0x14, 2))
            {
                Assert.False(wrongName.isOnline() || wrongSerial.isOnline() || wrongController.isOnline());
                // An offline nav refuses monitoring, sending and replay. The replay gets a
                // non-empty buffer, so being offline is the only reason left to refuse it.
                Assert.False(wrongSerial.startMonitoring(new DSCBusFrameRingBuffer(10, eBusType.CAN), 1));
                Assert.False(wrongSerial.canTx(new DSCCanFrame(8)));
                Assert.False(wrongSerial.startReplay(1, 1.0, BufferOf(0.0), 1));
            }
        }

        /// <summary>
        /// Ten slots with the default overwriting, so more than ten times would keep only the last
        /// ten. Frame i gets ID 0x10 + i, payload byte i and the i-th time.
        /// </summary>
        private static DSCBusFrameRingBuffer BufferOf(params double[] times)
        {
            DSCBusFrameRingBuffer rb = new DSCBusFrameRingBuffer(10, eBusType.CAN);
            for (int i = 0; i < times.Length; i++)
            {
                rb.EnqueueBusFrame(BusFrameTests.Can(0x10 + i, 0, eDirection.TX, times[i], (byte)i));
            }
            return rb;
        }

        [Fact]
        public void ReplaySendsTheBufferForEachPassAndNotifies()
        {
            // A plain SynchronizationContext posts callbacks to the thread pool, so the end
            // notification can run while the test thread blocks in Finished.Wait. The previous
            // context is restored in finally.
            SynchronizationContext previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
            try
            {
                using (DCIAdapterBusNav a = new DCIAdapterBusNav("TORNETEC", "DCI-CAN", 1001, 0x00, 0x14, 0))
                using (DCIAdapterBusNav b = new DCIAdapterBusNav("TORNETEC", "DCI-CAN", 1001, 0x00, 0x14, 1))
                {
                    // Three CAN frames 20 ms apart, plus a CAN_ERR frame at 10.03 enqueued after
                    // them.
                    DSCBusFrameRingBuffer rb = BufferOf(10.0, 10.02, 10.04);
                    DSCCanFrame notCan = BusFrameTests.Can(0x99, 0, eDirection.TX, 10.03);
                    notCan.FrameType = eBusFrameType.CAN_ERR;
                    rb.EnqueueBusFrame(notCan);
                    // An empty buffer is refused.
                    Assert.False(a.startReplay(1, 1.0, new DSCBusFrameRingBuffer(10, eBusType.CAN), 1));

                    Notifications client = new Notifications();
                    // Two passes with a duration of 1.0e9 s, so the end of the buffer ends the
                    // replay, not the duration; replayPass reports the 2 passes afterwards.
                    Assert.True(a.startReplay(2, 1.0e9, rb, 1, client));
                    Assert.False(a.startReplay(2, 1.0e9, rb, 1));
                    Assert.True(client.Finished.Wait(5000));
                    Assert.Equal(2, a.replayPass());
                    // The conditions turn invalid once the replay has ended, yet stopReplay still
                    // returns true once.
                    WaitFor(() => !a.replayConditionsValid());
                    Assert.False(a.replayConditionsValid());
                    // Each pass spans 10.04 - 10.0 = 0.04 s of frame times, so the active time is
                    // at least 0.03 s, with room for timer slack.
                    Assert.InRange(a.replayActiveTime(), 0.03, 5.0);
                    Assert.True(a.stopReplay());
                    Assert.False(a.stopReplay());

                    uint n = 0;
                    ICanFrame[] rx = b.canRx(ref n);
                    // Two passes of the three CAN frames give six; the CAN_ERR frame is not sent.
                    // rx[3] shows the second pass starting again at 0x10.
                    Assert.Equal(6u, n);
                    Assert.Equal(0x12, rx[2].FrameID);
                    Assert.Equal(0x10, rx[3].FrameID);
                    // The first pass keeps the 40 ms spread of the recorded times, within timer
                    // slack.
                    Assert.InRange(rx[2].ApplicationTimestamp - rx[0].ApplicationTimestamp, 0.03, 1.0);
                    Assert.Equal(0, client.Errors);

                    // the duration ends a replay before the buffer does
                    Notifications early = new Notifications();
                    // The second frame is due 30 s after the first, but the 0.2 s duration ends
                    // the replay first, so b receives only one frame.
                    Assert.True(a.startReplay(1, 0.2, BufferOf(0.0, 30.0), 1, early));
                    // The conditions hold while this replay runs, before the duration ends it.
                    WaitFor(() => a.replayConditionsValid());
                    Assert.True(a.replayConditionsValid());
                    Assert.True(early.Finished.Wait(5000));
                    Assert.True(a.stopReplay());
                    b.canRx(ref n);
                    Assert.Equal(1u, n);
                }

                // without a synchronization context the end of a replay is reported on a worker thread
                SynchronizationContext.SetSynchronizationContext(null);
                using (DCIAdapterBusNav c = new DCIAdapterBusNav("TORNETEC", "DCI-CAN", 1001, 0x00, 0x14, 0))
                {
                    Notifications client = new Notifications();
                    Assert.True(c.startReplay(1, 1.0e9, BufferOf(0.0), 1, client));
                    Assert.True(client.Finished.Wait(5000));
                }
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        [Fact]
        public void MultimediaTimerAndSleeper()
        {
            int calls = 0;
            // Timer callbacks are counted with Interlocked since they come from another thread;
            // after StopTimer at most one more may still arrive.
            MMTimer timer = new MMTimer();
            MMTimer.MMTimerProc proc = (id, msg, user, dw1, dw2) => Interlocked.Increment(ref calls);
            timer.SetTimer(5, 1, proc);
            Thread.Sleep(200);
            timer.StopTimer();
            int atStop = Volatile.Read(ref calls);
            // 200 ms of running is accepted as anywhere from 10 to 60 callbacks.
            Assert.InRange(atStop, 10, 60);
            Thread.Sleep(50);
            Assert.InRange(Volatile.Read(ref calls) - atStop, 0, 1);
            // Keeps the delegate reachable until after StopTimer, so it cannot be collected while
            // the timer can still call it.
            GC.KeepAlive(proc);

            // The sleepers live only inside this delegate, so no local of the test method keeps
            // them reachable when GC.Collect runs below.
            new Action(() =>
            {
                using (MMSleeper sleeper = new MMSleeper())
                {
                    Stopwatch sw = Stopwatch.StartNew();
                    sleeper.sleep(50);
                    // sleep(50) is accepted at anywhere from 40 ms to 2 s.
                    Assert.InRange(sw.ElapsedMilliseconds, 40, 2000);
                }

                // a sleep after Dispose returns at once: no timer is left to wake it
                MMSleeper disposed = new MMSleeper();
                disposed.Dispose();
                // A background thread cannot keep the process alive if the sleep never returns;
                // Join gives it two seconds.
                Thread late = new Thread(() => disposed.sleep(10)) { IsBackground = true };
                late.Start();
                Assert.True(late.Join(2000));
            })();
            // the disposed sleeper's timer must be stopped: once it is collected, its callback is gone
            GC.Collect();
            GC.WaitForPendingFinalizers();
            // The pause gives a timer that was left running time to fire after its sleeper was
            // collected.
            Thread.Sleep(20);
        }
    }
}
