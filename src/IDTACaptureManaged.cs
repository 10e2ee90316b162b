/*
 * Describes a data capture for one application: Prepare takes a task index, sample time and
 * variables, Start and Stop run it, FetchData returns results, and IsPrepared and IsActive report
 * its state.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace CmnDSValueAccessCore
{
    public interface IDTACaptureManaged
    {
        IApplicationId ApplicationId { get; }
        void Cleanup();
        [return: MarshalAs(UnmanagedType.U1)]
        bool IsActive();
        [return: MarshalAs(UnmanagedType.U1)]
        bool IsPrepared();
        [return: MarshalAs(UnmanagedType.U1)]
        bool Prepare(Int32 taskIndex, double sampleTime, IVariableAddrInfo[] variableInfos);
        [return: MarshalAs(UnmanagedType.U1)]
        bool Start();
        List<IDTACaptureResultManaged> FetchData();
        [return: MarshalAs(UnmanagedType.U1)]
        bool Stop();
    }
}
