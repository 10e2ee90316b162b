using System;
using System.Collections.Generic;
using System.Linq;

namespace CmnDSValueAccessCore
{
    /// <summary>
    /// This class is used for access to the torneTec realtime system. It does not contain functioning build, because it has been derived from the DSAccessCore library.
    /// </summary>
    public class DSCNoSystemAccess : IRTSystemAccess, IDisposable
    {
        /// <summary>
        /// The instance keeps one capture state for all boards and tasks. prepareCANorLINBusCapture
        /// moves it from INITIALIZED (0) to PREPARED (1), startCANorLINBusCapture moves it to
        /// ACTIVE (2), and stopCANorLINCapture moves it back to PREPARED. Every init method and
        /// reset return it to INITIALIZED, whatever the current state.
        /// </summary>
        private string sPlatformName;
        private CPrecisionTimer m_PerfTimer;
        private int m_StepCounter = 0;
        /// <summary>
        /// Tick value that capture timestamps and targetTime are measured from. It is zeroed on
        /// each start and moved to the current tick every 100 captures.
        /// </summary>
        private Int64 m_offset;

        /// <summary>
        /// constructor
        /// </summary>
        public DSCNoSystemAccess()
        {
            m_iState = 0;
            m_PerfTimer = new CPrecisionTimer();
        }

        private void amp() { }

        /// <summary>
        /// get the string of the used system
        /// </summary>
        /// <returns>system</returns>
        virtual public string getSystemName()
        {
            return sPlatformName;
        }

        /// <summary>
        /// this function supplies an artificial time
        /// </summary>
        /// <param name="hostTime">the artificial hostTime</param>
        /// <param name="targetTime">the artificial targetTime</param>
        /// <param name="latency">the artificial latency</param>
        /// <returns>always true</returns>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        virtual public bool getHostAndTargetTime(ref Int64 hostTime, ref Int64 targetTime, ref Int64 latency)
        {
            // Two back-to-back timer reads: latency is the number of ticks between them, and
            // hostTime is their midpoint, truncated by the cast. Example: reads of 1000 and 1011
            // give latency 11 and hostTime 1005 (1005.5 truncated). With m_offset at 0, targetTime
            // is also 1005.
            Int64 temp = m_PerfTimer.NowHighResTicks();
            latency = (m_PerfTimer.NowHighResTicks() - temp);
            hostTime = (Int64)((latency * 0.5) + temp);
            targetTime = hostTime - m_offset;
            return true;
        }

        /// <summary>
        /// Only the CAN, LIN and FlexRay init methods assign this, and it decides which frames
        /// getCANorLINCapture generates. The PHS-bus and SCALEXIO init methods leave the previous
        /// value in place.
        /// </summary>
        eBusType busType;

        /// <summary>
        /// initialize for FlexRay
        /// </summary>
        /// <param name="sVendorName">vendor name, e. g. ETAS, TORNETEC, VECTOR...</param>
        /// <param name="sInterfaceName">name of the interface on the bus</param>
        /// <param name="serial">serial number of the interface</param>
        /// <param name="controllerIndex">index of the controller</param>
        /// <returns>1 if successfull</returns>
        virtual public int initForDsFlxApi(string sVendorName, string sInterfaceName, String serial, uint controllerIndex)
        {
            busType = eBusType.FLX;
            // Re-initializing drops any prepared or active capture back to INITIALIZED, so prepare
            // must be called again before start.
            m_iState = 0;
            sPlatformName = sInterfaceName;
            return 1;
        }

        /// <summary>
        /// initialize for LIN
        /// </summary>
        /// <param name="sVendorName">vendor name, e. g. ETAS, TORNETEC, VECTOR...</param>
        /// <param name="sInterfaceName">name of the interface on the bus</param>
        /// <param name="serial">serial number of the interface</param>
        /// <param name="controllerIndex">index of the controller</param>
        /// <param name="ulBaudrate">Baudrate of the bus</param>
        /// <param name="linProtocolMajorVers">Protocol major version</param>
        /// <param name="linProtocolMinorVers">Protocol minor version</param>
        /// <returns>1 if successfull</returns>
        virtual public int initForDsLinApi(string sVendorName, string sInterfaceName, uint serial, uint controllerIndex, uint ulBaudrate, int linProtocolMajorVers, int linProtocolMinorVers)
        {
            busType = eBusType.LIN;
            m_iState = 0;
            sPlatformName = sInterfaceName;
            return 1;
        }

