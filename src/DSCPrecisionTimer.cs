/*
 * Gives wall-clock time in DateTime ticks at Stopwatch resolution. It converts Stopwatch
 * timestamps to 100 ns ticks and adds an offset measured once against DateTime.Now. The conversion
 * factors, the low-resolution switch and the offsets are static. The first constructor call sets
 * them, and every instance shares them. Without a usable high-resolution counter, query falls back
 * to DateTime.Now, so the offset is about zero.
 */
namespace CmnDSValueAccessCore
{
    using System;
    using System.Diagnostics;

    public partial class CPrecisionTimer
    {
        public CPrecisionTimer()
        {
            if (!isInit)
            {
                // Stopwatch ticks per DateTime tick (f1) and the correction for the remainder (f2)
                f1 = Stopwatch.Frequency / TimeSpan.TicksPerSecond;
                // For example, a 10 MHz counter gives f1 = 1 and rest 0, so no correction is
                // needed. A 3,579,545 Hz counter gives f1 = 0.
                long rest = Stopwatch.Frequency - (f1 * TimeSpan.TicksPerSecond);
                if (0L != rest)
                {
                    f2 = (f1 * Stopwatch.Frequency) / (1000L * rest);
                }
                // f1 is 0 whenever the counter runs slower than 10 MHz, so such counters are
                // treated as low resolution.
                isLowRes = (!Stopwatch.IsHighResolution) || (0L == f1);
                this.NowLowResTicks(); // the first DateTime.Now of a process loads the time zone: warm the clock up first
                // Offset = DateTime.Now ticks minus the converted counter value, so query() +
                // offsetTicks follows the wall clock. It is measured once, so later changes to the
                // system clock are not picked up.
                offsetTicks = calcOffsetTicks();
                offsetSec = calcOffsetSeconds();
                isInit = true;
            }
        }

        public DateTime TicksToDateTime(long ticks)
        {
            return new DateTime(ticks);
        }

        public double TicksToSeconds(long ticks)
        {
            TimeSpan span = new TimeSpan(ticks);
            return span.TotalSeconds;
        }

        public long SecondsToTicks(double seconds)
        {
            TimeSpan span = TimeSpan.FromSeconds(seconds);
            return span.Ticks;
        }

        public long NowHighResTicks()
        {
            return query() + offsetTicks;
        }

        public double NowHighResSeconds()
        {
            return new TimeSpan(query() + offsetTicks).TotalSeconds;
        }

        public long NowLowResTicks()
        {
            DateTime now = DateTime.Now;
            return now.Ticks;
        }

        public double NowLowResSeconds()
        {
            DateTime now = DateTime.Now;
            TimeSpan span = new TimeSpan(now.Ticks);
            return span.TotalSeconds;
        }

        public string toString()
        {
            // OffsetDiff shows how far DateTime.Now has drifted from the counter-based time since
            // the offset was taken.
            return ("" + "PreciseTime : { \n" + "     OffsetStart   = " + offsetSec + " [sec] \n" + "     OffsetDiff    = " + (this.NowLowResSeconds() - new TimeSpan(query()).TotalSeconds - offsetSec) + " [sec] \n" + "}");
        }

        private double calcOffsetSeconds()
        {
            return (this.NowLowResSeconds() - new TimeSpan(query()).TotalSeconds);
        }

        private long calcOffsetTicks()
        {
            return (this.NowLowResTicks() - query());
        }

        /// <summary>
        /// Returns counter time converted to 100 ns ticks. In low-resolution mode it returns
        /// DateTime.Now ticks instead.
        /// </summary>
        private long query()
        {
            if (isLowRes)
            {
                return this.NowLowResTicks();
            }
            return PerfCounterTick2DateTimeTick(Stopwatch.GetTimestamp());
        }

        /// <summary>
        /// Returns -1 when no conversion factor exists. query does not call it in that case.
        /// </summary>
        private long PerfCounterTick2DateTimeTick(long swTick)
        {
            if ((f1 != 0L) && !isLowRes)
            {
                long dateTimeTick = swTick / f1;
                if (f2 != 0L)
                {
                    // The correction subtracts swTick / f2 / 1000 ticks from the f1-based result.
                    dateTimeTick -= (swTick / f2) / 1000L;
                }
                return dateTimeTick;
            }
            return -1L;
        }

        /// <summary>
        /// Static state is shared by every instance and written only while isInit is false.
        /// </summary>
        private static long f1 = 0L;
        private static long f2 = 0L;
        private static bool isInit = false;
        private static bool isLowRes = false;
        private static double offsetSec = 0.0;
        private static long offsetTicks = 0L;
    }
}
