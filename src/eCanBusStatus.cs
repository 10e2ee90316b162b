/*
 * CAN bus states as distinct single-bit values 1, 2, 4 and 8 with None as 0; no Flags attribute is
 * declared.
 */
namespace CmnDSValueAccessCore
{
    public enum eCanBusStatus
    {
        None = 0,
        BUS_OFF = 1,
        BUS_PASSIVE = 2,
        BUS_ACTIVE = 4,
        BUS_WARNING = 8,
    }
}