        /// <summary>
        /// initialize for CAN
        /// </summary>
        /// <param name="sVendorName">vendor name, e. g. ETAS, TORNETEC, VECTOR...</param>
        /// <param name="sInterfaceName">name of the interface on the bus</param>
        /// <param name="serial">serial number of the interface</param>
        /// <param name="ucBtr0">BTR0</param>
        /// <param name="ucBtr1">BTR1</param>
        /// <param name="controllerIndex">index of the controller</param>
        /// <returns>1 if successfull</returns>
        virtual public int initForDsCanApi(string sVendorName, string sInterfaceName, uint serial, byte ucBtr0, byte ucBtr1, uint controllerIndex)
        {
            busType = eBusType.CAN;
            m_iState = 0;
            sPlatformName = sInterfaceName;
            return 1;
        }

        /// <summary>
        /// initialize for PHS-Bus
        /// </summary>
        /// <param name="sNameOrIP">name of PHS bus</param>
        /// <param name="netConnection">network connection is used</param>
        /// <returns>1 if successfull</returns>
        virtual public int initForPHSBusPlatformWithDsDAQ(string sNameOrIP, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool netConnection)
        {
            m_iState = 0;
            sPlatformName = sNameOrIP;
            return 1;
        }

        /// <summary>
        /// initialize for PHS-Bus
        /// </summary>
        /// <param name="names">names of PHS buses</param>
        /// <param name="netConnection">network connection is used</param>
        /// <returns>1 if successfull</returns>
        virtual public int initForPHSBusMPPlatformWithDsDAQ(List<string> names, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool netConnection)
        {
            m_iState = 0;
            return 1;
        }

        /// <summary>
        /// initialize for SCALEXIO
        /// </summary>
        /// <param name="sDeviceName"></param>
        /// <param name="sApplicationImageFilePath"></param>
        /// <returns>1 if successfull</returns>
        virtual public int initForScalexio(string sDeviceName, string sApplicationImageFilePath)
        {
            m_iState = 0;
            sPlatformName = sDeviceName;
            return 1;
        }

        /// <summary>
        /// initialize for SCALEXIO MC
        /// </summary>
        /// <param name="sDeviceName"></param>
        /// <param name="sApplicationUUID"></param>
        /// <returns>1 if successfull</returns>
        virtual public int initForScalexioMC(string sDeviceName, string sApplicationUUID)
        {
            m_iState = 0;
            sPlatformName = sDeviceName;
            return 1;
        }

        /// <summary>
        /// initialize for SCALEXIO MC Multi app
        /// </summary>
        /// <param name="ipAddr"></param>
        /// <param name="applicationUUIDs"></param>
        /// <returns>1 if successfull</returns>
        virtual public int initForScalexioMCMultiApp(string ipAddr, List<string> applicationUUIDs)
        {
            m_iState = 0;
            sPlatformName = ipAddr;
            return 1;
        }

        /// <summary>
        /// flush actions on target to start, default implementation does nothing
        /// </summary>
        virtual public void flushToStart()
        {
        }

        /// <summary>
        /// reset (to uninitialized)
        /// </summary>
        virtual public void reset()
        {
            // Back to INITIALIZED from any state, so the next prepare call succeeds. m_offset and
            // the step counter keep their values until the next start.
            m_iState = 0;
        }

        /// <summary>
        /// Every check tests for one exact state, so the numeric order of these values is never
        /// used.
        /// </summary>
        private const int INITIALIZED = 0;
        private const int PREPARED = 1;

