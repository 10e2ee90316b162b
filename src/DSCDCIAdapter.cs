using System.Diagnostics;

namespace CmnDSValueAccessCore
{
    /// <summary>
    /// A zero terminated adapter name.
    /// </summary>
    public unsafe struct DSCAdapterName
    {
        public fixed sbyte m_chars[64];
    }

    /// <summary>
    /// Native part of DCIAdapterBusNav: one registered CAN channel of a DCI interface with its receive buffer.
    /// Lives in unmanaged memory; DCIAdapterBusNav allocates and frees it.
    /// </summary>
    public unsafe struct DSCDCIAdapter
    {
        public const uint MaxMessages = 32768;
        /// <summary>
        /// Marks a channel that is not registered. isOnline needs both the flag and a handle other
        /// than this value.
        /// </summary>
        private const uint NoHandle = 65535;

        /// <summary>
        /// Set in Canif_name_init to the struct's own address. The pointer stays usable because the
        /// struct lives in unmanaged memory and does not move.
        /// </summary>
        public DSCDCIAdapter* m_can;
        public DSCAdapterName m_adapterTypeString;
        /// <summary>
        /// 32768 messages * 32 bytes = 1,048,576 bytes held inside the struct itself.
        /// </summary>
        private fixed byte m_messages[32768 * 32]; // MaxMessages * sizeof(DSTStructCanMsgTag)
        public uint m_baudrate;
        public uint m_hwSerialNumber;
        public uint m_handle;
        public byte m_online;
        public uint m_controllerIndex;
        public uint m_numTxErrors;
        public uint m_numRxErrors;
        public uint m_numTx;
        public uint m_numRx;
        public uint m_numErrorFrames;

        /// <summary>
        /// Registers and activates the channel of the interface with the given type, serial number and controller.
        /// The adapter stays offline if that fails.
        /// </summary>
        public void Canif_name_init(DSTEnumCanIfTypeTag ifType, uint ulHwSerialNumber, uint ulBaudrate, uint ulHwChannel, uint ulReserved, uint ulControllerIndex)
        {
            // The fixed block is needed only to take the address; m_can keeps pointing here after
            // the block ends.
            fixed (DSCDCIAdapter* self = &this)
            {
                m_can = self;
            }
            m_adapterTypeString.m_chars[0] = 0;
            m_baudrate = ulBaudrate;
            m_hwSerialNumber = ulHwSerialNumber;
            m_controllerIndex = ulControllerIndex;
            m_handle = NoHandle;
            m_online = 0;
            m_numTxErrors = 0;
            m_numRxErrors = 0;
            m_numTx = 0;
            m_numRx = 0;
            m_numErrorFrames = 0;

            uint handle;
            // The byte cast keeps only the low 8 bits of the controller index.
            if (0 == DCICanDriver.RegisterInterface(ifType, ulHwSerialNumber, (byte)ulControllerIndex, &handle))
            {
                m_handle = handle;
                // The adapter name is written only after registration succeeds. Otherwise it stays
                // empty.
                DSCStringMarshalingHelper.stringToChars(DCICanDriver.GetInterfaceName(ifType), m_can->m_adapterTypeString.m_chars, 64);
                onlineState(true);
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
                // Activation is tried only with a registered handle. If activation fails, the
                // handle stays registered but the adapter is offline.
                m_online = (byte)((NoHandle != m_handle && 0 == DCICanDriver.ActivateChannel(m_handle)) ? 1 : 0);
                return;
            }
            // A held handle is always unregistered, but it is deactivated only if it was active.
            // Afterwards the adapter has no handle.
            if (NoHandle != m_handle)
            {
                if (0 != m_online)
                {
                    DCICanDriver.DeactivateChannel(m_handle);
                }
                DCICanDriver.UnRegisterInterface(m_handle);
                Debug.WriteLine("[DSCDCIAdapter] OFFLINE: " + (new DSCStringMarshalingHelper()).charToString(m_can->m_adapterTypeString.m_chars) + " serial=" + m_hwSerialNumber + " controller=" + m_controllerIndex);
            }
            m_handle = NoHandle;
            m_online = 0;
        }

        /// <summary>
        /// Flushes the receive queue; 0 on success.
        /// </summary>
        public uint FlushReceiveQueue()
        {
            return DCICanDriver.FlushReceiveQueue(m_handle);
        }

        /// <summary>
        /// Reads the received messages into the adapter's buffer.
        /// </summary>
        public DSTStructCanMsgTag* ReadMessages(uint* pulNumberMsg)
        {
            // The buffer is returned in every case. The count goes in as the capacity,
            // MaxMessages, and comes back as the number read; when offline it stays 0.
            DSTStructCanMsgTag* buffer = (DSTStructCanMsgTag*)m_can->m_messages;
            *pulNumberMsg = 0;
            if (isOnline())
            {
                *pulNumberMsg = MaxMessages;
                if (0 != DCICanDriver.ReadReceiveQueue(m_handle, buffer, pulNumberMsg))
                {
                    m_numRxErrors++;
                }
                else
                {
                    m_numRx += *pulNumberMsg;
                }
            }
            return buffer;
        }

        /// <summary>
        /// Transmits a data frame; 1 on success.
        /// </summary>
        public int TransmitMessage(DSTStructCanMsgTag* msg, DSTStructTimeStampTag* ptTxTime)
        {
            // Only data frames are sent. Other types, or an offline adapter, return 0 without
            // touching the counters.
            if (!isOnline() || DSTStructCanMsgTag.DSK_DATA_FRAME != msg->lMsgType)
            {
                return 0;
            }
            if (0 != DCICanDriver.TransmitMessage(m_handle, msg, ptTxTime))
            {
                m_numTxErrors++;
                return 0;
            }
            m_numTx++;
            return 1;
        }

        /// <summary>
        /// Time stamp in 100 ns ticks.
        /// </summary>
        public static ulong ConvertTimeStamp(DSTStructTimeStampTag* ptTimeStamp)
        {
            // The high part adds 2^32 milliseconds per unit. Example: high 0, ms 2, us 500 gives
            // (2 * 1000 + 500) * 10 = 25000 ticks.
            return ((ptTimeStamp->usMilliSecondsHigh * 4294967296uL + ptTimeStamp->ulMilliSeconds) * 1000uL + ptTimeStamp->usMicroSeconds) * 10uL;
        }

        public void _print()
        {
            Debug.WriteLine("[DSCDCIAdapter] " + (new DSCStringMarshalingHelper()).charToString(m_can->m_adapterTypeString.m_chars) + " serial=" + m_hwSerialNumber + " controller=" + m_controllerIndex + " baudrate=" + m_baudrate + " online=" + isOnline());
        }
    }
}
