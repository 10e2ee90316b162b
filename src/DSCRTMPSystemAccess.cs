namespace CmnDSValueAccessCore
{
    using System.Collections.Generic;
    using System.Runtime.InteropServices;

    /// <summary>
    /// DSCRTMPSystemAccess class.
    /// </summary>
    public class DSCRTMPSystemAccess : IRTSystemAccess
    {
        /// <summary>
        /// sFirstBoardName string.
        /// </summary>
        private string sFirstBoardName;

        /// <summary>
        /// m_BoardNames list.
        /// </summary>
        private List<string> m_BoardNames;

        /// <summary>
        /// m_rtSystemAccessDict dictionary.
        /// </summary>
        private Dictionary<string, IRTSystemAccess> m_rtSystemAccessDict;

        /// <summary>
        /// m_rtSystemAccessWithCaptureDict dictionary.
        /// </summary>
        private Dictionary<string, IRTSystemAccess> m_rtSystemAccessWithCaptureDict;

        /// <summary>
        /// logError method.
        /// </summary>
        /// <param name="text">text string parameter</param>
        /// <param name="errorCode">errorCode long parameter</param>
        private void logError(string text, long errorCode)
        {
            // log the message
            DiagnosticOutput.DiagnosticMessage("MPPlatformAccess", text, errorCode);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DSCRTMPSystemAccess"/> class.
        /// </summary>
        public DSCRTMPSystemAccess()
        {
            // m_BoardNames keeps the requested order and includes boards that failed to initialise
            // during an init. m_rtSystemAccessDict holds only boards that connected.
            // m_rtSystemAccessWithCaptureDict holds boards with a successful prepare until reset.
            m_rtSystemAccessDict = new Dictionary<string, IRTSystemAccess>();
            m_rtSystemAccessWithCaptureDict = new Dictionary<string, IRTSystemAccess>();
            m_BoardNames = new List<string>();
            this.sFirstBoardName = null;
        }

        /// <summary>
        /// getSystemName method.
        /// </summary>
        /// <returns>The system name.</returns>
        public virtual string getSystemName()
        {
            // Null until a multi-board init succeeds, and null again after reset.
            return this.sFirstBoardName;
        }

        /// <summary>
        /// getHostAndTargetTime method.
        /// </summary>
        /// <param name="hostTime">hostTime long ref parameter</param>
        /// <param name="targetTime">targetTime long ref parameter</param>
        /// <param name="latency">latency long ref parameter</param>
        /// <returns>Return true if successful otherwise false.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool getHostAndTargetTime(ref long hostTime, ref long targetTime, ref long latency)
        {
            bool result = false;
            // Boards are tried in list order, and the first that returns true supplies the times.
            // With no boards the result is false and the ref arguments are untouched.
            foreach (string sBoardName in m_BoardNames)
            {
                result = m_rtSystemAccessDict[sBoardName].getHostAndTargetTime(ref hostTime, ref targetTime, ref latency);
                if (result == true)
                {
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// flushToStart method.
        /// </summary>
        public virtual void flushToStart()
        {
        }

        /// <summary>
        /// reset method.
        /// </summary>
        public virtual void reset()
        {
            try
            {
                // m_BoardNames can list boards that failed to initialise, which is why each one is
                // looked up before its reset.
                foreach (string b in m_BoardNames)
                {
                    if (m_rtSystemAccessDict.ContainsKey(b) == true)
                    {
                        m_rtSystemAccessDict[b].reset();
                    }
                }
            }
            finally
            {
                // The finally clears every collection even when a board's reset throws. The
                // exception still propagates, and boards after the failing one are not reset.
                m_rtSystemAccessDict.Clear();
                m_rtSystemAccessWithCaptureDict.Clear();
                m_BoardNames.Clear();
                this.sFirstBoardName = null;
            }
        }

        /// <summary>
        /// initForScalexioMCMultiApp method.
        /// </summary>
        /// <param name="ipAddr">ipAddr string parameter</param>
        /// <param name="applicationUUIDs">applicationUUIDs List<string> parameter</param>
        /// <returns>Returns integer value 1 is successful otherwise 0.</returns>
        public virtual int initForScalexioMCMultiApp(string ipAddr, List<string> applicationUUIDs)
        {
            // A null or empty list returns 0 without calling reset, so existing connections stay
            // in place.
            if (null != applicationUUIDs && applicationUUIDs.Count != 0)
            {
                // Any previous board set is dropped first, so a failed init leaves no boards
                // connected.
                this.reset();

                foreach (string sApplicationUUID in applicationUUIDs)
                {
                    // Names are recorded before the connection attempt, so the count check and
                    // reset below see failed boards too. A name listed twice makes Dictionary.Add
                    // throw once both copies connect.
                    m_BoardNames.Add(sApplicationUUID);
                    IRTSystemAccess rtSystemAccess = new DSCRTSystemAccess();

                    if (rtSystemAccess.initForScalexioMC(ipAddr, sApplicationUUID) != 0)
                    {
                        m_rtSystemAccessDict.Add(sApplicationUUID, rtSystemAccess);
                    }
                }

                // All or nothing: a single board that fails to connect resets every board that
                // did, and the method returns 0.
                if (m_rtSystemAccessDict.Count != this.m_BoardNames.Count)
                {
                    // Logged with diagnostic code 0. The PHS variant uses code 1.
                    DiagnosticOutput.DiagnosticMessage("MPPlatformAccess", "initForScalexioMCMultiApp not all Boards connected!", 0);

                    this.reset();
                    return 0;
                }

                // The first listed name becomes the system name.
                this.sFirstBoardName = this.m_BoardNames[0];
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// initForPHSBusMPPlatformWithDsDAQ method.
        /// </summary>
        /// <param name="boardNames">boardNames parameter</param>
        /// <param name="netConnection">netConnection parameter</param>
        /// <returns>Returns integer value 1 is successful otherwise 0.</returns>
        public virtual int initForPHSBusMPPlatformWithDsDAQ(List<string> boardNames, [MarshalAs(UnmanagedType.U1)]bool netConnection)
        {
            if (null != boardNames && boardNames.Count != 0)
            {
                this.reset();

                foreach (string sBoardName in boardNames)
                {
                    this.m_BoardNames.Add(sBoardName);
                    IRTSystemAccess rtSystemAccess = new DSCRTSystemAccess();

                    if (rtSystemAccess.initForPHSBusPlatformWithDsDAQ(sBoardName, netConnection) != 0)
                    {
                        m_rtSystemAccessDict.Add(sBoardName, rtSystemAccess);
                    }
                }

                // Same all-or-nothing rule. Because reset emptied m_BoardNames, boardNames.Count
                // equals its count here.
                if (m_rtSystemAccessDict.Count != boardNames.Count)
                {
                    DiagnosticOutput.DiagnosticMessage("MPPlatformAccess", "initForPHSBusMPPlatformWithDsDAQ not all Boards connected!", 1);

                    this.reset();
                    return 0;
                }

                this.sFirstBoardName = this.m_BoardNames[0];
                return 1;
            }
            
            return 0;
        }

        /// <summary>
        /// initForDsFlxApi method.
        /// </summary>
        /// <param name="sVendorName">sVendorName string parameter</param>
        /// <param name="sInterfaceName">sInterfaceName string parameter</param>
        /// <param name="serial">serial string parameter</param>
        /// <param name="controllerIndex">controllerIndex uint parameter</param>
        /// <returns>Returns integer value 0.</returns>
        public virtual int initForDsFlxApi(string sVendorName, string sInterfaceName, string serial, uint controllerIndex)
        {
            // This class does not support single-board inits: they always return 0 and change no
            // state.
            return 0;
        }

        /// <summary>
        /// initForDsCanApi method.
        /// </summary>
        /// <param name="sVendorName">sVendorName string parameter</param>
        /// <param name="sInterfaceName">sInterfaceName string parameter</param>
        /// <param name="serial">serial uint parameter</param>
        /// <param name="ucBtr0">ucBtr0 byte parameter</param>
        /// <param name="ucBtr1">ucBtr1 byte parameter</param>
        /// <param name="controllerIndex">controllerIndex uint parameter</param>
        /// <returns>Returns integer value 0.</returns>
        public virtual int initForDsCanApi(string sVendorName, string sInterfaceName, uint serial, byte ucBtr0, byte ucBtr1, uint controllerIndex)
        {
            return 0;
        }

        /// <summary>
        /// initForDsLinApi method.
        /// </summary>
        /// <param name="sVendorName">sVendorName string parameter</param>
        /// <param name="sInterfaceName">sInterfaceName string parameter</param>
        /// <param name="serial">serial uint parameter</param>
        /// <param name="controllerIndex">controllerIndex uint parameter</param>
        /// <param name="ulBaudrate">ulBaudrate uint parameter</param>
        /// <param name="linProtocolMajorVers">linProtocolMajorVers int parameter</param>
        /// <param name="linProtocolMinorVers">linProtocolMinorVers int parameter</param>
        /// <returns>Returns integer value 0.</returns>
        public virtual int initForDsLinApi(string sVendorName, string sInterfaceName, uint serial, uint controllerIndex, uint ulBaudrate, int linProtocolMajorVers, int linProtocolMinorVers)
        {
            return 0;
        }

        /// <summary>
        /// initForPHSBusPlatformWithDsDAQ method.
        /// </summary>
        /// <param name="sNameOrIP">sNameOrIP parameter</param>
        /// <param name="netConnection">netConnection parameter</param>
        /// <returns>Returns integer value 0.</returns>
        public virtual int initForPHSBusPlatformWithDsDAQ(string sNameOrIP, [MarshalAs(UnmanagedType.U1)]bool netConnection)
        {
            return 0;
        }

        /// <summary>
        /// initForScalexio method.
        /// </summary>
        /// <param name="sDeviceName">sDeviceName string parameter</param>
        /// <param name="sApplicationImageFilePath">sApplicationImageFilePath string parameter</param>
        /// <returns>Returns integer value 0.</returns>
        public virtual int initForScalexio(string sDeviceName, string sApplicationImageFilePath)
        {
            return 0;
        }

        /// <summary>
        /// initForScalexioMC method.
        /// </summary>
        /// <param name="sDeviceName">sDeviceName string parameter</param>
        /// <param name="sApplicationUUID">sApplicationUUID string parameter</param>
        /// <returns>Returns integer value 0.</returns>
        public virtual int initForScalexioMC(string sDeviceName, string sApplicationUUID)
        {
            return 0;
        }

        /// <summary>
        /// prepareCANorLINBusCapture method.
        /// </summary>
        /// <param name="sBoardName">sBoardName string parameter</param>
        /// <param name="lTaskIndex">lTaskIndex integer parameter</param>
        /// <param name="hMonitoringData">hMonitoringData IBusMonitoringData[] parameter</param>
        /// <param name="sIDAddrInfo">sIDAddrInfo IVariableAddrInfo[] parameter</param>
        /// <param name="sSERVICEAddrInfo">sSERVICEAddrInfo IVariableAddrInfo[] parameter</param>
        /// <param name="sDATA1AddrInfo">sDATA1AddrInfo IVariableAddrInfo[] parameter</param>
        /// <param name="sDATA2AddrInfo">sDATA2AddrInfo IVariableAddrInfo[] parameter</param>
        /// <returns>Returns integer value 0 or not 0.</returns>
        public virtual int prepareCANorLINBusCapture(string sBoardName, int lTaskIndex, IBusMonitoringData[] hMonitoringData, IVariableAddrInfo[] sIDAddrInfo, IVariableAddrInfo[] sSERVICEAddrInfo, IVariableAddrInfo[] sDATA1AddrInfo, IVariableAddrInfo[] sDATA2AddrInfo)
        {
            // sBoardName must not be null, because Dictionary.ContainsKey throws on a null key.
            // Only connected boards can be prepared.
            if (!m_rtSystemAccessDict.ContainsKey(sBoardName))
            {
                return 0;
            }
            IRTSystemAccess rtSystemAccess = m_rtSystemAccessDict[sBoardName];

            // These checks run after the board lookup, so null arrays with an unknown board return
            // 0 without logging.
            if (null == hMonitoringData || null == sIDAddrInfo || null == sSERVICEAddrInfo || null == sDATA1AddrInfo || null == sDATA2AddrInfo)
            {
                DiagnosticOutput.DiagnosticMessage("MPPlatformAccess", "prepareCANorLINBusCapture nullptr.", 2);
                return 0;
            }

            // Each array must hold exactly one element.
            if (!(1 == hMonitoringData.Length && 1 == sIDAddrInfo.Length && 1 == sSERVICEAddrInfo.Length && 1 == sDATA1AddrInfo.Length && 1 == sDATA2AddrInfo.Length))
            {
                DiagnosticOutput.DiagnosticMessage("MPPlatformAccess", "prepareCANorLINBusCapture dim mismatch.", 3);
                return 0;
            }

            int iRet = rtSystemAccess.prepareCANorLINBusCapture(sBoardName, lTaskIndex, hMonitoringData, sIDAddrInfo, sSERVICEAddrInfo, sDATA1AddrInfo, sDATA2AddrInfo);

            // Only a result of exactly 1 registers the board for capture. Repeating prepare on a
            // registered board keeps a single entry.
            if (1 == iRet)
            {
                if (m_rtSystemAccessWithCaptureDict.ContainsKey(sBoardName))
                {
                    m_rtSystemAccessWithCaptureDict[sBoardName] = rtSystemAccess;
                }
                else
                {
                    m_rtSystemAccessWithCaptureDict.Add(sBoardName, rtSystemAccess);
                }
            }

            return iRet;
        }

        /// <summary>
        /// startCANorLINBusCapture method.
        /// </summary>
        /// <param name="sBoardName">sBoardName string parameter</param>
        /// <param name="lTaskIndex">lTaskIndex integer parameter</param>
        /// <param name="hMonitoringData">hMonitoringData IBusMonitoringData[] parameter</param>
        /// <returns>Returns integer value 0 or 1.</returns>
        public virtual int startCANorLINBusCapture(string sBoardName, int lTaskIndex, IBusMonitoringData[] hMonitoringData)
        {
            int iRet = 0;
            // A board that was never prepared gives 0. sBoardName must not be null here either.
            if (m_rtSystemAccessWithCaptureDict.ContainsKey(sBoardName))
            {
                iRet = m_rtSystemAccessWithCaptureDict[sBoardName].startCANorLINBusCapture(sBoardName, lTaskIndex, hMonitoringData);
            }

            return iRet;
        }

        /// <summary>
        /// getCANorLINCapture method.
        /// </summary>
        /// <param name="sBoardName">sBoardName string parameter</param>
        /// <param name="lTaskIndex">lTaskIndex integer parameter</param>
        /// <param name="hMonitoringData">hMonitoringData IBusMonitoringData[] parameter</param>
        /// <returns>Returns integer value 0 or 1.</returns>
        public virtual int getCANorLINCapture(string sBoardName, int lTaskIndex, IBusMonitoringData[] hMonitoringData)
        {
            int iRet = 0;
            // Only boards registered by prepare are polled; any other name gives 0.
            if (m_rtSystemAccessWithCaptureDict.ContainsKey(sBoardName))
            {
                iRet = m_rtSystemAccessWithCaptureDict[sBoardName].getCANorLINCapture(sBoardName, lTaskIndex, hMonitoringData);
            }

            return iRet;
        }

        /// <summary>
        /// stopCANorLINCapture method.
        /// </summary>
        /// <param name="sBoardName">sBoardName string parameter</param>
        /// <param name="lTaskIndex">lTaskIndex integer parameter</param>
        /// <returns>Returns integer value 0 or 1.</returns>
        public virtual int stopCANorLINCapture(string sBoardName, int lTaskIndex)
        {
            int iRet = 0;
            // A negative lTaskIndex addresses every prepared board. sBoardName is then ignored and
            // may be null, and null with -1 is passed down.
            if (lTaskIndex < 0)
            {
                int iSum = 0;
                foreach (IRTSystemAccess rtSystemAccessWithCapture in m_rtSystemAccessWithCaptureDict.Values)
                {
                    iSum += rtSystemAccessWithCapture.stopCANorLINCapture(null, -1);
                }
                
                // The result is 1 if any board returned a positive value. Example: boards
                // returning 1, 0 and 0 give iSum 1 and a result of 1. With no prepared boards the
                // result is 0.
                if (iSum > 0)
                {
                    iRet = 1;
                }
                else
                {
                    iRet = 0;
                }
            }
            else if (m_rtSystemAccessWithCaptureDict.ContainsKey(sBoardName))
            {
                // Stopping leaves the board registered, so it can be started again without a new
                // prepare.
                iRet = m_rtSystemAccessWithCaptureDict[sBoardName].stopCANorLINCapture(sBoardName, lTaskIndex);
            }

            return iRet;
        }

        /// <summary>
        /// isActiveCANorLINCapture method.
        /// </summary>
        /// <param name="sBoardName">sBoardName string parameter</param>
        /// <param name="lTaskIndex">lTaskIndex integer parameter</param>
        /// <returns>Returns integer value 0 or 1.</returns>
        public virtual int isActiveCANorLINCapture(string sBoardName, int lTaskIndex)
        {
            int iRet = 0;
            // Same broadcast rule as stopCANorLINCapture: a negative index asks every prepared
            // board, and the answer is 1 if any of them is active.
            if (lTaskIndex < 0)
            {
                int iSum = 0;
                foreach(IRTSystemAccess rtSystemAccessWithCapture in m_rtSystemAccessWithCaptureDict.Values)
                {
                    iSum += rtSystemAccessWithCapture.isActiveCANorLINCapture(null, -1);
                }

                if (iSum > 0)
                {
                    iRet = 1;
                }
                else
                {
                    iRet = 0;
                }
            }
            else if (m_rtSystemAccessWithCaptureDict.ContainsKey(sBoardName))
            {
                iRet = m_rtSystemAccessWithCaptureDict[sBoardName].isActiveCANorLINCapture(sBoardName, lTaskIndex);
            }

            return iRet;
        }

        /// <summary>
        /// isPreparedCANorLINCapture method.
        /// </summary>
        /// <param name="sBoardName">sBoardName string parameter</param>
        /// <param name="lTaskIndex">lTaskIndex integer parameter</param>
        /// <returns>Returns integer value 0 or 1.</returns>
        public virtual int isPreparedCANorLINCapture(string sBoardName, int lTaskIndex)
        {
            int iRet = 0;
            // Unlike stop and isActive, a negative index has no broadcast meaning here; the call
            // goes only to the named board.
            if (m_rtSystemAccessWithCaptureDict.ContainsKey(sBoardName))
            {
                iRet = m_rtSystemAccessWithCaptureDict[sBoardName].isPreparedCANorLINCapture(sBoardName, lTaskIndex);
            }

            return iRet;
        }

        /// <summary>
        /// readWriteIsEmulated method.
        /// </summary>
        /// <returns>Return false.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool readWriteIsEmulated()
        {
            // Reads and writes go to the connected boards rather than being emulated.
            return false;
        }

        /// <summary>
        /// ByAddr read or write methods.
        /// </summary>
        /// <param name="vAddrInfo">vAddrInfo parameter</param>
        /// <returns>Returns integer value 0 or not 0.</returns>
        public virtual int writeByAddr(IVariableAddrInfo vAddrInfo)
        {
            // vAddrInfo and its BoardName must not be null. An unconnected board is logged and
            // gives 0, leaving vAddrInfo untouched.
            if (!m_rtSystemAccessDict.ContainsKey(vAddrInfo.BoardName))
            {
                string mess = "writeByAddr variable: board " + vAddrInfo.BoardName + " not connected.";
                // Diagnostic codes 4 to 25 are used one per ByAddr method in declaration order, so
                // each log entry names the failing call.
                DiagnosticOutput.DiagnosticMessage("MPPlatformAccess", mess, 4);

                return 0;
            }

            // The board's result is returned unchanged.
            return m_rtSystemAccessDict[vAddrInfo.BoardName].writeByAddr(vAddrInfo);
        }

        /// <summary>
        /// ByAddr read or write methods.
        /// </summary>
        /// <param name="vAddrInfo">vAddrInfo parameter</param>
        /// <returns>Returns integer value 0 or not 0.</returns>
        public virtual int readByAddr(ref IVariableAddrInfo vAddrInfo)
        {
            if (!m_rtSystemAccessDict.ContainsKey(vAddrInfo.BoardName))
            {
                string mess = "readByAddr variable: board " + vAddrInfo.BoardName + " not connected.";
                DiagnosticOutput.DiagnosticMessage("MPPlatformAccess", mess, 5);

                return 0;
            }

            // The ref is passed through, so the board may replace the caller's vAddrInfo
            // reference.
            return m_rtSystemAccessDict[vAddrInfo.BoardName].readByAddr(ref vAddrInfo);
        }

        /// <summary>
        /// ByAddr read or write methods.
        /// </summary>
        /// <param name="vAddrInfo">vAddrInfo parameter</param>
        /// <returns>Returns integer value 0 or not 0.</returns>
        public virtual int writeUINT8ByAddr(IVariableAddrInfo vAddrInfo)
        {
            if (!m_rtSystemAccessDict.ContainsKey(vAddrInfo.BoardName))
            {
                string mess = "writeUINT8ByAddr variable: board " + vAddrInfo.BoardName + " not connected.";
                DiagnosticOutput.DiagnosticMessage("MPPlatformAccess", mess, 6);

                return 0;
            }

            return m_rtSystemAccessDict[vAddrInfo.BoardName].writeUINT8ByAddr(vAddrInfo);
        }

        /// <summary>
        /// ByAddr read or write methods.
        /// </summary>
        /// <param name="vAddrInfo">vAddrInfo parameter</param>
        /// <returns>Returns integer value 0 or not 0.</returns>
        public virtual int writeUINT16ByAddr(IVariableAddrInfo vAddrInfo)
        {
            if (!m_rtSystemAccessDict.ContainsKey(vAddrInfo.BoardName))
            {
                string mess = "writeUINT16ByAddr variable: board " + vAddrInfo.BoardName + " not connected.";
                DiagnosticOutput.DiagnosticMessage("MPPlatformAccess", mess, 7);

                return 0;
            }

            return m_rtSystemAccessDict[vAddrInfo.BoardName].writeUINT16ByAddr(vAddrInfo);
        }

        /// <summary>
        /// ByAddr read or write methods.
        /// </summary>
        /// <param name="vAddrInfo">vAddrInfo parameter</param>
        /// <returns>Returns integer value 0 or not 0.</returns>
        public virtual int writeUINT32ByAddr(IVariableAddrInfo vAddrInfo)
        {
            if (!m_rtSystemAccessDict.ContainsKey(vAddrInfo.BoardName))
            {
                string mess = "writeUINT32ByAddr variable: board " + vAddrInfo.BoardName + " not connected.";
                DiagnosticOutput.DiagnosticMessage("MPPlatformAccess", mess, 8);

                return 0;
            }

            return m_rtSystemAccessDict[vAddrInfo.BoardName].writeUINT32ByAddr(vAddrInfo);
        }

        /// <summary>
        /// ByAddr read or write methods.
        /// </summary>
        /// <param name="vAddrInfo">vAddrInfo parameter</param>
        /// <returns>Returns integer value 0 or not 0.</returns>
        public virtual int writeUINT64ByAddr(IVariableAddrInfo vAddrInfo)
        {
            if (!m_rtSystemAccessDict.ContainsKey(vAddrInfo.BoardName))
            {
                string mess = "writeUINT64ByAddr variable: board " + vAddrInfo.BoardName + " not connected.";
                DiagnosticOutput.DiagnosticMessage("MPPlatformAccess", mess, 9);

                return 0;
            }

            return m_rtSystemAccessDict[vAddrInfo.BoardName].writeUINT64ByAddr(vAddrInfo);
        }

        /// <summary>
        /// ByAddr read or write methods.
        /// </summary>
        /// <param name="vAddrInfo">vAddrInfo parameter</param>
        /// <returns>Returns integer value 0 or not 0.</returns>
        public virtual int writeINT8ByAddr(IVariableAddrInfo vAddrInfo)
        {
            if (!m_rtSystemAccessDict.ContainsKey(vAddrInfo.BoardName))
            {
                string mess = "writeINT8ByAddr variable: board " + vAddrInfo.BoardName + " not connected.";
                DiagnosticOutput.DiagnosticMessage("MPPlatformAccess", mess, 10);

                return 0;
            }

            return m_rtSystemAccessDict[vAddrInfo.BoardName].writeINT8ByAddr(vAddrInfo);
        }

        /// <summary>
        /// ByAddr read or write methods.
        /// </summary>
        /// <param name="vAddrInfo">vAddrInfo parameter</param>
        /// <returns>Returns integer value 0 or not 0.</returns>
        public virtual int writeINT16ByAddr(IVariableAddrInfo vAddrInfo)
        {
            if (!m_rtSystemAccessDict.ContainsKey(vAddrInfo.BoardName))
            {
                string mess = "writeINT16ByAddr variable: board " + vAddrInfo.BoardName + " not connected.";
                DiagnosticOutput.DiagnosticMessage("MPPlatformAccess", mess, 11);

                return 0;
            }

            return m_rtSystemAccessDict[vAddrInfo.BoardName].writeINT16ByAddr(vAddrInfo);
        }

        /// <summary>
        /// ByAddr read or write methods.
        /// </summary>
        /// <param name="vAddrInfo">vAddrInfo parameter</param>
        /// <returns>Returns integer value 0 or not 0.</returns>
        public virtual int writeINT32ByAddr(IVariableAddrInfo vAddrInfo)
        {
            if (!m_rtSystemAccessDict.ContainsKey(vAddrInfo.BoardName))
            {
                string mess = "writeINT32ByAddr variable: board " + vAddrInfo.BoardName + " not connected.";
                DiagnosticOutput.DiagnosticMessage("MPPlatformAccess", mess, 12);

                return 0;
            }

            return m_rtSystemAccessDict[vAddrInfo.BoardName].writeINT32ByAddr(vAddrInfo);
        }

        /// <summary>
        /// ByAddr read or write methods.
        /// </summary>
        /// <param name="vAddrInfo">vAddrInfo parameter</param>
        /// <returns>Returns integer value 0 or not 0.</returns>
        public virtual int writeINT64ByAddr(IVariableAddrInfo vAddrInfo)
        {
            if (!m_rtSystemAccessDict.ContainsKey(vAddrInfo.BoardName))
            {
                string mess = "writeINT64ByAddr variable: board " + vAddrInfo.BoardName + " not connected.";
                DiagnosticOutput.DiagnosticMessage("MPPlatformAccess", mess, 13);

                return 0;
            }

            return m_rtSystemAccessDict[vAddrInfo.BoardName].writeINT64ByAddr(vAddrInfo);
        }

        /// <summary>
        /// ByAddr read or write methods.
        /// </summary>
        /// <param name="vAddrInfo">vAddrInfo parameter</param>
        /// <returns>Returns integer value 0 or not 0.</returns>
        public virtual int writeFLOAT32ByAddr(IVariableAddrInfo vAddrInfo)
        {
            if (!m_rtSystemAccessDict.ContainsKey(vAddrInfo.BoardName))
            {
                string mess = "writeFLOAT32ByAddr variable: board " + vAddrInfo.BoardName + " not connected.";
                DiagnosticOutput.DiagnosticMessage("MPPlatformAccess", mess, 14);

                return 0;
            }

            return m_rtSystemAccessDict[vAddrInfo.BoardName].writeFLOAT32ByAddr(vAddrInfo);
        }

        /// <summary>
        /// ByAddr read or write methods.
        /// </summary>
        /// <param name="vAddrInfo">vAddrInfo parameter</param>
        /// <returns>Returns integer value 0 or not 0.</returns>
        public virtual int writeFLOAT64ByAddr(IVariableAddrInfo vAddrInfo)
        {
            if (!m_rtSystemAccessDict.ContainsKey(vAddrInfo.BoardName))
            {
                string mess = "writeFLOAT64ByAddr variable: board " + vAddrInfo.BoardName + " not connected.";
                DiagnosticOutput.DiagnosticMessage("MPPlatformAccess", mess, 15);

                return 0;
            }

            return m_rtSystemAccessDict[vAddrInfo.BoardName].writeFLOAT64ByAddr(vAddrInfo);
        }

        /// <summary>
        /// ByAddr read or write methods.
        /// </summary>
        /// <param name="vAddrInfo">vAddrInfo parameter</param>
        /// <returns>Returns integer value 0 or not 0.</returns>
        public virtual int readUINT8ByAddr(ref IVariableAddrInfo vAddrInfo)
        {
            if (!m_rtSystemAccessDict.ContainsKey(vAddrInfo.BoardName))
            {
                string mess = "readUINT8ByAddr variable: board " + vAddrInfo.BoardName + " not connected.";
                DiagnosticOutput.DiagnosticMessage("MPPlatformAccess", mess, 16);

                return 0;
            }

            // As with readByAddr, the board may replace the caller's vAddrInfo through the ref.
            return m_rtSystemAccessDict[vAddrInfo.BoardName].readUINT8ByAddr(ref vAddrInfo);
        }

        /// <summary>
        /// ByAddr read or write methods.
        /// </summary>
        /// <param name="vAddrInfo">vAddrInfo parameter</param>
        /// <returns>Returns integer value 0 or not 0.</returns>
        public virtual int readUINT16ByAddr(ref IVariableAddrInfo vAddrInfo)
        {
            if (!m_rtSystemAccessDict.ContainsKey(vAddrInfo.BoardName))
            {
                string mess = "readUINT16ByAddr variable: board " + vAddrInfo.BoardName + " not connected.";
                DiagnosticOutput.DiagnosticMessage("MPPlatformAccess", mess, 17);

                return 0;
            }

            return m_rtSystemAccessDict[vAddrInfo.BoardName].readUINT16ByAddr(ref vAddrInfo);
        }

        /// <summary>
        /// ByAddr read or write methods.
        /// </summary>
        /// <param name="vAddrInfo">vAddrInfo parameter</param>
        /// <returns>Returns integer value 0 or not 0.</returns>
        public virtual int readUINT32ByAddr(ref IVariableAddrInfo vAddrInfo)
        {
            if (!m_rtSystemAccessDict.ContainsKey(vAddrInfo.BoardName))
            {
                string mess = "readUINT32ByAddr variable: board " + vAddrInfo.BoardName + " not connected.";
                DiagnosticOutput.DiagnosticMessage("MPPlatformAccess", mess, 18);

                return 0;
            }

            return m_rtSystemAccessDict[vAddrInfo.BoardName].readUINT32ByAddr(ref vAddrInfo);
        }

        /// <summary>
        /// ByAddr read or write methods.
        /// </summary>
        /// <param name="vAddrInfo">vAddrInfo parameter</param>
        /// <returns>Returns integer value 0 or not 0.</returns>
        public virtual int readUINT64ByAddr(ref IVariableAddrInfo vAddrInfo)
        {
            if (!m_rtSystemAccessDict.ContainsKey(vAddrInfo.BoardName))
            {
                string mess = "readUINT64ByAddr variable: board " + vAddrInfo.BoardName + " not connected.";
                DiagnosticOutput.DiagnosticMessage("MPPlatformAccess", mess, 19);

                return 0;
            }

            // The 64-bit and float reads follow the same routing, with their own diagnostic codes
            // 19 to 25.
            return m_rtSystemAccessDict[vAddrInfo.BoardName].readUINT64ByAddr(ref vAddrInfo);
        }

        /// <summary>
        /// ByAddr read or write methods.
        /// </summary>
        /// <param name="vAddrInfo">vAddrInfo parameter</param>
        /// <returns>Returns integer value 0 or not 0.</returns>
        public virtual int readINT8ByAddr(ref IVariableAddrInfo vAddrInfo)
        {
            if (!m_rtSystemAccessDict.ContainsKey(vAddrInfo.BoardName))
            {
                string mess = "readINT8ByAddr variable: board " + vAddrInfo.BoardName + " not connected.";
                DiagnosticOutput.DiagnosticMessage("MPPlatformAccess", mess, 20);

                return 0;
            }

            return m_rtSystemAccessDict[vAddrInfo.BoardName].readINT8ByAddr(ref vAddrInfo);
        }

        /// <summary>
        /// ByAddr read or write methods.
        /// </summary>
        /// <param name="vAddrInfo">vAddrInfo parameter</param>
        /// <returns>Returns integer value 0 or not 0.</returns>
        public virtual int readINT16ByAddr(ref IVariableAddrInfo vAddrInfo)
        {
            if (!m_rtSystemAccessDict.ContainsKey(vAddrInfo.BoardName))
            {
                string mess = "readINT16ByAddr variable: board " + vAddrInfo.BoardName + " not connected.";
                DiagnosticOutput.DiagnosticMessage("MPPlatformAccess", mess, 21);

                return 0;
            }

            return m_rtSystemAccessDict[vAddrInfo.BoardName].readINT16ByAddr(ref vAddrInfo);
        }

        /// <summary>
        /// ByAddr read or write methods.
        /// </summary>
        /// <param name="vAddrInfo">vAddrInfo parameter</param>
        /// <returns>Returns integer value 0 or not 0.</returns>
        public virtual int readINT32ByAddr(ref IVariableAddrInfo vAddrInfo)
        {
            if (!m_rtSystemAccessDict.ContainsKey(vAddrInfo.BoardName))
            {
                string mess = "readINT32ByAddr variable: board " + vAddrInfo.BoardName + " not connected.";
                DiagnosticOutput.DiagnosticMessage("MPPlatformAccess", mess, 22);

                return 0;
            }

            return m_rtSystemAccessDict[vAddrInfo.BoardName].readINT32ByAddr(ref vAddrInfo);
        }

        /// <summary>
        /// ByAddr read or write methods.
        /// </summary>
        /// <param name="vAddrInfo">vAddrInfo parameter</param>
        /// <returns>Returns integer value 0 or not 0.</returns>
        public virtual int readINT64ByAddr(ref IVariableAddrInfo vAddrInfo)
        {
            if (!m_rtSystemAccessDict.ContainsKey(vAddrInfo.BoardName))
            {
                string mess = "readINT64ByAddr variable: board " + vAddrInfo.BoardName + " not connected.";
                DiagnosticOutput.DiagnosticMessage("MPPlatformAccess", mess, 23);

                return 0;
            }

            return m_rtSystemAccessDict[vAddrInfo.BoardName].readINT64ByAddr(ref vAddrInfo);
        }

        /// <summary>
        /// ByAddr read or write methods.
        /// </summary>
        /// <param name="vAddrInfo">vAddrInfo parameter</param>
        /// <returns>Returns integer value 0 or not 0.</returns>
        public virtual int readFLOAT32ByAddr(ref IVariableAddrInfo vAddrInfo)
        {
            if (!m_rtSystemAccessDict.ContainsKey(vAddrInfo.BoardName))
            {
                string mess = "readFLOAT32ByAddr variable: board " + vAddrInfo.BoardName + " not connected.";
                DiagnosticOutput.DiagnosticMessage("MPPlatformAccess", mess, 24);

                return 0;
            }

            return m_rtSystemAccessDict[vAddrInfo.BoardName].readFLOAT32ByAddr(ref vAddrInfo);
        }

        /// <summary>
        /// ByAddr read or write methods.
        /// </summary>
        /// <param name="vAddrInfo">vAddrInfo parameter</param>
        /// <returns>Returns integer value 0 or not 0.</returns>
        public virtual int readFLOAT64ByAddr(ref IVariableAddrInfo vAddrInfo)
        {
            if (!m_rtSystemAccessDict.ContainsKey(vAddrInfo.BoardName))
            {
                string mess = "readFLOAT64ByAddr variable: board " + vAddrInfo.BoardName + " not connected.";
                DiagnosticOutput.DiagnosticMessage("MPPlatformAccess", mess, 25);

                return 0;
            }

            return m_rtSystemAccessDict[vAddrInfo.BoardName].readFLOAT64ByAddr(ref vAddrInfo);
        }
    }
}