        /// <summary>
        ///prepare a capture by allocating specific buffer on the realtime system
        /// </summary>
        /// <param name="sBoardName">name of IO board / interface, e. g. "PHS1"</param>
        /// <param name="lTaskIndex">index of simulator core / realtime(sub)application</param>
        /// <param name="hMonitoringData">array of complete MonitoringData objects (<=16KByte)</param>
        /// <param name="sIDAddrInfo">array of DSVariableAddrInfo for the frame id</param>
        /// <param name="sSERVICEAddrInfo">array of DSVariableAddrInfo for the service id</param>
        /// <param name="sDATA1AddrInfo">array of DSVariableAddrInfo for the status and data1 (msb)</param>
        /// <param name="sDATA2AddrInfo">array of DSVariableAddrInfo for parameter (lsb)</param>
        /// <returns>success (=1) or not (!=1)</returns>
        virtual public int prepareCANorLINBusCapture(string sBoardName, int lTaskIndex,
            IBusMonitoringData[] hMonitoringData, IVariableAddrInfo[] sIDAddrInfo, IVariableAddrInfo[] sSERVICEAddrInfo,
            IVariableAddrInfo[] sDATA1AddrInfo, IVariableAddrInfo[] sDATA2AddrInfo)
        {
            // Prepare succeeds only from INITIALIZED. A second prepare without a reset or init in
            // between returns 0. The arguments are not inspected.
            if (INITIALIZED == m_iState)
            {
                m_iState = PREPARED;
                return 1;
            }
            else
                return 0; // something wrong - we cannot prepare any mode
        }

        #region Private member variables
        private int m_iState = INITIALIZED;
        #endregion
        private const int ACTIVE = 2;

        /// <summary>
        /// start capturing
        /// </summary>
        /// <param name="sBoardName">name of IO board / interface, e. g. "PHS1"</param>
        /// <param name="lTaskIndex">index of simulator core / realtime(sub)application</param>
        /// <param name="hMonitoringData">array of complete MonitoringData objects (<=16KByte)</param>
        /// <returns>success (=1) or not (!=1)</returns>
        virtual public int startCANorLINBusCapture(string sBoardName, int lTaskIndex, IBusMonitoringData[] hMonitoringData)
        {
            // Start requires PREPARED, so a stopped capture can be restarted without preparing
            // again. Zeroing m_offset and the counter makes the first 100 captures after start
            // timestamp against tick 0.
            if (PREPARED == m_iState)
            {
                m_offset = 0;
                m_StepCounter = 0;
                m_iState = ACTIVE;
                return 1;
            }
            return 0; // ACTIVE or INITIALIZED
        }

        /// <summary>
        /// capture CAN or LIN Messages - this must not be called more often than 1 time in 10 periods (& preferrably in realtime mode)
        /// as it regenerates frames
        /// 
        /// avoid more than 100ms from now until calling getCapturedMessage
        /// </summary>
        /// <param name="sBoardName">name of IO board / interface, e. g. "PHS1"</param>
        /// <param name="lTaskIndex">index of simulator core / realtime(sub)application</param>
        /// <param name="hMonitoringData">array of  BusMonitoringData objects</param>
        /// <returns>success (==1) or not (!=1)</returns>
        virtual public int getCANorLINCapture(string sBoardName, int lTaskIndex, IBusMonitoringData[] hMonitoringData)
        {
            // Exactly one monitoring object is accepted. An empty or longer array returns 0 before
            // anything is cleared.
            if (1 != hMonitoringData.GetLength(0))
                return 0;

            // check if we are active
            if (0 == isActiveCANorLINCapture(sBoardName, lTaskIndex))
                return 0;

            // The buffer is cleared only after both checks pass, so a call that returns 0 leaves
            // the caller's data as it was.
            hMonitoringData[0].Clear();

            // time is seconds since m_offset. Example: if now converts to 12.5 s and m_offset to
            // 12.0 s, time is 0.5 s.
            double now = m_PerfTimer.TicksToSeconds(m_PerfTimer.NowHighResTicks());
            double time = now - m_PerfTimer.TicksToSeconds(m_offset);
            hMonitoringData[0].TApp0 = time;
            hMonitoringData[0].TAppMinusTHWSample = -1.0;
            // On every 100th call after start, m_offset moves to the current tick after this
            // call's time has been taken. The 101st call's time therefore restarts near zero, and
            // so does targetTime in getHostAndTargetTime.
            m_StepCounter++;
            if (100 == m_StepCounter)
            {
                m_offset = m_PerfTimer.NowHighResTicks();
                m_StepCounter = 0;
            }

            // add some data:
            switch (busType)
            {
                case eBusType.CAN:
                    // One frame object is enqueued 1234 times, and only its timestamp changes
                    // between enqueues. Timestamps step by 1 ms, so the last one lies 1.234 s
                    // after time.
                    ICanFrame frame = new DSCCanFrame(8);
                    for (uint i = 1234; i > 0; i--)
                    {
                        time += 0.001;
                        frame.ApplicationTimestamp = time;
                        hMonitoringData[0].EnqueueCanFrame(frame);
                    }
                    break;

                case eBusType.LIN:
                    {
                        // add some LIN frames
                        ILinFrame linFrame = new DSCLinFrame(8);
                        // The frame type is set once before the loop. As for CAN, the 1234
                        // enqueues share one object and differ only in a timestamp 1 ms later
                        // each.
                        linFrame.FrameType = eBusFrameType.LIN_DATA;
                        for (uint i = 1234; i > 0; i--)
                        {
                            time += 0.001;
                            linFrame.ApplicationTimestamp = time;
                            hMonitoringData[0].EnqueueLinFrame(linFrame);
                        }
                        break;
                    }

                case eBusType.FLX:
                    {
                        // 254 frames, i = 0..253, with one reused object. BusID cycles 0..3 and
                        // CycleCount wraps at 64 (i = 70 gives 6). FrameID and DLC both equal i,
                        // so frame 0 carries no payload and the largest DLC is 253.
                        IFlxFrame flxFrame = new DSCFlxFrame(254);
                        flxFrame.FrameType = eBusFrameType.FLX_DATA;
                        for (uint i = 0; i < 254; i++)
                        {
                            time += 0.001;
                            flxFrame.ApplicationTimestamp = time;
                            flxFrame.BusID = i & 0x03;
                            flxFrame.FrameID = (int)i;
                            flxFrame.DLC = (ushort)i;

                            flxFrame.IsMessageStatusSupported = true;
                            flxFrame.MessageStatus = eMessageStatus.SyntaxError;
                            flxFrame.IsSyncFrame = true;
                            flxFrame.CycleCount = (byte)(i & 0x3F);
                            flxFrame.HeaderCRC = 33;
                            // Payload byte k holds k, so at most indices 0..252 are written.
                            for (int k = 0; k < flxFrame.DLC; k++)
                                flxFrame.Payload[k] = (byte)k;
                            hMonitoringData[0].EnqueueFlxFrame(flxFrame);
                        }
                        break;
                    }
            }
            // Any other bus type enqueues nothing but still returns 1, with TApp0 already set.
            return 1;
        }

