/*
 * Routes requests for one PC-side bus connection to whichever CAN, LIN or FlexRay adapter the last
 * initForDs...Api call created, using busType to pick the adapter in each dispatching method. An
 * init method must run first, since the dispatchers dereference the chosen adapter field. Capture
 * follows a small integer state machine in m_iState: prepareCANorLINBusCapture moves unprepared to
 * prepared, startCANorLINBusCapture moves prepared to active, stopCANorLINCapture moves active
 * back to prepared, and reset returns to unprepared after taking the adapter offline.
 * getCANorLINCapture drains received frames into a single monitoring buffer only while the state
 * is active, and the address read and write methods report success without touching any target.
 */
using System;
using System.Collections.Generic;

namespace CmnDSValueAccessCore
{
    //-------------------------------------------------------------------------
    // Class 'DSCPCSystemAccess()' implements the 'HAL' for PC
    //-------------------------------------------------------------------------
    public class DSCPCSystemAccess : IRTSystemAccess
    {
        /// <summary>
        /// Capture states held in m_iState; the constructor starts at unprepared, and only the
        /// prepare, start, stop and reset methods change it.
        /// </summary>
        private const int eSTATE_WIZARD_SYSTEM_ACCESS_UNPREPARED = 0;
        private const int eSTATE_WIZARD_SYSTEM_ACCESS_PREPARED = 1;
        private const int eSTATE_WIZARD_SYSTEM_ACCESS_ACTIVE = 2;

        /// <summary>
        /// LIN protocol version passed to initForDsLinApi, kept alongside the LIN adapter that
        /// received the same values.
        /// </summary>
        int m_linProtocolMajorVers;
        int m_linProtocolMinorVers;
        /// <summary>
        /// Selects which adapter field the dispatching methods use; the other adapter fields may
        /// still hold earlier adapters but are ignored while this value names a different bus.
        /// </summary>
        eBusType busType;
        IDCIAdapterBusNav canAdapter;
        ILINAdapterBusNav linAdapter;
        IFLXAdapterBusNav flxAdapter;
        int m_iState;

        string sPlatformName;
        /// <summary>
        /// Host clock used for frame offsets and for the latency estimate in getHostAndTargetTime;
        /// created once in the constructor.
        /// </summary>
        CPrecisionTimer m_PerfTimer;

        public DSCPCSystemAccess()
        {
            m_iState = eSTATE_WIZARD_SYSTEM_ACCESS_UNPREPARED;
            m_PerfTimer = new CPrecisionTimer();
        }
        /// <summary>
        /// Returns the interface name stored by the last init method, or null if no init method has
        /// run.
        /// </summary>
        public virtual string getSystemName() { return sPlatformName; }

