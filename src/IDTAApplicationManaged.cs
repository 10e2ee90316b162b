/*
 * Defines access to applications named by an IApplicationId: Init takes a main id plus a list of
 * child ids, and the other methods create captures, fetch host and target times, or read and write
 * single variables by address.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace CmnDSValueAccessCore
{
    public interface IDTAApplicationManaged
    {
        [return: MarshalAs(UnmanagedType.U1)]
        bool Init(IApplicationId id, List<IApplicationId> childs);
        IDTACaptureManaged CreateCapture(IApplicationId id);
        void Reset();
        [return: MarshalAs(UnmanagedType.U1)]
        bool GetHostAndTargetTime(IApplicationId id, ref Int64 hostTime, ref Int64 targetTime, ref Int64 latency);
        /// <summary>
        /// The variable info is passed by ref, so an implementation may replace the caller's
        /// object.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        bool ReadByAddr(IApplicationId id, ref IVariableAddrInfo vAddrInfo);
        [return: MarshalAs(UnmanagedType.U1)]
        bool WriteByAddr(IApplicationId id, IVariableAddrInfo vAddrInfo);
    }
}
