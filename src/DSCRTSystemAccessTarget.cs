/*
 * Connects to a real-time application through the DTA interop and reads and writes its variables
 * by address. Connection is lazy: pending requests are flags, and the time read and every variable
 * access first call LazyInitCheck, which allocates the application block and connects or opens it
 * before m_pDTAAppl is tested. All typed wrappers funnel into readVariable and writeVariable,
 * which build a DTA offset from the address info and move the value through an 8-byte buffer.
 * cleanup stops the captures in m_CaptureDict and frees the block.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using torneTec.Common.DataTypes;
using torneTec.Router.Interop.DTA;

namespace CmnDSValueAccessCore
{
    /// <summary>
    /// Handler of the mini platforms of a real-time system.
    /// </summary>
    public struct DSCMiniPlatformHandler
    {
    }

    public partial class DSCRTSystemAccess
    {
        #region System Management
        private unsafe void create()
        {
            // No application block exists yet; only LazyInitCheck allocates one.
            m_CaptureDict = new Dictionary<int, DSCCapture>();
            m_PerfTimer = new CPrecisionTimer();
            m_pDTAAppl = null;
            m_pPlatformHandler = null;
            m_iState = s_icInitState;
        }

        /// <summary>
        /// Stops the captures, releases the connection and forgets pending initializations.
        /// </summary>
        private unsafe void cleanup()
        {
            // Captures are stopped only while an application block exists; the map and all lazy
            // requests are cleared in every case, so no reconnect happens until a new request.
            if (null != m_pDTAAppl)
            {
                foreach (DSCCapture dscCapture in m_CaptureDict.Values)
                {
                    dscCapture.stopCANorLINCapture((DsCDTAApplication*)m_pDTAAppl);
                }
                // The block came from AllocHGlobal in LazyInitCheck; nulling it makes later
                // accesses report not connected.
                Marshal.FreeHGlobal((IntPtr)m_pDTAAppl);
                m_pDTAAppl = null;
            }
            m_CaptureDict.Clear();
            m_iState = s_icInitState;
            m_phsLazyInitRequest = false;
            m_scalexioLazyInitRequest = false;
            m_scalexioMCLazyInitRequest = false;
            sBoardName = null;
        }

        /// <summary>
        /// Connects at the first access after an 'initForXXX' call. Of the pending requests a PHS board comes first,
        /// then the SCALEXIO device with an application image file, then the device with an application id.
        /// </summary>
        private unsafe void LazyInitCheck()
        {
            if (!(m_phsLazyInitRequest || m_scalexioLazyInitRequest || m_scalexioMCLazyInitRequest))
            {
                return;
            }
            // The request is copied into locals before recycle(). If several flags are set, the
            // PHS request wins: ApplicationConnect gets only m_phs_NameOrIP. Otherwise
            // ApplicationOpen gets m_scalexio_DeviceName plus the image path when
            // m_scalexioLazyInitRequest is set, else the application id.
            bool phs = m_phsLazyInitRequest;
            string name = phs ? m_phs_NameOrIP : m_scalexio_DeviceName;
            string application = m_scalexioLazyInitRequest ? m_scalexio_ApplicationImageFilePath : m_scalexioMC_ApplicationUUID;
            recycle();

            DsCDTAApplication* dTAAppl = (DsCDTAApplication*)Marshal.AllocHGlobal(sizeof(DsCDTAApplication));
            int error = phs ? DTA.ApplicationConnect(dTAAppl, name) : DTA.ApplicationOpen(dTAAppl, name, application);
            // On failure the new block is freed and not stored, and the error code is logged.
            if (0 != hasError(0 != error, error, "LazyInitCheck::Cannot connect to " + name))
            {
                Marshal.FreeHGlobal((IntPtr)dTAAppl);
                return;
            }
            m_pDTAAppl = dTAAppl;
            sBoardName = name;
            // Only a successful connection sets the board name and moves m_iState to
            // s_icDTATrcInitState.
            m_iState = s_icDTATrcInitState;
        }

        /// <summary>
        /// Logs the text with an "Error: " prefix and the code when the condition holds and returns
        /// 1, else 0, so callers test it inline.
        /// </summary>
        private int hasError(bool condition, long errorCode, string text)
        {
            if (condition)
            {
                diagnosticOutput("Error: " + text, errorCode);
                return 1;
            }
            return 0;
        }
        #endregion

        #region Target access
        public virtual unsafe bool getHostAndTargetTime(ref long hostTime, ref long targetTime, ref long latency)
        {
            LazyInitCheck();
            if (0 != hasError(null == m_pDTAAppl, 0, "getHostAndTargetTime::Not connected."))
            {
                return false;
            }
            double dTargetTime;
            // Host ticks are taken before and after the target read; the round trip is the latency
            // and hostTime is its midpoint. Example: 1000 before and 1040 after give latency 40
            // and hostTime 1020. On failure the refs stay untouched.
            long ht = m_PerfTimer.NowHighResTicks();
            if (0 != hasError(0 != DTA.ApplicationGetTime((DsCDTAApplication*)m_pDTAAppl, &dTargetTime), 0, "getHostAndTargetTime::Cannot read the platform time."))
            {
                return false;
            }
            latency = m_PerfTimer.NowHighResTicks() - ht;
            hostTime = ht + latency / 2;
            // Target seconds go through the same timer, so both times are in its ticks.
            targetTime = m_PerfTimer.SecondsToTicks(dTargetTime);
            return true;
        }

        /// <summary>
        /// Dereference depth and offsets of an address info.
        /// </summary>
        internal static unsafe DsCDTAOffset OffsetOf(IVariableAddrInfo vAddrInfo)
        {
            DsCDTAOffset offset = new DsCDTAOffset();
            // Depth is clamped to the three offset slots, and all three offsets are copied
            // whatever the depth: depth 5 gives count 3, and depth 1 gives count 1 with slots 1
            // and 2 still filled.
            offset.m_count = (byte)Math.Min((int)vAddrInfo.DereferenceDepthU16, 3);
            offset.m_values[0] = vAddrInfo.Offset0U32;
            offset.m_values[1] = vAddrInfo.Offset1U32;
            offset.m_values[2] = vAddrInfo.Offset2U32;
            return offset;
        }

        private unsafe int readVariable(ref IVariableAddrInfo vAddrInfo, BaseType dataType)
        {
            LazyInitCheck();
            if (0 != hasError(null == m_pDTAAppl, 0, "readByAddr::Not connected."))
            {
                return 0;
            }
            DsCDTAOffset offset = OffsetOf(vAddrInfo);
            // The zeroed long holds any of the ten types; the driver fills it from its start, and
            // the switch reads it back at the type's width.
            long value = 0;
            byte* data = (byte*)&value;
            int error = DTA.ApplicationReadVariable((DsCDTAApplication*)m_pDTAAppl, vAddrInfo.AddressU32, dataType, &offset, data);
            if (0 != hasError(0 != error, error, "readByAddr::Cannot read address " + vAddrInfo.AddressU32))
            {
                return 0;
            }
            switch (dataType)
            {
                // Signed types are sign-extended into ValueS64 (a byte 0xFF read as DT_INT8 gives
                // -1), unsigned ones go to ValueU64 and floats to ValueDbl. A type outside the
                // switch leaves the address info unchanged but still returns 1.
                case DataType.DT_INT8: vAddrInfo.ValueS64 = *(sbyte*)data; break;
                case DataType.DT_INT16: vAddrInfo.ValueS64 = *(short*)data; break;
                case DataType.DT_INT32: vAddrInfo.ValueS64 = *(int*)data; break;
                case DataType.DT_INT64: vAddrInfo.ValueS64 = *(long*)data; break;
                case DataType.DT_UINT8: vAddrInfo.ValueU64 = *data; break;
                case DataType.DT_UINT16: vAddrInfo.ValueU64 = *(ushort*)data; break;
                case DataType.DT_UINT32: vAddrInfo.ValueU64 = *(uint*)data; break;
                case DataType.DT_UINT64: vAddrInfo.ValueU64 = *(ulong*)data; break;
                case DataType.DT_FLOAT32: vAddrInfo.ValueDbl = *(float*)data; break;
                case DataType.DT_FLOAT64: vAddrInfo.ValueDbl = *(double*)data; break;
            }
            return 1;
        }

        private unsafe int writeVariable(IVariableAddrInfo vAddrInfo, BaseType dataType)
        {
            LazyInitCheck();
            if (0 != hasError(null == m_pDTAAppl, 0, "writeByAddr::Not connected."))
            {
                return 0;
            }
            DsCDTAOffset offset = OffsetOf(vAddrInfo);
            long value = 0;
            byte* data = (byte*)&value;
            switch (dataType)
            {
                // Values are narrowed to the type's width; in the default unchecked context,
                // ValueS64 300 as DT_INT8 is stored as 44, and FLOAT32 rounds the double. A type
                // outside the switch sends the zeroed buffer.
                case DataType.DT_INT8: *(sbyte*)data = (sbyte)vAddrInfo.ValueS64; break;
                case DataType.DT_INT16: *(short*)data = (short)vAddrInfo.ValueS64; break;
                case DataType.DT_INT32: *(int*)data = (int)vAddrInfo.ValueS64; break;
                case DataType.DT_INT64: *(long*)data = vAddrInfo.ValueS64; break;
                case DataType.DT_UINT8: *data = (byte)vAddrInfo.ValueU64; break;
                case DataType.DT_UINT16: *(ushort*)data = (ushort)vAddrInfo.ValueU64; break;
                case DataType.DT_UINT32: *(uint*)data = (uint)vAddrInfo.ValueU64; break;
                case DataType.DT_UINT64: *(ulong*)data = vAddrInfo.ValueU64; break;
                case DataType.DT_FLOAT32: *(float*)data = (float)vAddrInfo.ValueDbl; break;
                case DataType.DT_FLOAT64: *(double*)data = vAddrInfo.ValueDbl; break;
            }
            int error = DTA.ApplicationWriteVariable((DsCDTAApplication*)m_pDTAAppl, vAddrInfo.AddressU32, dataType, &offset, data);
            return (0 != hasError(0 != error, error, "writeByAddr::Cannot write address " + vAddrInfo.AddressU32)) ? 0 : 1;
        }

        /// <summary>
        /// Each write wrapper hands the address info and its type to writeVariable and returns its
        /// 1 or 0.
        /// </summary>
        public virtual int writeUINT8ByAddr(IVariableAddrInfo vAddrInfo)
        {
            return writeVariable(vAddrInfo, DataType.DT_UINT8);
        }

        public virtual int writeUINT16ByAddr(IVariableAddrInfo vAddrInfo)
        {
            return writeVariable(vAddrInfo, DataType.DT_UINT16);
        }

        public virtual int writeUINT32ByAddr(IVariableAddrInfo vAddrInfo)
        {
            return writeVariable(vAddrInfo, DataType.DT_UINT32);
        }

        public virtual int writeUINT64ByAddr(IVariableAddrInfo vAddrInfo)
        {
            return writeVariable(vAddrInfo, DataType.DT_UINT64);
        }

        public virtual int writeINT8ByAddr(IVariableAddrInfo vAddrInfo)
        {
            return writeVariable(vAddrInfo, DataType.DT_INT8);
        }

        public virtual int writeINT16ByAddr(IVariableAddrInfo vAddrInfo)
        {
            return writeVariable(vAddrInfo, DataType.DT_INT16);
        }

        public virtual int writeINT32ByAddr(IVariableAddrInfo vAddrInfo)
        {
            return writeVariable(vAddrInfo, DataType.DT_INT32);
        }

        public virtual int writeINT64ByAddr(IVariableAddrInfo vAddrInfo)
        {
            return writeVariable(vAddrInfo, DataType.DT_INT64);
        }

        public virtual int writeFLOAT32ByAddr(IVariableAddrInfo vAddrInfo)
        {
            return writeVariable(vAddrInfo, DataType.DT_FLOAT32);
        }

        public virtual int writeFLOAT64ByAddr(IVariableAddrInfo vAddrInfo)
        {
            return writeVariable(vAddrInfo, DataType.DT_FLOAT64);
        }

        /// <summary>
        /// Each read wrapper passes the address info by ref so readVariable can fill the value
        /// field for its type.
        /// </summary>
        public virtual int readUINT8ByAddr(ref IVariableAddrInfo vAddrInfo)
        {
            return readVariable(ref vAddrInfo, DataType.DT_UINT8);
        }

        public virtual int readUINT16ByAddr(ref IVariableAddrInfo vAddrInfo)
        {
            return readVariable(ref vAddrInfo, DataType.DT_UINT16);
        }

        public virtual int readUINT32ByAddr(ref IVariableAddrInfo vAddrInfo)
        {
            return readVariable(ref vAddrInfo, DataType.DT_UINT32);
        }

        public virtual int readUINT64ByAddr(ref IVariableAddrInfo vAddrInfo)
        {
            return readVariable(ref vAddrInfo, DataType.DT_UINT64);
        }

        public virtual int readINT8ByAddr(ref IVariableAddrInfo vAddrInfo)
        {
            return readVariable(ref vAddrInfo, DataType.DT_INT8);
        }

        public virtual int readINT16ByAddr(ref IVariableAddrInfo vAddrInfo)
        {
            return readVariable(ref vAddrInfo, DataType.DT_INT16);
        }

        public virtual int readINT32ByAddr(ref IVariableAddrInfo vAddrInfo)
        {
            return readVariable(ref vAddrInfo, DataType.DT_INT32);
        }

        public virtual int readINT64ByAddr(ref IVariableAddrInfo vAddrInfo)
        {
            return readVariable(ref vAddrInfo, DataType.DT_INT64);
        }

        public virtual int readFLOAT32ByAddr(ref IVariableAddrInfo vAddrInfo)
        {
            return readVariable(ref vAddrInfo, DataType.DT_FLOAT32);
        }

        /// <summary>
        /// FLOAT64 reads land in ValueDbl without narrowing.
        /// </summary>
        public virtual int readFLOAT64ByAddr(ref IVariableAddrInfo vAddrInfo)
        {
            return readVariable(ref vAddrInfo, DataType.DT_FLOAT64);
        }
        #endregion
    }
}
