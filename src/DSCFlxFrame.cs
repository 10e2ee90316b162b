/*
 * Models a FlexRay frame: the base bus frame plus cycle count, channel, header CRC, startup, sync,
 * null, preamble and message-status flags, and a message status. The constructor fills in
 * defaults. DeepCopyFrom first runs the base copy for header and payload, then copies each FlexRay
 * field. UniqueID adds the channel letter to the base key, so frames that differ only in channel
 * are kept apart.
 */
namespace CmnDSValueAccessCore
{
    using System.Runtime.InteropServices;

    public class DSCFlxFrame : DSCBusFrame, IFlxFrame
    {
        private byte clusterID;
        private byte cycleCount;
        private bool isChannelA;
        private ushort headerCRC;
        private bool isStartupFrame;
        private bool isSyncFrame;
        private bool isNullFrame;
        private bool isPayloadPreambleSet;
        private bool isMessageStatusSupported;
        private eMessageStatus messageStatus;

        /// <summary>
        /// Defaults are channel A, cycle 0, CRC 0, every flag false and status None, on top of the
        /// base defaults.
        /// </summary>
        public DSCFlxFrame(ushort capacity) : base(capacity)
        {
            this.CycleCount = 0;
            this.IsChannelA = true;
            this.HeaderCRC = 0;
            this.IsStartupFrame = false;
            this.IsSyncFrame = false;
            this.IsNullFrame = false;
            this.IsPayloadPreambleSet = false;
            this.IsMessageStatusSupported = false;
            this.MessageStatus = eMessageStatus.None;
        }

        /// <summary>
        /// The base copy runs first, so DLC, payload and header fields are in place before the
        /// FlexRay fields are copied.
        /// </summary>
        public virtual void DeepCopyFrom([MarshalAs(UnmanagedType.Interface)] IFlxFrame aBusFrame)
        {
            base.DeepCopyFrom(aBusFrame);
            this.CycleCount = aBusFrame.CycleCount;
            this.IsChannelA = aBusFrame.IsChannelA;
            this.HeaderCRC = aBusFrame.HeaderCRC;
            this.IsStartupFrame = aBusFrame.IsStartupFrame;
            this.IsSyncFrame = aBusFrame.IsSyncFrame;
            this.IsNullFrame = aBusFrame.IsNullFrame;
            this.IsPayloadPreambleSet = aBusFrame.IsPayloadPreambleSet;
            this.IsMessageStatusSupported = aBusFrame.IsMessageStatusSupported;
            this.MessageStatus = aBusFrame.MessageStatus;
        }

        public virtual byte CycleCount
        {
            get
            {
                return this.cycleCount;
            }
            set
            {
                this.cycleCount = value;
            }
        }

        /// <summary>
        /// The U1 attributes marshal each bool as a single byte when the property is called across
        /// interop. The same applies to every flag below.
        /// </summary>
        public virtual bool IsChannelA
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.isChannelA;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                this.isChannelA = value;
            }
        }

        public virtual ushort HeaderCRC
        {
            get
            {
                return this.headerCRC;
            }
            set
            {
                this.headerCRC = value;
            }
        }

        public virtual bool IsStartupFrame
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.isStartupFrame;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                this.isStartupFrame = value;
            }
        }

        public virtual bool IsSyncFrame
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.isSyncFrame;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                this.isSyncFrame = value;
            }
        }

        public virtual bool IsNullFrame
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.isNullFrame;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                this.isNullFrame = value;
            }
        }

        public virtual bool IsPayloadPreambleSet
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.isPayloadPreambleSet;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                this.isPayloadPreambleSet = value;
            }
        }

        public virtual bool IsMessageStatusSupported
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.isMessageStatusSupported;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                this.isMessageStatusSupported = value;
            }
        }

        public virtual eMessageStatus MessageStatus
        {
            get
            {
                return this.messageStatus;
            }
            set
            {
                this.messageStatus = value;
            }
        }

        /// <summary>
        /// Adds "_A" or "_B" to the base key, so the same bus, ID, type and direction seen on
        /// channel B gives a key that ends in "_B" instead of "_A".
        /// </summary>
        public override string UniqueID
        {
            get
            {
                string str;
                if (this.IsChannelA)
                {
                    str = "A";
                }
                else
                {
                    str = "B";
                }
                return (base.UniqueID + "_" + str);
            }
        }
    }
}
