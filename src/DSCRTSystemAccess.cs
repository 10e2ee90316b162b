using System;
using System.Runtime.InteropServices;
using torneTec.Router.Interop.DTA;
using System.Collections.Generic;

namespace CmnDSValueAccessCore
{
    public partial class DSCRTSystemAccess : IRTSystemAccess
    {
        #region Static members
        /// <summary>
        /// Holds 0. Every capture method except the two query methods compares m_iState against it
        /// and refuses work with 0 while they are equal, so this value means "not initialized".
        /// </summary>
        private static int s_icInitState = 0; // the global init state
        private static int s_icDTATrcInitState = 2;
        #endregion

        #region instance members
        private double m_dMitPeriod;
        private double m_dMatPeriod;

        private unsafe void* m_pDTAAppl;
        private unsafe void* m_pPlatformHandler;

        /// <summary>
        /// Maps a service id to its capture object. prepareCANorLINBusCapture is the only method
        /// here that adds entries, so start, get and stop fail for an id that was never prepared.
        /// </summary>
        private Dictionary<int, DSCCapture> m_CaptureDict;

        /// <summary>
        /// Current state, compared with s_icInitState before any capture is touched. While it
        /// equals that value, every capture call except the queries returns 0.
        /// </summary>
        private int m_iState;
        private bool m_assertionRaised;
        private string sBoardName;
        private CPrecisionTimer m_PerfTimer;

        //#############################################################
        // lazy initialization
        // To avoid multiple initialization calls having to be called before
        // accessing anything on hardware we do this lazy approach:
        // Calls of type 'initForXXX' below just set flags and store relevant
        // data not doing any expensive hardware intializations which will be
        // done lates (in LazyInitCheck()) when the first 'access' is made (most
        // probably in an OA simulation or via PM accses).
        private bool m_phsLazyInitRequest;
        private string m_phs_NameOrIP;
        private bool m_phs_netConnection;

        private bool m_scalexioLazyInitRequest;
        /// <summary>
        /// Shared by initForScalexio and initForScalexioMC, so whichever of them runs last sets the
        /// device name.
        /// </summary>
        private string m_scalexio_DeviceName;
        private string m_scalexio_ApplicationImageFilePath;
        private bool m_scalexioMCLazyInitRequest;
        private string m_scalexioMC_ApplicationUUID;
        #endregion

        #region constructor + IObject + IRTSystemAccess
        //=============================
        public DSCRTSystemAccess()
        {
            // All construction work is delegated to create(). recycle() calls the same method
            // after cleanup() to rebuild the instance in place.
            create();
        }

        public virtual string getSystemName()
        {
            return sBoardName;
        }
        public virtual void flushToStart()
        {
        }

        public virtual void reset()
        {
            // Only calls cleanup() and does not call create() again. recycle() is the path that
            // tears down and rebuilds.
            cleanup();
        }

        public virtual int initForDsFlxApi(string sVendorName, string sInterfaceName, string serial, UInt32 controllerIndex)
        {
            return 0;
        }

        public virtual int initForDsLinApi(string sVendorName, string sInterfaceName, UInt32 serial, UInt32 controllerIndex, UInt32 ulBaudrate, int linProtocolMajorVers, int linProtocolMinorVers)
        {
            return 0;                // 0:returns always 0, since never implemented
        }

        public virtual int initForDsCanApi(string sVendorName, string sInterfaceName, UInt32 serial, byte ucBtr0, byte ucBtr1, UInt32 controllerIndex)
        {
            return 0;
        }

        public virtual int initForPHSBusMPPlatformWithDsDAQ(List<string> names, [MarshalAs(UnmanagedType.U1)]bool netConnection)
        {
            return 0;
        }

