/*
 * Details a LIN event, with each range following the comment above it: 0x01 for wake-up, 0x02 to
 * 0x05 for sleep, and 0x0A upward for errors.
 */
namespace CmnDSValueAccessCore
{
    public enum eLinEventSubID
    {
        None = 0,
        //WakeUp
        WakeUpSignalRecieved = 0x01,
        //Sleep
        HeaderRecieved = 0x02,
        SleepCommandRecieved = 0x03,
        NoBusActivity = 0x04,
        ForcedByInternalFunctionCall = 0x05,
        //Error
        HeaderSyncFieldError = 0x0A,
        HeaderPIDParityError = 0x0B,
        HeaderBitError = 0x0C,
        /// <summary>
        /// ExtraBytesDetected at 0x14 and DataLost at 0x1E sit apart from the header errors at 0x0A
        /// to 0x0C.
        /// </summary>
        ExtraBytesDetected = 0x14,
        DataLost = 0x1E
    }
}
