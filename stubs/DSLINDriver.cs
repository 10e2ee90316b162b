// Stand-in for the DS LIN interface driver: the DSLIN_ functions the library calls, with their raw
// structs, over the in-process virtual buses of VirtualBus. All plugged-in LIN interfaces are of the
// DCI LIN type; frames are time-stamped with the local clock (DateTime.Now) in microseconds.
// Return codes: 0 for success, 1 for an error.
using System;
using System.Collections.Generic;

public enum DSELinInterfaceType : uint
{
    DCI_LIN = 1
}

public enum DSELinChecksumType : byte
{
    Classic = 0,
    Enhanced = 1
}

public unsafe struct DSSLinFrame
{
    public const byte DSL_DATA_FRAME = 0;
    public const byte DSL_EVENT = 1;
    // status bits of a data frame
    public const byte DSL_CHECKSUM_ERROR = 1;
    public const byte DSL_SLAVE_NOT_RESPONDING = 2;
    public const byte DSL_DATA_LOST = 4;
    public const byte DSL_FRAMING_ERROR = 8;

    public ulong ui64TimeStamp;
    public byte ucFrameType;
    public byte ucId; // frame id, or event id of an event
    public byte ucSubId; // event sub id
    public byte ucDataLength;
    public byte ucChecksum;
    public DSELinChecksumType eChecksumType;
    public byte ucStatus;
    public byte ucReserved;
    public fixed byte aucData[8];
}

public struct DSSLinChannelInfo
{
    public string VendorName;
    public string InterfaceName;
    public uint SerialNumber;
    public uint ControllerIndex;
}

public static unsafe class DSLINDriver
{
    private const int OK = 0;
    private const int ERROR = 1;

    public static readonly VirtualBus<DSSLinFrame> Bus = new VirtualBus<DSSLinFrame>();

    public static void PlugIn(string vendor, string name, uint serial, uint controllers)
    {
        Bus.PlugIn(vendor, name, serial.ToString(), controllers);
    }

    /// <summary>Another node's frame, or a bus event, on the bus of the interface with this serial number.</summary>
    public static bool PutOnBus(uint serial, DSSLinFrame frame)
    {
        frame.ui64TimeStamp = (ulong)(DateTime.Now.Ticks / 10);
        return Bus.Put(serial.ToString(), frame);
    }

    private static int Result(bool ok)
    {
        return ok ? OK : ERROR;
    }

    public static int DSLIN_GetInterfaceType(string vendorName, string interfaceName, DSELinInterfaceType* ifType)
    {
        *ifType = DSELinInterfaceType.DCI_LIN;
        return Result(0 != Bus.TypeOf(vendorName, interfaceName));
    }

    /// <summary>One entry per controller of every plugged-in interface; *count is the capacity before and the number after.</summary>
    public static int DSLIN_GetAvailableChannels(uint* count, DSSLinChannelInfo[] channels)
    {
        List<(VirtualBusInterface Interface, uint Controller)> found = Bus.Controllers(*count);
        *count = (uint)found.Count;
        for (int n = 0; n < found.Count; n++)
        {
            VirtualBusInterface i = found[n].Interface;
            channels[n] = new DSSLinChannelInfo { VendorName = i.Vendor, InterfaceName = i.Name, SerialNumber = uint.Parse(i.Serial), ControllerIndex = found[n].Controller };
        }
        return OK;
    }

    public static int DSLIN_RegisterChannel(DSELinInterfaceType ifType, uint serialNumber, byte controllerIndex, uint* handle)
    {
        return Result(DSELinInterfaceType.DCI_LIN == ifType && Bus.Register(i => i.Serial == serialNumber.ToString(), controllerIndex, handle));
    }

    public static int DSLIN_UnregisterChannel(uint handle)
    {
        return Result(Bus.Unregister(handle));
    }

    public static int DSLIN_ActivateChannel(uint handle)
    {
        return Result(Bus.SetActive(handle, true));
    }

    public static int DSLIN_DeactivateChannel(uint handle)
    {
        return Result(Bus.SetActive(handle, false));
    }

    public static int DSLIN_ReadReceiveQueue(uint handle, uint* count, DSSLinFrame* frames)
    {
        return Result(Bus.Read(handle, frames, count));
    }

    public static int DSLIN_FlushReceiveQueue(uint handle)
    {
        return Result(Bus.Flush(handle));
    }
}