        public virtual int initForPHSBusPlatformWithDsDAQ(string sNameOrIP, [MarshalAs(UnmanagedType.U1)] bool netConnection)
        {
            // Does no hardware work. It stores the arguments and raises the request flag for
            // LazyInitCheck to act on at the first real access, then returns 1 at once.
            m_phsLazyInitRequest = true;
            m_phs_NameOrIP = sNameOrIP;
            m_phs_netConnection = netConnection;
            return 1; // Hardware init see 'LazyInitCheck'
        }

        public virtual int initForScalexio(string sDeviceName, string sApplicationImageFilePath)
        {
            // Like the PHS variant, this only records the device and image path and raises the
            // flag. Hardware errors therefore show up at the first read, write or capture prepare,
            // not here.
            m_scalexioLazyInitRequest = true;
            m_scalexio_DeviceName = sDeviceName;
            m_scalexio_ApplicationImageFilePath = sApplicationImageFilePath;
            return 1; // Hardware init see 'LazyInitCheck'
        }

        public virtual int initForScalexioMC(string sDeviceName, string sApplicationUUID)
        {
            m_scalexioMCLazyInitRequest = true;
            m_scalexio_DeviceName = sDeviceName;
            m_scalexioMC_ApplicationUUID = sApplicationUUID;
            return 1; // Hardware init see 'LazyInitCheck'
        }

        public virtual int initForScalexioMCMultiApp(string ipAddr, List<string> applicationUUIDs)
        {
            return 0;
        }


        //==============
        // Bus Capture

        public virtual unsafe int prepareCANorLINBusCapture(
            string sBoardName,
            int lServiceId,  
            IBusMonitoringData[] hMonitoringData, 
            IVariableAddrInfo[] sIDAddrInfo,      
            IVariableAddrInfo[] sSERVICEAddrInfo, 
            IVariableAddrInfo[] sDATA1AddrInfo,   
            IVariableAddrInfo[] sDATA2AddrInfo)   
        {

            // Runs before the pointer and state check, so a pending lazy init request can still
            // make m_pDTAAppl valid on this first access. start, get and stop do not call it and
            // rely on an earlier access having done so.
            LazyInitCheck();
            
            if (null == m_pDTAAppl || s_icInitState == m_iState)
            {
                string sReason = "prepareCANorLINBusCapture::Null pointer/init state";
                diagnosticOutput("Error: " + sReason, 0);
                return 0;
            }

            // The first prepare for an id creates and stores a new capture object. Later prepares
            // for the same id reuse it, so preparing twice never adds a duplicate key.
            if (!m_CaptureDict.ContainsKey(lServiceId))
            {
                DSCCapture dscCapture = new DSCCapture();
                m_CaptureDict.Add(lServiceId, dscCapture);
            }
            // The untyped application pointer is cast to the concrete interop type here and passed
            // on to the capture object, which does the actual preparation.
            DsCDTAApplication* dTAAppl = (DsCDTAApplication*)m_pDTAAppl;
            return m_CaptureDict[lServiceId].prepareCANorLINBusCapture(
                dTAAppl, lServiceId, hMonitoringData, sIDAddrInfo, sSERVICEAddrInfo, sDATA1AddrInfo, sDATA2AddrInfo);
        }


        public virtual unsafe int startCANorLINBusCapture(string sBoardName, int lServiceId, IBusMonitoringData[] hMonitoringData)  
        {
            if (null == m_pDTAAppl || s_icInitState == m_iState)
            {
                const string sReason = "startCapture::Null pointer";
                diagnosticOutput("Error: " + sReason, 0);
                return 0;
            }

            // Start depends on a prior prepare for the same id. Without one there is no dictionary
            // entry, and the call logs an error and returns 0.
            if (!m_CaptureDict.ContainsKey(lServiceId))
            {
                const string sReason = "startCANorLINBusCapture::Capture ServiceId not found.";
                diagnosticOutput("Error: " + sReason, 0);
                return 0;
            }
            return m_CaptureDict[lServiceId].startCANorLINBusCapture(hMonitoringData);
        }

