/*
 * Fills a caller-supplied CAN frame object from a timestamp, an identifier and three packed words.
 * SERVICE carries the length, bus number, identifier format and direction flags, and DATA1 and
 * DATA2 carry up to eight payload bytes, least significant byte first.
 */
using System;

namespace CmnDSValueAccessCore
{
    #region CANMMConverter

    public class CANMMConverter
    {
        public static void fromCANMM(ICanFrame destination, double timestamp, uint ID, uint SERVICE, uint DATA1, uint DATA2)
        {
            destination.ApplicationTimestamp = timestamp;
            // The length is read from SERVICE bits 1–8 and capped at 8, so the payload loop never
            // reads past the two 32-bit data words.
            destination.DLC = (UInt16)((SERVICE >> 1) & 0xFF);
            if (destination.DLC > 8)
            {
                destination.DLC = 8;
            }
            destination.FrameID = (int)ID;
            destination.BusID = ((SERVICE >> 17) & 0xFF);
            destination.DeltaTime = 0.0;
            // SERVICE bit 30 set means an extended identifier; clear means standard.
            if (0 == (SERVICE & 0x40000000))
            {
                destination.FrameType = eBusFrameType.CAN_STD;
            }
            else
            {
                destination.FrameType = eBusFrameType.CAN_EXT;
            }
            // SERVICE bit 0 set marks a transmitted frame; clear marks a received one.
            if (0 == (SERVICE & 0x00000001))
            {
                destination.Direction = eDirection.RX;
            }
            else
            {
                destination.Direction = eDirection.TX;
            }
            // Payload must hold at least DLC bytes. For DLC 6, bytes 0–3 come from DATA1 at shifts
            // 0–24, and bytes 4–5 come from DATA2 at shifts 32 and 40 minus 32, which gives 0 and
            // 8.
            int i = 0;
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

    #endregion CANMMConverter
}
