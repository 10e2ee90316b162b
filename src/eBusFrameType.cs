/*
 * Numbers bus frame kinds in groups: CAN at 0x00 to 0x04, LIN at 0x0B and 0x0C, and FLX_DATA at
 * 0x15.
 */
namespace CmnDSValueAccessCore
{
    public enum eBusFrameType
    {
        CAN_BUS_STAT = 0x00,
        CAN_ERR = 0x01,
        CAN_EXT = 0x02,
        CAN_RMT = 0x03,
        CAN_STD = 0x04,
        LIN_DATA = 0x0B,
        LIN_EVENT = 0x0C,
        FLX_DATA = 0x15,
    };
}
