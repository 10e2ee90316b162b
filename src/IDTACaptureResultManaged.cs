/*
 * Holds NumSteps captured samples of one variable, given to SetData as ulong values for hardware
 * time, application time and value data; the Get methods read one entry by index.
 */
using System;

namespace CmnDSValueAccessCore
{
    public interface IDTACaptureResultManaged
    {
        IApplicationId ApplicationId { get; }
        IVariableAddrInfo VariableAddrInfo { get; }
        ulong HWTimePtr { get; }
        ulong AppTimePtr { get; }
        ulong ValuePtr { get; }
        void Clear();
        UInt32 NumSteps { get; }
        void SetData(UInt32 NumSteps, ulong HWTimePtr, ulong AppTimePtr, ulong ValuePtr);
        double GetHWTime(UInt32 index);
        double GetAppTime(UInt32 index);
        UInt32 GetValueUINT32(UInt32 index);
    }
}
