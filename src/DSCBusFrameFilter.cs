/*
 * Stores a direction plus inclusive bus-ID and frame-ID ranges, which DSCBusFrame.MatchesFilter
 * reads to test frames. A bound equal to its type's MaxValue acts as "no limit".
 */
namespace CmnDSValueAccessCore
{

    public class DSCBusFrameFilter : IBusFrameFilter
    {
        private eDirection direction;
        private uint busIDLower;
        private uint busIDUpper;
        private int frameIDLower;
        private int frameIDUpper;

        /// <summary>
        /// Bounds are stored as given, with no check of their order. If lower is above upper and
        /// neither is MaxValue, no ID can satisfy that range.
        /// </summary>
        public DSCBusFrameFilter(eDirection direction, uint busIDLower, uint busIDUpper, int frameIDLower, int frameIDUpper)
        {
            this.direction = direction;
            this.busIDLower = busIDLower;
            this.busIDUpper = busIDUpper;
            this.frameIDLower = frameIDLower;
            this.frameIDUpper = frameIDUpper;
        }

        /// <summary>
        /// Every bound is set to MaxValue and the direction to TXRX, so this default filter matches
        /// every frame. Placed in a block list, it blocks all traffic.
        /// </summary>
        public DSCBusFrameFilter()
        {
            this.direction = eDirection.TXRX;
            this.busIDLower = uint.MaxValue;
            this.busIDUpper = uint.MaxValue;
            this.frameIDLower = int.MaxValue;
            this.frameIDUpper = int.MaxValue;
        }

        public virtual eDirection Direction
        {
            get
            {
                return this.direction;
            }
            set
            {
                this.direction = value;
            }
        }

        public virtual int FrameIDLower
        {
            get
            {
                return this.frameIDLower;
            }
            set
            {
                this.frameIDLower = value;
            }
        }

        public virtual int FrameIDUpper
        {
            get
            {
                return this.frameIDUpper;
            }
            set
            {
                this.frameIDUpper = value;
            }
        }

        public virtual uint BusIDLower
        {
            get
            {
                return this.busIDLower;
            }
            set
            {
                this.busIDLower = value;
            }
        }

        public virtual uint BusIDUpper
        {
            get
            {
                return this.busIDUpper;
            }
            set
            {
                this.busIDUpper = value;
            }
        }
    }
}
