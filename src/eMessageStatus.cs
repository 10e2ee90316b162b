/*
 * Slot status as distinct single bits 0x01 to 0x08 with None as 0; listing them from highest bit
 * to lowest does not change the numbers.
 */
namespace CmnDSValueAccessCore
{
    public enum eMessageStatus
    {
        None = 0x00,
        EmptySlot = 0x08,
        SyntaxError = 0x04,
        ContentError = 0x02,
        SlotBoundaryViolation = 0x01
    };
}
