/*
 * Wraps a native FlexRay adapter reached through the pointer m_ad and reads its online flag,
 * counters and names directly from the native struct. Monitoring runs on a background thread:
 * startMonitoring stores the ring buffer and sets m_MonitorThreadOn, thread_func polls flxRx at a
 * fixed period and enqueues each frame until the flag clears, and stopMonitoring clears the flag
 * and waits for the thread. goOffline and Dispose stop monitoring before destructing the native
 * adapter, so the thread is no longer polling when it is torn down. Channel enums are converted
 * both ways between the public and native channel types.
 */
using System;
using System.Linq;
using System.Runtime.ExceptionServices;

namespace CmnDSValueAccessCore
{
    /// <summary>
    /// FlexRay adapter implementation.
    /// </summary>
    public unsafe partial class FLXAdapterBusNav : IFLXAdapterBusNav, IDisposable
    {
        #region members & structs

        #region FlexRay adapter data struct ------------------------------------------------------
        /// <summary>
        /// Native adapter state; most accessors return 0, false or an empty string while it is
        /// null.
        /// </summary>
        private DSCFLXAdapter* m_ad; //void*
        #endregion

        #region Monitoring thread
        /// <summary>
        /// Shared between the caller's thread and the monitor thread: startMonitoring sets it, and
        /// either stopMonitoring or the monitor thread itself on an error clears it, which ends the
        /// polling loop.
        /// </summary>
        private bool m_MonitorThreadOn;
        /// <summary>
        /// Polling period in milliseconds, never below supportedMinTimerResolutionMS once
        /// startMonitoring has set it.
        /// </summary>
        private int monitorTimerResolutionMS;
        private System.Threading.Thread m_MonitorThread;
        IBusFrameRingBuffer m_monitorBuffer;
        private CPrecisionTimer timer;
        #endregion

        #region Common task stuff
        private Object m_myLock = new Object();
        private IFlxFrame[] frameArray;

        #endregion

        #endregion

        #region Casting of FLX channels
        /// <summary>
        /// Cast a FlxChannelType enum to according DSEFlexRayChannel.
        /// </summary>
        /// <param name="channelType">The to be converted FlxChannelType.</param>
        /// <returns>Returns the converted DSEFlexRayChannel.</returns>
        private static DSEFlexRayChannel toDSEFlexRayChannel(FlxChannelType channelType)
        {
            // Maps A, B and both one-to-one; any other value becomes the native NONE channel.
            switch (channelType)
            {
                case FlxChannelType.DS_FLX_CHANNEL_A:
                    return DSEFlexRayChannel.DS_FLEXRAY_CHANNEL_A;
                case FlxChannelType.DS_FLX_CHANNEL_B:
                    return DSEFlexRayChannel.DS_FLEXRAY_CHANNEL_B;
                case FlxChannelType.DS_FLX_CHANNEL_BOTH:
                    return DSEFlexRayChannel.DS_FLEXRAY_CHANNEL_AB;
                default:
                    return DSEFlexRayChannel.DS_FLEXRAY_CHANNEL_NONE;
            }
        }

        /// <summary>
        /// Cast a DSEFlexRayChannel enum to according FlxChannelType.
        /// </summary>
        /// <param name="channelType">The to be converted DSEFlexRayChannel.</param>
        /// <returns>Returns the converted FlxChannelType.</returns>
        private static FlxChannelType fromDSEFlexRayChannel(DSEFlexRayChannel channelType)
        {
            // Inverse of toDSEFlexRayChannel: native AB becomes DS_FLX_CHANNEL_BOTH, and anything
            // unlisted becomes NONE.
            switch (channelType)
            {
                case DSEFlexRayChannel.DS_FLEXRAY_CHANNEL_A:
                    return FlxChannelType.DS_FLX_CHANNEL_A;
                case DSEFlexRayChannel.DS_FLEXRAY_CHANNEL_B:
                    return FlxChannelType.DS_FLX_CHANNEL_B;
                case DSEFlexRayChannel.DS_FLEXRAY_CHANNEL_AB:
                    return FlxChannelType.DS_FLX_CHANNEL_BOTH;
                default:
                    return FlxChannelType.DS_FLX_CHANNEL_NONE;
            }
        }
        #endregion

