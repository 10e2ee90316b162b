/*
 * Connects managed code to native adapter, data-access and C++ runtime functions through one
 * partial class of static members that work on raw pointers. The extern declarations expose native
 * entry points. The methods below them reach into native objects at fixed byte offsets. The
 * DCI_CAN, LIN and FlexRay adapter wrappers each keep a channel handle, an online flag, counters
 * and a 32768-slot receive buffer inside the object. Other helpers copy or move strings, BSTRs,
 * variants, handles and registry keys. The rest runs module load and unload: a reference-counted
 * lock guards encoded exit-callback lists, a GCHandle holds the current failure message, and
 * DomainUnload and Cleanup decrement a shared counter before final teardown.
 */
#define DEBUG
using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;

[assembly: AssemblyVersion("1.0.0.0")]
internal partial class Module1
{
	/// <summary>
	/// FixedAddressValueType keeps this static at one address, so native code can hold a pointer to
	/// it. DomainUnload swaps it to 1 with Interlocked.Exchange, so its body runs at most once
	/// until ResetUninitialized puts it back to 0.
	/// </summary>
	[FixedAddressValueType]
	internal static int uninitialized;

	/// <summary>
	/// Progress of vtable setup; ResetInitializedVtables returns it to NotStarted.
	/// </summary>
	[FixedAddressValueType]
	internal static Progress.State initializedVtables;

	/// <summary>
	/// Cleared by ResetIsDefaultDomain; nothing shown here sets it to true.
	/// </summary>
	[FixedAddressValueType]
	internal static bool isDefaultDomain;

	/// <summary>
	/// Progress of native initialization; ResetInitializedNative returns it to NotStarted.
	/// </summary>
	[FixedAddressValueType]
	internal static Progress.State initializedNative;

	/// <summary>
	/// DomainUnload does nothing while this is 0, so it acts as the gate that lets app-domain
	/// unload run the exit callbacks.
	/// </summary>
	[FixedAddressValueType]
	internal static int initializedNativeFromCctor;

	/// <summary>
	/// Per-process initialization progress; ResetInitializedPerProcess sets NotStarted.
	/// </summary>
	[FixedAddressValueType]
	internal static Progress.State initializedPerProcess;

	/// <summary>
	/// Per-app-domain initialization progress; ResetInitializedPerAppDomain sets NotStarted.
	/// </summary>
	[FixedAddressValueType]
	internal static Progress.State initializedPerAppDomain;

	/// <summary>
	/// Slot capacity of the app-domain exit list. _initatexit_app_domain sets it to 32, and
	/// _atexit_helper grows it when a callback is added to a full list.
	/// </summary>
	[FixedAddressValueType]
	internal static uint __exit_list_size_app_domain;

	/// <summary>
	/// Start of the app-domain exit list, stored only in EncodePointer form; readers must call
	/// DecodePointer before dereferencing it.
	/// </summary>
	[FixedAddressValueType]
	internal static unsafe delegate*<void>* __onexitbegin_app_domain;

	/// <summary>
	/// One past the last registered callback, also stored encoded. Begin equal to end means an
	/// empty list.
	/// </summary>
	[FixedAddressValueType]
	internal static unsafe delegate*<void>* __onexitend_app_domain;

	/// <summary>
	/// Raw form of the GCHandle for the lock object; GetLockHandle turns it back into a GCHandle
	/// and returns null when it is null.
	/// </summary>
	[FixedAddressValueType]
	internal static unsafe void* lockHandle;

	/// <summary>
	/// Number of callers holding the lock. AddLockReference raises it; RemoveLockReference and
	/// ReleaseLock lower it and call ajq when it reaches 0.
	/// </summary>
	[FixedAddressValueType]
	internal static int lockCount;

	/// <summary>
	/// _atexit_helper uses this to recover the real begin and end addresses of an exit list from
	/// their stored encoded form.
	/// </summary>
	[DllImport("KERNEL32.dll", EntryPoint = "DecodePointer")]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[SuppressUnmanagedCodeSecurity]
	[SecurityCritical]
	public static extern unsafe void* DecodePointer(void* Ptr);

	/// <summary>
	/// Declared beside the pointer encoders; no method in this class calls it.
	/// </summary>
	[DllImport("MSVCR100.dll", EntryPoint = "_encoded_null", CallingConvention = CallingConvention.Cdecl)]
	[SecurityCritical]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void* _encoded_null();

	/// <summary>
	/// Used by _atexit_helper, _initatexit_m and _initatexit_app_domain so exit-list bounds are
	/// never kept as plain addresses.
	/// </summary>
	[DllImport("KERNEL32.dll", EntryPoint = "EncodePointer")]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[SuppressUnmanagedCodeSecurity]
	[SecurityCritical]
	public static extern unsafe void* EncodePointer(void* Ptr);

	/// <summary>
	/// ThisCall imports pass their first pointer argument as the native object the member runs on.
	/// AssignLocale calls this after sharing a facet pointer so the facet gains one reference.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void IncrementFacetReference(std.locale.facet* p0);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe DsCDTAOffset* CopyConstructOffset(DsCDTAOffset* p0, DsCDTAOffset* p1);

