using System.Diagnostics;

namespace CmnDSValueAccessCore
{
    /// <summary>
    /// Native part of LINAdapterBusNav: one registered LIN channel of a DCI interface in monitor mode with its
    /// receive buffer. Lives in unmanaged memory; LINAdapterBusNav allocates and frees it.
    /// </summary>
    public unsafe struct DSCLINAdapter
    {
        public const uint MaxFrames = 32768;
        private const uint NoHandle = 65535;

        public DSCAdapterName m_interfaceName; // first member: the adapter's address is its name
        /// <summary>
        /// 32768 frames * 24 bytes = 786,432 bytes held inside the struct.
        /// </summary>
        private fixed byte m_frames[32768 * 24]; // MaxFrames * sizeof(DSSLinFrame)
        public uint m_controllerIndex;
        public uint m_hwSerialNumber;
        public uint m_baudrate;
        public uint m_handle;
        public byte m_online;
        public uint m_numRxErrors;
        public uint m_numRx;

        /// <summary>
        /// Registers and activates the channel for LIN 1.3 or 2.0/2.1; the adapter stays offline for other
        /// protocol versions or if the channel cannot be registered.
        /// </summary>
        public DSCLINAdapter* Linif_name_init(uint ulHwSerialNumber, uint ulControllerIndex, uint ulBaudrate, int linProtocolMajorVers, int linProtocolMinorVers)
        {
            fixed (DSCLINAdapter* self = &this)
            {
                m_interfaceName.m_chars[0] = 0;
                m_controllerIndex = ulControllerIndex;
                m_hwSerialNumber = ulHwSerialNumber;
                m_baudrate = ulBaudrate;
                m_handle = NoHandle;
                m_online = 0;
                m_numRxErrors = 0;
                m_numRx = 0;

                uint handle;
                // Accepted versions are 1.3, 2.0 and 2.1; 1.2 or 2.2, for example, are rejected.
                // Registration casts the controller index to byte, so only its low 8 bits reach
                // the driver.
                if (!((1 == linProtocolMajorVers && 3 == linProtocolMinorVers) || (2 == linProtocolMajorVers && 2 > linProtocolMinorVers)))
                {
                    Debug.WriteLine("Constructor: Unsupported Protocol Version.");
                }
                else if (0 == DSLINDriver.DSLIN_RegisterChannel(DSELinInterfaceType.DCI_LIN, ulHwSerialNumber, (byte)ulControllerIndex, &handle))
                {
                    m_handle = handle;
                    // The name is the text of the enum member, written only after registration
                    // succeeds.
                    DSCStringMarshalingHelper.stringToChars(DSELinInterfaceType.DCI_LIN.ToString(), self->m_interfaceName.m_chars, 64);
                    onlineState(true);
                }
                // Returns the struct's own address. That address stays valid after the fixed block
                // only because the struct lives in unmanaged memory.
                return self;
            }
        }

        public bool isOnline()
        {
            return (0 != m_online) && (NoHandle != m_handle);
        }

        /// <summary>
        /// Activates the registered channel, or deactivates and unregisters it.
        /// </summary>
        public void onlineState(bool online)
        {
            if (online)
            {
                m_online = (byte)((NoHandle != m_handle && 0 == DSLINDriver.DSLIN_ActivateChannel(m_handle)) ? 1 : 0);
                return;
            }
            if (NoHandle != m_handle)
            {
                if (0 != m_online)
                {
                    DSLINDriver.DSLIN_DeactivateChannel(m_handle);
                }
                DSLINDriver.DSLIN_UnregisterChannel(m_handle);
                Debug.WriteLine("[DSCLINAdapter] OFFLINE: serial=" + m_hwSerialNumber);
            }
            m_handle = NoHandle;
            m_online = 0;
        }

        /// <summary>
        /// Flushes the receive queue; 0 on success.
        /// </summary>
        public int DSLIN_FlushReceiveQueue()
        {
            return DSLINDriver.DSLIN_FlushReceiveQueue(m_handle);
        }

        /// <summary>
        /// Reads the received frames into the adapter's buffer.
        /// </summary>
        public DSSLinFrame* ReadFrames(uint* pulNumberMsg)
        {
            fixed (byte* frames = m_frames)
            {
                *pulNumberMsg = 0;
                // The count goes in as MaxFrames and comes back as the number read. When offline
                // it stays 0, but the buffer is still returned.
                if (isOnline())
                {
                    *pulNumberMsg = MaxFrames;
                    if (0 != DSLINDriver.DSLIN_ReadReceiveQueue(m_handle, pulNumberMsg, (DSSLinFrame*)frames))
                    {
                        m_numRxErrors++;
                    }
                    else
                    {
                        m_numRx += *pulNumberMsg;
                    }
                }
                return (DSSLinFrame*)frames;
            }
        }

        /// <summary>
        /// Driver time (microseconds) in 100 ns ticks.
        /// </summary>
        public static ulong ConvertLinTime(ulong ui64Time)
        {
            // Example: 1500 microseconds * 10 = 15000 ticks.
            return ui64Time * 10;
        }
    }
}