        /// <summary>
        /// Get the host time in seconds corresponding to the target time.
        /// </summary>
        public virtual bool getHostAndTargetTime(ref long hostTime, ref long targetTime, ref long latency)
        {
            //Get the point of time of the reference frame sample time:
            long ht = m_PerfTimer.NowHighResTicks();
            // Reads the target clock of the selected adapter; with any other busType the caller's
            // targetTime is left unchanged.
            switch (busType)
            {
                case eBusType.CAN:
                    targetTime = canAdapter.getTargetTimeTicks();
                    break;
                case eBusType.LIN:
                    targetTime = linAdapter.getTargetTimeTicks();
                    break;
                case eBusType.FLX:
                    targetTime = flxAdapter.getTargetTimeTicks();
                    break;
            }
            //Estimate hostTime as the time sample + latency (=execution time):
            latency = m_PerfTimer.NowHighResTicks() - ht;
            // Takes the host time as the midpoint of the two host reads around the target read: a
            // first read of 1000 and a second of 1040 give latency 40 and hostTime 1020. The
            // method returns true in every case.
            hostTime = ht + latency / 2;
            return true;
        }
        //Control
        public virtual bool isOnline()
        {

            // Reports false when busType matches none of the three adapters, which also makes
            // getCANorLINCapture return 0.
            switch (busType)
            {
                case eBusType.CAN:
                    return canAdapter.isOnline();
                case eBusType.LIN:
                    return linAdapter.isOnline();
                case eBusType.FLX:
                    return flxAdapter.isOnline();
                default:
                    return false;
            }
        }
        //Utility
        public virtual string getUsedAdapterTypeName()
        {
            // Returns an empty string when busType matches no adapter.
            switch (busType)
            {
                case eBusType.CAN:
                    return canAdapter.getUsedAdapterTypeName();
                case eBusType.LIN:
                    return linAdapter.getUsedAdapterTypeName();
                case eBusType.FLX:
                    return flxAdapter.getUsedAdapterTypeName();
                default:
                    return "";
            }
        }
        public virtual uint getUsedHwSerialNumber()
        {
            switch (busType)
            {
                case eBusType.CAN:
                    return canAdapter.getUsedHwSerialNumber();
                case eBusType.LIN:
                    return linAdapter.getUsedHwSerialNumber();
                case eBusType.FLX:
                    uint serialNumber;
                    // The FlexRay adapter reports its serial as a string, so it is parsed here:
                    // "12345" yields 12345, while an empty, non-numeric or out-of-range string
                    // yields 0.
                    return uint.TryParse(flxAdapter.getUsedHwSerialNumber(), out serialNumber) ? serialNumber : 0;
                default:
                    return 0;
            }
        }
        public virtual uint getUsedBaudrate()
        {
            // FlexRay has no case here, so it falls to the default and reports 0, as does an unset
            // bus type.
            switch (busType)
            {
                case eBusType.CAN:
                    return canAdapter.getUsedBaudrate();
                case eBusType.LIN:
                    return linAdapter.getUsedBaudrate();
                default:
                    return 0;
            }
        }
        public virtual uint getUsedControllerIndex()
        {
            // 0 is returned both for an unset bus type and for a real controller index of 0, so
            // callers cannot tell the two apart.
            switch (busType)
            {
                case eBusType.CAN:
                    return canAdapter.getUsedControllerIndex();
                case eBusType.LIN:
                    return linAdapter.getUsedControllerIndex();
                case eBusType.FLX:
                    return flxAdapter.getUsedControllerIndex();
                default:
                    return 0;
            }
        }

        public bool getFlxConfig(IFlxControllerConfig cfg)
        {
            // Acts only when the FlexRay adapter is selected and exists; the field is read once
            // into a local so the null check and the call use the same reference. In every other
            // case it returns false without touching cfg.
            if (eBusType.FLX == busType)
            {
                IFLXAdapterBusNav navFlx = flxAdapter;
                if (null != navFlx)
                  return navFlx.getConfiguration(cfg);
            }
            return false;
        }
        //Control
        public bool startFlxController(IFlxControllerConfig cfg)
        {
           // Same guard as getFlxConfig: false unless busType is FLX and an adapter exists,
           // otherwise the adapter's own start result.
           if (eBusType.FLX == busType)
            {
                IFLXAdapterBusNav navFlx = flxAdapter;
                if (null != navFlx)
                    return navFlx.startController(cfg);
            }
            return false;
        }
        //Utility
        public virtual int initForDsFlxApi(string sVendorName, string sInterfaceName, string serial, uint controllerIndex)
        {
            // Sets the bus type before building the adapter, and the new adapter replaces the
            // field's earlier FlexRay adapter. Returns 1 when the new adapter reports online and 0
            // otherwise; busType stays FLX even on 0, so later calls dispatch to that offline
            // adapter.
            busType = eBusType.FLX;
            FLXAdapterBusNav flx = new FLXAdapterBusNav(sVendorName, sInterfaceName, serial, controllerIndex);

            flxAdapter = flx;
            sPlatformName = sInterfaceName;
            return flx.isOnline() ? 1 : 0;
        }

