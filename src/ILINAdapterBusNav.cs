/*
 * Declares a LIN adapter contract: query or leave the online state, and report the serial, baud
 * rate, controller index and adapter type in use. It also reads target time, counts received
 * frames and errors, and receives frames either by polling linRx or by monitoring into an
 * IBusFrameRingBuffer.
 */
using System;
using System.Runtime.InteropServices;

namespace CmnDSValueAccessCore
{
    public interface ILINAdapterBusNav
    {
        [return: MarshalAs(UnmanagedType.U1)]
        bool isOnline();
        void goOffline();

        UInt32 getUsedHwSerialNumber();
        UInt32 getUsedBaudrate();
        UInt32 getUsedControllerIndex();
        string getUsedAdapterTypeName();
        [return: MarshalAs(UnmanagedType.U1)]
        bool flushReceiveQueue();

        Int64 getTargetTimeTicks();
        double getTargetTime();


        UInt32 NumRxErrors();
        UInt32 NumRx();

        /// <summary>
        /// numFrames is passed by ref, so the call can read it and write a count back alongside the
        /// returned array.
        /// </summary>
        ILinFrame[] linRx(ref UInt32 numFrames);

        /// <summary>
        /// timerResolutionMS is given in milliseconds, the same unit that
        /// supportedMinTimerResolutionMS returns.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        bool startMonitoring(IBusFrameRingBuffer rb, int timerResolutionMS);
        [return: MarshalAs(UnmanagedType.U1)]
        bool stopMonitoring();
        int supportedMinTimerResolutionMS();
    }
}
