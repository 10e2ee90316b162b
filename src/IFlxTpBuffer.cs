/*
 * Declares a buffer that takes raw frame bytes with a hardware time through EnqueueTPRawFrame. It
 * exposes an IFlxTpFrame list, an IsComplete flag, a byte count and read and write positions. Each
 * IFlxTpFrame carries a time, a payload size and its own IFlxFrame list.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace CmnDSValueAccessCore
{
    public interface IFlxTpFrame
    {
        // initialization
        void Reset();

        /// <summary>
        /// SetContents takes a byte list with packets, packet, words and startPos values and
        /// returns a one-byte bool.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        bool SetContents(double _hwTime, int packets, int packet, int words, int startPos, List<byte> tpFrameBytes);

        double HWTime { get; }
        int PayloadBytes { get; }

        List<IFlxFrame> FlxFrames { get; }
    }

    public interface IFlxTpBuffer
    {
        void Reset();

        [return: MarshalAs(UnmanagedType.U1)]
        bool EnqueueTPRawFrame(double dsDaqHWTime, List<byte> tpFrameBytes);

        List<IFlxTpFrame> TPFrames { get; }
        bool IsComplete { [return: MarshalAs(UnmanagedType.U1)] get; }

        // additional data
        int ByteCount { get; }
        int ReadPos { get; }
        int WritePos { get; }
    }
}
