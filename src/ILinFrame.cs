/*
 * Declares the LIN frame contract, extending IBusFrame with the checksum value and whether it is
 * enhanced and valid. It adds flags for a non-responding slave, lost data and framing errors, plus
 * an event ID and sub ID.
 */
using System;
using System.Runtime.InteropServices;

namespace CmnDSValueAccessCore
{
    public interface ILinFrame : IBusFrame
    {
        /// <summary>
        /// The copy source must be an ILinFrame, not just any IBusFrame.
        /// </summary>
        void DeepCopyFrom(ILinFrame aBusFrame);

        /// <summary>
        /// The checksum is held as a 16-bit value.
        /// </summary>
        UInt16 LINChecksum { get; set; }
        bool LINChecksumEnhanced { [return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set; }
        bool LINChecksumValid { [return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set; }
        bool LINSlaveNotResponding { [return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set; }
        bool LINDataLost { [return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set; }
        bool LINFramingError { [return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set; }
        /// <summary>
        /// Event ID and sub ID are separate properties, so nothing here ties a sub ID to its event
        /// ID.
        /// </summary>
        eLinEventID LINEventID { get; set; }
        eLinEventSubID LINEventSubID { get; set; }
    }
}
