/*
 * Drives one target-side capture for a CAN or LIN bus monitor through the state kept in
 * m_iCapState. Prepare creates the capture and adds the ID, SERVICE, DATA1 and DATA2 variables,
 * start moves it from prepared to active, and get turns fetched steps into frames of the first
 * monitoring object. Stop returns it to prepared. Each step returns 1 on success and 0 otherwise,
 * and a call in the wrong state is refused with 0.
 */
using System.Runtime.InteropServices;
using torneTec.Router.Interop.DTA;

namespace CmnDSValueAccessCore
{
    public partial class DSCCapture
    {
        private unsafe void create()
        {
            m_pDTACapture = null;
            m_pDTACaptureResult = null;
            m_iCapState = s_icDTACaptureUnpreparedState;
        }

        /// <summary>
        /// Creates a capture of the four monitoring variables (ID, SERVICE, DATA1, DATA2) on the task of the service.
        /// </summary>
        public unsafe int prepareCANorLINBusCapture(DsCDTAApplication* pDTAAppl, int lServiceId, IBusMonitoringData[] hMonitoringData,
            IVariableAddrInfo[] sIDAddrInfo, IVariableAddrInfo[] sSERVICEAddrInfo, IVariableAddrInfo[] sDATA1AddrInfo, IVariableAddrInfo[] sDATA2AddrInfo)
        {
            if (s_icDTACaptureActiveState == m_iCapState)
            {
                DiagnosticOutput.DiagnosticMessage("DSCCapture", "prepareCANorLINBusCapture::Capture is active.", 0);
                return 0;
            }
            // The native capture block is allocated on the first prepare and reused by later ones.
            if (null == m_pDTACapture)
            {
                m_pDTACapture = (void*)Marshal.AllocHGlobal(sizeof(DsCDTACapture));
            }
            // State drops to unprepared before creation, so any failure below leaves a capture
            // that start refuses.
            m_iCapState = s_icDTACaptureUnpreparedState;
            DsCDTACapture* capture = (DsCDTACapture*)m_pDTACapture;
            if (0 != DTA.ApplicationCreateCapture(pDTAAppl, (uint)lServiceId, capture))
            {
                DiagnosticOutput.DiagnosticMessage("DSCCapture", "prepareCANorLINBusCapture::Cannot create the capture.", 0);
                return 0;
            }
            foreach (IVariableAddrInfo[] variable in new[] { sIDAddrInfo, sSERVICEAddrInfo, sDATA1AddrInfo, sDATA2AddrInfo })
            {
                // Only the first address info of each array is used; this order must match
                // getCANorLINCapture, which reads values[0] to values[3] as ID, SERVICE, DATA1 and
                // DATA2.
                DsCDTAOffset offset = DSCRTSystemAccess.OffsetOf(variable[0]);
                if (0 != DTA.CaptureAddVariable(capture, variable[0].AddressU32, &offset))
                {
                    DiagnosticOutput.DiagnosticMessage("DSCCapture", "prepareCANorLINBusCapture::Cannot add a variable.", 0);
                    return 0;
                }
            }
            m_iCapState = s_icDTACapturePreparedState;
            return 1;
        }

        public unsafe int startCANorLINBusCapture(IBusMonitoringData[] hMonitoringData)
        {
            // A failed CaptureStart leaves the state prepared, so start can be retried.
            if (s_icDTACapturePreparedState != m_iCapState || 0 != DTA.CaptureStart((DsCDTACapture*)m_pDTACapture))
            {
                return 0;
            }
            m_iCapState = s_icDTACaptureActiveState;
            return 1;
        }

        /// <summary>
        /// Converts the steps captured since the last call into frames of the monitoring data.
        /// </summary>
        public unsafe int getCANorLINCapture(IBusMonitoringData[] hMonitoringData)
        {
            double[] times;
            uint[][] values;
            if (s_icDTACaptureActiveState != m_iCapState || 0 != DTA.CaptureFetchResult((DsCDTACapture*)m_pDTACapture, out times, out values))
            {
                return 0;
            }
            IBusMonitoringData md = hMonitoringData[0];
            // Only the first monitoring object is filled; it is cleared even when no step was
            // captured, and then 1 is returned.
            md.Clear();
            if (0 == times.Length)
            {
                return 1;
            }
            md.TApp0 = times[0];
            // The times and the four value columns stay pinned while the enqueue call reads them;
            // the ring buffer's bus type picks the LIN or CAN layout.
            fixed (double* pTime = times)
            fixed (uint* pID = values[0], pSERVICE = values[1], pDATA1 = values[2], pDATA2 = values[3])
            {
                bool enqueued = (eBusType.LIN == md.MonitoringRingBuffer.BusType)
                    ? md.EnqueueLinMMFrames((uint)times.Length, pTime, pID, pSERVICE, pDATA1, pDATA2)
                    : md.EnqueueCanMMFrames((uint)times.Length, pTime, pID, pSERVICE, pDATA1, pDATA2);
                return enqueued ? 1 : 0;
            }
        }

        public unsafe int stopCANorLINCapture(DsCDTAApplication* pDTAAppl)
        {
            if (s_icDTACaptureActiveState != m_iCapState)
            {
                return 0;
            }
            // The stop result is not checked; going back to prepared lets start run again without
            // a new prepare.
            DTA.CaptureStop((DsCDTACapture*)m_pDTACapture);
            m_iCapState = s_icDTACapturePreparedState;
            return 1;
        }
    }
}