        /// <summary>
        /// stop capturing
        /// </summary>
        /// <param name="sBoardName">name of IO board / interface, e. g. "PHS1"</param>
        /// <param name="lTaskIndex">index of simulator core / realtime(sub)application</param>
        /// <returns>success (==1) or not (!=1)</returns>
        virtual public int stopCANorLINCapture(string sBoardName, int lTaskIndex)
        {
            if (ACTIVE == m_iState)
            {
                // Stop goes back to PREPARED, not INITIALIZED, so start can follow directly.
                m_iState = PREPARED;
                return 1;
            }
            return 0; // we were not ACTIVE
        }


        /// <summary>
        /// check if capturing is active
        /// </summary>
        /// <param name="sBoardName">name of IO board / interface, e. g. "PHS1"</param>
        /// <param name="lTaskIndex">index of simulator core / realtime(sub)application</param>
        /// <returns>indicate if active (==1) or not (!=1)</returns>
        virtual public int isActiveCANorLINCapture(string sBoardName, int lTaskIndex)
        {
            // The board name and task index are ignored; the answer reflects the single shared
            // state.
            return (ACTIVE == m_iState) ? 1 : 0;
        }

        /// <summary>
        /// check if capturing is prepared
        /// </summary>
        /// <param name="sBoardName">name of IO board / interface, e. g. "PHS1"</param>
        /// <param name="lTaskIndex">index of simulator core / realtime(sub)application</param>
        /// <returns>indicate if prepared (==1) or not (!=1)</returns>
        virtual public int isPreparedCANorLINCapture(string sBoardName, int lTaskIndex)
        {
            return (PREPARED == m_iState) ? 1 : 0;
        }

        /// <summary>
        /// check if the mode is read write emulation mode
        /// </summary>
        /// <returns></returns>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        virtual public bool readWriteIsEmulated()
        {
            // Always true. None of the read or write methods touch vAddrInfo; they return 1
            // unconditionally.
            return true;
        }

        /// <summary>
        /// low level write on target - delegate to the right function depending on type 
        /// 
        /// Note: when a target like System Desk Target is used, all write on target are hold back,
        /// until flushToStart is called on a per frame basis
        /// </summary>
        /// <param name="vAddrInfo">DSCVariableAddrInfo object with addresssing and value information</param>
        /// <returns>success (==1) or not (!=1)</returns>
        virtual public int writeByAddr(IVariableAddrInfo vAddrInfo)
        {
            // Returns 1 without writing anything; vAddrInfo is left unchanged.
            return 1;
        }

