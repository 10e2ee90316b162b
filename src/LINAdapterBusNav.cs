/*
 * Drives a LIN adapter held in unmanaged memory and runs one background loop that copies received
 * frames into a ring buffer on a fixed timer grid. startMonitoring checks that the adapter is
 * online, clamps the timer period and starts a thread on the static thread_func; stopMonitoring
 * clears the run flag and joins that thread. The caller and the thread share the adapter pointer,
 * the run flag and the monitor buffer, and Dispose stops the loop before the adapter memory is
 * freed.
 */
#define DEBUG
using System;
using System.Threading;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace CmnDSValueAccessCore
{
    unsafe public partial class LINAdapterBusNav : ILINAdapterBusNav, IDisposable
    {
        /// <summary>
        /// Null when the constructor's init call returned null; the null-checked members then
        /// report offline and zero counts, and startMonitoring refuses to start.
        /// </summary>
        private DSCLINAdapter* m_ad = null;

        /// <summary>
        /// Polled by the monitor loop at each tick; stopMonitoring clears it, and the loop's error
        /// path clears it too.
        /// </summary>
        private bool m_MonitorThreadOn = false;
        private int monitorTimerResolutionMS = 0;
        private Thread m_MonitorThread = null;
        private IBusFrameRingBuffer m_monitorBuffer = null;

        private CPrecisionTimer timer = new CPrecisionTimer();
        private object m_myLock = null;

        /// <summary>
        /// One preallocated frame object per adapter frame slot, filled by the constructor.
        /// </summary>
        private ILinFrame[] frameArray = new ILinFrame[DSCLINAdapter.MaxFrames];
        
        public LINAdapterBusNav(uint ulHwSerialNumber, uint ulControllerIndex, uint ulBaudrate, int linProtocolMajorVers, int linProtocolMinorVers)
        {
            // Linif_name_init returns the adapter to use; when it throws or returns null, the
            // finally block frees the unmanaged block, and a null result leaves m_ad null.
            DSCLINAdapter* ad = (DSCLINAdapter*)Marshal.AllocHGlobal(sizeof(DSCLINAdapter));
            DSCLINAdapter* initialized = null;
            bool constructed = false;
            try
            {
                if (ad != null)
                {
                    initialized = ad->Linif_name_init(ulHwSerialNumber, ulControllerIndex, ulBaudrate, linProtocolMajorVers, linProtocolMinorVers);
                }
                constructed = true;
            }
            finally
            {
                if (!constructed || null == initialized)
                {
                    Marshal.FreeHGlobal((IntPtr)ad);
                }
            }
            m_ad = initialized;

            m_MonitorThreadOn = false;
            m_myLock = new object();

            for (int i = 0; i < frameArray.Length; i++)
            {
                frameArray[i] = new DSCLinFrame(8);
            }
        }

        /// <summary>
        /// Used on the finalizer path; it switches the adapter offline before freeing its block.
        /// </summary>
        private void releaseAdapterOnFinalize()
        {
            if (m_ad != null)
            {
                m_ad->onlineState(false);
                if (m_ad != null)
                {
                    m_ad->onlineState(false);
                    Marshal.FreeHGlobal((IntPtr)m_ad);
                }
            }
        }

        private void releaseAdapter()
        {
            if (m_ad != null)
            {
                m_ad->onlineState(false);
                if (m_ad != null)
                {
                    m_ad->onlineState(false);
                    Marshal.FreeHGlobal((IntPtr)m_ad);
                }
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        virtual public bool isOnline()
        {
            if (m_ad != null)
            {
                return m_ad->isOnline();
            }
            return false;
        }

        virtual public void goOffline()
        {
            // Monitoring is stopped before the adapter goes offline so the loop does not trip its
            // offline check and log an error; with no adapter, nothing happens.
            if (null != this.m_ad)
            {
                this.stopMonitoring();
                m_ad->onlineState(false);
            }
        }

        virtual public string getUsedAdapterTypeName()
        {
            return (new DSCStringMarshalingHelper()).charToString((sbyte*)(m_ad));
        }

        virtual public uint getUsedHwSerialNumber()
        {
            if (m_ad != null)
            {
                return m_ad->m_hwSerialNumber;
            }
            return 0;
        }

        virtual public uint getUsedBaudrate()
        {
            if (m_ad != null)
            {
                return m_ad->m_baudrate;
            }
            return 0;
        }

        virtual public uint getUsedControllerIndex()
        {
            if (m_ad != null)
            {
                return m_ad->m_controllerIndex;
            }
            return 0;
        }

        unsafe virtual public uint NumRxErrors()
        {
            if (m_ad != null)
            {
                return m_ad->m_numRxErrors;
            }
            return 0;
        }

        unsafe virtual public uint NumRx()
        {
            if (m_ad != null)
            {
                return m_ad->m_numRx;
            }
            return 0;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        virtual unsafe public bool flushReceiveQueue()
        {
            if (m_ad != null)
            {
                if (m_ad->isOnline())
                {
                    // True only when an adapter exists, is online and its flush call returns 0.
                    return 0 == m_ad->DSLIN_FlushReceiveQueue();
                }
            }
            return false;
        }

        virtual unsafe public long getTargetTimeTicks()
        {
            return this.timer.NowHighResTicks();
        }

        virtual public double getTargetTime()
        {
            return this.timer.TicksToSeconds(this.timer.NowHighResTicks());
        }

        [return: MarshalAs(UnmanagedType.U1)]
        virtual unsafe public bool startMonitoring(IBusFrameRingBuffer rb, int timerResolutionMS)
        {
            // Checks run in this order: a monitor already running, then an offline adapter; either
            // one returns false before anything is stored.
            if (m_MonitorThreadOn)
            {//don't fire the same thread twice
                return false;
            }

            if (!this.isOnline())
            {//checks if offline
                return false;
            }

            // Periods at or below supportedMinTimerResolutionMS are raised to it: a request of 0
            // becomes 1 ms, while 5 stays 5 ms.
            if (timerResolutionMS > supportedMinTimerResolutionMS())
            {
                monitorTimerResolutionMS = timerResolutionMS;
            }
            else
            {
                monitorTimerResolutionMS = supportedMinTimerResolutionMS();
            }

            m_monitorBuffer = rb;

            m_MonitorThreadOn = true;
            // thread_func is static and gets this object as its start argument; it runs its loop
            // only for a thread named "Monitor".
            m_MonitorThread = new Thread(thread_func);
            m_MonitorThread.Name = "Monitor";
            m_MonitorThread.TrySetApartmentState(ApartmentState.STA);
            m_MonitorThread.Start(this);

            return true;
        }

        /// Stops this object's monitor thread.
        /// \return true if monitor thread has been active before and was able to terminate within timeout; else false.
        [return: MarshalAs(UnmanagedType.U1)]
        virtual public bool stopMonitoring()
        {
            // Clearing the flag first lets the loop leave at its next check; Join returns false if
            // the loop is still running after 10 s, and a loop that already stopped itself after
            // an error also yields false here.
            if (m_MonitorThreadOn)
            {
                m_MonitorThreadOn = false;
                return m_MonitorThread.Join(10000/* timeout msec */);
            }
            return false;
        }

        virtual public int supportedMinTimerResolutionMS()
        {
            return 1; // because we want to stay with full accuracy.
        }

        private static unsafe void thread_func(Object obj)
        {
            LINAdapterBusNav me = (LINAdapterBusNav)obj;
            uint msg_counter = 0;
            ILinFrame linFrame = new DSCLinFrame(8);
            MMSleeper sleeper = new MMSleeper();
            // The loop body runs only when the thread name is "Monitor"; any other name returns at
            // once.
            bool isMonitor = ("Monitor" == Thread.CurrentThread.Name);

            if (isMonitor)
            {
                try
                {
                    // Timer reading at loop start; wake times are offsets from it.
                    double timeOffset = me.getTargetTime();
                    double timerPeriod = 0;

                    if (isMonitor)
                    {
                        timerPeriod = me.monitorTimerResolutionMS / 1000.0;
                    }

                    double next_wake_time = (timerPeriod + timeOffset);

                    msg_counter = 0;
                    double rt1 = 0;
                    int timerFireTime = 0;

                    // Furthermore let the monitor loop run as long as monitor flag is not set to false.
                    while (me.m_MonitorThreadOn)
                    {
                        // An adapter that goes offline throws, and the catch below turns that into
                        // a logged message and a cleared run flag.
                        if (!me.m_ad->isOnline())
                        {
                            throw new Exception("LIN Adapter is not online.");
                        }

                        if (isMonitor)
                        {//monitor thread writes, buffer gets occasionally read from outside
                         // rx and save received objects							
                            uint rxcounter = 0;

                            uint ulReceived_items = 0;
                            // Frames received since the last tick are appended to the monitor
                            // buffer in order; a rejected enqueue throws and ends the loop the
                            // same way.
                            ILinFrame[] framesRx = me.linRx(ref ulReceived_items);

                            for (uint idx = 0; idx < ulReceived_items; idx++)
                            {
                                linFrame = framesRx[idx];

                                if (!me.m_monitorBuffer.EnqueueBusFrame(linFrame))
                                {
                                    throw new System.Exception("Enqueue bus frame failed.");
                                }
                                else
                                {
                                    rxcounter++;
                                }
                            }
                        }

                        rt1 = me.getTargetTime() - timeOffset;
                        msg_counter++;

                        // Wake times lie on a grid from timeOffset, so delays do not add up: with
                        // a 10 ms period, timeOffset 50.0 s and msg_counter 4 the target is 50.04
                        // s, and a reading of 50.032 s gives a sleep of about 8 ms; a late tick
                        // gets zero or less and runs again at once.
                        next_wake_time = msg_counter * timerPeriod + timeOffset;

                        timerFireTime = (int)((next_wake_time - me.getTargetTime()) * 1000.0);
                        if (timerFireTime > 0)
                        {
                            sleeper.sleep((uint)(timerFireTime));
                        }
                    }
                }
                catch (Exception e)
                {
                    DiagnosticOutput.DiagnosticMessage("LINAdapterBusNav", "MONITOR " + "thread_func exception: " + e.Message, 0);
                    me.m_MonitorThreadOn = false;
                }
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)]  bool disposing)
        {
            // With disposing true, the loop is stopped before the adapter is switched offline and
            // freed, because the loop reads m_ad at each tick; the finalizer path only frees the
            // adapter.
            if (disposing)
            {
                this.stopMonitoring();
                if (m_ad != null)
                {
                    m_ad->onlineState(false);
                    if (m_ad != null)
                    {
                        m_ad->onlineState(false);
                        Marshal.FreeHGlobal((IntPtr)m_ad);
                        m_ad = null;
                    }
                }
            }
            else
            {
                releaseAdapterOnFinalize();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        ~LINAdapterBusNav()
        {
            Dispose(false);
        }
    }

    // end of class

}
