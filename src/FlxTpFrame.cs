namespace CmnDSValueAccessCore
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Implements a FlexRay TP frame.
    /// </summary>
    public class FlxTpFrame : IFlxTpFrame
    {
        /// <summary>
        /// Hardware time in sec.
        /// </summary>
        private double hwTime;

        /// <summary>
        /// Payload bytes of this Tp frame.
        /// </summary>
        private int payloadBytes;

        /// <summary>
        /// FlexRay frames in this Tp frame.
        /// </summary>
        private List<IFlxFrame> flxFrames;

        /// <summary>
        /// Initializes a new instance of the <see cref="FlxTpFrame"/> class.
        /// </summary>
        public FlxTpFrame()
        {
            this.flxFrames = new List<IFlxFrame>(20);
            this.Reset();
        }

        /// <summary>
        /// Resets the RAW FlexRay frame.
        /// </summary>
        public virtual void Reset()
        {
            // -1 marks that no record has been stored since the reset.
            this.hwTime = -1.0;
            this.payloadBytes = 0;
            this.flxFrames.Clear();
        }

        /// <summary>
        /// Sets the RAW FlexRay frame timestamp in seconds and data bytes.
        /// </summary>
        /// <param name="_hwTime">FlxTp frame hardware timestamp.</param>
        /// <param name="packets">The packets.</param>
        /// <param name="packet">The packet.</param>
        /// <param name="words">The words.</param>
        /// <param name="startPos">Starting position in data array.</param>
        /// <param name="tpFrameBytes">List of frame bytes.</param>
        /// <returns>Return true if successful otherwise false.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool SetContents(double _hwTime, int packets, int packet, int words, int startPos, List<byte> tpFrameBytes)
        {
            // Decodes one record at startPos, a 16-byte header followed by activeDataLen 16-bit
            // words. It returns false without storing a frame when the record is not yet complete
            // or the version bits are nonzero, and the caller loops until that happens.
            IFlxFrame flxFrame;
            int pos;
            int activeDataLen;

            // Sanity check message length.
            int tmpFrameLen = tpFrameBytes.Count - 1 - startPos + 1;
            // tmpFrameLen is the number of bytes from startPos to the end; the -1 and +1 cancel.
            if (tmpFrameLen < 16)
            {
                return false;
            }

            // Buffer timestamp in seconds.
            this.hwTime = _hwTime;

            // Active data length in words.
            activeDataLen = tpFrameBytes[startPos + 13] & 0x7F;
            // The low 7 bits allow 0 to 127 words, so a record spans 16 to 270 bytes.
            if (tmpFrameLen < ((activeDataLen * 2) + 16))
            {
                return false;
            }

            // Sanity check FlexRay frame version.
            if ((tpFrameBytes[startPos] & 0x03) != 0x00)
            {
                return false;
            }

            // The payload buffer is sized to exactly the record's payload, at most 254 bytes.
            ushort actuallyAllocatedDataLen = (ushort)(activeDataLen * 2);
            flxFrame = new DSCFlxFrame(actuallyAllocatedDataLen);
            flxFrame.FrameType = eBusFrameType.FLX_DATA;

            // torneTec FlexRay frame handling.
            flxFrame.IsMessageStatusSupported = (tpFrameBytes[startPos] & 0x04) != 0;
            // Status bits 3 to 6 are tested in order and the first one set wins. Without bit 2 no
            // MessageStatus is assigned.
            if (flxFrame.IsMessageStatusSupported)
            {
                if ((tpFrameBytes[startPos] & 0x08) != 0)
                {
                    flxFrame.MessageStatus = eMessageStatus.SlotBoundaryViolation;
                }
                else if ((tpFrameBytes[startPos] & 0x10) != 0)
                {
                    flxFrame.MessageStatus = eMessageStatus.ContentError;
                }
                else if ((tpFrameBytes[startPos] & 0x20) != 0)
                {
                    flxFrame.MessageStatus = eMessageStatus.SyntaxError;
                }
                else if ((tpFrameBytes[startPos] & 0x40) != 0)
                {
                    flxFrame.MessageStatus = eMessageStatus.EmptySlot;
                }
                else
                {
                    flxFrame.MessageStatus = eMessageStatus.None;
                }
            }

            flxFrame.BusID = tpFrameBytes[startPos + 1];

            // torneTec FlexRay frame handling.
            flxFrame.IsChannelA = (tpFrameBytes[startPos + 2] & 0x01) == 0;

            // torneTec FlexRay frame handling.
            if ((tpFrameBytes[startPos + 2] & 0x02) != 0)
            {
                flxFrame.Direction = eDirection.TX;
            }
            else
            {
                flxFrame.Direction = eDirection.RX;
            }

            // Bytes 3-10, must be 64 bit aligned in message buffer.
            byte[] arrU8 = new byte[8];
            // BitConverter reads these eight bytes in the machine's byte order.
            for (int i = 0; i < 8; i++)
            {
                arrU8[i] = tpFrameBytes[startPos + 3 + i];
            }

            // Application timestamp.
            flxFrame.ApplicationTimestamp = BitConverter.ToDouble(arrU8, 0);

            // Byte 11 in message buffer contains indicator flags.
            flxFrame.IsPayloadPreambleSet = (tpFrameBytes[startPos + 11] & 0x02) != 0;

            // This frame is a FlexRay NULL frame.
            flxFrame.IsNullFrame = (tpFrameBytes[startPos + 11] & 0x04) != 0;
           
            // This frame is a FlexRay sync frame.
            flxFrame.IsSyncFrame = (tpFrameBytes[startPos + 11] & 0x08) != 0;

            // This frame is a FlexRay startup frame.
            flxFrame.IsStartupFrame = (tpFrameBytes[startPos + 11] & 0x10) != 0;

            pos = startPos + 11;

            // Upper three bits in message buffer contain the remaining bits of the FlexRay frame ID.
            byte firstBits = (byte)(tpFrameBytes[pos] >> 5);
            byte secondBits = tpFrameBytes[pos + 1];
            // Byte 11 supplies ID bits 0 to 2 and byte 12 bits 3 to 10. Byte 11 = 0xA0 with byte
            // 12 = 2 gives 2 * 8 + 5 = 21.
            ushort frameID = (ushort)((secondBits << 3) + firstBits);

            // FlexRay frame total 11 bit ID from message buffer.
            flxFrame.FrameID = frameID;

            // Data length code payload.
            flxFrame.DLC = actuallyAllocatedDataLen;

            byte thirdBits = (byte)(tpFrameBytes[pos + 2] >> 7);
            byte fourthBits = tpFrameBytes[pos + 3];
            byte fifthBits = (byte)(tpFrameBytes[pos + 4] & 0x03);
            // The 11-bit header CRC takes bit 0 from bit 7 of byte 13, bits 1 to 8 from byte 14,
            // and bits 9 and 10 from the low two bits of byte 15. The upper six bits of byte 15
            // are the cycle count, 0 to 63.
            flxFrame.HeaderCRC = (ushort)((fifthBits << 9) + (fourthBits << 1) + thirdBits);

            // FlexRay frame cycle count from message buffer.
            flxFrame.CycleCount = (byte)(tpFrameBytes[pos + 4] >> 2);

            // Payload bytes.
            if (0 < flxFrame.DLC)
            {
                // The payload starts right after the 16-byte header.
                int offset = pos + 5;
                for (int i = 0; i < actuallyAllocatedDataLen; i++)
                {
                    flxFrame.Payload[i] = tpFrameBytes[offset + i];
                }
            }

            this.flxFrames.Add(flxFrame);
            // This sum grows across calls, so the caller's next startPos lands just past every
            // record decoded so far.
            this.payloadBytes += (activeDataLen * 2) + 16;

            return true;
        }

        /// <summary>
        /// Gets payload data len bytes.
        /// </summary>
        public virtual int PayloadBytes
        {
            get
            {
                return this.payloadBytes;
            }
        }

        /// <summary>
        /// Gets hardware time in seconds.
        /// </summary>
        public virtual double HWTime
        {
            get
            {
                return this.hwTime;
            }
        }

        /// <summary>
        /// Gets list of FlexRay frame types.
        /// </summary>
        public virtual List<IFlxFrame> FlxFrames
        {
            get
            {
                return this.flxFrames;
            }
        }
    }
}
