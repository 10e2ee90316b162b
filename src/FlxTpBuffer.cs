/*
 * Reassembles a message sent as numbered raw transport frames. Each accepted frame's two-byte
 * header is checked, its payload is appended to one shared byte list, and the next of sixteen
 * preallocated frame slots is filled from that list. Read and write positions track how far the
 * slots have consumed the appended bytes. Reset must run between messages, because the packet
 * count, sequence number and slot index carry over from call to call.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CmnDSValueAccessCore
{
    public class FlxTpBuffer : IFlxTpBuffer
    {
        public FlxTpBuffer()
        {
            this.m_tpByteBuffer = new List<byte>(4320);

            // Sixteen slots are the most EnqueueTPRawFrame can fill between Resets, since each
            // call takes the slot indexed by counter.
            this.m_tpFrames = new List<IFlxTpFrame>(16);
            for (uint i = 0; i < 16; i++)
            {
                this.m_tpFrames.Add(new FlxTpFrame());
            }

            this.Reset();
        }

        public virtual void Reset()
        {
            this.m_tpByteBuffer.Clear();
            this.counter = 0;
            this.readPos = 0;
            this.writePos = 0;
            this.curPacket = 0;
            // -1 means no packet count has been announced yet, so IsComplete stays false until a
            // header sets it.
            this.packets = -1;
        }

        /// <summary>
        /// Test of CmnFlxDataAccess/FlxTPFrame
        /// </summary>
        public static void SelfTest()
        {
            // protocol frame
            List<byte> bytes = new List<byte> {
                18, 51, 4, 4, 253, 184, 30, 133, 235,81,56, 38, 64,106, 1,133, 27,252, 1, 2, 3, 4, 5, 6,7,8,9,10,
                4, 4, 253, 184, 30, 133, 235,81,56, 38,64,106, 1,133, 27,252, 1, 2, 3, 4, 5, 6,7,8,9,10,
                4, 4, 253, 184, 30, 133, 235,81,56, 38, 64,106, 1,133, 27,252, 1, 2, 3, 4, 5, 6,7,8,9,10,
                4, 4, 253, 184, 30, 133, 235,81,56, 38, 64,106, 1,133, 27,252, 1, 2, 3, 4, 5, 6,7,8
            };

            // data frame
            List<byte> bytes2 = new List<byte> { 34, 1, 9, 10 };

            // Feeds two frames through a fresh buffer; the return values are not checked.
            IFlxTpBuffer tpb = new FlxTpBuffer();
            tpb.EnqueueTPRawFrame(0.0, bytes);
            tpb.EnqueueTPRawFrame(0.1, bytes2);
        }

        public virtual bool EnqueueTPRawFrame(double dsDaqHWTime, List<byte> tpFrameBytes)
        {
            const int FLX_TP_HEADERSIZE = 2;
            byte cmByteControl;
            int decPayloadBytes = 0;

            if (tpFrameBytes.Count >= FLX_TP_HEADERSIZE)
            {
                cmByteControl = tpFrameBytes[0];

                // new tp buffer?
                if (counter == 0)
                {
                    // The low nibble is the total packet count, taken from the first frame and
                    // required to match on later ones; e.g. control byte 0x23 means packet 2 of 3.
                    packets = (cmByteControl & 0x0F);
                }
                else
                {
                    // no - validation
                    if (packets != (cmByteControl & 0x0F))
                    {
                        return false;
                    }
                }

                // The high nibble is the sequence number and must rise strictly, so repeats or
                // reordering are rejected; since curPacket starts at 0, the first packet must be
                // numbered at least 1.
                if ((cmByteControl >> 4) > curPacket) curPacket = (cmByteControl >> 4);
                else
                {
                    return false;
                }

                // The second byte counts payload in two-byte units: a value of 5 requires exactly
                // 10 bytes after the header.
                decPayloadBytes = tpFrameBytes[1];

                if ((tpFrameBytes.Count - FLX_TP_HEADERSIZE) != (decPayloadBytes << 1))
                {
                    return false;
                }
            }

            // the flx frame does not need tp header bytes
            int i = FLX_TP_HEADERSIZE;
            // A frame shorter than the header skips the checks above and copies nothing here, but
            // still takes a slot and returns true.
            if (i < tpFrameBytes.Count)
            {
                do
                {
                    this.m_tpByteBuffer.Add(tpFrameBytes[i]);
                    writePos++;
                }
                while ((++i) < tpFrameBytes.Count);
            }

            // dequeue and fill FLX structure for TP protocol frames
            IFlxTpFrame tmpFrame = m_tpFrames[counter];
            tmpFrame.Reset();
            counter++;
            while (tmpFrame.SetContents(dsDaqHWTime, packets, curPacket, decPayloadBytes, tmpFrame.PayloadBytes + readPos, m_tpByteBuffer)) ;
            // readPos advances past the bytes this slot took; e.g. readPos 0 and PayloadBytes 10
            // give 10.
            readPos = tmpFrame.PayloadBytes + readPos;

            return true;
        }


        public virtual List<IFlxTpFrame> TPFrames
        {
            get
            {
                return this.m_tpFrames;
            }
        }

        public virtual bool IsComplete
        {
            get
            {
                // Becomes true once the highest accepted sequence number equals the announced
                // count; after Reset it compares 0 with -1.
                return (curPacket == packets);
            }
        }

        public virtual int ByteCount
        {
            get
            {
                // Bytes appended but not yet taken by a frame slot.
                return (writePos - readPos);
            }
        }

        public virtual int ReadPos
        {
            get
            {
                return readPos;
            }
        }
        public virtual int WritePos
        {
            get
            {
                return writePos;
            }
        }

        private int readPos;

        private List<IFlxTpFrame> m_tpFrames;

        private List<byte> m_tpByteBuffer;

        /// <summary>
        /// Frames taken since Reset, and also the index of the next slot.
        /// </summary>
        private int counter;

        /// <summary>
        /// Total payload bytes appended since Reset.
        /// </summary>
        private int writePos;

        /// <summary>
        /// Highest sequence number accepted so far.
        /// </summary>
        private int curPacket;

        private int packets;
    }
}