	[DllImport("", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern uint SetAcceptance(uint p0, uint p1, uint p2, uint p3, uint p4);

	[DllImport("", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe sbyte* GetVendorName(DSTEnumCanIfTypeTag p0);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void* @new(uint p0);

	/// <summary>
	/// The DSLIN_ imports return int status codes. The LIN adapter methods treat 0 as success for
	/// both read and flush.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int DSLIN_ActivateChannel(uint p0);

	/// <summary>
	/// The DCI channel calls below return uint status. ReadDciMessages, FlushDciReceiveQueue and
	/// the transmit methods treat 0 as success and anything else as failure.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern uint ActivateChannel(uint p0);

	[DllImport("", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int DSLIN_FlushReceiveQueue(uint p0);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int __CxxQueryExceptionSize();

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int __CxxDetectRethrow(void* p0);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int strncpy_s(sbyte* p0, uint p1, sbyte* p2, uint p3);

	[DllImport("", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe uint DSFLX_GetControllerConfiguration(uint p0, DSSFlexRayControllerConfiguration* p1);

	/// <summary>
	/// ReadLinFrames passes the buffer capacity through p1 and, after a 0 return, reads p1 again as
	/// the number of frames actually stored in p2.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int DSLIN_ReadReceiveQueue(uint p0, uint* p1, DSSLinFrame* p2);

	[DllImport("", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe uint GetInterfaceType(sbyte* p0, sbyte* p1, DSTEnumCanIfTypeTag* p2);

	[DllImport("", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int DSLIN_GetErrorText(int p0, sbyte* p1);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe DsCDTADimensionEntry* ConstructDimensionEntry(DsCDTADimensionEntry* p0);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void DestructDimensionEntry(DsCDTADimensionEntry* p0);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int wcscpy_s(char* p0, uint p1, char* p2);

	[DllImport("", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe uint SetThreadAffinityMask(void* p0, uint p1);

	/// <summary>
	/// Called only by TermCriticalSection, which passes an ATL critical-section wrapper as if it
	/// were the raw structure.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void DeleteCriticalSection(_RTL_CRITICAL_SECTION* p0);

	[DllImport("", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int QueryPerformanceFrequency(_LARGE_INTEGER* p0);

	[DllImport("", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern uint UnRegisterInterface(uint p0);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int CaptureAddVariable(DsCDTACapture* p0, DsCDTAVariableInfo* p1, DsCDTAVariable** p2);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe int CaptureSetTask(DsCDTACapture* p0, DsCDTATaskInfo* p1);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int CaptureStart(DsCDTACapture* p0, [MarshalAs(UnmanagedType.U1)] bool p1);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int CaptureStop(DsCDTACapture* p0);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int CaptureReset(DsCDTACapture* p0);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int CaptureRelease(DsCDTACapture* p0);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int CaptureGetState(DsCDTACapture* p0, uint* p1);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int CaptureFetchResult(DsCDTACapture* p0, DsCDTACaptureResult* p1, [MarshalAs(UnmanagedType.U1)] bool p2, double p3);

	/// <summary>
	/// Returns the length in bytes, not characters. CopyBstr and AssignBstr feed it to
	/// SysAllocStringByteLen, so the copy spans every byte of the source, embedded nulls included.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe uint SysStringByteLen(char* p0);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe DsCDTAOffset* ConstructOffset(DsCDTAOffset* p0);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void DestructOffset(DsCDTAOffset* p0);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int OffsetGetValue(DsCDTAOffset* p0, byte p1, uint* p2);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe byte OffsetGetCount(DsCDTAOffset* p0);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe uint OffsetGetValueAt(DsCDTAOffset* p0, byte p1);

	/// <summary>
	/// Takes the exception object and its throw descriptor.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void _CxxThrowException(void* p0, _s__ThrowInfo* p1);

	[DllImport("", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int DSLIN_GetInterfaceType(sbyte* p0, sbyte* p1, DSELinInterfaceType* p2);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe int mbstowcs_s(uint* p0, char* p1, uint p2, sbyte* p3, uint p4);

	[DllImport("", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe uint DSFLX_GetLastVendorSpecificError(uint p0, uint* p1, sbyte* p2, int* p3);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe DsCDTAApplication* ConstructApplication(DsCDTAApplication* p0);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int ApplicationConnect(DsCDTAApplication* p0, char* p1, DsEDTAConnectionType p2, char* p3, uint p4, uint p5);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe int ApplicationOpen(DsCDTAApplication* p0, char* p1, char* p2, [MarshalAs(UnmanagedType.U1)] bool p3, uint p4, uint p5);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int ApplicationOpen(DsCDTAApplication* p0, uint p1, uint p2, DsEDTAConnectionType p3, char* p4, uint p5, uint p6);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int ApplicationCreateCapture(DsCDTAApplication* p0, char* p1, DsCDTACapture** p2);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe int ApplicationCreateCapture(DsCDTAApplication* p0, uint p1, DsCDTACapture** p2);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe uint ApplicationGetState(DsCDTAApplication* p0);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe int ApplicationDeleteCapture(DsCDTAApplication* p0, DsCDTACapture* p1);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int ApplicationReadVariable(DsCDTAApplication* p0, uint p1, DsEDTADataType p2, DsCDTAOffset* p3, uint p4, DsCDTAVariableData* p5);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int ApplicationWriteVariable(DsCDTAApplication* p0, uint p1, DsEDTADataType p2, DsCDTAOffset* p3, DsCDTAVariableData* p4);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe int ApplicationResolveVariable(DsCDTAApplication* p0, DsCDTAVariableInfo* p1);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe int ApplicationGetTime(DsCDTAApplication* p0, DsSDtaTimeStamp* p1);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe DsSDtaTimeStampPeriod* ApplicationGetTimeStampPeriod(DsCDTAApplication* p0, DsSDtaTimeStampPeriod* p1);

	[DllImport("", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe uint InitInterface(uint p0, byte p1, uint p2, uint* p3);

	[DllImport("", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe uint RegisterInterface(DSTEnumCanIfTypeTag p0, byte p1, byte p2, uint* p3);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe void __CxxUnregisterExceptionObject(void* p0, int p1);

	/// <summary>
	/// Releases memory at p0. The Delete*Adapter methods use it after closing an adapter, and the
	/// wide-string helpers use it for heap buffers.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void delete(void* p0);

	[DllImport("", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern uint DSFLX_StartController(uint p0);

	[DllImport("", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe int DSLIN_GetAvailableChannels(uint* p0, DSSLinChannelInfo* p1);

	[DllImport("", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern uint SetBusTimingRegister(uint p0, byte p1, byte p2);

	[DllImport("", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern uint DSFLX_CloseFlexRayApi(uint p0);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int strcpy_s(sbyte* p0, uint p1, sbyte* p2);

	[DllImport("", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe sbyte* GetInterfaceName(DSTEnumCanIfTypeTag p0);

	/// <summary>
	/// ReadDciMessages sets p2 to the buffer capacity before the call and, on a 0 return, adds the
	/// value left in p2 to the received counter.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe uint ReadReceiveQueue(uint p0, DSTStructCanMsgTag* p1, uint* p2);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int __CxxExceptionFilter(void* p0, void* p1, int p2, void* p3);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void DeleteArray(void* p0);

	[DllImport("", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int DSLIN_GetLastVendorSpecificError(uint p0, int* p1, sbyte* p2);

	[DllImport("", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe uint DSFLX_GetTimeStampFrequency(uint p0, ulong* p1);

	/// <summary>
	/// Both DCI transmit methods call this only after checking the adapter is online and the
	/// message kind matches the method.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe uint TransmitMessage(uint p0, DSTStructCanMsgTag* p1, DSTStructTimeStampTag* p2);

	[DllImport("", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe uint GetAvailableChannels(uint* p0, DSTStructAvailableChannels* p1);

	[DllImport("", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe uint DSFLX_GetAPIErrorText(uint p0, uint p1, sbyte* p2, int* p3);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int getCompleteErrorMsg(int p0, char** p1);

	[DllImport("", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int DSLIN_GetNumberOfAvailableChannels(uint* p0);

	[DllImport("", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void Sleep(uint p0);

	[DllImport("", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int DSLIN_InitChannel(uint p0, DSELinMode* p1, DSELinProtocol* p2, uint* p3);

	[DllImport("", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern uint SetBaudrate(uint p0, uint p1);

	[DllImport("", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern uint DeactivateChannel(uint p0);

	[DllImport("", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern uint DSFLX_UnRegisterController(uint p0);

	[DllImport("", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe uint DSFLX_InitFlexRayApi(uint* p0);

	[DllImport("", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int DSLIN_CheckLinFrameChecksum(byte p0, DSSLinFrameData p1, byte p2, bool* p3, DSELinChecksumType* p4);

	[DllImport("", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe char* SysAllocStringByteLen(sbyte* p0, uint p1);

	[DllImport("", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void* GetCurrentThread();

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int __CxxRegisterExceptionObject(void* p0, void* p1);

	[DllImport("", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern uint DSFLX_ConfigureController(uint p0, DSSFlexRayControllerConfiguration p1);

	[DllImport("", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int DSLIN_SetOverallRxChecksumType(uint p0, DSELinChecksumType p1);

	/// <summary>
	/// Like OLE VariantCopy, it releases the destination's current content before copying, so
	/// AssignVariant first zeroes the destination's type field.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe int VariantCopy(tagVARIANT* p0, tagVARIANT* p1);

	[DllImport("", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe uint DSFLX_RegisterController(uint p0, sbyte* p1, sbyte* p2, sbyte* p3, uint p4, uint* p5);

	[DllImport("", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int QueryPerformanceCounter(_LARGE_INTEGER* p0);

	[DllImport("", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe uint DSFLX_GetAvailableControllers(uint p0, uint* p1, DSSFlexRayControllerInformation* p2);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe DsCDTACaptureResult* ConstructCaptureResult(DsCDTACaptureResult* p0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	internal static extern unsafe int DestructCaptureResult(DsCDTACaptureResult* p0);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe uint CaptureResultGetCount(DsCDTACaptureResult* p0);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe int CaptureResultGetData(DsCDTACaptureResult* p0, uint p1, byte** p2, uint* p3);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int CaptureResultGetTimeStamps(DsCDTACaptureResult* p0, double** p1, uint* p2);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int CaptureResultGetValues(DsCDTACaptureResult* p0, double** p1, uint* p2);

	[DllImport("", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int DSLIN_DeactivateChannel(uint p0);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe DsCDTAVariableInfo* ConstructVariableInfo(DsCDTAVariableInfo* p0, char* p1);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe void DestructVariableInfo(DsCDTAVariableInfo* p0);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int VariableInfoInit(DsCDTAVariableInfo* p0, uint p1, DsCDTAOffset* p2, DsEDTADataType p3, DsCDTADimensions* p4, uint p5, char* p6);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int VariableInfoSetName(DsCDTAVariableInfo* p0, char* p1);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe DsEDTADataType VariableInfoGetDataType(DsCDTAVariableInfo* p0);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe uint VariableInfoGetAddress(DsCDTAVariableInfo* p0);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe DsCDTAOffset* VariableInfoGetOffset(DsCDTAVariableInfo* p0);

	[DllImport("", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int DSLIN_RegisterChannel(DSELinInterfaceType p0, uint p1, byte p2, uint* p3);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void* NewArray(uint p0);

	/// <summary>
	/// Takes a byte count. wmemmove and MoveChars double their character count before calling it.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe void* memmove(void* p0, void* p1, uint p2);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	internal static extern uint DSFLX_StopController(uint p0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	internal static extern unsafe uint DSFLX_GetControllerState(uint p0, DSEFlexRayControllerState* p1);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	internal static extern unsafe DsCDTADimensions* ConstructDimensions(DsCDTADimensions* p0);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void DestructDimensions(DsCDTADimensions* p0);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int DimensionsGetEntry(DsCDTADimensions* p0, byte p1, DsCDTADimensionEntry* p2);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void __ExceptionPtrCopy(void* p0, void* p1);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void RaiseLengthError(sbyte* p0);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void RaiseOutOfRange(sbyte* p0);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe std.exception* ConstructException(std.exception* p0, std.exception* p1);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe std.exception* ConstructException(std.exception* p0, sbyte** p1);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void DestructException(std.exception* p0);

	[DllImport("", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern int DSLIN_UnregisterChannel(uint p0);

	[DllImport("", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern uint FlushReceiveQueue(uint p0);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe DsCDTATaskInfo* ConstructTaskInfo(DsCDTATaskInfo* p0, char* p1);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe void DestructTaskInfo(DsCDTATaskInfo* p0);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int TaskInfoInit(DsCDTATaskInfo* p0, int p1, double p2);

	/// <summary>
	/// ReadFlxFrames passes capacity in p2 and, on a 0 return, treats the value left there as the
	/// frame count.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe uint DSFLX_ReceiveMessages(uint p0, DSSFlexRayFrame* p1, uint* p2);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe DsCDTAVariableData* ConstructVariableData(DsCDTAVariableData* p0);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe void DestructVariableData(DsCDTAVariableData* p0);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe int VariableDataInit(DsCDTAVariableData* p0, DsEDTADataType p1, DsCDTADimensions* p2, char* p3, [MarshalAs(UnmanagedType.U1)] bool p4);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe int VariableDataGetSize(DsCDTAVariableData* p0);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	internal static extern unsafe int VariableDataGetBytes(DsCDTAVariableData* p0, byte* p1, uint p2);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	internal static extern unsafe int VariableDataGetBytesAt(DsCDTAVariableData* p0, byte* p1, uint p2, uint p3);

	/// <summary>
	/// Returns the previous mode. SuppressErrorDialogs passes that value back to its caller so
	/// RestoreErrorMode can reinstate it.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern uint SetErrorMode(uint p0);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int DsHIM_deleteDeviceHandle(DsCErrorListPool* p0, void* p1);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int strcat_s(sbyte* p0, uint p1, sbyte* p2);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe int DsHIM_applyFilter(DsCErrorListPool* p0, void* p1);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe DsCErrorManager* GetErrorManager(uint* p0, uint p1);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe DsCErrorListPool* ErrorManagerCreatePool(DsCErrorManager* p0, uint p1, uint p2, uint p3, uint p4, uint p5);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe void ErrorManagerReleasePool(DsCErrorManager* p0, DsCErrorListPool* p1);

	[DllImport("", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe uint inet_addr(sbyte* p0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	internal static extern unsafe int DsHIM_requestAccessRestrictionLevel(DsCErrorListPool* p0, void* p1, uint p2, int p3);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int DsHIM_createFilter(DsCErrorListPool* p0, void** p1, int p2);

	[DllImport("", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int MultiByteToWideChar(uint p0, uint p1, sbyte* p2, int p3, char* p4, int p5);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int isalpha(int p0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	internal static extern unsafe int DsHIM_deleteAccessRestrictionHandle(DsCErrorListPool* p0, void* p1);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	internal static extern unsafe int DsHIM_deleteFilter(DsCErrorListPool* p0, void* p1);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe int DsHIM_createDeviceHandle(DsCErrorListPool* p0, void** p1, DsHIMSDeviceInfo* p2);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int DsApplMan_getApplInfo(DsCErrorListPool* p0, void* p1, void* p2, uint p3, uint p4, void* p5, int* p6);

	[DllImport("", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe void OutputDebugStringW(char* p0);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe int DsHIM_getDeviceList(DsCErrorListPool* p0, void* p1, DsHIMSDeviceInfo* p2, int* p3);

	[DllImport("", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe int lstrlenA(sbyte* p0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	internal static extern unsafe int DsApplMan_getApplications(DsCErrorListPool* p0, void* p1, void* p2, uint p3, uint* p4, int* p5);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe int DsHIM_createAccessRestrictionHandle(DsCErrorListPool* p0, void* p1, void** p2);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe int _strnicmp(sbyte* p0, sbyte* p1, uint p2);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int DsHIM_setFilterParameter(DsCErrorListPool* p0, void* p1, int p2, uint p3, void* p4);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void* _getFiberPtrId();

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern void _amsg_exit(int p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void __security_init_cookie();

	/// <summary>
	/// UninitializeDefaultDomainCallback calls this only when aal is set, then marks native startup
	/// as uninitialized.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern void _cexit();

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern void terminate();

	/// <summary>
	/// Copies through the native exception_ptr copy routine and returns the destination, so calls
	/// can be chained like an assignment operator.
	/// </summary>
	[SpecialName]
	internal static unsafe std._Exception_ptr* AssignExceptionPtr(std._Exception_ptr* h, std._Exception_ptr* _Rhs)
	{
		__ExceptionPtrCopy(h, _Rhs);
		return h;
	}

	/// <summary>
	/// _N counts 16-bit characters, and the shift turns it into bytes: moving 5 characters moves 10
	/// bytes. memmove handles overlapping ranges.
	/// </summary>
	internal static unsafe char* wmemmove(char* _S1, char* _S2, uint _N)
	{
		return (char*)memmove(_S1, _S2, _N << 1);
	}

	/// <summary>
	/// Same conversion as wmemmove: _Count characters become _Count × 2 bytes for memmove.
	/// </summary>
	internal static unsafe char* MoveChars(char* _First1, char* _First2, uint _Count)
	{
		return (char*)memmove(_First1, _First2, _Count << 1);
	}

	/// <summary>
	/// Copies one 16-bit character from _Right into _Left.
	/// </summary>
	internal static unsafe void AssignChar(char* _Left, char* _Right)
	{
		*(short*)((nint)_Left) = *(short*)((nint)_Right);
	}

	/// <summary>
	/// Copies the container's first 32-bit field into the iterator. A null _Parent leaves the
	/// iterator unchanged instead of dereferencing null.
	/// </summary>
	internal static unsafe void AdoptParent(std._Iterator_base12* h, std._Container_base12* _Parent)
	{
		if (_Parent != null)
		{
			*(int*)((nint)h) = *(int*)((nint)_Parent);
		}
	}

	/// <summary>
	/// The allocator holds no state, so assignment copies nothing and only returns the destination.
	/// </summary>
	[SpecialName]
	internal static unsafe std.cb* AssignAllocator(std.cb* h, std.cb* s)
	{
		return h;
	}

	/// <summary>
	/// Cleanup is delegated to the exception base destructor, with the runtime_error pointer
	/// treated as an exception pointer.
	/// </summary>
	internal static unsafe void DestructRuntimeError(std.runtime_error* h)
	{
		DestructException((std.exception*)h);
	}

	/// <summary>
	/// The locale's first 32-bit field is the facet pointer. The value is stored in the destination
	/// first and then its reference count is raised, so both locales share one facet that stays
	/// alive for the new holder.
	/// </summary>
	[SpecialName]
	internal static unsafe std.locale* AssignLocale(std.locale* h, std.locale* _Right)
	{
		int num = *(int*)((nint)_Right);
		*(int*)((nint)h) = num;
		IncrementFacetReference((std.locale.facet*)num);
		return h;
	}

	/// <summary>
	/// Same base-destructor delegation as DestructRuntimeError.
	/// </summary>
	internal static unsafe void DestructSystemError(std.system_error* h)
	{
		DestructException((std.exception*)h);
	}

	/// <summary>
	/// Same base-destructor delegation, for ios_base failure objects.
	/// </summary>
	internal static unsafe void DestructIosFailure(std.ios_base.failure* h)
	{
		DestructException((std.exception*)h);
	}

	/// <summary>
	/// Stores the HRESULT as the object's first 32-bit field; no other state is set.
	/// </summary>
	internal static unsafe ATL.CAtlException* ConstructAtlException(ATL.CAtlException* h, int hr)
	{
		*(int*)((nint)h) = hr;
		return h;
	}

	/// <summary>
	/// Deletes the critical section embedded at the start of the wrapper and returns 0 whatever
	/// happens.
	/// </summary>
	internal static unsafe int TermCriticalSection(ATL.CComCriticalSection* h)
	{
		DeleteCriticalSection((_RTL_CRITICAL_SECTION*)h);
		return 0;
	}

	/// <summary>
	/// Makes a fresh byte-length copy of the source BSTR. A null source gives a null destination
	/// rather than an empty string. The destination pointer is overwritten without the earlier
	/// string being touched.
	/// </summary>
	[SpecialName]
	internal static unsafe ATL.CComBSTR* AssignBstr(ATL.CComBSTR* h, ATL.CComBSTR* src)
	{
		// The BSTR pointer is the wrapper's first 32-bit field.
		char* ptr = (char*)(*(int*)((nint)src));
		char* result;
		if (ptr == null)
		{
			result = null;
		}
		else
		{
			// Byte length keeps odd-length and embedded-null content intact in the copy.
			uint num = SysStringByteLen(ptr);
			result = SysAllocStringByteLen((sbyte*)ptr, num);
		}
		*(int*)((nint)h) = (int)result;
		if (*(int*)((nint)src) != 0 && result == null)
		{
			abs(-2147024882);
		}
		return h;
	}

	/// <summary>
	/// Returns a new BSTR the caller owns, or null when the wrapper holds none; the wrapper itself
	/// is left unchanged.
	/// </summary>
	internal static unsafe char* CopyBstr(ATL.CComBSTR* h)
	{
		char* ptr = (char*)(*(int*)((nint)h));
		if (ptr == null)
		{
			return null;
		}
		uint num = SysStringByteLen(ptr);
		char* result = SysAllocStringByteLen((sbyte*)ptr, num);
		return result;
	}

	/// <summary>
	/// Tests only for a null pointer, so a wrapper holding a zero-length BSTR counts as not empty.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsBstrEmpty(ATL.CComBSTR* h)
	{
		return (sbyte)((*(int*)((nint)h) == 0) ? 1 : 0) != 0;
	}

	/// <summary>
	/// Copies varSrc into h and returns h.
	/// </summary>
	[SpecialName]
	internal static unsafe ATL.CComVariant* AssignVariant(ATL.CComVariant* h, ATL.CComVariant* varSrc)
	{
		*(short*)((nint)h) = 0;
		int hr = VariantCopy((tagVARIANT*)((nint)h), (tagVARIANT*)((nint)varSrc));
		// On a negative HRESULT the destination becomes a tagged error value: 10 goes into the
		// type field and the HRESULT into the data area at byte offset 8.
		if (hr < 0)
		{
			*(short*)((nint)h) = 10;
			*(int*)((nint)h + 8L) = hr;
			abs(hr);
		}
		return h;
	}

	/// <summary>
	/// Unlike AssignVariant, this leaves the type field alone and hands the HRESULT to the caller
	/// instead of recording it in the variant.
	/// </summary>
	internal static unsafe int CopyVariant(ATL.CComVariant* h, tagVARIANT* pSrc)
	{
		return VariantCopy((tagVARIANT*)((nint)h), pSrc);
	}

	/// <summary>
	/// On failure, marks the variant the same way AssignVariant does, with type 10 and the HRESULT
	/// at offset 8.
	/// </summary>
	internal static unsafe void CopyVariantOrThrow(ATL.CComVariant* h, tagVARIANT* pSrc)
	{
		int hr = VariantCopy((tagVARIANT*)((nint)h), pSrc);
		if (hr < 0)
		{
			*(short*)((nint)h) = 10;
			*(int*)((nint)h + 8L) = hr;
			abs(hr);
		}
	}

	/// <summary>
	/// Moves handle ownership: the value read from h is cleared there and stored in s, so only one
	/// wrapper ever holds it. Note that s is the destination and h the source here.
	/// </summary>
	[SpecialName]
	internal static unsafe ATL.CHandle* AssignHandle(ATL.CHandle* s, ATL.CHandle* h)
	{
		void* num = (void*)(*(int*)((nint)h));
		*(int*)((nint)h) = 0;
		*(int*)((nint)s) = (int)num;
		return s;
	}

	/// <summary>
	/// Overwrites the stored handle; any handle s held before is not closed.
	/// </summary>
	internal static unsafe void AttachHandle(ATL.CHandle* s, void* h)
	{
		*(int*)((nint)s) = (int)h;
	}

	/// <summary>
	/// Returns the handle and zeroes the wrapper, so the caller becomes its owner.
	/// </summary>
	internal static unsafe void* DetachHandle(ATL.CHandle* h)
	{
		int result = *(int*)((nint)h);
		*(int*)((nint)h) = 0;
		return (void*)result;
	}

	/// <summary>
	/// Constructs nothing; returns the same pointer.
	/// </summary>
	internal static unsafe ATL.CAtlReleaseManagedClassFactories* ConstructReleaseManagedClassFactories(ATL.CAtlReleaseManagedClassFactories* h)
	{
		return h;
	}

	/// <summary>
	/// Registers ads on the managed exit list through _atexit_m.
	/// </summary>
	internal static unsafe void RegisterReleaseManagedClassFactories()
	{
		_atexit_m(&ads);
	}

	/// <summary>
	/// Moves an HKEY from key into h. All three 32-bit fields of the source are zeroed, and the two
	/// after the handle are zeroed in the destination, so the destination starts clean and the
	/// source no longer owns the key.
	/// </summary>
	[SpecialName]
	internal static unsafe ATL.CRegKey* AssignRegKey(ATL.CRegKey* h, ATL.CRegKey* key)
	{
		HKEY__* num = (HKEY__*)(*(int*)((nint)key));
		*(int*)((nint)key) = 0;
		*(int*)((nint)key + 4L) = 0;
		*(int*)((nint)key + 8L) = 0;
		*(int*)((nint)h) = (int)num;
		*(int*)((nint)h + 4L) = 0;
		*(int*)((nint)h + 8L) = 0;
		return h;
	}

	/// <summary>
	/// Hands back the key and resets all three 32-bit fields, so the wrapper no longer owns it.
	/// </summary>
	internal static unsafe HKEY__* DetachRegKey(ATL.CRegKey* h)
	{
		HKEY__* result = (HKEY__*)(*(int*)((nint)h));
		*(int*)((nint)h) = 0;
		*(int*)((nint)h + 4L) = 0;
		*(int*)((nint)h + 8L) = 0;
		return result;
	}

	/// <summary>
	/// Stores hKey and zeroes the two following fields; any key the wrapper held before is simply
	/// overwritten.
	/// </summary>
	internal static unsafe void AttachRegKey(ATL.CRegKey* h, HKEY__* hKey)
	{
		*(int*)((nint)h) = (int)hKey;
		*(int*)((nint)h + 4L) = 0;
		*(int*)((nint)h + 8L) = 0;
	}

	/// <summary>
	/// Passes DCI_CAN, the serial number, baud rate, two zero arguments and the controller index to
	/// aep, which sets up the adapter.
	/// </summary>
	internal static unsafe DSCDCIAdapter* ConstructDciAdapter(DSCDCIAdapter* h, uint ulHwSerialNumber, uint ulBaudrate, uint ulControllerIndex)
	{
		aep(h, DSTEnumCanIfTypeTag.DCI_CAN, ulHwSerialNumber, ulBaudrate, 0, 0, ulControllerIndex);
		return h;
	}

	/// <summary>
	/// Destruction is the same as CloseDciAdapter.
	/// </summary>
	internal static unsafe void DestructDciAdapter(DSCDCIAdapter* h)
	{
		CloseDciAdapter(h);
	}

	/// <summary>
	/// Online requires both the flag byte at +1049644 and a channel handle at +1049640 other than
	/// 65535, the value CloseDciAdapter writes to mark no channel.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsDciAdapterOnline(DSCDCIAdapter* h)
	{
		int zero;
		if (*(sbyte*)((nint)h + 1049644L) != 0 && 65535 != *(int*)((nint)h + 1049640L))
		{
			zero = 1;
		}
		else
		{
			zero = 0;
		}
		return (sbyte)zero != 0;
	}

	/// <summary>
	/// Shuts down in order: deactivate the channel if online, unregister if a handle exists, log,
	/// then write 65535 and clear the flag. Because of those final writes, a second call finds
	/// nothing to release.
	/// </summary>
	internal static unsafe void CloseDciAdapter(DSCDCIAdapter* h)
	{
		if (*(sbyte*)((nint)h + 1049644L) != 0)
		{
			uint num = (uint)(*(int*)((nint)h + 1049640L));
			if (65535u != num)
			{
				DeactivateChannel(num);
			}
		}
		// The handle is read again rather than reusing num, because it must also be unregistered
		// when the adapter was registered but never went online.
		uint num2 = (uint)(*(int*)((nint)h + 1049640L));
		if (65535u != num2)
		{
			UnRegisterInterface(num2);
			CmnDSValueAccessCore.DSCStringMarshalingHelper dSCStringMarshalingHelper = new CmnDSValueAccessCore.DSCStringMarshalingHelper();
			// The log names the adapter by the string at +32, with the serial from +1049636 and
			// the controller index from +1049648.
			Debug.WriteLine("[DSCDCIAdapter] OFFLINE: " + dSCStringMarshalingHelper.charToString((sbyte*)((nint)h + 32)) + 
				" serial=" + (uint)(*(int*)((nint)h + 1049636L)) + 
				" controller=" + (uint)(*(int*)((nint)h + 1049648L)));
		}
		*(int*)((nint)h + 1049640L) = 65535;
		*(sbyte*)((nint)h + 1049644L) = 0;
	}

	/// <summary>
	/// Fills the buffer inside the adapter at +1056 and always returns that address. *pulNumberMsg
	/// is 0 when offline; otherwise it holds what the native read reports.
	/// </summary>
	internal static unsafe DSTStructCanMsgTag* ReadDciMessages(DSCDCIAdapter* h, uint* pulNumberMsg)
	{
		*(int*)((nint)pulNumberMsg) = 0;
		// From +1056 to the baud-rate field at +1049632 is 1,048,576 bytes, which gives 32 bytes
		// for each of the 32768 slots offered to the read.
		DSCDCIAdapter* ptr = (DSCDCIAdapter*)((nint)h + 1056L);
		if (*(sbyte*)((nint)h + 1049644L) != 0 && 65535 != *(int*)((nint)h + 1049640L))
		{
			*(int*)((nint)pulNumberMsg) = 32768;
			if (0u != ReadReceiveQueue((uint)(*(int*)((nint)h + 1049640L)), (DSTStructCanMsgTag*)ptr, pulNumberMsg))
			{
				*(int*)((nint)h + 1049656L) = *(int*)((nint)h + 1049656L) + 1;
			}
			else
			{
				*(int*)((nint)h + 1049664L) = *(int*)((nint)h + 1049664L) + *(int*)((nint)pulNumberMsg);
			}
		}
		return (DSTStructCanMsgTag*)ptr;
	}

	/// <summary>
	/// Matches the 32768 capacity ReadDciMessages passes in.
	/// </summary>
	internal static unsafe uint GetDciMaxMessages(DSCDCIAdapter* h)
	{
		return 32768u;
	}

	/// <summary>
	/// Returns 1 only when the adapter is online and the native flush reports 0; both an offline
	/// adapter and a failed flush give 0.
	/// </summary>
	internal static unsafe int FlushDciReceiveQueue(DSCDCIAdapter* h)
	{
		if (*(sbyte*)((nint)h + 1049644L) == 0 || 65535 == *(int*)((nint)h + 1049640L))
		{
			return 0;
		}
		int result;
		if (0u == FlushReceiveQueue((uint)(*(int*)((nint)h + 1049640L))))
		{
			result = 1;
		}
		else
		{
			result = 0;
		}
		return result;
	}

	/// <summary>
	/// Builds a 64-bit count from the 16-bit high part at +4 and the 32-bit low part at +0,
	/// multiplies by 1000, adds the 16-bit value at +6, then multiplies by 10. Example: high 0, low
	/// 5 and sub-part 3 give (5×1000+3)×10 = 50030.
	/// </summary>
	internal static unsafe ulong ConvertDciTimeStamp(DSCDCIAdapter* h, DSTStructTimeStampTag* tstrtistTimeStamp)
	{
		return (((uint)(*(ushort*)((nint)tstrtistTimeStamp + 4L)) * 4294967296uL + (uint)(*(int*)((nint)tstrtistTimeStamp))) * 1000uL + (uint)(*(ushort*)((nint)tstrtistTimeStamp + 6L))) * 10uL;
	}

	/// <summary>
	/// Returns 1 when sent. Returns 0 when the adapter is offline, the message fields do not match,
	/// or the native send fails; only the last case raises the transmit-error counter at +1049652.
	/// </summary>
	internal static unsafe int TransmitDciStandardMessage(DSCDCIAdapter* h, DSTStructCanMsgTag* msg, DSTStructTimeStampTag* ptstrtisttaTxTime)
	{
		int zero;
		if (*(sbyte*)((nint)h + 1049644L) != 0 && 65535 != *(int*)((nint)h + 1049640L))
		{
			zero = 1;
		}
		else
		{
			zero = 0;
		}
		if ((sbyte)zero == 0)
		{
			return 0;
		}
		// The 32-bit field at +8 must be 1 and the 16-bit field at +12 must be 1. The extended
		// variant requires 2 there, so each method refuses the other's messages.
		if (*(int*)((nint)msg + 8) != 1)
		{
			return 0;
		}
		if (*(short*)((nint)msg + 12) != 1)
		{
			return 0;
		}
		if (0u != TransmitMessage((uint)(*(int*)((nint)h + 1049640L)), msg, ptstrtisttaTxTime))
		{
			*(int*)((nint)h + 1049652L) = *(int*)((nint)h + 1049652L) + 1;
			return 0;
		}
		*(int*)((nint)h + 1049660L) = *(int*)((nint)h + 1049660L) + 1;
		return 1;
	}

	/// <summary>
	/// Same checks and counters as TransmitDciStandardMessage, except the 16-bit field at +12 must
	/// be 2.
	/// </summary>
	internal static unsafe int TransmitDciExtendedMessage(DSCDCIAdapter* h, DSTStructCanMsgTag* msg, DSTStructTimeStampTag* ptstrtisttaTxTime)
	{
		int zero;
		if (*(sbyte*)((nint)h + 1049644L) != 0 && 65535 != *(int*)((nint)h + 1049640L))
		{
			zero = 1;
		}
		else
		{
			zero = 0;
		}
		if ((sbyte)zero == 0)
		{
			return 0;
		}
		if (*(int*)((nint)msg + 8) != 1)
		{
			return 0;
		}
		if (*(short*)((nint)msg + 12) != 2)
		{
			return 0;
		}
		if (0u != TransmitMessage((uint)(*(int*)((nint)h + 1049640L)), msg, ptstrtisttaTxTime))
		{
			*(int*)((nint)h + 1049652L) = *(int*)((nint)h + 1049652L) + 1;
			return 0;
		}
		*(int*)((nint)h + 1049660L) = *(int*)((nint)h + 1049660L) + 1;
		return 1;
	}

	internal static unsafe uint GetDciControllerIndex(DSCDCIAdapter* h)
	{
		return (uint)(*(int*)((nint)h + 1049648L));
	}

	/// <summary>
	/// Returns a pointer into the adapter, not a copy; it stays valid only while the adapter lives.
	/// </summary>
	internal static unsafe sbyte* GetDciInterfaceName(DSCDCIAdapter* h)
	{
		return (sbyte*)((nint)h + 32);
	}

	internal static unsafe uint GetDciSerialNumber(DSCDCIAdapter* h)
	{
		return (uint)(*(int*)((nint)h + 1049636L));
	}

	internal static unsafe uint GetDciBaudrate(DSCDCIAdapter* h)
	{
		return (uint)(*(int*)((nint)h + 1049632L));
	}

	internal static unsafe uint GetDciTransmitErrorCount(DSCDCIAdapter* h)
	{
		return (uint)(*(int*)((nint)h + 1049652L));
	}

	internal static unsafe uint GetDciReceiveErrorCount(DSCDCIAdapter* h)
	{
		return (uint)(*(int*)((nint)h + 1049656L));
	}

	/// <summary>
	/// Nothing in this class writes +1049668, so this reports whatever the adapter's own setup
	/// stored there.
	/// </summary>
	internal static unsafe uint GetDciLostMessageCount(DSCDCIAdapter* h)
	{
		return (uint)(*(int*)((nint)h + 1049668L));
	}

	internal static unsafe uint GetDciTransmittedCount(DSCDCIAdapter* h)
	{
		return (uint)(*(int*)((nint)h + 1049660L));
	}

	internal static unsafe uint GetDciReceivedCount(DSCDCIAdapter* h)
	{
		return (uint)(*(int*)((nint)h + 1049664L));
	}

	/// <summary>
	/// Returns the inverse of condition and ignores text and the adapter.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool DciCheckFailed(DSCDCIAdapter* h, [MarshalAs(UnmanagedType.U1)] bool condition, string text)
	{
		return (sbyte)((!condition) ? 1 : 0) != 0;
	}

	/// <summary>
	/// Closes the adapter, then frees its memory only when bit 0 of s is set. The pointer is
	/// returned either way.
	/// </summary>
	internal static unsafe void* DeleteDciAdapter(DSCDCIAdapter* h, uint s)
	{
		CloseDciAdapter(h);
		if ((s & 1u) != 0u)
		{
			delete(h);
		}
		return h;
	}

	/// <summary>
	/// Puts every field into the closed state first: counters 0, channel 65535, offline, serial,
	/// baud rate and index 0, empty name. Then afi sets the adapter up in Monitor mode for a
	/// supported protocol.
	/// </summary>
	internal static unsafe DSCLINAdapter* ConstructLinAdapter(DSCLINAdapter* h, uint ulHwSerialNumber, uint ulControllerIndex, uint ulBaudrate, int linProtocolMajorVers, int linProtocolMinorVers)
	{
		*(int*)((nint)h + 1049624L) = 0;
		*(int*)((nint)h + 1049620L) = 0;
		*(int*)((nint)h + 1049612L) = 65535;
		*(sbyte*)((nint)h + 1049616L) = 0;
		*(int*)((nint)h + 1049604L) = 0;
		*(int*)((nint)h + 1049608L) = 0;
		*(int*)((nint)h + 1049600L) = 0;
		*(sbyte*)((nint)h) = 0;
		DSELinInterfaceType hWInterfaceType = DSELinInterfaceType.DCI_LIN;
		// Version 1.3 selects LIN_1_3. Major 2 with minor 0 or 1 selects LIN_2_X. Anything else,
		// such as 2.2 or 1.2, only logs and leaves the adapter closed.
		if (1 == linProtocolMajorVers && 3 == linProtocolMinorVers)
		{
			DSELinProtocol linProtocol = DSELinProtocol.LIN_1_3;
			afi(h, hWInterfaceType, ulHwSerialNumber, ulControllerIndex, DSELinMode.Monitor, linProtocol, ulBaudrate);
		}
		else if (2 == linProtocolMajorVers && 2 > linProtocolMinorVers)
		{
			DSELinProtocol linProtocol = DSELinProtocol.LIN_2_X;
			afi(h, hWInterfaceType, ulHwSerialNumber, ulControllerIndex, DSELinMode.Monitor, linProtocol, ulBaudrate);
		}
		else
		{
			Debug.WriteLine("Constructor: Unsupported Protocol Version.");
		}
		return h;
	}

	internal static unsafe void DestructLinAdapter(DSCLINAdapter* h)
	{
		CloseLinAdapter(h);
	}

	/// <summary>
	/// Same pattern as ReadDciMessages: the buffer sits at +1024, capacity 32768 goes in through
	/// the count, errors go to +1049620 and received totals to +1049624.
	/// </summary>
	internal static unsafe DSSLinFrame* ReadLinFrames(DSCLINAdapter* h, uint* pulNumberMsg)
	{
		*(int*)((nint)pulNumberMsg) = 0;
		// From +1024 to the controller-index field at +1049600 is 1,048,576 bytes, which gives 32
		// bytes for each of the 32768 slots.
		DSCLINAdapter* ptr = (DSCLINAdapter*)((nint)h + 1024L);
		if (*(sbyte*)((nint)h + 1049616L) != 0 && 65535 != *(int*)((nint)h + 1049612L))
		{
			*(int*)((nint)pulNumberMsg) = 32768;
			// Argument order differs from the DCI read: the count comes before the buffer.
			if (0 != DSLIN_ReadReceiveQueue((uint)(*(int*)((nint)h + 1049612L)), pulNumberMsg, (DSSLinFrame*)ptr))
			{
				*(int*)((nint)h + 1049620L) = *(int*)((nint)h + 1049620L) + 1;
			}
			else
			{
				*(int*)((nint)h + 1049624L) = *(int*)((nint)h + 1049624L) + *(int*)((nint)pulNumberMsg);
			}
		}
		return (DSSLinFrame*)ptr;
	}

	internal static unsafe uint GetLinMaxFrames(DSCLINAdapter* h)
	{
		return 32768u;
	}

	/// <summary>
	/// Scales the raw LIN time by 10; for example 1234 becomes 12340.
	/// </summary>
	internal static unsafe ulong ConvertLinTime(DSCLINAdapter* h, ulong ui64Time)
	{
		return ui64Time * 10;
	}

	/// <summary>
	/// The interface name is stored at the very start of the adapter object.
	/// </summary>
	internal static unsafe sbyte* GetLinInterfaceName(DSCLINAdapter* h)
	{
		return (sbyte*)h;
	}

	internal static unsafe uint GetLinBaudrate(DSCLINAdapter* h)
	{
		return (uint)(*(int*)((nint)h + 1049608L));
	}

	internal static unsafe uint GetLinSerialNumber(DSCLINAdapter* h)
	{
		return (uint)(*(int*)((nint)h + 1049604L));
	}

	internal static unsafe uint GetLinControllerIndex(DSCLINAdapter* h)
	{
		return (uint)(*(int*)((nint)h + 1049600L));
	}

	internal static unsafe uint GetLinReceiveErrorCount(DSCLINAdapter* h)
	{
		return (uint)(*(int*)((nint)h + 1049620L));
	}

	internal static unsafe uint GetLinReceivedCount(DSCLINAdapter* h)
	{
		return (uint)(*(int*)((nint)h + 1049624L));
	}

	/// <summary>
	/// Same order as CloseDciAdapter: deactivate if online, unregister if a handle exists, then
	/// write 65535 and clear the flag, so repeated calls do nothing more.
	/// </summary>
	internal static unsafe void CloseLinAdapter(DSCLINAdapter* h)
	{
		if (*(sbyte*)((nint)h + 1049616L) != 0)
		{
			uint num = (uint)(*(int*)((nint)h + 1049612L));
			if (65535u != num)
			{
				DSLIN_DeactivateChannel(num);
			}
		}
		uint num2 = (uint)(*(int*)((nint)h + 1049612L));
		if (65535u != num2)
		{
			DSLIN_UnregisterChannel(num2);
			CmnDSValueAccessCore.DSCStringMarshalingHelper dSCStringMarshalingHelper = new CmnDSValueAccessCore.DSCStringMarshalingHelper();
			Debug.WriteLine("[DSCLINAdapter] OFFLINE: " + dSCStringMarshalingHelper.charToString((sbyte*)h) + " serial=" + (uint)(*(int*)((nint)h + 1049604L)));
		}
		*(int*)((nint)h + 1049612L) = 65535;
		*(sbyte*)((nint)h + 1049616L) = 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsLinAdapterOnline(DSCLINAdapter* h)
	{
		int num;
		if (*(sbyte*)((nint)h + 1049616L) != 0 && 65535 != *(int*)((nint)h + 1049612L))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		if ((sbyte)num != 0)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns 1 only when online and the native flush returns 0; otherwise returns 0.
	/// </summary>
	internal static unsafe int FlushLinReceiveQueue(DSCLINAdapter* h)
	{
		if (*(sbyte*)((nint)h + 1049616L) == 0 || 65535 == *(int*)((nint)h + 1049612L))
		{
			return 0;
		}
		int result;
		if (0 == DSLIN_FlushReceiveQueue((uint)(*(int*)((nint)h + 1049612L))))
		{
			result = 1;
		}
		else
		{
			result = 0;
		}
		return result;
	}

	/// <summary>
	/// Writes the same closed-state values as the constructor but releases no channel, so calling
	/// it on an online adapter leaves the native channel registered.
	/// </summary>
	internal static unsafe void ResetLinAdapter(DSCLINAdapter* h)
	{
		*(int*)((nint)h + 1049624L) = 0;
		*(int*)((nint)h + 1049620L) = 0;
		*(int*)((nint)h + 1049612L) = 65535;
		*(sbyte*)((nint)h + 1049616L) = 0;
		*(int*)((nint)h + 1049604L) = 0;
		*(int*)((nint)h + 1049608L) = 0;
		*(int*)((nint)h + 1049600L) = 0;
		*(sbyte*)((nint)h) = 0;
	}

	/// <summary>
	/// Returns !condition; text and the adapter are not used.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool LinCheckFailed(DSCLINAdapter* h, [MarshalAs(UnmanagedType.U1)] bool condition, string text)
	{
		return (sbyte)((!condition) ? 1 : 0) != 0;
	}

	/// <summary>
	/// Closes, frees only when bit 0 of s is set, and returns the pointer.
	/// </summary>
	internal static unsafe void* DeleteLinAdapter(DSCLINAdapter* h, uint s)
	{
		CloseLinAdapter(h);
		if ((s & 1u) != 0u)
		{
			delete(h);
		}
		return h;
	}

	/// <summary>
	/// Passes every argument straight to agb, which sets up the adapter.
	/// </summary>
	internal static unsafe DSCFLXAdapter* ConstructFlxAdapter(DSCFLXAdapter* h, sbyte* pcVendorName, sbyte* pcInterfaceName, sbyte* pcHwSerialNumber, uint ulControllerIndex, DSSFlexRayControllerConfiguration* tStructCcConfig)
	{
		agb(h, pcVendorName, pcInterfaceName, pcHwSerialNumber, ulControllerIndex, tStructCcConfig);
		return h;
	}

	internal static unsafe void DestructFlxAdapter(DSCFLXAdapter* h)
	{
		CloseFlxAdapter(h);
	}

	/// <summary>
	/// Unlike the DCI and LIN reads, this checks only the online byte at +9175384 and uses the
	/// controller handle at +9175372, filling the frame buffer at +328.
	/// </summary>
	internal static unsafe DSSFlexRayFrame* ReadFlxFrames(DSCFLXAdapter* h, uint* pulNumberMsg)
	{
		*(int*)((nint)pulNumberMsg) = 0;
		// From +328 to the API-handle field at +9175368 is 9,175,040 bytes, which gives 280 bytes
		// for each of the 32768 slots.
		if (*(sbyte*)((nint)h + 9175384L) != 0)
		{
			*(int*)((nint)pulNumberMsg) = 32768;
			if (0u != DSFLX_ReceiveMessages((uint)(*(int*)((nint)h + 9175372L)), (DSSFlexRayFrame*)((nint)h + 328), pulNumberMsg))
			{
				*(int*)((nint)h + 9175388L) = *(int*)((nint)h + 9175388L) + 1;
			}
			else
			{
				*(int*)((nint)h + 9175392L) = *(int*)((nint)h + 9175392L) + *(int*)((nint)pulNumberMsg);
			}
		}
		return (DSSFlexRayFrame*)((nint)h + 328);
	}

	/// <summary>
	/// Scales timestamps by the 64-bit frequency at +9175376 relative to 10,000,000 using integer
	/// ratios. Example: 80,000,000 divides by 8, so 800 becomes 100; 1,000,000 multiplies by 10, so
	/// 5 becomes 50.
	/// </summary>
	internal static unsafe ulong ConvertFlxTimeStamp(DSCFLXAdapter* h, ulong ui64TimeStamp)
	{
		ulong num = (ulong)(*(long*)((nint)h + 9175376L));
		if (10000000 == num)
		{
			return ui64TimeStamp;
		}
		// The ratio is truncated, so a frequency of 15,000,000 gives divisor 1 and leaves
		// timestamps unchanged.
		if (10000000 < num)
		{
			return ui64TimeStamp / (num / 10000000);
		}
		return 10000000 / num * ui64TimeStamp;
	}

	internal static unsafe sbyte* GetFlxVendorName(DSCFLXAdapter* h)
	{
		return (sbyte*)h;
	}

	internal static unsafe uint GetFlxControllerIndex(DSCFLXAdapter* h)
	{
		return (uint)(*(int*)((nint)h + 320L));
	}

	internal static unsafe sbyte* GetFlxSerialNumber(DSCFLXAdapter* h)
	{
		return (sbyte*)((nint)h + 64);
	}

	internal static unsafe uint GetFlxReceiveErrorCount(DSCFLXAdapter* h)
	{
		return (uint)(*(int*)((nint)h + 9175388L));
	}

	internal static unsafe uint GetFlxReceivedCount(DSCFLXAdapter* h)
	{
		return (uint)(*(int*)((nint)h + 9175392L));
	}

	/// <summary>
	/// Tears down in order: stop the controller if online, unregister the controller, close the API
	/// handle. Each handle is skipped when it equals uint.MaxValue, the -1 written at the end, so
	/// repeated calls release nothing twice.
	/// </summary>
	internal static unsafe void CloseFlxAdapter(DSCFLXAdapter* h)
	{
		uint num = (uint)(*(int*)((nint)h + 9175372L));
		if (uint.MaxValue != num)
		{
			if (*(sbyte*)((nint)h + 9175384L) != 0)
			{
				DSFLX_StopController(num);
			}
			DSFLX_UnRegisterController((uint)(*(int*)((nint)h + 9175372L)));
		}
		uint num2 = (uint)(*(int*)((nint)h + 9175368L));
		if (uint.MaxValue != num2)
		{
			DSFLX_CloseFlexRayApi(num2);
			CmnDSValueAccessCore.DSCStringMarshalingHelper dSCStringMarshalingHelper = new CmnDSValueAccessCore.DSCStringMarshalingHelper();
			Debug.WriteLine("[DSCFLXAdapter] CloseFlexRayApi: " + dSCStringMarshalingHelper.charToString((sbyte*)h) + " serial=" + dSCStringMarshalingHelper.charToString((sbyte*)((nint)h + 64)));
		}
		*(int*)((nint)h + 9175392L) = 0;
		*(int*)((nint)h + 9175388L) = 0;
		*(int*)((nint)h + 9175368L) = -1;
		*(int*)((nint)h + 9175372L) = -1;
		*(long*)((nint)h + 9175376L) = 0L;
		*(sbyte*)((nint)h + 9175384L) = 0;
		*(int*)((nint)h + 320L) = 0;
		*(sbyte*)((nint)h) = 0;
		*(sbyte*)((nint)h + 64) = 0;
	}

	/// <summary>
	/// Online is decided by the flag byte alone; the handles are not consulted.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsFlxAdapterOnline(DSCFLXAdapter* h)
	{
		return *(sbyte*)((nint)h + 9175384L) != 0;
	}

	internal static unsafe uint GetFlxMaxFrames(DSCFLXAdapter* h)
	{
		return 32768u;
	}

	/// <summary>
	/// Writes the same closed values as the end of CloseFlxAdapter but stops and unregisters
	/// nothing.
	/// </summary>
	internal static unsafe void ResetFlxAdapter(DSCFLXAdapter* h)
	{
		*(int*)((nint)h + 9175392L) = 0;
		*(int*)((nint)h + 9175388L) = 0;
		*(int*)((nint)h + 9175368L) = -1;
		*(int*)((nint)h + 9175372L) = -1;
		*(long*)((nint)h + 9175376L) = 0L;
		*(sbyte*)((nint)h + 9175384L) = 0;
		*(int*)((nint)h + 320L) = 0;
		*(sbyte*)((nint)h) = 0;
		*(sbyte*)((nint)h + 64) = 0;
	}

	/// <summary>
	/// Returns !condition; text is not used.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool FlxCheckFailed(DSCFLXAdapter* h, [MarshalAs(UnmanagedType.U1)] bool condition, string text)
	{
		return (sbyte)((!condition) ? 1 : 0) != 0;
	}

	/// <summary>
	/// Closes, frees only when bit 0 of s is set, and returns the pointer.
	/// </summary>
	internal static unsafe void* DeleteFlxAdapter(DSCFLXAdapter* h, uint s)
	{
		CloseFlxAdapter(h);
		if ((s & 1u) != 0u)
		{
			delete(h);
		}
		return h;
	}

	/// <summary>
	/// Runs the handler's destructor, then frees the memory only when bit 0 of s is set.
	/// </summary>
	internal static unsafe void* DeleteMiniPlatformHandler(DSCMiniPlatformHandler* h, uint s)
	{
		DestructMiniPlatformHandler(h);
		if ((s & 1u) != 0u)
		{
			delete(h);
		}
		return h;
	}

	/// <summary>
	/// Starts as an empty string held in the object: capacity 7 at +20, size 0 at +16, a null first
	/// character. ago then copies _Right from position 0 with a count of uint.MaxValue, which means
	/// the whole string.
	/// </summary>
	[SpecialName]
	internal static unsafe std.cn* CopyConstructWideString(std.cn* h, std.cn* _Right)
	{
		*(int*)((nint)h + 20) = 7;
		*(int*)((nint)h + 16) = 0;
		*(short*)((nint)h) = 0;
		ago(h, _Right, 0u, uint.MaxValue);
		return h;
	}

	/// <summary>
	/// A capacity of 8 or more means the characters live in a heap buffer pointed to from +0, which
	/// is freed. The string then returns to the empty in-object state.
	/// </summary>
	internal static unsafe void TidyWideString(std.cn* h)
	{
		if (8 <= *(int*)((nint)h + 20))
		{
			delete((void*)(*(int*)((nint)h)));
		}
		*(int*)((nint)h + 20) = 7;
		*(int*)((nint)h + 16) = 0;
		*(short*)((nint)h) = 0;
	}

	internal static unsafe uint GetWideStringSize(std.cn* h)
	{
		return (uint)(*(int*)((nint)h + 16));
	}

	[SpecialName]
	internal static unsafe std.fb* AssignStringAllocator(std.fb* h, std.fb* s)
	{
		return h;
	}

	internal static unsafe std.fh* ConstructStringValue(std.fh* h, std.fd* _Al)
	{
		return h;
	}

	internal static unsafe void DestructStringValue(std.fh* h)
	{
	}

	[SpecialName]
	internal static unsafe std.fd* AssignCharAllocator(std.fd* h, std.fd* s)
	{
		return h;
	}

	/// <summary>
	/// Sets the size, then writes a 16-bit null terminator at index _Newsize in whichever buffer is
	/// active; size 3 puts it at byte offset 6.
	/// </summary>
	internal static unsafe void SetWideStringEnd(std.cn* h, uint _Newsize)
	{
		*(int*)((nint)h + 16) = (int)_Newsize;
		short* ptr;
		if (8 <= *(int*)((nint)h + 20))
		{
			ptr = (short*)(*(int*)((nint)h));
		}
		else
		{
			ptr = (short*)((nint)h);
		}
		*(short*)((nint)ptr + (nint)(_Newsize * 2)) = 0;
	}

	/// <summary>
	/// count is not used; the pointer alone is freed.
	/// </summary>
	internal static unsafe void DeallocateChars(std.fd* h, char* _Ptr, uint count)
	{
		delete(_Ptr);
	}

	internal static unsafe uint GetWideStringMaxSize(std.cn* h)
	{
		return 2147483646u;
	}

	/// <summary>
	/// Passes the count and 0 to ahf.
	/// </summary>
	internal static unsafe char* AllocateChars(std.fd* h, uint _Count)
	{
		return ahf(_Count, 0);
	}

	internal static unsafe uint GetCharAllocatorMaxSize(std.fd* h)
	{
		return 2147483647u;
	}

	/// <summary>
	/// Sets the process error mode to 1 and returns the previous mode, which the caller must keep
	/// for RestoreErrorMode.
	/// </summary>
	internal static unsafe uint SuppressErrorDialogs(DSCLINAdapter* h)
	{
		return SetErrorMode(1u);
	}

	internal static unsafe void RestoreErrorMode(DSCLINAdapter* h, uint uiOldState)
	{
		SetErrorMode(uiOldState);
	}

	internal static uint GetPlatformTypeCount()
	{
		return 3u;
	}

	/// <summary>
	/// Zeroes only the first 32-bit field.
	/// </summary>
	internal static unsafe DSCMiniPlatformHandler* ConstructMiniPlatformHandler(DSCMiniPlatformHandler* h)
	{
		*(int*)((nint)h) = 0;
		return h;
	}

	/// <summary>
	/// All teardown is delegated to ahm.
	/// </summary>
	internal static unsafe void DestructMiniPlatformHandler(DSCMiniPlatformHandler* h)
	{
		ahm(h);
	}

	/// <summary>
	/// uint.MaxValue in __native_dllmain_reason means no DllMain call is in progress.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsInDllMain()
	{
		int num;
		if (__native_dllmain_reason != uint.MaxValue)
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return (sbyte)num != 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsInProcessAttach()
	{
		return (sbyte)((__native_dllmain_reason == 1) ? 1 : 0) != 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsInProcessDetach()
	{
		return (sbyte)((__native_dllmain_reason == 0) ? 1 : 0) != 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsInVcclrit()
	{
		int num;
		if (__native_vcclrit_reason != uint.MaxValue)
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return (sbyte)num != 0;
	}

	/// <summary>
	/// Returns true outside DllMain, and true inside a vcclrit call. Otherwise returns true only
	/// when the DllMain reason is neither 1 nor 0; for example, reason 1 gives false.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsSafeForManagedCode()
	{
		int num;
		if (__native_dllmain_reason != uint.MaxValue)
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		if ((sbyte)num == 0)
		{
			return true;
		}
		int num2;
		if (__native_vcclrit_reason != uint.MaxValue)
		{
			num2 = 1;
		}
		else
		{
			num2 = 0;
		}
		if ((sbyte)num2 != 0)
		{
			return true;
		}
		int result;
		if ((sbyte)((__native_dllmain_reason == 1) ? 1 : 0) == 0 && (sbyte)((__native_dllmain_reason == 0) ? 1 : 0) == 0)
		{
			result = 1;
		}
		else
		{
			result = 0;
		}
		return (sbyte)result != 0;
	}

	/// <summary>
	/// Keeps the original failure as innerException and the exception thrown during cleanup as
	/// nestedException.
	/// </summary>
	internal static void ThrowNestedModuleLoadException(Exception innerException, Exception nestedException)
	{
		throw new ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
	}

	internal static void ThrowModuleLoadException(string errorMessage)
	{
		throw new ModuleLoadException(errorMessage);
	}

	internal static void ThrowModuleLoadException(string errorMessage, Exception innerException)
	{
		throw new ModuleLoadException(errorMessage, innerException);
	}

	internal static void RegisterModuleUninitializer(EventHandler handler)
	{
		ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
	}

	/// <summary>
	/// Reads the 16 GUID bytes as a 32-bit field, two 16-bit fields and eight single bytes, the
	/// same grouping the Guid constructor takes.
	/// </summary>
	[SecuritySafeCritical]
	internal static unsafe Guid FromGUID(_GUID* guid)
	{
		return new Guid((uint)(*(int*)((nint)guid)), *(ushort*)((nint)guid + 4), *(ushort*)((nint)guid + 6), *(byte*)((nint)guid + 8), *(byte*)((nint)guid + 9), *(byte*)((nint)guid + 10), *(byte*)((nint)guid + 11), *(byte*)((nint)guid + 12), *(byte*)((nint)guid + 13), *(byte*)((nint)guid + 14), *(byte*)((nint)guid + 15));
	}

	/// <summary>
	/// Does nothing except return 0 for the caller.
	/// </summary>
	[SecuritySafeCritical]
	internal static unsafe int DefaultDomainCallback(void* cookie)
	{
		GC.KeepAlive(int.MaxValue);
		return 0;
	}

	/// <summary>
	/// Returns true when aig() holds and aaa is false. Also returns true when aih() holds, aac is
	/// false and native startup is still uninitialized.
	/// </summary>
	[SecuritySafeCritical]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool NeedsInitialization()
	{
		int result;
		if (aig() && !aaa)
		{
			result = 1;
		}
		else if (aih() && !aac && __native_startup_state == __enative_startup_state.__uninitialized)
		{
			result = 1;
		}
		else
		{
			result = 0;
		}
		return (sbyte)result != 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool NeedsUninitialization()
	{
		return aab;
	}

	/// <summary>
	/// Setting this to 0 makes DomainUnload skip its work.
	/// </summary>
	internal static void ResetInitializedNativeFromCctor()
	{
		initializedNativeFromCctor = 0;
	}

	/// <summary>
	/// Setting this back to 0 lets DomainUnload's one-time block run again.
	/// </summary>
	internal static void ResetUninitialized()
	{
		uninitialized = 0;
	}

	internal static void ResetIsDefaultDomain()
	{
		isDefaultDomain = false;
	}

	internal static void ResetInitializedPerProcess()
	{
		initializedPerProcess = Progress.State.NotStarted;
	}

	internal static void ResetInitializedNative()
	{
		initializedNative = Progress.State.NotStarted;
	}

	internal static void ResetInitializedPerAppDomain()
	{
		initializedPerAppDomain = Progress.State.NotStarted;
	}

	internal static void ResetInitializedVtables()
	{
		initializedVtables = Progress.State.NotStarted;
	}

	/// <summary>
	/// The message is stored before aik runs, so a failure inside aik is reported with this text by
	/// InitializeLanguageSupport's handlers.
	/// </summary>
	[SecurityCritical]
	internal static unsafe void InitializeDefaultAppDomain(LanguageSupport* h)
	{
		SetMarshalingHelperValue((NativeMarshalingHelper*)h, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
		aik();
	}

	/// <summary>
	/// Stores the stage message, then subscribes DomainUnload so the exit callbacks run when the
	/// domain unloads.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe void RegisterUnloadEvents(LanguageSupport* h)
	{
		SetMarshalingHelperValue((NativeMarshalingHelper*)h, "The C++ module failed to load during registration for the unload events.\n");
		EventHandler handler = DomainUnload;
		ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
	}

	[SecurityCritical]
	internal static void UninitializeAppDomain()
	{
		_app_exit_callback();
	}

	/// <summary>
	/// Runs _exit_callback and clears aaa. Only when aal is set does it call _cexit and reset
	/// native startup state. Clearing aac lets NeedsInitialization report true again.
	/// </summary>
	[SecurityCritical]
	internal static unsafe int UninitializeDefaultDomainCallback(void* cookie)
	{
		_exit_callback();
		aaa = false;
		if (aal)
		{
			_cexit();
			__native_startup_state = __enative_startup_state.__uninitialized;
			aal = false;
		}
		aac = false;
		return 0;
	}

	/// <summary>
	/// Runs only when initializedNativeFromCctor is nonzero, and only for the caller that first
	/// swaps uninitialized from 0 to 1. The exit callbacks run, and ajb follows only when the aad
	/// decrement reaches 0.
	/// </summary>
	[PrePrepareMethod]
	[SecurityCritical]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	internal static void DomainUnload(object source, EventArgs arguments)
	{
		if (initializedNativeFromCctor != 0 && Interlocked.Exchange(ref uninitialized, 1) == 0)
		{
			bool zero = Interlocked.Decrement(ref aad) == 0;
			_app_exit_callback();
			if ((sbyte)(zero ? 1 : 0) != 0)
			{
				ajb();
			}
		}
	}

	/// <summary>
	/// Reverses InitializeLanguageSupport's increment of aad and runs the app-domain exit
	/// callbacks, calling ajb if the count reaches 0. Any exception is rethrown as a nested
	/// module-load exception that keeps innerException.
	/// </summary>
	[DebuggerStepThrough]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[SecurityCritical]
	internal static unsafe void Cleanup(LanguageSupport* h, Exception innerException)
	{
		try
		{
			bool flag = Interlocked.Decrement(ref aad) == 0;
			UninitializeAppDomain();
			if (flag)
			{
				ajb();
			}
		}
		catch (Exception nestedException)
		{
			ThrowNestedModuleLoadException(innerException, nestedException);
		}
		catch
		{
			ThrowNestedModuleLoadException(innerException, null);
		}
	}

	/// <summary>
	/// Sets up the GCHandle slot at the start of the object that later holds the failure message.
	/// </summary>
	[SecurityCritical]
	internal static unsafe LanguageSupport* ConstructLanguageSupport(LanguageSupport* h)
	{
		ConstructMarshalingHelper((NativeMarshalingHelper*)h);
		return h;
	}

	[SecurityCritical]
	internal static unsafe void DestructLanguageSupport(LanguageSupport* h)
	{
		DestructMarshalingHelper((NativeMarshalingHelper*)h);
	}

	/// <summary>
	/// Counts the module in aad, then runs aiy. On failure it undoes the count through Cleanup and
	/// throws ModuleLoadException with whatever message was stored last, for example by
	/// InitializeDefaultAppDomain or RegisterUnloadEvents.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	internal static unsafe void InitializeLanguageSupport(LanguageSupport* h)
	{
		bool incrementedATerminationCount = false;
		RuntimeHelpers.PrepareConstrainedRegions();
		try
		{
			SetMarshalingHelperValue((NativeMarshalingHelper*)h, "The C++ module failed to load.\n");
			RuntimeHelpers.PrepareConstrainedRegions();
			// An empty try with the work in finally means a thread abort cannot land between the
			// increment and setting the flag, so Cleanup runs exactly when aad was raised.
			try
			{
			}
			finally
			{
				Interlocked.Increment(ref aad);
				incrementedATerminationCount = true;
			}
			aiy(h);
		}
		catch (Exception innerException)
		{
			if (incrementedATerminationCount)
			{
				Cleanup(h, innerException);
			}
			throw new ModuleLoadException(GetMarshalingHelperValue((NativeMarshalingHelper*)h), innerException);
		}
		catch
		{
			if (incrementedATerminationCount)
			{
				Cleanup(h, null);
			}
			throw new ModuleLoadException(GetMarshalingHelperValue((NativeMarshalingHelper*)h), null);
		}
	}

	/// <summary>
	/// Allocates a GCHandle with no target and stores it as the object's first 32-bit field.
	/// </summary>
	[SecuritySafeCritical]
	[DebuggerStepThrough]
	internal static unsafe NativeMarshalingHelper* ConstructMarshalingHelper(NativeMarshalingHelper* h)
	{
		IntPtr value = (IntPtr)GCHandle.Alloc(null);
		*(int*)((nint)h) = (int)value.ToPointer();
		return h;
	}

	/// <summary>
	/// Frees the handle and zeroes the slot; calling another helper method on this object
	/// afterwards would use a freed handle.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe void DestructMarshalingHelper(NativeMarshalingHelper* h)
	{
		IntPtr intPtr = new IntPtr((void*)(*(int*)((nint)h)));
		GCHandle gCHandle = (GCHandle)intPtr;
		gCHandle.Free();
		*(int*)((nint)h) = 0;
	}

	/// <summary>
	/// Changes only the handle's target, so the same handle keeps holding the newest message.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe NativeMarshalingHelper* SetMarshalingHelperValue(NativeMarshalingHelper* h, string newValue)
	{
		IntPtr intPtr = new IntPtr((void*)(*(int*)((nint)h)));
		GCHandle gCHandle = (GCHandle)intPtr;
		gCHandle.Target = newValue;
		return h;
	}

	[SecuritySafeCritical]
	internal static unsafe string GetMarshalingHelperValue(NativeMarshalingHelper* h)
	{
		IntPtr value = new IntPtr((void*)(*(int*)((nint)h)));
		GCHandle gCHandle = (GCHandle)value;
		return (string)gCHandle.Target;
	}

	/// <summary>
	/// Returns a boxed GCHandle built from lockHandle, or null when no handle is stored.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe ValueType GetLockHandle()
	{
		if (lockHandle != null)
		{
			IntPtr value = new IntPtr(lockHandle);
			return (ValueType)GCHandle.FromIntPtr(value);
		}
		return null;
	}

	/// <summary>
	/// Clears lockHandle and passes value to ajo.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe void SetLockObject(object value)
	{
		lockHandle = null;
		ajo(value);
	}

	/// <summary>
	/// ajp() returning null means no lock object exists yet.
	/// </summary>
	[SecuritySafeCritical]
	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsLockInitialized()
	{
		int result;
		if (ajp() == null)
		{
			result = 0;
		}
		else
		{
			result = 1;
		}
		return (sbyte)result != 0;
	}

	/// <summary>
	/// On the first reference it clears the handle, passes a new object to ajo and resets the count
	/// to 0, then counts this caller, so the first call leaves lockCount at 1.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe void AddLockReference()
	{
		if (!IsLockInitialized())
		{
			lockHandle = null;
			ajo(new object());
			lockCount = 0;
		}
		lockCount++;
	}

	/// <summary>
	/// Drops one reference and calls ajq when none remain; ReleaseLock does the same.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static void RemoveLockReference()
	{
		lockCount--;
		if (lockCount == 0)
		{
			ajq();
		}
	}

	/// <summary>
	/// Blocks on the object from ajp(); it must be paired with ExitLock on the same thread.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static void EnterLock()
	{
		Monitor.Enter(ajp());
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static void ExitLock()
	{
		Monitor.Exit(ajp());
	}

	/// <summary>
	/// Enters only when a lock object exists; false tells the caller it holds nothing and must not
	/// call ExitLock.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool TryEnterLock()
	{
		bool result = false;
		if (IsLockInitialized())
		{
			Monitor.Enter(ajp());
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Exits only when a lock object exists and reports whether it did.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool TryExitLock()
	{
		bool result = false;
		if (IsLockInitialized())
		{
			Monitor.Exit(ajp());
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Adds a reference and reports whether a lock object now exists.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool InitializeLock()
	{
		AddLockReference();
		return IsLockInitialized();
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static void ReleaseLock()
	{
		lockCount--;
		if (lockCount == 0)
		{
			ajq();
		}
	}

	/// <summary>
	/// Appends func to an exit list kept as encoded begin and end pointers with a slot capacity.
	/// Returns 0 when stored and -1 when func is null, the lock is missing, or memory runs out.
	/// </summary>
	[SecurityCritical]
	internal static unsafe int _atexit_helper(delegate*<void> func, uint* __pexit_list_size, delegate*<void>** __ponexitend_e, delegate*<void>** __ponexitbegin_e)
	{
		bool flag = true;
		delegate*<void> registered = null;
		if (func == null)
		{
			return -1;
		}
		if (TryEnterLock() == flag)
		{
			try
			{
				try
				{
					delegate*<void>* ptr = (delegate*<void>*)DecodePointer((void*)(*(int*)((nint)__ponexitbegin_e)));
					delegate*<void>* ptr2 = (delegate*<void>*)DecodePointer((void*)(*(int*)((nint)__ponexitend_e)));
					// The byte distance between begin and end, divided by 4, is the number of
					// filled 4-byte slots.
					int num = (int)((nint)ptr2 - (nint)ptr);
					// Grows when the filled count exceeds capacity minus 1, that is when the list
					// is full. For example, capacity 32 with 32 filled slots triggers growth.
					if ((uint)(*(int*)((nint)__pexit_list_size) - 1) < (uint)(num >> 2))
					{
						try
						{
							// Adds as many bytes as the list already has, capped at 2048, and
							// capacity by as many slots, capped at 512. For example, 32 slots
							// become 64 (256 bytes), and 1024 slots become 1536 (6144 bytes).
							uint num2 = (uint)(*(int*)((nint)__pexit_list_size) * 4);
							uint num3 = (num2 < 2048u) ? num2 : 2048u;
							IntPtr intPtr = new IntPtr((int)(num2 + num3));
							IntPtr intPtr2 = new IntPtr(ptr);
							IntPtr intPtr3 = Marshal.ReAllocHGlobal(intPtr2, intPtr);
							// ReAllocHGlobal may move the block, so end is rebuilt from the new
							// base plus the old byte distance.
							ptr2 = (delegate*<void>*)((nint)intPtr3.ToPointer() + num);
							ptr = (delegate*<void>*)intPtr3.ToPointer();
							uint num4 = (uint)(*(int*)((nint)__pexit_list_size));
							uint num5 = (512u < num4) ? 512u : num4;
							*(int*)((nint)__pexit_list_size) = (int)(num4 + num5);
						}
						catch (OutOfMemoryException)
						{
							// If the larger request fails, it retries with room for just two more
							// slots, current bytes plus 8, and raises capacity by 2.
							IntPtr intPtr = new IntPtr(*(int*)((nint)__pexit_list_size) * 4 + 8);
							IntPtr intPtr2 = new IntPtr(ptr);
							IntPtr intPtr6 = Marshal.ReAllocHGlobal(intPtr2, intPtr);
							ptr2 = (delegate*<void>*)((nint)intPtr6.ToPointer() - (nint)ptr + (nint)ptr2);
							ptr = (delegate*<void>*)intPtr6.ToPointer();
							*(int*)((nint)__pexit_list_size) += 2;
						}
					}
					*(int*)((nint)ptr2) = (int)(void*)func;
					ptr2 = (delegate*<void>*)((nint)ptr2 + 4);
					registered = func;
					*(int*)((nint)__ponexitbegin_e) = (int)EncodePointer(ptr);
					*(int*)((nint)__ponexitend_e) = (int)EncodePointer(ptr2);
				}
				catch (OutOfMemoryException)
				{
				}
			}
			finally
			{
				// Runs even when growth fails, so the lock is always released after TryEnterLock
				// succeeds.
				TryExitLock();
			}
			if (registered != null)
			{
				return 0;
			}
		}
		return -1;
	}

	/// <summary>
	/// Allocates 128 bytes, room for 32 four-byte slots, and stores the same encoded pointer in aaq
	/// and aar so the list starts empty; aap becomes 32. Returns 0 when the lock is not
	/// initialized.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe int _initatexit_m()
	{
		bool flag = true;
		int result = 0;
		if (InitializeLock() == flag)
		{
			IntPtr intPtr = Marshal.AllocHGlobal(128);
			aaq = (delegate*<void>*)EncodePointer(intPtr.ToPointer());
			aar = aaq;
			aap = 32u;
			result = 1;
		}
		return result;
	}

	/// <summary>
	/// Same setup for the app-domain exit list, but it returns 1 even when InitializeLock reports
	/// no lock and nothing was allocated.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe int _initatexit_app_domain()
	{
		bool flag = true;
		if (InitializeLock() == flag)
		{
			IntPtr intPtr = Marshal.AllocHGlobal(128);
			__onexitbegin_app_domain = (delegate*<void>*)EncodePointer(intPtr.ToPointer());
			__onexitend_app_domain = __onexitbegin_app_domain;
			__exit_list_size_app_domain = 32u;
		}
		return 1;
	}

	/// <summary>
	/// Uses the module that holds ThisModule, so tokens are resolved against this assembly.
	/// </summary>
	[DebuggerStepThrough]
	internal static ModuleHandle GetThisModuleHandle()
	{
		return typeof(ThisModule).Module.ModuleHandle;
	}

	/// <summary>
	/// Treats the pointer's value as a metadata method token, resolves it in this module and
	/// returns the native entry point of the resolved method.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe delegate*<void*> ResolveMethodToken(delegate*<void*> methodToken)
	{
		return (delegate*<void*>)GetThisModuleHandle().ResolveMethodHandle((int)(void*)methodToken).GetFunctionPointer().ToPointer();
	}
}
