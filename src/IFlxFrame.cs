/*
 * Declares IFlxFrame, which extends IBusFrame with a cycle count, channel, header CRC, frame-kind
 * flags and an eMessageStatus. It also declares IPCBusInterfaceInfo, which identifies a PC bus
 * adapter by vendor, interface, serial and controller index.
 */
using System;
using System.Runtime.InteropServices;

namespace CmnDSValueAccessCore
{
    public interface IFlxFrame : IBusFrame
    {
        void DeepCopyFrom(IFlxFrame aBusFrame);

        byte CycleCount { get; set; }
        /// <summary>
        /// Each bool property is marshalled as one byte both ways, through U1 on the getter's
        /// return and on the setter's parameter.
        /// </summary>
        bool IsChannelA { [return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set; }
        ushort HeaderCRC { get; set; }
        bool IsStartupFrame { [return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set; }
        bool IsSyncFrame { [return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set; }
        bool IsNullFrame { [return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set; }
        bool IsPayloadPreambleSet { [return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set; }
        /// <summary>
        /// IsMessageStatusSupported sits beside MessageStatus, whose eMessageStatus values are
        /// single bits.
        /// </summary>
        bool IsMessageStatusSupported { [return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set; }
        eMessageStatus MessageStatus { get; set; }
    }


    public interface IPCBusInterfaceInfo
    {
        string VendorName { get; set; }
        string InterfaceName { get; set; }
        string HwSerialString { get; set; }
        /// <summary>
        /// The hardware serial is exposed twice, once as a string and once as a 64-bit number.
        /// </summary>
        UInt64 HwSerialNumber { get; set; }
        byte ControllerIndex { get; set; }
        /// <summary>
        /// Description is the only get-only member of this interface.
        /// </summary>
        string Description { get; }
    }
}
