/*
 * Wraps one FlexRay controller reached through a DSCFLXAdapter struct kept in unmanaged memory.
 * The constructor allocates that struct and a fixed pool of reusable frame objects. flxRx copies
 * each raw frame the adapter reads into the pool. getConfiguration and startController translate
 * field by field between IFlxControllerConfig and the driver's DSSFlexRayControllerConfiguration,
 * so a field added to one must be added to both. The static GetPCBusInterfaceInfos lists the
 * controllers the driver reports, with the same vendor, interface name, serial string and
 * controller index that the constructor takes.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace CmnDSValueAccessCore
{
    public unsafe partial class FLXAdapterBusNav
    {
        /// <summary>
        /// Opens and starts the controller of the FlexRay interface named by vendor, interface name and serial number.
        /// </summary>
        public FLXAdapterBusNav(string sVendorName, string sInterfaceName, string serial, uint ulControllerIndex)
        {
            // flxRx uses this timer to turn each frame's raw timestamp into seconds.
            timer = new CPrecisionTimer();
            // The pool size is fixed here. flxRx indexes the pool by the frame's position in one
            // read, so one read fills at most MaxFrames entries.
            frameArray = new IFlxFrame[DSCFLXAdapter.MaxFrames];
            for (int i = 0; i < frameArray.Length; i++)
            {
                // 254 is the same bound that flxRx applies when it copies payload bytes into these
                // objects.
                frameArray[i] = new DSCFlxFrame(254);
            }
            // AllocHGlobal returns memory outside the garbage-collected heap, so the raw pointer
            // m_ad stays valid across collections. The block is not zeroed, so the struct holds
            // only what Flxif_name_init writes into it.
            m_ad = (DSCFLXAdapter*)Marshal.AllocHGlobal(sizeof(DSCFLXAdapter));
            // This must follow the allocation, because every later m_ad call reads the fields that
            // this call sets up.
            m_ad->Flxif_name_init(sVendorName, sInterfaceName, serial, ulControllerIndex);
        }

        /// <summary>
        /// Reads the received frames; the first numFrames entries of the returned array are valid until the next call.
        /// </summary>
        public virtual IFlxFrame[] flxRx(ref uint numFrames)
        {
            // The lock serialises ReadFrames and the refilling of the shared pool. It ends at
            // return, so the caller reads the array outside it.
            lock (m_myLock)
            {
                uint ulNumberMsg = 0;
                // ReadFrames stores the frame count in ulNumberMsg and returns a pointer to the
                // first of that many consecutive frames. The loop walks them with frame++, one
                // struct size at a time. With a count of 0 the loop body never runs and numFrames
                // comes back as 0.
                DSSFlexRayFrame* frame = m_ad->ReadFrames(&ulNumberMsg);
                // numFrames is both the loop index and the result the caller receives. It ends
                // equal to ulNumberMsg, so three frames read give numFrames 3 and entries 0 to 2.
                for (numFrames = 0; numFrames < ulNumberMsg; numFrames++, frame++)
                {
                    // The object is reused, not replaced. Every header field below is overwritten,
                    // but payload bytes beyond the new DLC keep what an earlier, longer frame left
                    // there.
                    IFlxFrame f = frameArray[numFrames];
                    // The raw tick value is kept as it is, and the same value is converted to
                    // seconds on the next line.
                    f.ApplicationTimeticks = frame->ui64TimeStamp;
                    f.ApplicationTimestamp = timer.TicksToSeconds((long)frame->ui64TimeStamp);
                    // Frames read here always get a DeltaTime of 0.
                    f.DeltaTime = 0.0;
                    // The bus ID is the controller index that the adapter itself uses, not a value
                    // taken from the frame.
                    f.BusID = m_ad->m_UsedControllerIndex;
                    f.Direction = eDirection.RX;
                    f.FrameType = eBusFrameType.FLX_DATA;
                    f.FrameID = frame->usSlotId;
                    f.DLC = frame->ucPayloadLength;
                    // The copy stops at the smaller of DLC and 254, so a length byte above 254
                    // cannot run past the 254 bytes the pool objects were built with.
                    for (int i = 0; i < f.DLC && i < 254; i++)
                    {
                        f.Payload[i] = frame->aucPayload[i];
                    }
                    f.CycleCount = frame->ucCycleCount;
                    f.HeaderCRC = frame->usHeaderCrc;
                    // Only an exact match with channel A gives true, so any other eChannel value
                    // reports false.
                    f.IsChannelA = (DSEFlexRayChannel.DS_FLEXRAY_CHANNEL_A == frame->eChannel);
                    // Each flag is one bit of ucFlags. For example, if only the DSF_STARTUP and
                    // DSF_SYNC bits are set, IsStartupFrame and IsSyncFrame are true while
                    // IsNullFrame and IsPayloadPreambleSet are false.
                    f.IsStartupFrame = (0 != (frame->ucFlags & DSSFlexRayFrame.DSF_STARTUP));
                    f.IsSyncFrame = (0 != (frame->ucFlags & DSSFlexRayFrame.DSF_SYNC));
                    f.IsNullFrame = (0 != (frame->ucFlags & DSSFlexRayFrame.DSF_NULL));
                    f.IsPayloadPreambleSet = (0 != (frame->ucFlags & DSSFlexRayFrame.DSF_PAYLOAD_PREAMBLE));
                }
                // The whole pool is returned, not a trimmed copy, so only the first numFrames
                // entries belong to this read.
                return frameArray;
            }
        }

        /// <summary>
        /// The configuration the controller runs with.
        /// </summary>
        public virtual bool getConfiguration(IFlxControllerConfig config)
        {
            // The adapter fills c through its address, so c needs no initialisation first.
            DSSFlexRayControllerConfiguration c;
            // If the adapter cannot supply its configuration, the method returns false before
            // config is touched, leaving every one of its fields as it was.
            if (!m_ad->GetConfiguration(&c))
            {
                return false;
            }
            config.byGColdStartAttempts = c.byGColdStartAttempts;
            config.byGdActionPointOffset = c.byGdActionPointOffset;
            config.byGdCASRxLowMax = c.byGdCASRxLowMax;
            config.byGdDynamicSlotIdlePhase = c.byGdDynamicSlotIdlePhase;
            config.byGdMinislot = c.byGdMinislot;
            config.byGdMiniSlotActionPointOffset = c.byGdMiniSlotActionPointOffset;
            config.sGdNIT = c.sGdNIT;
            config.fGdSampleClockPeriod = c.fGdSampleClockPeriod;
            config.sGdStaticSlot = c.sGdStaticSlot;
            config.byGdSymbolWindow = c.byGdSymbolWindow;
            config.byGdTSSTransmitter = c.byGdTSSTransmitter;
            config.sGdWakeupSymbolRxIdle = c.sGdWakeupSymbolRxIdle;
            config.sGdWakeupSymbolRxLow = c.sGdWakeupSymbolRxLow;
            config.sGdWakeupSymbolRxWindow = c.sGdWakeupSymbolRxWindow;
            config.sGdWakeupSymbolTxIdle = c.sGdWakeupSymbolTxIdle;
            config.sGdWakeupSymbolTxLow = c.sGdWakeupSymbolTxLow;
            config.byGListenNoise = c.byGListenNoise;
            config.sGMacroPerCycle = c.sGMacroPerCycle;
            config.byGMaxWithoutClockCorrectionFatal = c.byGMaxWithoutClockCorrectionFatal;
            config.byGMaxWithoutClockCorrectionPassive = c.byGMaxWithoutClockCorrectionPassive;
            config.byGNetworkManagementVectorLength = c.byGNetworkManagementVectorLength;
            config.sGNumberOfMinislots = c.sGNumberOfMinislots;
            config.sGNumberOfStaticSlots = c.sGNumberOfStaticSlots;
            config.sGOffsetCorrectionStart = c.sGOffsetCorrectionStart;
            config.byGPayloadLengthStatic = c.byGPayloadLengthStatic;
            config.byGSyncNodeMax = c.byGSyncNodeMax;
            config.bPAllowHaltDueToClock = c.bPAllowHaltDueToClock;
            config.byPAllowPassiveToActive = c.byPAllowPassiveToActive;
            config.byPClusterDriftDamping = c.byPClusterDriftDamping;
            config.sPdAcceptedStartupRange = c.sPdAcceptedStartupRange;
            config.byPDecodingCorrection = c.byPDecodingCorrection;
            config.byPDelayCompensationA = c.byPDelayCompensationA;
            config.byPDelayCompensationB = c.byPDelayCompensationB;
            config.iPdListenTimeout = c.iPdListenTimeout;
            config.sPdMaxDrift = c.sPdMaxDrift;
            config.byPExternOffsetCorrection = c.byPExternOffsetCorrection;
            config.byPExternRateCorrection = c.byPExternRateCorrection;
            config.bPKeySlotUsedForStartup = c.bPKeySlotUsedForStartup;
            config.bPKeySlotUsedForSync = c.bPKeySlotUsedForSync;
            config.sPLatestTx = c.sPLatestTx;
            config.byPMacroInitialOffsetA = c.byPMacroInitialOffsetA;
            config.byPMacroInitialOffsetB = c.byPMacroInitialOffsetB;
            config.byPMaxPayloadLengthDynamic = c.byPMaxPayloadLengthDynamic;
            config.byPMicroInitialOffsetA = c.byPMicroInitialOffsetA;
            config.byPMicroInitialOffsetB = c.byPMicroInitialOffsetB;
            config.iPMicroPerCycle = c.iPMicroPerCycle;
            config.sPMicroPerMacroNom = c.sPMicroPerMacroNom;
            config.sPOffsetCorrectionOut = c.sPOffsetCorrectionOut;
            config.sPRateCorrectionOut = c.sPRateCorrectionOut;
            config.byPSamplesPerMicrotick = c.byPSamplesPerMicrotick;
            config.bPSingleSlotEnabled = c.bPSingleSlotEnabled;
            config.byPWakeupPattern = c.byPWakeupPattern;
            config.sPKeySlotID = c.sPKeySlotID;
            config.fGdMacrotick = c.fGdMacrotick;
            config.fGdMicrotick = c.fGdMicrotick;
            config.fGdMaxInitializationError = c.fGdMaxInitializationError;
            config.sGdCycle = c.sGdCycle;
            config.fGdBit = c.fGdBit;
            // The two channel fields are the only ones that need conversion. fromDSEFlexRayChannel
            // maps the driver's enum to the interface's type, and startController uses
            // toDSEFlexRayChannel for the reverse.
            config.pWakeupChannel = fromDSEFlexRayChannel(c.pWakeupChannel);
            config.pChannel = fromDSEFlexRayChannel(c.pChannel);
            return true;
        }

        /// <summary>
        /// Restarts the controller with the given configuration.
        /// </summary>
        public virtual bool startController(IFlxControllerConfig config)
        {
            // c is declared without new. The compiler lets it be passed by value only because
            // every field is assigned below, so a field added to DSSFlexRayControllerConfiguration
            // without a line here stops the build.
            DSSFlexRayControllerConfiguration c;
            c.byGColdStartAttempts = config.byGColdStartAttempts;
            c.byGdActionPointOffset = config.byGdActionPointOffset;
            c.byGdCASRxLowMax = config.byGdCASRxLowMax;
            c.byGdDynamicSlotIdlePhase = config.byGdDynamicSlotIdlePhase;
            c.byGdMinislot = config.byGdMinislot;
            c.byGdMiniSlotActionPointOffset = config.byGdMiniSlotActionPointOffset;
            c.sGdNIT = config.sGdNIT;
            c.fGdSampleClockPeriod = config.fGdSampleClockPeriod;
            c.sGdStaticSlot = config.sGdStaticSlot;
            c.byGdSymbolWindow = config.byGdSymbolWindow;
            c.byGdTSSTransmitter = config.byGdTSSTransmitter;
            c.sGdWakeupSymbolRxIdle = config.sGdWakeupSymbolRxIdle;
            c.sGdWakeupSymbolRxLow = config.sGdWakeupSymbolRxLow;
            c.sGdWakeupSymbolRxWindow = config.sGdWakeupSymbolRxWindow;
            c.sGdWakeupSymbolTxIdle = config.sGdWakeupSymbolTxIdle;
            c.sGdWakeupSymbolTxLow = config.sGdWakeupSymbolTxLow;
            c.byGListenNoise = config.byGListenNoise;
            c.sGMacroPerCycle = config.sGMacroPerCycle;
            c.byGMaxWithoutClockCorrectionFatal = config.byGMaxWithoutClockCorrectionFatal;
            c.byGMaxWithoutClockCorrectionPassive = config.byGMaxWithoutClockCorrectionPassive;
            c.byGNetworkManagementVectorLength = config.byGNetworkManagementVectorLength;
            c.sGNumberOfMinislots = config.sGNumberOfMinislots;
            c.sGNumberOfStaticSlots = config.sGNumberOfStaticSlots;
            c.sGOffsetCorrectionStart = config.sGOffsetCorrectionStart;
            c.byGPayloadLengthStatic = config.byGPayloadLengthStatic;
            c.byGSyncNodeMax = config.byGSyncNodeMax;
            c.bPAllowHaltDueToClock = config.bPAllowHaltDueToClock;
            c.byPAllowPassiveToActive = config.byPAllowPassiveToActive;
            c.byPClusterDriftDamping = config.byPClusterDriftDamping;
            c.sPdAcceptedStartupRange = config.sPdAcceptedStartupRange;
            c.byPDecodingCorrection = config.byPDecodingCorrection;
            c.byPDelayCompensationA = config.byPDelayCompensationA;
            c.byPDelayCompensationB = config.byPDelayCompensationB;
            c.iPdListenTimeout = config.iPdListenTimeout;
            c.sPdMaxDrift = config.sPdMaxDrift;
            c.byPExternOffsetCorrection = config.byPExternOffsetCorrection;
            c.byPExternRateCorrection = config.byPExternRateCorrection;
            c.bPKeySlotUsedForStartup = config.bPKeySlotUsedForStartup;
            c.bPKeySlotUsedForSync = config.bPKeySlotUsedForSync;
            c.sPLatestTx = config.sPLatestTx;
            c.byPMacroInitialOffsetA = config.byPMacroInitialOffsetA;
            c.byPMacroInitialOffsetB = config.byPMacroInitialOffsetB;
            c.byPMaxPayloadLengthDynamic = config.byPMaxPayloadLengthDynamic;
            c.byPMicroInitialOffsetA = config.byPMicroInitialOffsetA;
            c.byPMicroInitialOffsetB = config.byPMicroInitialOffsetB;
            c.iPMicroPerCycle = config.iPMicroPerCycle;
            c.sPMicroPerMacroNom = config.sPMicroPerMacroNom;
            c.sPOffsetCorrectionOut = config.sPOffsetCorrectionOut;
            c.sPRateCorrectionOut = config.sPRateCorrectionOut;
            c.byPSamplesPerMicrotick = config.byPSamplesPerMicrotick;
            c.bPSingleSlotEnabled = config.bPSingleSlotEnabled;
            c.byPWakeupPattern = config.byPWakeupPattern;
            c.sPKeySlotID = config.sPKeySlotID;
            c.fGdMacrotick = config.fGdMacrotick;
            c.fGdMicrotick = config.fGdMicrotick;
            c.fGdMaxInitializationError = config.fGdMaxInitializationError;
            c.sGdCycle = config.sGdCycle;
            c.fGdBit = config.fGdBit;
            c.pWakeupChannel = toDSEFlexRayChannel(config.pWakeupChannel);
            c.pChannel = toDSEFlexRayChannel(config.pChannel);
            // The return value is whatever the adapter's StartController reports. This method adds
            // no checks of its own.
            return m_ad->StartController(c);
        }

        /// <summary>
        /// One entry per controller of every FlexRay interface the driver finds.
        /// </summary>
        public static List<IPCBusInterfaceInfo> GetPCBusInterfaceInfos()
        {
            List<IPCBusInterfaceInfo> infos = new List<IPCBusInterfaceInfo>();
            // The driver can report at most 256 controllers, because that is the capacity of this
            // array.
            DSSFlexRayControllerInformation[] controllers = new DSSFlexRayControllerInformation[256];
            // count goes in as the array's capacity and holds the number of filled entries when
            // the call returns.
            uint count = (uint)controllers.Length;
            DSFLXDriver.DSFLX_GetAvailableControllers(&count, controllers);
            for (uint i = 0; i < count; i++)
            {
                PCBusInterfaceInfo info = new PCBusInterfaceInfo();
                info.VendorName = controllers[i].VendorName;
                info.InterfaceName = controllers[i].InterfaceName;
                info.HwSerialString = controllers[i].SerialNumber;
                ulong serialNumber;
                // A numeric serial such as "12345" gives 12345. A serial that is not a number, or
                // does not fit a ulong, gives 0, while HwSerialString still keeps the text.
                info.HwSerialNumber = ulong.TryParse(controllers[i].SerialNumber, out serialNumber) ? serialNumber : 0;
                // The cast keeps only the low 8 bits, so a controller index of 257 becomes 1.
                info.ControllerIndex = (byte)controllers[i].ControllerIndex;
                infos.Add(info);
            }
            return infos;
        }
    }
}
