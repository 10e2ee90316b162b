/*
 * Names the bus family, with None as 0 meaning no bus.
 */
namespace CmnDSValueAccessCore
{
    public enum eBusType
    {
        None = 0,
        CAN = 1,
        LIN = 2,
        FLX = 3,
    }
}
