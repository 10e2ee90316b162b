/*
 * LIN event kinds with explicit values, so listing the errors as 5, 4, 3 does not change their
 * numbers.
 */
namespace CmnDSValueAccessCore
{
    public enum eLinEventID
    {
        None = 0,
        WakeUp = 1,
        Sleep = 2,
        SystemError = 5,
        BusError = 4,
        HeaderError = 3,
    };
}