        /// <summary>
        /// low level read on target - delegate to the right function depending on type 
        /// </summary>
        /// <param name="vAddrInfo">Reference to DSCVariableAddrInfo object with the addresssing and for reading the value</param>
        /// <returns>success (==1) or not (!=1)</returns>
        virtual public int readByAddr(ref IVariableAddrInfo vAddrInfo)
        {
            // Returns 1 without reading; the ref argument keeps its object and its values.
            return 1;
        }

        #region write variables on target using different types

        /// <summary>
        /// write a variable on target with type UINT8
        /// </summary>
        /// <param name="vAddrInfo">DSCVariableAddrInfo object with addresssing and value information</param>
        /// <returns>success (==1) or not (!=1)</returns>
        virtual public int writeUINT8ByAddr(IVariableAddrInfo vAddrInfo)
        {
            return 1;
        }

        /// <summary>
        /// write a variable on target with type UINT16
        /// </summary>
        /// <param name="vAddrInfo">DSCVariableAddrInfo object with addresssing and value information</param>
        /// <returns>success (==1) or not (!=1)</returns>
        virtual public int writeUINT16ByAddr(IVariableAddrInfo vAddrInfo)
        {
            return 1;
        }

        /// <summary>
        /// write a variable on target with type UINT32
        /// </summary>
        /// <param name="vAddrInfo">DSCVariableAddrInfo object with addresssing and value information</param>
        /// <returns>success (==1) or not (!=1)</returns>
        virtual public int writeUINT32ByAddr(IVariableAddrInfo vAddrInfo)
        {
            return 1;
        }

        /// <summary>
        /// write a variable on target with type UINT64
        /// </summary>
        /// <param name="vAddrInfo">DSCVariableAddrInfo object with addresssing and value information</param>
        /// <returns>success (==1) or not (!=1)</returns>
        virtual public int writeUINT64ByAddr(IVariableAddrInfo vAddrInfo)
        {
            return 1;
        }


        /// <summary>
        /// write a variable on target with type INT8
        /// </summary>
        /// <param name="vAddrInfo">DSCVariableAddrInfo object with addresssing and value information</param>
        /// <returns>success (==1) or not (!=1)</returns>
        virtual public int writeINT8ByAddr(IVariableAddrInfo vAddrInfo)
        {
            return 1;
        }

        /// <summary>
        /// write a variable on target with type INT16
        /// </summary>
        /// <param name="vAddrInfo">DSCVariableAddrInfo object with addresssing and value information</param>
        /// <returns>success (==1) or not (!=1)</returns>
        virtual public int writeINT16ByAddr(IVariableAddrInfo vAddrInfo)
        {
            return 1;
        }

        /// <summary>
        /// write a variable on target with type INT32
        /// </summary>
        /// <param name="vAddrInfo">DSCVariableAddrInfo object with addresssing and value information</param>
        /// <returns>success (==1) or not (!=1)</returns>
        virtual public int writeINT32ByAddr(IVariableAddrInfo vAddrInfo)
        {
            return 1;
        }

        /// <summary>
        /// write a variable on target with type INT64
        /// </summary>
        /// <param name="vAddrInfo">DSCVariableAddrInfo object with addresssing and value information</param>
        /// <returns>success (==1) or not (!=1)</returns>
        virtual public int writeINT64ByAddr(IVariableAddrInfo vAddrInfo)
        {
            return 1;
        }

        /// <summary>
        /// write a variable on target with type FLOAT32
        /// </summary>
        /// <param name="vAddrInfo">DSCVariableAddrInfo object with addresssing and value information</param>
        /// <returns>success (==1) or not (!=1)</returns>
        virtual public int writeFLOAT32ByAddr(IVariableAddrInfo vAddrInfo)
        {
            return 1;
        }

        /// <summary>
        /// write a variable on target with type FLOAT64
        /// </summary>
        /// <param name="vAddrInfo">DSCVariableAddrInfo object with addresssing and value information</param>
        /// <returns>success (==1) or not (!=1)</returns>
        virtual public int writeFLOAT64ByAddr(IVariableAddrInfo vAddrInfo)
        {
            return 1;
        }