        public virtual unsafe int stopCANorLINCapture(string sBoardName, int lServiceId)
        {
            if (null == m_pDTAAppl || s_icInitState == m_iState)
            {
                const string sReason = "stopCANorLINCapture::Null pointer/init state";
                diagnosticOutput("Error: " + sReason, 0);
                return 0;
            }

            // stop all bus captures
            if (lServiceId < 0)
            {
                int retVal = 1;
                foreach (DSCCapture dscCapture in m_CaptureDict.Values)
                {
                    int res = dscCapture.stopCANorLINCapture(
                        (DsCDTAApplication*)m_pDTAAppl);
                    if (res < 1)
                    {
                        retVal = 0;
                        // Do not abort here just because of one problem, let other capture stop.
                    }
                }
                return retVal;
            }

            // hasError is passed the "key missing" condition. A nonzero result means the id was
            // never prepared, and the method returns 0 without touching any capture.
            if (0 != hasError(!m_CaptureDict.ContainsKey(lServiceId), 0, "stopCANorLINCapture::Capture ServiceId not found."))
            {
                return 0;
            }

            return m_CaptureDict[lServiceId].stopCANorLINCapture(
                (DsCDTAApplication*)m_pDTAAppl);
        }

        public virtual unsafe int getCANorLINCapture(string sBoardName, int lServiceId, IBusMonitoringData[] hMonitoringData) 
        {
            // Same guard as the other capture calls. A null application pointer or the initial
            // state yields 0 plus a diagnostic message, before any dictionary lookup.
            if (null == m_pDTAAppl || s_icInitState == m_iState)
            {
                string sReason = "getCapture:: Null pointer";
                diagnosticOutput("Error: " + sReason, 0);
                return 0;
            }

            if (!m_CaptureDict.ContainsKey(lServiceId))
            {
                string sReason = "getCANorLINCapture::Capture ServiceId not found.";
                diagnosticOutput("Error: " + sReason, 0);
                return 0;
            }

            return m_CaptureDict[lServiceId].getCANorLINCapture(hMonitoringData);
        }

        public virtual int isActiveCANorLINCapture(string sBoardName, int lServiceId)
        {
            // With a negative id the method returns 1 as soon as any capture reports a value above
            // 0. It returns 0 if none does, including when no capture was ever prepared. It needs
            // neither the application pointer nor the init state.
            if (lServiceId < 0)  // any service
            {
                foreach (DSCCapture dscCapture in m_CaptureDict.Values)
                {
                    if (dscCapture.isActiveCANorLINCapture() > 0)
                    {
                        return 1;
                    }
                }
                return 0;
            }
            if (!m_CaptureDict.ContainsKey(lServiceId))
            {
                return 0;
            }
            return m_CaptureDict[lServiceId].isActiveCANorLINCapture();
    }

        public virtual int isPreparedCANorLINCapture(string sBoardName, int lServiceId)
        {
            // Unlike the active check, a negative id gets no special "any service" meaning here.
            // It is looked up as an ordinary key and normally yields 0.
            if (!m_CaptureDict.ContainsKey(lServiceId))
            {
                return 0;
            }
            return m_CaptureDict[lServiceId].isPreparedCANorLINCapture();
        }

