using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using CmnDSValueAccessCore;

namespace CmnDSValueAccessCore
{
    /// <summary>
    /// Native part of FLXAdapterBusNav: one registered FlexRay controller of an interface with its receive
    /// buffer. Lives in unmanaged memory; FLXAdapterBusNav allocates it and frees it through Module1.
    /// </summary>
    public unsafe struct DSCFLXAdapter
    {
        public const uint MaxFrames = 32768;
        /// <summary>
        /// Unlike the DCI and LIN adapters, the no-handle value here is uint.MaxValue.
        /// </summary>
        private const uint NoHandle = uint.MaxValue;

        public fixed sbyte m_SignedAdapterTypeName[64];
        public fixed sbyte m_AdapterSerialNumber[64];
        /// <summary>
        /// 32768 frames * 280 bytes = 9,175,040 bytes held inside the struct.
        /// </summary>
        private fixed byte m_frames[32768 * 280]; // MaxFrames * sizeof(DSSFlexRayFrame)
        public uint m_UsedControllerIndex;
        public uint m_ControllerHandle;
        public byte m_SystemIsOnline;
        public uint m_NoOfRxErrors;
        public uint m_NoOfRx;

        /// <summary>
        /// Registers and starts the controller of the interface named by vendor, interface name and serial
        /// number; the adapter stays offline if that fails.
        /// </summary>
        public void Flxif_name_init(string sVendorName, string sInterfaceName, string sHwSerialNumber, uint ulControllerIndex)
        {
            // The fixed buffers are reached through a pinned pointer to this. The type-name buffer
            // receives the vendor name, not the interface name.
            fixed (DSCFLXAdapter* self = &this)
            {
                DSCStringMarshalingHelper.stringToChars(sVendorName, self->m_SignedAdapterTypeName, 64);
                DSCStringMarshalingHelper.stringToChars(sHwSerialNumber, self->m_AdapterSerialNumber, 64);
            }
            m_UsedControllerIndex = ulControllerIndex;
            m_ControllerHandle = NoHandle;
            m_SystemIsOnline = 0;
            m_NoOfRxErrors = 0;
            m_NoOfRx = 0;

            uint handle;
            if (0 == DSFLXDriver.DSFLX_RegisterController(sVendorName, sInterfaceName, sHwSerialNumber, ulControllerIndex, &handle))
            {
                m_ControllerHandle = handle;
                // The adapter is online only when both registration and start succeed.
                m_SystemIsOnline = (byte)((0 == DSFLXDriver.DSFLX_StartController(handle)) ? 1 : 0);
            }
        }

        /// <summary>
        /// Stops and unregisters the controller.
        /// </summary>
        public void Close()
        {
            // After the first call the handle is NoHandle, so calling Close again makes no driver
            // calls and only resets the fields.
            if (NoHandle != m_ControllerHandle)
            {
                if (0 != m_SystemIsOnline)
                {
                    DSFLXDriver.DSFLX_StopController(m_ControllerHandle);
                }
                DSFLXDriver.DSFLX_UnRegisterController(m_ControllerHandle);
                Debug.WriteLine("[DSCFLXAdapter] OFFLINE: controller=" + m_UsedControllerIndex);
            }
            m_ControllerHandle = NoHandle;
            m_SystemIsOnline = 0;
            m_NoOfRxErrors = 0;
            m_NoOfRx = 0;
        }

        public bool GetConfiguration(DSSFlexRayControllerConfiguration* configuration)
        {
            return 0 == DSFLXDriver.DSFLX_GetControllerConfiguration(m_ControllerHandle, configuration);
        }

        /// <summary>
        /// Restarts the controller with a new configuration.
        /// </summary>
        public bool StartController(DSSFlexRayControllerConfiguration configuration)
        {
            if (NoHandle == m_ControllerHandle)
            {
                return false;
            }
            // The controller is started again even when configuring fails. The online flag
            // reflects only the start, and the result is true only if both steps succeed.
            DSFLXDriver.DSFLX_StopController(m_ControllerHandle);
            bool configured = (0 == DSFLXDriver.DSFLX_ConfigureController(m_ControllerHandle, configuration));
            m_SystemIsOnline = (byte)((0 == DSFLXDriver.DSFLX_StartController(m_ControllerHandle)) ? 1 : 0);
            return configured && (0 != m_SystemIsOnline);
        }

        /// <summary>
        /// Reads the received frames into the adapter's buffer.
        /// </summary>
        public DSSFlexRayFrame* ReadFrames(uint* pulNumberMsg)
        {
            // Only the online flag is checked here. Every path that sets it to 1 has first
            // obtained a handle.
            fixed (byte* frames = m_frames)
            {
                *pulNumberMsg = 0;
                if (0 != m_SystemIsOnline)
                {
                    *pulNumberMsg = MaxFrames;
                    if (0 != DSFLXDriver.DSFLX_ReceiveMessages(m_ControllerHandle, (DSSFlexRayFrame*)frames, pulNumberMsg))
                    {
                        m_NoOfRxErrors++;
                    }
                    else
                    {
                        m_NoOfRx += *pulNumberMsg;
                    }
                }
                // The pointer is used after the fixed block ends; this relies on the struct living
                // in unmanaged memory.
                return (DSSFlexRayFrame*)frames;
            }
        }
    }
}

/// <summary>
/// The parts of the native module that FLXAdapterBusNav calls.
/// </summary>
internal partial class Module1
{
    /// <summary>
    /// Only stops and unregisters the controller. Freeing the memory is left to delete.
    /// </summary>
    internal static unsafe void DestructDSCFLXAdapter(DSCFLXAdapter* h)
    {
        h->Close();
    }

    internal static unsafe void delete(void* p)
    {
        // p must come from Marshal.AllocHGlobal.
        Marshal.FreeHGlobal((IntPtr)p);
    }
}