        //Utility
        public virtual int initForDsLinApi(string sVendorName, string sInterfaceName, uint serial, uint controllerIndex, uint ulBaudrate, int linProtocolMajorVers, int linProtocolMinorVers)
        {
            // Stores the LIN protocol version both in the new adapter and in this object and names
            // the platform after the interface; returns 1 only if the adapter comes up online.
            busType = eBusType.LIN;
            LINAdapterBusNav lin = new LINAdapterBusNav(sVendorName, sInterfaceName, serial, controllerIndex, ulBaudrate, linProtocolMajorVers, linProtocolMinorVers);

            linAdapter = lin;
            m_linProtocolMajorVers = linProtocolMajorVers;
            m_linProtocolMinorVers = linProtocolMinorVers;
            sPlatformName = sInterfaceName;
            return lin.isOnline() ? 1 : 0;
        }
        //Utility
        public virtual int initForDsCanApi(string sVendorName, string sInterfaceName, uint serial, byte ucBtr0, byte ucBtr1, uint controllerIndex)
        {
            // Passes ucBtr0 and ucBtr1 unchanged to the CAN adapter; getUsedBaudrate later reads
            // the rate back from that adapter rather than from these bytes.
            busType = eBusType.CAN;
            DCIAdapterBusNav pDci = new DCIAdapterBusNav(
                sVendorName
                , sInterfaceName
                , serial
                , ucBtr0
                 , ucBtr1
                , controllerIndex
                );
            canAdapter = pDci;
            sPlatformName = sInterfaceName;
            return pDci.isOnline() ? 1 : 0;
        }
        //Utility
        public virtual int initForPHSBusPlatformWithDsDAQ(String sNameOrIP, bool netConnection)
        {
            // Returns 0 without any setup, as do the other non-bus platform init methods below;
            // none of them changes busType, the adapters or the capture state.
            return 0;
        }
        //Utility
        public virtual int initForPHSBusMPPlatformWithDsDAQ(List<String> names, bool netConnection)
        {
            return 0;
        }

        public virtual int initForScalexio(String sDeviceName, String sApplicationImageFilePath)
        {
            return 0;
        }

        public virtual int initForScalexioMC(String sDeviceName, String sApplicationUUID)
        {
            return 0;
        }

        public virtual int initForScalexioMCMultiApp(String ipAddr, List<String> applicationUUIDs)
        {
            return 0;
        }
        //Control
        public virtual void flushToStart()
        {
            // Drops frames already queued in the CAN or LIN adapter before a capture begins;
            // FlexRay and an unset bus type are left untouched.
            switch (busType)
            {
                case eBusType.CAN:
                    canAdapter.flushReceiveQueue();
                    break;
                case eBusType.LIN:
                    linAdapter.flushReceiveQueue();
                    break;
            }
        }

        //Utility
        public virtual void reset()
        {
            // Takes the selected adapter offline and then forces the capture state back to
            // unprepared, whatever it was. This is the only way to leave the prepared state, so it
            // is what allows prepareCANorLINBusCapture to succeed again.
            switch (busType)
            {
                case eBusType.CAN:
                    canAdapter.goOffline();
                    break;
                case eBusType.LIN:
                    linAdapter.goOffline();
                    break;
                case eBusType.FLX:
                    flxAdapter.goOffline();
                    break;
            }
            m_iState = eSTATE_WIZARD_SYSTEM_ACCESS_UNPREPARED;
        }

        public virtual int prepareCANorLINBusCapture(string sBoardName, int lTaskIndex,
                         IBusMonitoringData[] hMonitoringData,
                         IVariableAddrInfo[] sIDAddrInfo, IVariableAddrInfo[] sSERVICEAddrInfo,
                         IVariableAddrInfo[] sDATA1AddrInfo, IVariableAddrInfo[] sDATA2AddrInfo)
        {
            // All parameters are ignored and only the state matters: the first call after
            // construction or reset returns 1, and later calls return 0 until reset, because both
            // prepared and active fail this check.
            if (eSTATE_WIZARD_SYSTEM_ACCESS_UNPREPARED == m_iState) //=0
            {
                m_iState = eSTATE_WIZARD_SYSTEM_ACCESS_PREPARED; //=1
                return 1;
            }
            return 0;
        }

