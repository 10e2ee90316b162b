// Stand-in for the DS FlexRay interface driver: the DSFLX_ functions the library calls, with their raw
// structs, over the in-process virtual buses of VirtualBus. A registered controller holds the configuration
// it was last configured with and receives frames while it runs. Frames are time-stamped with the local
// clock (DateTime.Now) in 100 ns ticks. Return codes: 0 for success, 1 for an error.
using System;
using System.Collections.Generic;

public enum DSEFlexRayChannel : uint
{
    DS_FLEXRAY_CHANNEL_NONE = 0,
    DS_FLEXRAY_CHANNEL_A = 1,
    DS_FLEXRAY_CHANNEL_B = 2,
    DS_FLEXRAY_CHANNEL_AB = 3
}

public struct DSSFlexRayControllerConfiguration
{
    public byte byGColdStartAttempts;
    public byte byGdActionPointOffset;
    public byte byGdCASRxLowMax;
    public byte byGdDynamicSlotIdlePhase;
    public byte byGdMinislot;
    public byte byGdMiniSlotActionPointOffset;
    public short sGdNIT;
    public float fGdSampleClockPeriod;
    public short sGdStaticSlot;
    public byte byGdSymbolWindow;
    public byte byGdTSSTransmitter;
    public short sGdWakeupSymbolRxIdle;
    public short sGdWakeupSymbolRxLow;
    public short sGdWakeupSymbolRxWindow;
    public short sGdWakeupSymbolTxIdle;
    public short sGdWakeupSymbolTxLow;
    public byte byGListenNoise;
    public short sGMacroPerCycle;
    public byte byGMaxWithoutClockCorrectionFatal;
    public byte byGMaxWithoutClockCorrectionPassive;
    public byte byGNetworkManagementVectorLength;
    public short sGNumberOfMinislots;
    public short sGNumberOfStaticSlots;
    public short sGOffsetCorrectionStart;
    public byte byGPayloadLengthStatic;
    public byte byGSyncNodeMax;
    public bool bPAllowHaltDueToClock;
    public byte byPAllowPassiveToActive;
    public byte byPClusterDriftDamping;
    public short sPdAcceptedStartupRange;
    public byte byPDecodingCorrection;
    public byte byPDelayCompensationA;
    public byte byPDelayCompensationB;
    public int iPdListenTimeout;
    public short sPdMaxDrift;
    public byte byPExternOffsetCorrection;
    public byte byPExternRateCorrection;
    public bool bPKeySlotUsedForStartup;
    public bool bPKeySlotUsedForSync;
    public short sPLatestTx;
    public byte byPMacroInitialOffsetA;
    public byte byPMacroInitialOffsetB;
    public byte byPMaxPayloadLengthDynamic;
    public byte byPMicroInitialOffsetA;
    public byte byPMicroInitialOffsetB;
    public int iPMicroPerCycle;
    public short sPMicroPerMacroNom;
    public short sPOffsetCorrectionOut;
    public short sPRateCorrectionOut;
    public byte byPSamplesPerMicrotick;
    public bool bPSingleSlotEnabled;
    public byte byPWakeupPattern;
    public short sPKeySlotID;
    public float fGdMacrotick;
    public float fGdMicrotick;
    public float fGdMaxInitializationError;
    public short sGdCycle;
    public float fGdBit;
    public DSEFlexRayChannel pWakeupChannel;
    public DSEFlexRayChannel pChannel;
}

public unsafe struct DSSFlexRayFrame
{
    // flags
    public const byte DSF_STARTUP = 1;
    public const byte DSF_SYNC = 2;
    public const byte DSF_NULL = 4;
    public const byte DSF_PAYLOAD_PREAMBLE = 8;

    public ulong ui64TimeStamp;
    public ushort usSlotId;
    public ushort usHeaderCrc;
    public byte ucCycleCount;
    public byte ucPayloadLength; // bytes
    public byte ucFlags;
    public DSEFlexRayChannel eChannel;
    public fixed byte aucPayload[254];
}

public struct DSSFlexRayControllerInformation
{
    public string VendorName;
    public string InterfaceName;
    public string SerialNumber;
    public uint ControllerIndex;
}

public static unsafe class DSFLXDriver
{
    private const uint OK = 0;
    private const uint ERROR = 1;

    public static readonly VirtualBus<DSSFlexRayFrame> Bus = new VirtualBus<DSSFlexRayFrame>();
    private static readonly Dictionary<uint, DSSFlexRayControllerConfiguration> s_configurations = new Dictionary<uint, DSSFlexRayControllerConfiguration>();

    public static void PlugIn(string vendor, string name, string serial, uint controllers)
    {
        Bus.PlugIn(vendor, name, serial, controllers);
    }

    /// <summary>Another node's frame on the bus of the interface with this serial number.</summary>
    public static bool PutOnBus(string serial, DSSFlexRayFrame frame)
    {
        frame.ui64TimeStamp = (ulong)DateTime.Now.Ticks;
        return Bus.Put(serial, frame);
    }

    private static uint Result(bool ok)
    {
        return ok ? OK : ERROR;
    }

    /// <summary>One entry per controller of every plugged-in interface; *count is the capacity before and the number after.</summary>
    public static uint DSFLX_GetAvailableControllers(uint* count, DSSFlexRayControllerInformation[] controllers)
    {
        List<(VirtualBusInterface Interface, uint Controller)> found = Bus.Controllers(*count);
        *count = (uint)found.Count;
        for (int n = 0; n < found.Count; n++)
        {
            VirtualBusInterface i = found[n].Interface;
            controllers[n] = new DSSFlexRayControllerInformation { VendorName = i.Vendor, InterfaceName = i.Name, SerialNumber = i.Serial, ControllerIndex = found[n].Controller };
        }
        return OK;
    }

    public static uint DSFLX_RegisterController(string vendorName, string interfaceName, string serialNumber, uint controllerIndex, uint* handle)
    {
        bool ok = Bus.Register(i => i.Vendor == vendorName && i.Name == interfaceName && i.Serial == serialNumber, controllerIndex, handle);
        if (ok)
        {
            lock (s_configurations)
            {
                s_configurations[*handle] = new DSSFlexRayControllerConfiguration();
            }
        }
        return Result(ok);
    }

    public static uint DSFLX_UnRegisterController(uint handle)
    {
        lock (s_configurations)
        {
            s_configurations.Remove(handle);
        }
        return Result(Bus.Unregister(handle));
    }

    /// <summary>Configures a controller that does not run.</summary>
    public static uint DSFLX_ConfigureController(uint handle, DSSFlexRayControllerConfiguration configuration)
    {
        lock (s_configurations)
        {
            if (!s_configurations.ContainsKey(handle) || Bus.IsActive(handle))
            {
                return ERROR;
            }
            s_configurations[handle] = configuration;
            return OK;
        }
    }

    public static uint DSFLX_GetControllerConfiguration(uint handle, DSSFlexRayControllerConfiguration* configuration)
    {
        lock (s_configurations)
        {
            return Result(s_configurations.TryGetValue(handle, out *configuration));
        }
    }

    public static uint DSFLX_StartController(uint handle)
    {
        return Result(Bus.SetActive(handle, true));
    }

    public static uint DSFLX_StopController(uint handle)
    {
        return Result(Bus.SetActive(handle, false));
    }

    public static uint DSFLX_ReceiveMessages(uint handle, DSSFlexRayFrame* frames, uint* count)
    {
        return Result(Bus.Read(handle, frames, count));
    }
}
