/*
 * Decodes one LIN record into a caller-supplied frame, as either a bus event or a data frame. The
 * top two bits of ID choose the branch. An event is first reset by deep-copying zeroObject, so any
 * field it does not set keeps that template's value. A data frame takes its length and checksum
 * from SERVICE, its payload from DATA1 and DATA2, and its status flags from ID bits 16–23 through
 * FrameStatusBitSet.
 */
using System;

namespace CmnDSValueAccessCore
{
    #region LINMMConverter

    public class LINMMConverter
    {
        // Frame status bits
        private enum eFrameStatus
        {
            RX_LOOPBACK = 16, // RX copy
            OK = 0,
            ENHANCED_CHECKSUM_MODE = 32,
            FRAMING_ERR = 8,
            DATA_LOST_ERR = 4,
            SLAVE_NOT_RESPONDING_ERR = 2,
            CHECKSUM_ERR = 1,
        };
        /// <summary>
        /// The value is compared after being shifted into ID bits 30–31.
        /// </summary>
        private enum eContentType
        {
            Frame = 0, // 00 for a LIN data frame
            Event = 1,   // 01 for a LIN bus event
            Invalid = -1
        };

        public static void fromLINMM(ILinFrame destination, ILinFrame zeroObject, double timestamp, uint ID, uint SERVICE, uint DATA1, uint DATA2)
        {
            // Only a top-bit pattern of 01 (for example, ID 0x40000000) takes the event branch.
            // Patterns 00, 10 and 11 all decode as data.
            if (((UInt32)eContentType.Event << 30) == (ID & 0xC0000000))
            {
                // EVENT
                destination.DeepCopyFrom(zeroObject);
                destination.ApplicationTimestamp = timestamp;
                destination.DeltaTime = 0.0;
                destination.BusID = (SERVICE >> 16) & 0xFF;
                destination.DLC = 0;
                destination.FrameType = eBusFrameType.LIN_EVENT;
                // The event code is in ID bits 16–23 and the sub-code is in bits 8–15. FrameID 255
                // is outside the 0–63 range of data frames.
                destination.LINEventID = (eLinEventID)((ID >> 16) & 0xFF);
                destination.LINEventSubID = (eLinEventSubID)((ID >> 8) & 0xFF);
                destination.FrameID = 255;
            }
            else
            {
                // DATA
                destination.ApplicationTimestamp = timestamp;
                destination.DeltaTime = 0.0;
                destination.BusID = (SERVICE >> 16) & 0xFF;
                destination.FrameType = eBusFrameType.LIN_DATA;
                destination.LINEventID = eLinEventID.None;
                destination.LINEventSubID = eLinEventSubID.None;
                // The byte cast keeps only SERVICE bits 8–15, so bits 16–23 go to BusID and not to
                // the checksum.
                destination.LINChecksum = (byte)((SERVICE >> 8));
                destination.DLC = (UInt16)(SERVICE & 0xFF);
                if (destination.DLC > 8)
                {
                    destination.DLC = 8;
                }
                // The mask keeps the low six bits, so FrameID is always in the range 0–63.
                destination.FrameID = (int)(ID & 0x3F);
                int i;
                
                // The checksum is valid exactly when the error bit is clear.
                destination.LINChecksumValid = (FrameStatusBitSet(ID, eFrameStatus.CHECKSUM_ERR)) ? false : true;
                destination.LINChecksumEnhanced = FrameStatusBitSet(ID, eFrameStatus.ENHANCED_CHECKSUM_MODE);
                destination.LINSlaveNotResponding = FrameStatusBitSet(ID, eFrameStatus.SLAVE_NOT_RESPONDING_ERR);
                destination.LINDataLost = FrameStatusBitSet(ID, eFrameStatus.DATA_LOST_ERR);
                destination.LINFramingError = FrameStatusBitSet(ID, eFrameStatus.FRAMING_ERR);
                // A loopback copy is this node's own transmission echoed back, so it is recorded
                // as TX.
                if (FrameStatusBitSet(ID, eFrameStatus.RX_LOOPBACK))
                {
                    destination.Direction = eDirection.TX;
                }
                else
                {
                    destination.Direction = eDirection.RX;
                }
                
                i = 0;
                if (0 < destination.DLC)
                {
                    
                    int shift = 0;
                    do
                    {
                        if (i < 4)
                        {
                            destination.Payload[i] = (byte)(DATA1 >> shift);
                        }
                        else
                        {
                            if (i < 8)
                            {
                                destination.Payload[i] = (byte)(DATA2 >> (shift - 32));
                            }
                        }
                        ++i;
                        shift += 8;
                    } while (i < destination.DLC);
                }
            }
        }

        /// <summary>
        /// For example, ID 0x00210000 gives 0x21 after the shift, so CHECKSUM_ERR (1) and
        /// ENHANCED_CHECKSUM_MODE (32) test true. OK (0) always tests false.
        /// </summary>
        private static bool FrameStatusBitSet(UInt32 ID, eFrameStatus status)
        {
            if (0 != (((ID >> 16) & (int)status)))
            {
                return true;
            }
            return false;
        }
    }

    #endregion LINMMConverter
}