        public virtual int startCANorLINBusCapture(string sBoardName, int lTaskIndex,
                       IBusMonitoringData[] hMonitoringData)
        {
            // Succeeds only from prepared, so a start without a prepare returns 0, and so does a
            // second start while the capture is already active.
            if (eSTATE_WIZARD_SYSTEM_ACCESS_PREPARED == m_iState) //=1
            {
                m_iState = eSTATE_WIZARD_SYSTEM_ACCESS_ACTIVE; //=2
                return 1;
            }
            return 0;
        }

        public virtual int getCANorLINCapture(string sBoardName, int lTaskIndex, IBusMonitoringData[] hMonitoringData)
        {
            // Three preconditions each return 0 before the buffer is touched: the adapter must be
            // online, the caller must pass exactly one monitoring buffer, and the capture must be
            // active.
            if (!isOnline()) return 0;
            if (1 != hMonitoringData.GetLength(0))
            {
                // Temp use of buffer 0. It is not clear how to associate thie hMonitorData [1,x] to NavTargets
                return 0;
            }
            if (0 == isActiveCANorLINCapture(sBoardName, lTaskIndex))
            {
                return 0;
            }

            // Clear runs before any frame is added, so after this call the buffer's timing fields
            // and queue reflect only this drain.
            hMonitoringData[0].Clear();
            switch (busType)
            {
                case eBusType.CAN:
                    {
                        uint receivedFrameCount = 0;
                        ICanFrame[] receivedCanFrames = canAdapter.canRx(ref receivedFrameCount);
                        // The Rx call returns the array and the frame count separately, and the
                        // loop below trusts the count, not the array length. The first frame's
                        // application timestamp becomes TApp0, and its offset from the current
                        // host time is stored: a frame stamped 10.250 s, read when the host clock
                        // shows 10.300 s, gives -0.050.
                        if (receivedFrameCount > 0)
                        {
                            hMonitoringData[0].TApp0 = receivedCanFrames[0].ApplicationTimestamp;
                            hMonitoringData[0].TAppMinusTHWSample=receivedCanFrames[0].ApplicationTimestamp - m_PerfTimer.NowHighResSeconds();
                        }
                        for (uint rData = 0; rData < receivedFrameCount; rData++)
                        {
                            hMonitoringData[0].EnqueueCanDeviceFrame(
                                receivedCanFrames[rData]);
                        }
                        break;
                    }
                case eBusType.LIN:
                    {
                        uint receivedFrameCount = 0;
                        ILinFrame[] receivedLinFrames = linAdapter.linRx(ref receivedFrameCount);
                        // Same handling as for CAN: the first LIN frame sets TApp0 and its offset
                        // from host time, then every counted frame is enqueued in receive order.
                        if (receivedFrameCount > 0)
                        {
                            hMonitoringData[0].TApp0 = receivedLinFrames[0].ApplicationTimestamp;
                            hMonitoringData[0].TAppMinusTHWSample = receivedLinFrames[0].ApplicationTimestamp - m_PerfTimer.NowHighResSeconds();
                        }
                        for (uint rData = 0; rData < receivedFrameCount; rData++)
                        {
                            hMonitoringData[0].EnqueueLinDeviceFrame(
                                receivedLinFrames[rData]);
                        }
                        break;
                    }
                case eBusType.FLX:
                    {
                        uint receivedFrameCount = 0;
                        IFlxFrame[] receivedFlxFrames = flxAdapter.flxRx(ref receivedFrameCount);
                        // FlexRay frames follow the same pattern; with zero frames neither timing
                        // field is written after Clear.
                        if (receivedFrameCount > 0)
                        {
                            hMonitoringData[0].TApp0 = receivedFlxFrames[0].ApplicationTimestamp;
                            hMonitoringData[0].TAppMinusTHWSample = receivedFlxFrames[0].ApplicationTimestamp - m_PerfTimer.NowHighResSeconds();
                        }
                        for (uint rData = 0; rData < receivedFrameCount; rData++)
                        {
                            hMonitoringData[0].EnqueueFlxDeviceFrame(
                                receivedFlxFrames[rData]);
                        }
                        break;
                    }
            }


            // Returns 1 even when no frame arrived, so 1 means the preconditions held, not that
            // data was read.
            return 1;
        }

