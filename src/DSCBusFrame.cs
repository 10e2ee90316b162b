/*
 * Holds one captured bus frame (identifiers, direction, timing and a payload buffer) and decides
 * whether it gets through lists of pass and block filters. The payload array is allocated once at
 * construction. DLC says how many of its bytes are meaningful. DeepCopyFrom copies every header
 * field and then DLC payload bytes, growing the buffer when it is too small. Its bus-typed
 * overload casts to the CAN, LIN or FlexRay interface so that the derived class also copies its
 * own fields. PassesFilters needs a match in the pass list (or an empty pass list) and no match in
 * the block list.
 */
namespace CmnDSValueAccessCore
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;

    public class DSCBusFrame : IBusFrame
    {
        private int m_frameid;
        private uint m_busid;
        private ushort m_dlc;
        private double m_timestamp;
        private double m_deltatime;
        private ulong m_timeticks;
        private byte[] m_data;
        private eDirection m_direction;
        private eBusFrameType m_frametype;

        /// <summary>
        /// Capacity fixes the starting payload length. The frame starts as received, CAN_STD, with
        /// every ID, count and time at zero.
        /// </summary>
        public DSCBusFrame(ushort capacity)
        {
            this.m_frameid = 0;
            this.m_busid = 0;
            this.m_dlc = 0;
            this.m_timestamp = 0.0;
            this.m_deltatime = 0.0;
            this.m_data = new byte[capacity];
            this.m_direction = eDirection.RX;
            this.m_frametype = eBusFrameType.CAN_STD;
        }

        public virtual eBusFrameType FrameType
        {
            get
            {
                return this.m_frametype;
            }
            set
            {
                this.m_frametype = value;
            }
        }

        public virtual eDirection Direction
        {
            get
            {
                return this.m_direction;
            }
            set
            {
                this.m_direction = value;
            }
        }

        public virtual double ApplicationTimestamp
        {
            get
            {
                return this.m_timestamp;
            }
            set
            {
                this.m_timestamp = value;
            }
        }

        public virtual ulong ApplicationTimeticks
        {
            get
            {
                return this.m_timeticks;
            }
            set
            {
                this.m_timeticks = value;
            }
        }

        public virtual double DeltaTime
        {
            get
            {
                return this.m_deltatime;
            }
            set
            {
                this.m_deltatime = value;
            }
        }

        public virtual int FrameID
        {
            get
            {
                return this.m_frameid;
            }
            set
            {
                this.m_frameid = value;
            }
        }

        public virtual uint BusID
        {
            get
            {
                return this.m_busid;
            }
            set
            {
                this.m_busid = value;
            }
        }

        public virtual ushort DLC
        {
            get
            {
                return this.m_dlc;
            }
            set
            {
                this.m_dlc = value;
            }
        }

        /// <summary>
        /// Returns the internal array itself, so writes through it change this frame. Its Length is
        /// the buffer capacity, not DLC.
        /// </summary>
        public virtual byte[] Payload
        {
            get
            {
                return this.m_data;
            }
        }

        /// <summary>
        /// Joins bus ID, frame ID, frame type name and direction with underscores, for example bus
        /// 2, frame 256, CAN_STD, RX gives "2_256_CAN_STD_RX". Timing, DLC and payload are not part
        /// of it, so repeated frames of the same identity share one key.
        /// </summary>
        public virtual string UniqueID
        {
            get
            {
                return (((((string.Concat(BusID, "_", FrameID) + "_") + FrameType) + "_") + Direction));
            }
        }

        /// <summary>
        /// Copies through the virtual property setters. Payload bytes are copied only after DLC has
        /// been taken over from the source.
        /// </summary>
        public void DeepCopyFrom(IBusFrame aBusFrame)
        {
            this.BusID = aBusFrame.BusID;
            this.DeltaTime = aBusFrame.DeltaTime;
            this.Direction = aBusFrame.Direction;
            this.DLC = aBusFrame.DLC;
            this.FrameID = aBusFrame.FrameID;
            this.FrameType = aBusFrame.FrameType;
            this.ApplicationTimestamp = aBusFrame.ApplicationTimestamp;
            this.ApplicationTimeticks = aBusFrame.ApplicationTimeticks;
            // The buffer is replaced only when it is smaller than the new DLC and never shrinks.
            // Bytes past DLC keep whatever an earlier frame left there.
            if (this.Payload.Length < this.DLC)
            {
                this.m_data = new byte[this.DLC];
            }
            // Copies exactly DLC bytes, so the source payload must hold at least DLC bytes. A DLC
            // of 0 copies nothing.
            if (0 < this.DLC)
            {
                int index = 0;
                do
                {
                    this.m_data[index] = aBusFrame.Payload[index];
                    index++;
                }
                while (index < this.DLC);
            }
        }

        /// <summary>
        /// Both this frame and the source are cast to the chosen bus interface, which throws
        /// InvalidCastException if either does not implement it. Any other bus type returns without
        /// copying anything.
        /// </summary>
        public virtual void DeepCopyFrom(IBusFrame aBusFrame, eBusType busType)
        {
            switch (busType)
            {
                case eBusType.CAN:
                {
                    ((ICanFrame) this).DeepCopyFrom((ICanFrame) aBusFrame);
                    return;
                }
                case eBusType.LIN:
                {
                    ((ILinFrame) this).DeepCopyFrom((ILinFrame) aBusFrame);
                    return;
                }
                case eBusType.FLX:
                {
                    ((IFlxFrame) this).DeepCopyFrom((IFlxFrame) aBusFrame);
                    return;
                }
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool PassesFilters(List<IBusFrameFilter> passFilters, List<IBusFrameFilter> blockFilters)
        {
            // Because of the short-circuit, block filters are checked only for frames the pass
            // filters accepted. With an empty pass list and a block list holding one matching
            // filter, the result is false.
            return (passesPassFilters(passFilters) && passesBlockFilters(blockFilters));
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool MatchesFilter(IBusFrameFilter filter)
        {
            // Direction matches when either side is TXRX or both are equal. Each ID bound is
            // inclusive and is ignored when it holds its type's MaxValue. For example, with bus
            // bounds 1..1 and both frame bounds at int.MaxValue, every frame on bus 1 in a
            // matching direction passes.
            return (((((((eDirection.TXRX == this.Direction) || (eDirection.TXRX == filter.Direction)) || (this.Direction == filter.Direction)) && ((this.BusID >= filter.BusIDLower) || (uint.MaxValue == filter.BusIDLower))) && ((this.BusID <= filter.BusIDUpper) || (uint.MaxValue == filter.BusIDUpper))) && ((this.FrameID >= filter.FrameIDLower) || (int.MaxValue == filter.FrameIDLower))) && ((this.FrameID <= filter.FrameIDUpper) || (int.MaxValue == filter.FrameIDUpper)));
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private bool passesPassFilters(List<IBusFrameFilter> passFilters)
        {
            // An empty pass list accepts every frame. Otherwise one matching filter is enough.
            if (0 == passFilters.Count)
            {
                return true;
            }
            foreach (IBusFrameFilter filter in passFilters)
            {
                if (this.MatchesFilter(filter))
                {
                    return true;
                }
            }
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private bool passesBlockFilters(List<IBusFrameFilter> blockFilters)
        {
            // An empty block list blocks nothing. The first matching block filter rejects the
            // frame.
            if (0 != blockFilters.Count)
            {
                using (List<IBusFrameFilter>.Enumerator enumerator = blockFilters.GetEnumerator())
                {
                    if (enumerator.MoveNext())
                    {
                        do
                        {
                            IBusFrameFilter current = enumerator.Current;
                            if (this.MatchesFilter(current))
                            {
                                return false;
                            }
                        }
                        while (enumerator.MoveNext());
                        return true;
                    }
                }
            }
            return true;
        }
    }
}
