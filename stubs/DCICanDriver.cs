// Stand-in for the DCI CAN interface driver: the driver functions the library calls, with their raw
// structs, over the in-process virtual buses of VirtualBus. Frames are time-stamped with the local clock
// (DateTime.Now) in milliseconds and microseconds. Return codes: 0 for success, 1 for an error.
using System;
using System.Collections.Generic;

public enum DSTEnumCanIfTypeTag : uint
{
    DSKTUnknown = 0,
    DCI_CAN = 1
}

public struct DSTStructTimeStampTag
{
    public uint ulMilliSeconds;
    public ushort usMilliSecondsHigh;
    public ushort usMicroSeconds;
}

public unsafe struct DSTStructCanMsgTag
{
    public const int DSK_DATA_FRAME = 1;
    public const int DSK_ERROR_FRAME = 2;
    public const short DSK_STANDARD = 1;
    public const short DSK_EXTENDED = 2;

    public uint ulIdentifier;
    public uint ulDataLength;
    public int lMsgType;
    public short sFormat;
    public short sReserved;
    public fixed byte aucData[8];
    public DSTStructTimeStampTag tTimeStamp;
}

public struct DSTStructAvailableChannels
{
    public DSTEnumCanIfTypeTag tIfType;
    public uint ulSerialNumber;
    public uint ulControllerIndex;
}

public static unsafe class DCICanDriver
{
    private const uint OK = 0;
    private const uint ERROR = 1;

    public static readonly VirtualBus<DSTStructCanMsgTag> Bus = new VirtualBus<DSTStructCanMsgTag>();

    public static void PlugIn(string vendor, string name, uint serial, uint controllers)
    {
        Bus.PlugIn(vendor, name, serial.ToString(), controllers);
    }

    /// <summary>Another node sends a frame on the bus of the interface with this serial number.</summary>
    public static bool PutOnBus(uint serial, DSTStructCanMsgTag msg)
    {
        msg.tTimeStamp = Now();
        return Bus.Put(serial.ToString(), msg);
    }

    private static DSTStructTimeStampTag Now()
    {
        long ticks = DateTime.Now.Ticks;
        ulong ms = (ulong)(ticks / TimeSpan.TicksPerMillisecond);
        DSTStructTimeStampTag t;
        t.ulMilliSeconds = (uint)ms;
        t.usMilliSecondsHigh = (ushort)(ms >> 32);
        t.usMicroSeconds = (ushort)((ticks / 10) % 1000);
        return t;
    }

    private static uint Result(bool ok)
    {
        return ok ? OK : ERROR;
    }

    public static uint GetInterfaceType(string vendorName, string interfaceName, DSTEnumCanIfTypeTag* ifType)
    {
        *ifType = (DSTEnumCanIfTypeTag)Bus.TypeOf(vendorName, interfaceName);
        return Result(DSTEnumCanIfTypeTag.DSKTUnknown != *ifType);
    }

    public static string GetVendorName(DSTEnumCanIfTypeTag ifType)
    {
        return Bus.InterfaceOfType((uint)ifType).Vendor;
    }

    public static string GetInterfaceName(DSTEnumCanIfTypeTag ifType)
    {
        return Bus.InterfaceOfType((uint)ifType).Name;
    }

    /// <summary>Lists one entry per controller of every plugged-in interface; *count is the capacity before and the number after.</summary>
    public static uint GetAvailableChannels(uint* count, DSTStructAvailableChannels* channels)
    {
        List<(VirtualBusInterface Interface, uint Controller)> found = Bus.Controllers(*count);
        *count = (uint)found.Count;
        for (int n = 0; n < found.Count; n++)
        {
            channels[n].tIfType = (DSTEnumCanIfTypeTag)Bus.TypeOf(found[n].Interface.Vendor, found[n].Interface.Name);
            channels[n].ulSerialNumber = uint.Parse(found[n].Interface.Serial);
            channels[n].ulControllerIndex = found[n].Controller;
        }
        return OK;
    }

    public static uint RegisterInterface(DSTEnumCanIfTypeTag ifType, uint serialNumber, byte controllerIndex, uint* handle)
    {
        return Result(Bus.Register(i => Bus.TypeOf(i.Vendor, i.Name) == (uint)ifType && i.Serial == serialNumber.ToString(), controllerIndex, handle));
    }

    public static uint UnRegisterInterface(uint handle)
    {
        return Result(Bus.Unregister(handle));
    }

    public static uint ActivateChannel(uint handle)
    {
        return Result(Bus.SetActive(handle, true));
    }

    public static uint DeactivateChannel(uint handle)
    {
        return Result(Bus.SetActive(handle, false));
    }

    public static uint ReadReceiveQueue(uint handle, DSTStructCanMsgTag* messages, uint* count)
    {
        return Result(Bus.Read(handle, messages, count));
    }

    public static uint FlushReceiveQueue(uint handle)
    {
        return Result(Bus.Flush(handle));
    }

    public static uint TransmitMessage(uint handle, DSTStructCanMsgTag* msg, DSTStructTimeStampTag* txTime)
    {
        *txTime = Now();
        DSTStructCanMsgTag sent = *msg;
        sent.tTimeStamp = *txTime;
        return Result(Bus.Send(handle, sent));
    }
}