        public virtual int stopCANorLINCapture(string sBoardName, int lTaskIndex)
        {
            // Moves active back to prepared, so a capture can be restarted with
            // startCANorLINBusCapture without preparing again; returns 0 when no capture is
            // active.
            if (eSTATE_WIZARD_SYSTEM_ACCESS_ACTIVE == m_iState) //=2
            {
                m_iState = eSTATE_WIZARD_SYSTEM_ACCESS_PREPARED; //=1
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Board name and task index are ignored, because there is one capture state for the whole
        /// object.
        /// </summary>
        public virtual int isActiveCANorLINCapture(string sBoardName, int lTaskIndex)
        {
            return (eSTATE_WIZARD_SYSTEM_ACCESS_ACTIVE == m_iState) ? 1 : 0;
        }

        public virtual int isPreparedCANorLINCapture(string sBoardName, int lTaskIndex)
        {
            return (eSTATE_WIZARD_SYSTEM_ACCESS_PREPARED == m_iState) ? 1 : 0;
        }

        /// <summary>
        /// Tells callers that the address-based reads and writes below are emulated; each of them
        /// returns 1 without reading or writing vAddrInfo.
        /// </summary>
        public virtual bool readWriteIsEmulated()
        {
            return true;
        }  
        public virtual int writeByAddr(IVariableAddrInfo vAddrInfo)
        {
            return 1;
        }
        public virtual int readByAddr(ref IVariableAddrInfo vAddrInfo)
        {
            return 1;
        }
        public virtual int writeUINT8ByAddr(IVariableAddrInfo vAddrInfo)
        {
            return 1;
        }

        public virtual int writeUINT16ByAddr(IVariableAddrInfo vAddrInfo)
        {
            return 1;
        }

        public virtual int writeUINT32ByAddr(IVariableAddrInfo vAddrInfo)
        {
            return 1;
        }

        public virtual int writeUINT64ByAddr(IVariableAddrInfo vAddrInfo)
        {
            return 1;
        }

        public virtual int writeINT8ByAddr(IVariableAddrInfo vAddrInfo)
        {
            return 1;
        }

        public virtual int writeINT16ByAddr(IVariableAddrInfo vAddrInfo)
        {
            return 1;
        }

        public virtual int writeINT32ByAddr(IVariableAddrInfo vAddrInfo)
        {
            return 1;
        }

        public virtual int writeINT64ByAddr(IVariableAddrInfo vAddrInfo)
        {
            return 1;
        }

        public virtual int writeFLOAT32ByAddr(IVariableAddrInfo vAddrInfo)
        {
            return 1;
        }

        public virtual int writeFLOAT64ByAddr(IVariableAddrInfo vAddrInfo)
        {
            return 1;
        }
 
        public virtual int readUINT8ByAddr(ref IVariableAddrInfo vAddrInfo)
        {
            return 1;
        }

        public virtual int readUINT16ByAddr(ref IVariableAddrInfo vAddrInfo)
        {
            return 1;
        }

        public virtual int readUINT32ByAddr(ref IVariableAddrInfo vAddrInfo)
        {
            return 1;
        }

        public virtual int readUINT64ByAddr(ref IVariableAddrInfo vAddrInfo)
        {
            return 1;
        }

        public virtual int readINT8ByAddr(ref IVariableAddrInfo vAddrInfo)
        {
            return 1;
        }

        public virtual int readINT16ByAddr(ref IVariableAddrInfo vAddrInfo)
        {
            return 1;
        }

        public virtual int readINT32ByAddr(ref IVariableAddrInfo vAddrInfo)
        {
            return 1;
        }

        public virtual int readINT64ByAddr(ref IVariableAddrInfo vAddrInfo)
        {
            return 1;
        }

        public virtual int readFLOAT32ByAddr(ref IVariableAddrInfo vAddrInfo)
        {
            return 1;
        }

        public virtual int readFLOAT64ByAddr(ref IVariableAddrInfo vAddrInfo)
        {
            return 1;
        }
    } // public class DSCPCSystemAccess : IRTSystemAccess
}
