/*
 * MMSleeper blocks a thread for a given number of ticks of a periodic 1 ms Windows multimedia
 * timer from winmm. reset starts the timer. sleep stores a tick count and waits on m_mySleepLock.
 * The timer callback counts down under m_myLock and pulses the waiting thread when the count is
 * used up. kill stops the timer and wakes any sleeper, and both Dispose and the finalizer call it.
 * MMTimer is a thin wrapper that starts and stops a periodic winmm timer with a callback supplied
 * by the caller.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Threading;

namespace CmnDSValueAccessCore
{
    public class MMSleeper : IDisposable
    {
        [DllImport("winmm.dll")]
        private static extern uint timeBeginPeriod(uint uPeriod);
        [DllImport("winmm.dll")]
        private static extern uint timeEndPeriod(uint uPeriod);
        [DllImport("winmm.dll")]
        private static extern uint timeKillEvent(uint uTimerID);
        [DllImport("winmm.dll")]
        private static extern uint timeSetEvent(uint uDelay, uint uResolution, [MarshalAs(UnmanagedType.FunctionPtr)] MMTimerProc lpTimeProc, uint dwUser, int fuEvent);

        public MMSleeper()
        {
            this.m_myLock = new object();
            this.m_mySleepLock = new object();
            // The delegate is kept in a field so it stays reachable while the native timer holds
            // its function pointer. A collected delegate would be called after it was freed.
            this.m_SleepProc = new MMTimerProc(this.MMSleepProc);
            this.m_bTimerActive = false;
            // The timer starts at construction, so a new instance is ready for sleep at once.
            this.reset();
        }

        ~MMSleeper()
        {
            this.Dispose(false);
        }

        /// <summary>
        /// Monitor is reentrant, so reset can call kill while it already holds m_myLock.
        /// </summary>
        public void kill()
        {
            Monitor.Enter(this.m_myLock);
            this.StopTimer();
            if (this.m_bSleepActive)
            {
                Monitor.Enter(this.m_mySleepLock);
                Monitor.Pulse(this.m_mySleepLock);
                Monitor.Exit(this.m_mySleepLock);
            }
            this.m_SleepTimerMS = 0;
            this.m_idEvent = 0;
            this.m_bTimerActive = false;
            this.m_bSleepActive = false;
            this.m_PeriodMS = 0;
            Monitor.Exit(this.m_myLock);
        }

        public void reset()
        {
            Monitor.Enter(this.m_myLock);
            // After kill, m_bTimerActive is false, so the block below always restarts the timer.
            this.kill();
            if (!this.m_bTimerActive)
            {
                this.m_PeriodMS = 1;
                timeBeginPeriod(1);
                // fuEvent 1 is TIME_PERIODIC, so the callback fires every 1 ms until
                // timeKillEvent.
                this.m_idEvent = timeSetEvent(1, 1, this.m_SleepProc, 0, 1);
                this.m_bTimerActive = true;
            }
            Monitor.Exit(this.m_myLock);
        }

        /// <summary>
        /// Only one thread can sleep at a time. A second caller, or a call while the timer is
        /// stopped, returns at once. For example, sleep(3) counts 3→2→1→0 over three ticks and is
        /// pulsed on the fourth, about 4 ms. sleep(0) wakes on the first tick.
        /// </summary>
        public void sleep(uint SleepTimeMS)
        {
            Monitor.Enter(this.m_myLock);
            if (!this.m_bSleepActive && this.m_bTimerActive)
            {
                this.m_SleepTimerMS = SleepTimeMS;
                this.m_bSleepActive = true;
                // m_mySleepLock is taken before m_myLock is released. The callback needs both
                // locks to pulse, so it cannot pulse before Wait has started, and no wake-up is
                // lost.
                Monitor.Enter(this.m_mySleepLock);
                Monitor.Exit(this.m_myLock);
                Monitor.Wait(this.m_mySleepLock);
                Monitor.Exit(this.m_mySleepLock);
                Monitor.Enter(this.m_myLock);
                this.m_bSleepActive = false;
                Monitor.Exit(this.m_myLock);
            }
            else
            {
                Monitor.Exit(this.m_myLock);
            }
        }

        private void releaseOnFinalize()
        {
            this.kill();
        }

        private void releaseOnDispose()
        {
        }

        private void StopTimer()
        {
            if (this.m_bTimerActive)
            {
                timeKillEvent(this.m_idEvent);
                timeEndPeriod(this.m_PeriodMS);
                this.m_PeriodMS = 0;
                this.m_bTimerActive = false;
                Thread.Sleep(5);
            }
        }

        private void SetTimer(uint PeriodMS, uint ResolutionMS, MMTimerProc proc)
        {
            if (!this.m_bTimerActive)
            {
                this.m_PeriodMS = PeriodMS;
                timeBeginPeriod(PeriodMS);
                this.m_idEvent = timeSetEvent(PeriodMS, ResolutionMS, proc, 0, 1);
                this.m_bTimerActive = true;
            }
        }

        /// <summary>
        /// Runs on the multimedia timer's thread at each tick. It keeps pulsing on every later tick
        /// until the sleeper clears m_bSleepActive.
        /// </summary>
        private void MMSleepProc(uint timerid, uint msg, IntPtr user, uint dw1, uint dw2)
        {
            Monitor.Enter(this.m_myLock);
            if (this.m_SleepTimerMS > 0)
            {
                this.m_SleepTimerMS--;
            }
            else if (this.m_bSleepActive)
            {
                Monitor.Enter(this.m_mySleepLock);
                Monitor.Pulse(this.m_mySleepLock);
                Monitor.Exit(this.m_mySleepLock);
            }
            Monitor.Exit(this.m_myLock);
        }

        /// <summary>
        /// Both the dispose and the finalizer paths call kill, so an instance that is never
        /// disposed still stops its timer when it is collected.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            this.kill();
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        private uint m_PeriodMS;
        private uint m_idEvent;
        private bool m_bTimerActive;
        private bool m_bSleepActive;
        private object m_myLock;
        private object m_mySleepLock;
        private uint m_SleepTimerMS;
        private MMTimerProc m_SleepProc;

        private delegate void MMTimerProc(uint timerid, uint msg, IntPtr user, uint dw1, uint dw2);
    }
}

/// <summary>
/// SetTimer keeps no reference to proc. The caller must keep that delegate alive until StopTimer
/// has run.
/// </summary>
public class MMTimer
{
    public MMTimer()
    {
        this.m_idEvent = 0;
        this.m_bTimerActive = false;
        this.m_PeriodMS = 0;
    }

    private void releaseOnFinalize()
    {
        this.StopTimer();
    }

    /// <summary>
    /// Stops the timer only when disposing is false. With true it does nothing, and StopTimer is
    /// the call that ends the timer.
    /// </summary>
    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        if (!disposing)
        {
            this.StopTimer();
        }
    }

    [DllImport("winmm.dll")]
    protected static extern uint timeBeginPeriod(uint uPeriod);
    [DllImport("winmm.dll")]
    protected static extern uint timeEndPeriod(uint uPeriod);
    [DllImport("winmm.dll")]
    protected static extern uint timeKillEvent(uint uTimerID);
    [DllImport("winmm.dll")]
    protected static extern uint timeSetEvent(uint uDelay, uint uResolution, [MarshalAs(UnmanagedType.FunctionPtr)] MMTimerProc lpTimeProc, uint dwUser, int fuEvent);

    public void StopTimer()
    {
        if (this.m_bTimerActive)
        {
            timeKillEvent(this.m_idEvent);
            timeEndPeriod(this.m_PeriodMS);
            this.m_PeriodMS = 0;
            this.m_bTimerActive = false;
        }
    }

    /// <summary>
    /// Ignored while a timer is running. PeriodMS is saved so that StopTimer passes the same value
    /// to timeEndPeriod that was given to timeBeginPeriod.
    /// </summary>
    public void SetTimer(uint PeriodMS, uint ResolutionMS, MMTimerProc proc)
    {
        if (!this.m_bTimerActive)
        {
            this.m_PeriodMS = PeriodMS;
            timeBeginPeriod(PeriodMS);
            this.m_idEvent = timeSetEvent(PeriodMS, ResolutionMS, proc, 0, 1);
            this.m_bTimerActive = true;
        }
    }

    private uint m_PeriodMS;
    private uint m_idEvent;
    private bool m_bTimerActive;

    public delegate void MMTimerProc(uint timerid, uint msg, IntPtr user, uint dw1, uint dw2);
}