        #endregion

        #region read the value of a variable on target using different types

        /// <summary>
        /// read a variable from target with type UINT8
        /// </summary>
        /// <param name="vAddrInfo">Reference to DSCVariableAddrInfo object with the addresssing and for reading the value</param>
        /// <returns>success (==1) or not (!=1)</returns>
        virtual public int readUINT8ByAddr(ref IVariableAddrInfo vAddrInfo)
        {
            return 1;
        }

        /// <summary>
        /// read a variable from target with type UINT16
        /// </summary>
        /// <param name="vAddrInfo">Reference to DSCVariableAddrInfo object with the addresssing and for reading the value</param>
        /// <returns>success (==1) or not (!=1)</returns>
        virtual public int readUINT16ByAddr(ref IVariableAddrInfo vAddrInfo)
        {
            return 1;
        }

        /// <summary>
        /// read a variable from target with type UINT32
        /// </summary>
        /// <param name="vAddrInfo">Reference to DSCVariableAddrInfo object with the addresssing and for reading the value</param>
        /// <returns>success (==1) or not (!=1)</returns>
        virtual public int readUINT32ByAddr(ref IVariableAddrInfo vAddrInfo)
        {
            return 1;
        }

        /// <summary>
        /// read a variable from target with type UINT64
        /// </summary>
        /// <param name="vAddrInfo">Reference to DSCVariableAddrInfo object with the addresssing and for reading the value</param>
        /// <returns>success (==1) or not (!=1)</returns>
        virtual public int readUINT64ByAddr(ref IVariableAddrInfo vAddrInfo)
        {
            return 1;
        }


        /// <summary>
        /// read a variable from target with type INT8
        /// </summary>
        /// <param name="vAddrInfo">Reference to DSCVariableAddrInfo object with the addresssing and for reading the value</param>
        /// <returns>success (==1) or not (!=1)</returns>
        virtual public int readINT8ByAddr(ref IVariableAddrInfo vAddrInfo)
        {
            return 1;
        }

        /// <summary>
        /// read a variable from target with type INT16
        /// </summary>
        /// <param name="vAddrInfo">Reference to DSCVariableAddrInfo object with the addresssing and for reading the value</param>
        /// <returns>success (==1) or not (!=1)</returns>
        virtual public int readINT16ByAddr(ref IVariableAddrInfo vAddrInfo)
        {
            return 1;
        }

        /// <summary>
        /// read a variable from target with type INT32
        /// </summary>
        /// <param name="vAddrInfo">Reference to DSCVariableAddrInfo object with the addresssing and for reading the value</param>
        /// <returns>success (==1) or not (!=1)</returns>
        virtual public int readINT32ByAddr(ref IVariableAddrInfo vAddrInfo)
        {
            return 1;
        }

        /// <summary>
        /// read a variable from target with type INT64
        /// </summary>
        /// <param name="vAddrInfo">Reference to DSCVariableAddrInfo object with the addresssing and for reading the value</param>
        /// <returns>success (==1) or not (!=1)</returns>
        virtual public int readINT64ByAddr(ref IVariableAddrInfo vAddrInfo)
        {
            return 1;
        }

        /// <summary>
        /// read a variable from target with type FLOAT32
        /// </summary>
        /// <param name="vAddrInfo">Reference to DSCVariableAddrInfo object with the addresssing and for reading the value</param>
        /// <returns>success (==1) or not (!=1)</returns>
        virtual public int readFLOAT32ByAddr(ref IVariableAddrInfo vAddrInfo)
        {
            return 1;
        }

        /// <summary>
        /// read a variable from target with type FLOAT64
        /// </summary>
        /// <param name="vAddrInfo">Reference to DSCVariableAddrInfo object with the addresssing and for reading the value</param>
        /// <returns>success (==1) or not (!=1)</returns>
        virtual public int readFLOAT64ByAddr(ref IVariableAddrInfo vAddrInfo)
        {
            return 1;
        }
        #endregion

        /// <summary>
        /// Please use this method within try-finally (with cleanup in finally block!) to release resources.
        /// </summary>
        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
        }

        /// <summary>
        /// This one used for destructing this instance.
        /// </summary>
        public void Dispose()
        {
            // Dispose(bool) has no work to do in this class. The call pair follows the standard
            // dispose pattern, so a derived class can override Dispose(bool) and still have
            // finalization suppressed.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
