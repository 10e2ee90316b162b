/*
 * A CAN frame that adds a bus status to the base frame. Its DeepCopyFrom copies the base header
 * and payload first, then the status. A new frame starts with status None.
 */
namespace CmnDSValueAccessCore
{
    using System.Runtime.InteropServices;

    public class DSCCanFrame : DSCBusFrame, ICanFrame
    {
        public DSCCanFrame(ushort capacity) : base(capacity)
        {
            this.canBusStatus = eCanBusStatus.None;
        }

        public virtual void DeepCopyFrom([MarshalAs(UnmanagedType.Interface)] ICanFrame aBusFrame)
        {
            base.DeepCopyFrom(aBusFrame);
            this.CANBusStatus = aBusFrame.CANBusStatus;
        }

        public virtual eCanBusStatus CANBusStatus
        {
            get
            {
                return this.canBusStatus;
            }
            set
            {
                this.canBusStatus = value;
            }
        }

        private eCanBusStatus canBusStatus;

    }
}