        #region provider methods
        public void Dispose()
        {
            // Releases the native adapter now and tells the runtime to skip finalization for this
            // object, since that work is already done.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public virtual bool isOnline()
        {
            // Only a flag value of exactly 1 counts as online, whereas the monitor thread stops
            // only on 0.
            if (m_ad == null) return false;
            else return m_ad->m_SystemIsOnline == 1;
        }

        public virtual void goOffline()
        {
            if (m_ad != null)
            {
                // Stops the monitor thread before destructing, so the polling loop has exited
                // before the native adapter is torn down.
                stopMonitoring();
                Module1.DestructDSCFLXAdapter(m_ad);
            }
        }
        /// <summary>
        /// Access to usedAdapterTypeName.
        /// </summary>
        public virtual string getUsedAdapterTypeName()
        {
            DSCStringMarshalingHelper namesMarshal = new DSCStringMarshalingHelper();
            // Converts the native name characters to a new managed string on each call.
            return namesMarshal.charToString(m_ad->m_SignedAdapterTypeName);
        }
        /// <summary>
        /// Access to usedHwSerialNumber.
        /// </summary>
        public virtual string getUsedHwSerialNumber()
        {
            if (m_ad != null)
            {
                DSCStringMarshalingHelper namesMarshal = new DSCStringMarshalingHelper();
                return namesMarshal.charToString(m_ad->m_AdapterSerialNumber);
            }
            else
            {
                return "";
            }
        }
        /// <summary>
        /// Access to usedControllerIndex.
        /// </summary>
        public virtual uint getUsedControllerIndex()
        {
            if (m_ad != null)
            {
                return m_ad->m_UsedControllerIndex;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Internal adaption for DSC's NumRxErrors()
        /// </summary>
        /// <returns>Number of received errors.</returns>
        public virtual uint NumRxErrors()
        {
            if (m_ad == null)
            {
                return 0;
            }
            return m_ad->m_NoOfRxErrors;
        }

        /// <summary>
        /// Internal adaption for DSC's NumRx()
        /// </summary>
        /// <returns>Number of received bus frames.</returns>
        public virtual uint NumRx()
        {
            if (m_ad == null)
            {
                return 0;
            }
            return m_ad->m_NoOfRx;
        }

        /// <summary>
        /// Get the precision timer value.
        /// </summary>
        /// <returns>Returns the ticks.</returns>
        public virtual long getTargetTimeTicks()
        {
            // Target time is read from the managed precision timer rather than from the native
            // adapter; getTargetTime converts the same kind of reading to seconds.
            return timer.NowHighResTicks();
        }
        /// <summary>
        /// Get the target time in seconds.
        /// </summary>
        public virtual double getTargetTime()
        {
            return timer.TicksToSeconds(timer.NowHighResTicks());
        }

        public virtual bool startMonitoring(IBusFrameRingBuffer rb, int timerResolutionMS)
        {
            // Refuses a second start while a thread runs and refuses to start on an offline
            // adapter; both cases return false and leave the previous buffer and period unchanged.
            if (m_MonitorThreadOn)
                return false; //The monitoring thread is already active.

            if (!isOnline())
                return false; //Do not start a monitoring thread if the adapter is not online.

            //Prepare the sleeper thred to wait not shorter than 1 ms.
            if (timerResolutionMS > supportedMinTimerResolutionMS())
                monitorTimerResolutionMS = timerResolutionMS;
            else
                monitorTimerResolutionMS = supportedMinTimerResolutionMS();

            // The period chosen just above is clamped to at least 1 ms: a request of 0 or 1 gives
            // 1, and a request of 5 keeps 5. The buffer and flag are set before Start so the loop
            // sees them on its first pass.
            m_monitorBuffer = rb;
            m_MonitorThreadOn = true;
            m_MonitorThread = new System.Threading.Thread(
                new System.Threading.ParameterizedThreadStart(thread_func));
            // thread_func does nothing unless the current thread is named Monitor, so this name is
            // required; the instance is passed as the start argument because thread_func is
            // static.
            m_MonitorThread.Name = "Monitor";
            // Requests a single-threaded apartment before Start, since the apartment can only be
            // set before the thread runs.
            m_MonitorThread.TrySetApartmentState(System.Threading.ApartmentState.STA);
            m_MonitorThread.Start(this);
            return true;
        }

        public virtual bool stopMonitoring()
        {
            // Clears the flag and waits up to 10 s for the loop to notice it. Returns whether the
            // thread ended in time, or false if no monitor was running, including after the thread
            // stopped itself on an error.
            if (m_MonitorThreadOn)
            {
                m_MonitorThreadOn = false;
                return m_MonitorThread.Join(10000);
            }
            return false;
        }

        /// <summary>
        /// Get the minimal timer resolution supported.
        /// </summary>
        public virtual int supportedMinTimerResolutionMS()
        {
            return 1;
        }
        #endregion provider methods

        #region private members()

        private static void thread_func(Object obj)
        {
            MMSleeper mmSleeper = new MMSleeper();
            FLXAdapterBusNav thisInstance = (FLXAdapterBusNav)obj;
            IFlxFrame rcvframe = new DSCFlxFrame(254);

            bool isMonitor = (System.Threading.Thread.CurrentThread.Name == "Monitor");

            if (isMonitor)
            {
                try
                {
                    double reftime = thisInstance.getTargetTime();
                    double timerPeriod = thisInstance.monitorTimerResolutionMS / 1000.0;
                    double lasttimeDiff = 0.0;
                    double timenow = reftime + timerPeriod;
                    uint BusCounter = 0;
                    double timeshouldbe = BusCounter * timerPeriod;
                    int sleeptime = 0;
                    while (thisInstance.m_MonitorThreadOn)
                    {
                        double targettimenow = thisInstance.getTargetTime();
                        // Reads the native online flag directly on each pass; a 0 ends monitoring
                        // through the catch below.
                        byte fportstatus = thisInstance.m_ad->m_SystemIsOnline;
                        if (fportstatus == 0)
                        {
                            throw new Exception("FLX Adapter is not online.");
                        }
                        uint receivedcount = 0;
                        uint rcv = 0;
                        IFlxFrame[] receivedframes = thisInstance.flxRx(ref rcv);
                        for (uint i = 0; i < rcv; i++)
                        { //Copy the frames one after one to the consumers buffer.
                            IFlxFrame frame = receivedframes[i];
                            // A refused enqueue ends monitoring through the same path, and the
                            // frames after it in this batch are not enqueued.
                            if (!thisInstance.m_monitorBuffer.EnqueueBusFrame(frame))
                                throw new Exception(
                                    "Enqueue bus frame failed.");
                            receivedcount++;
                        }

                        lasttimeDiff = thisInstance.getTargetTime() - reftime;
                        BusCounter += 1;
                        // Each wake-up targets reftime plus BusCounter periods, so delays do not
                        // accumulate: with a 5 ms period, the tenth pass aims at reftime + 0.050
                        // s. If a pass overruns its slot, sleeptime is zero or negative and the
                        // next poll starts at once; the int cast truncates, so 4.8 ms of slack
                        // sleeps 4 ms.
                        timeshouldbe = BusCounter * timerPeriod;
                        timenow = timeshouldbe + reftime;
                        sleeptime = (int)((timenow - thisInstance.getTargetTime()) * 1000.0);
                        if (sleeptime > 0)
                        {
                            mmSleeper.sleep((uint)sleeptime);
                        }
                    }
                    return;
                }
                catch (Exception ex)
                {
                    // Any exception in the loop, including from flxRx or the timer, is reported as
                    // a diagnostic and clears the flag, so a later stopMonitoring returns false
                    // without waiting on this thread.
                    DiagnosticOutput.DiagnosticMessage("FLXAdapterBusNav", "MONITOR thread_func exception: " + ex.Message, 0);
                    thisInstance.m_MonitorThreadOn = false;
                }
            }
        }
        #endregion private members()

        #region Destruction

        private void releaseAdapter()
        {
            // Destructs and deletes the native adapter and nulls m_ad, so later accessor calls see
            // no adapter.
            if (null != m_ad)
            {
                Module1.DestructDSCFLXAdapter(m_ad);
                if (null != m_ad)
                {
                    Module1.DestructDSCFLXAdapter(m_ad);
                    Module1.delete(m_ad);
                    m_ad = null;
                }
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            // The disposing path, taken from Dispose(), stops monitoring before touching the
            // native adapter; the other path only releases the adapter through releaseAdapter.
            if (disposing)
            {
                stopMonitoring();
                if (null != m_ad)
                { 
                    Module1.DestructDSCFLXAdapter(m_ad);
                    if (null != m_ad)
                    {
                        Module1.DestructDSCFLXAdapter(m_ad);
                        Module1.delete(m_ad);
                        m_ad = null;
                    }
                }
            }
            else
            {
                releaseAdapter();
            }
        }
        
        #endregion
    }
}