        //==============
        // read/write
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool readWriteIsEmulated()
        {
            return false;
        }
        public virtual int readByAddr(ref IVariableAddrInfo vAddrInfo)
        {
            // Validity is checked before LazyInitCheck, so an invalid address never triggers
            // hardware initialization. It only logs a message and returns 0.
            if (!vAddrInfo.Valid)
            {
                string sReason = "readByAddr::Invalid addr info.";
                diagnosticOutput("Error: " + sReason,0);
                return 0;
            }

            LazyInitCheck();
            // Dispatches on the declared data type to the matching typed reader. Any type without
            // a case, such as one added to DataType later, falls to the default and returns 0
            // without a diagnostic message.
            switch (vAddrInfo.getType())
            {
                case DataType.DT_FLOAT32:
                    // vAddrInfo is passed on by ref, so the typed reader works on the caller's
                    // variable itself and may replace the reference it holds.
                    return readFLOAT32ByAddr(ref vAddrInfo);
                case DataType.DT_FLOAT64:
                    return readFLOAT64ByAddr(ref vAddrInfo);

                case DataType.DT_INT32:
                    return readINT32ByAddr(ref vAddrInfo);
                case DataType.DT_INT8:
                    return readINT8ByAddr(ref vAddrInfo);
                case DataType.DT_INT16:
                    return readINT16ByAddr(ref vAddrInfo);
                case DataType.DT_INT64:
                    return readINT64ByAddr(ref vAddrInfo);

                case DataType.DT_UINT8:
                    return readUINT8ByAddr(ref vAddrInfo);
                case DataType.DT_UINT16:
                    return readUINT16ByAddr(ref vAddrInfo);
                case DataType.DT_UINT32:
                    return readUINT32ByAddr(ref vAddrInfo);
                case DataType.DT_UINT64:
                    return readUINT64ByAddr(ref vAddrInfo);
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Mirrors readByAddr: it checks validity first, then runs the lazy init, then dispatches
        /// by type. Unlike the reader it takes the address info by value, so the typed writers
        /// cannot replace the caller's reference.
        /// </summary>
        public virtual int writeByAddr(IVariableAddrInfo vAddrInfo)
        {
            if (!vAddrInfo.Valid)
            {
                string sReason = "writeByAddr::Invalid addr info.";
                diagnosticOutput("Error: " + sReason, 0);
                return 0;
            }

            LazyInitCheck();
            switch (vAddrInfo.getType())
            {
                case DataType.DT_FLOAT32:
                    return writeFLOAT32ByAddr(vAddrInfo);
                case DataType.DT_FLOAT64:
                    return writeFLOAT64ByAddr(vAddrInfo);

                case DataType.DT_INT32:
                    return writeINT32ByAddr(vAddrInfo);

                case DataType.DT_INT8:
                    return writeINT8ByAddr(vAddrInfo);

                case DataType.DT_INT16:
                    return writeINT16ByAddr(vAddrInfo);

                case DataType.DT_INT64:
                    return writeINT64ByAddr(vAddrInfo);

                case DataType.DT_UINT8:
                    return writeUINT8ByAddr(vAddrInfo);

                case DataType.DT_UINT16:
                    return writeUINT16ByAddr(vAddrInfo);

                case DataType.DT_UINT32:
                    return writeUINT32ByAddr(vAddrInfo);

                case DataType.DT_UINT64:
                    return writeUINT64ByAddr(vAddrInfo);

                default:
                    return 0;
            }
        }
        #endregion
        #region internal helpers

        private void diagnosticOutput(string text, Int64 errorCode)
        {
            // Once a board name is set, messages are prefixed with it. For example, sBoardName
            // "DS1" and text "Error: x" gives "<DS1> Error: x". With a null name the text passes
            // through unchanged.
            if (sBoardName != null)
                text = "<" + sBoardName + "> " + text;
            // Every message from this class is reported under the fixed source tag
            // "SPPlatformAccess", with the given error code passed through.
            DiagnosticOutput.DiagnosticMessage("SPPlatformAccess", text, errorCode);
        }
        #endregion

        #region System Management
        private void recycle()
        {
            // The order matters: cleanup() must release the current resources before create() sets
            // up fresh ones. Reversing the two would tear down the newly created state.
            cleanup();
            create();
        }

        #endregion

        #region MiniPlatform access

        unsafe DSCMiniPlatformHandler* GetPlatformHandler()
        {
            // Reinterprets the stored untyped pointer as the mini-platform handler type. There is
            // no null check, so callers receive whatever m_pPlatformHandler currently holds.
            return (DSCMiniPlatformHandler*)m_pPlatformHandler;
        }
        #endregion
    }
}
