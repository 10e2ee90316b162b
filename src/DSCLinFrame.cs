/*
 * Models a LIN frame: the base bus frame plus a checksum value, an enhanced flag, a validity flag,
 * three error flags, and an event ID with a sub-ID. DeepCopyFrom copies the base header and
 * payload first and then all eight LIN fields. The boolean properties marshal as single bytes
 * across interop.
 */
namespace CmnDSValueAccessCore
{
    using System.Runtime.InteropServices;

    public class DSCLinFrame : DSCBusFrame, ILinFrame
    {
        /// <summary>
        /// A new frame reports its checksum as valid and every error flag as false. Event ID and
        /// sub-ID start as None, and the checksum value starts at 0.
        /// </summary>
        public DSCLinFrame(ushort capacity) : base(capacity)
        {
            this.linChecksum = 0;
            this.linChecksumEnhanced = false;
            this.linChecksumValid = true;
            this.linSlaveNotResponding = false;
            this.linDataLost = false;
            this.linFramingError = false;
            this.linEventID = eLinEventID.None;
            this.linEventSubID = eLinEventSubID.None;
        }

        /// <summary>
        /// Runs the base copy (header and DLC payload bytes) before taking over the LIN checksum,
        /// error and event fields from the source.
        /// </summary>
        public virtual void DeepCopyFrom([MarshalAs(UnmanagedType.Interface)] ILinFrame aBusFrame)
        {
            base.DeepCopyFrom(aBusFrame);
            this.LINChecksum = aBusFrame.LINChecksum;
            this.LINChecksumEnhanced = aBusFrame.LINChecksumEnhanced;
            this.LINChecksumValid = aBusFrame.LINChecksumValid;
            this.LINSlaveNotResponding = aBusFrame.LINSlaveNotResponding;
            this.LINDataLost = aBusFrame.LINDataLost;
            this.LINFramingError = aBusFrame.LINFramingError;
            this.LINEventID = aBusFrame.LINEventID;
            this.LINEventSubID = aBusFrame.LINEventSubID;
        }

        public virtual ushort LINChecksum
        {
            get
            {
                return this.linChecksum;
            }
            set
            {
                this.linChecksum = value;
            }
        }

        /// <summary>
        /// Like the other LIN flags, this bool is marshalled as one byte when crossed through
        /// interop.
        /// </summary>
        public virtual bool LINChecksumEnhanced
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.linChecksumEnhanced;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                this.linChecksumEnhanced = value;
            }
        }

        public virtual bool LINChecksumValid
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.linChecksumValid;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                this.linChecksumValid = value;
            }
        }

        public virtual bool LINSlaveNotResponding
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.linSlaveNotResponding;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                this.linSlaveNotResponding = value;
            }
        }

        public virtual bool LINDataLost
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.linDataLost;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                this.linDataLost = value;
            }
        }

        public virtual bool LINFramingError
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.linFramingError;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                this.linFramingError = value;
            }
        }

        public virtual eLinEventID LINEventID
        {
            get
            {
                return this.linEventID;
            }
            set
            {
                this.linEventID = value;
            }
        }

        public virtual eLinEventSubID LINEventSubID
        {
            get
            {
                return this.linEventSubID;
            }
            set
            {
                this.linEventSubID = value;
            }
        }

        /// <summary>
        /// Backing fields for the LIN properties. They are set only by the constructor, the setters
        /// and DeepCopyFrom.
        /// </summary>
        private ushort linChecksum;
        private bool linChecksumEnhanced;
        private bool linChecksumValid;
        private bool linSlaveNotResponding;
        private bool linDataLost;
        private bool linFramingError;
        private eLinEventID linEventID;
        private eLinEventSubID linEventSubID;
    }
}
