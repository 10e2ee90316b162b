/*
 * Keeps a fixed pool of preallocated bus frames, sized by capacity and typed by bus kind, and uses
 * it as a circular queue. EnqueueBusFrame deep-copies an incoming frame into the slot at the write
 * position, and DequeueBusFrame, ReadBusFrame and GetCopyOfBusFrame copy stored frames back out.
 * Two wrapping positions pick the slots, while two 64-bit running totals of writes and reads give
 * the fill level, so a full buffer and an empty one are told apart even when both positions are
 * equal. Every member that touches state takes the same lock object, and because C# locks are
 * reentrant, members that call one another inside a lock do not deadlock. Setup, which the
 * constructor calls, builds the pool and turns overwriting and delta-time calculation on; Grow can
 * enlarge the pool later without losing stored frames, and the class is also its own enumerator,
 * which does not consume frames.
 */
namespace CmnDSValueAccessCore
{
    using System;
    using System.Collections;
    using System.Collections.Generic;


    #region DSCBusFrameRingBuffer

    public class DSCBusFrameRingBuffer : IBusFrameRingBuffer, System.Collections.IEnumerator
    {
        /// <summary>
        /// Slot the enumerator is on and how many frames it has yielded; kept apart from readPos so
        /// that enumerating never consumes frames.
        /// </summary>
        private UInt32 readPosForEnumerator;
        private UInt32 countForEnumerator;
        /// <summary>
        /// Application timestamps of the newest and oldest stored frames, or -1.0 while the buffer
        /// is empty; TimeStampRange is their difference.
        /// </summary>
        private Double enqueueTimeStamp;
        private Double dequeueTimeStamp;
        private bool allowOverwrite;
        private bool calcDeltaTime;
        /// <summary>
        /// Preallocated frame slots; the list length is the capacity, and slots are filled in place
        /// by deep copy rather than replaced.
        /// </summary>
        private System.Collections.Generic.List<IBusFrame> messageArray;
        private System.Collections.Generic.List<IBusFrameFilter> passFilters;
        private System.Collections.Generic.List<IBusFrameFilter> blockFilters;
        private object myLock;
        private Dictionary<string, double> deltaTimeDict; // Maps the UniqueID of a Bus frame to an application timestamp of last received frame with this UniqueID
        /// <summary>
        /// Next slot to read and next slot to write, both kept in the range 0 to Capacity-1 by
        /// wrapping.
        /// </summary>
        private UInt32 readPos;
        private UInt32 writePos;
        /// <summary>
        /// Running totals since the last Clear, or as trimmed by Grow; their difference is the
        /// number of stored, unread frames.
        /// </summary>
        private UInt64 numReads;
        private UInt64 numWrites;
        private eBusType busType;

        #region - interface implementation -
        /// <summary>
        /// Setup calls Clear and ClearFilters, so the filter lists, lock and dictionary must exist
        /// before it runs; Setup also switches AllowOverwrite and CalcDeltaTime on.
        /// </summary>
        public DSCBusFrameRingBuffer(Int32 capacity, eBusType busType)
        {
            this.busType = busType;
            this.passFilters = new System.Collections.Generic.List<IBusFrameFilter>();
            this.blockFilters = new System.Collections.Generic.List<IBusFrameFilter>();
            this.myLock = new Object();
            this.deltaTimeDict = new Dictionary<string, double>();
            this.Setup(capacity, false);
        }

        public virtual eBusType BusType
        {
            get
            {
                eBusType ret;
                lock (this.myLock)
                {
                    ret = this.busType;
                }
                return ret;
            }
        }

        /// <summary>
        /// Taken from the slot list's length, so it changes when Grow adds slots.
        /// </summary>
        public virtual UInt32 Capacity
        {
            get
            {
                UInt32 ret;
                lock (this.myLock)
                {
                    ret = (UInt32)this.messageArray.Count;
                }
                return ret;
            }
        }

        /// <summary>
        /// The cast is lossless because the difference stays at most Capacity: a full buffer either
        /// drops its oldest frame before a write or refuses the write.
        /// </summary>
        public virtual UInt32 Count
        {
            get
            {
                UInt32 ret;
                lock (this.myLock)
                {
                    ret = (UInt32)(this.numWrites - this.numReads);
                }
                return ret;
            }
        }

        /// <summary>
        /// True once the buffer is full, meaning the next accepted frame either drops the oldest
        /// one (overwrite on) or is refused (overwrite off).
        /// </summary>
        public virtual bool NextEnqueueOverwrites
        {
            get
            {
                bool ret;
                lock (this.myLock)
                {
                    ret = (this.Count >= this.Capacity) ? true : false;
                }
                return ret;
            }
        }

        public virtual bool AllowOverwrite
        {
            get
            {
                bool ret;
                lock (this.myLock)
                {
                    ret = this.allowOverwrite;
                }
                return ret;
            }
            set
            {
                lock (this.myLock)
                {
                    this.allowOverwrite = value;
                }
            }
        }

        public virtual bool CalcDeltaTime
        {
            get
            {
                bool ret;
                lock (this.myLock)
                {
                    ret = this.calcDeltaTime;
                }
                return ret;
            }
            set
            {
                lock (this.myLock)
                {
                    this.calcDeltaTime = value;
                }
            }
        }

        /// <summary>
        /// Empties the queue by resetting positions and totals only; slot objects, their contents
        /// and the filters stay, and the delta-time history is dropped so the next frame of each
        /// UniqueID gets a delta of 0.
        /// </summary>
        public virtual void Clear()
        {
            lock (this.myLock)
            {
                this.dequeueTimeStamp = -1.0;
                this.enqueueTimeStamp = -1.0;
                this.readPos = 0;
                this.writePos = 0;
                this.numReads = 0;
                this.numWrites = 0;
                this.deltaTimeDict.Clear();
            }
        }

        public virtual void ClearFilters()
        {
            lock (this.myLock)
            {
                this.passFilters.Clear();
                this.blockFilters.Clear();
            }
        }

        /// <summary>
        /// Rewinds reading to the oldest frame still held in the slots, so frames already dequeued
        /// become readable again. Example: capacity 4, 6 writes, writePos 2 gives stored 4, readPos
        /// (2+4-4)%4 = 2 and numReads 2, so Count becomes 4.
        /// </summary>
        public virtual void ResetReadPos()
        {
            lock (this.myLock)
            {
                // The stored frames are the last ones written, up to the capacity, before the write position.
                UInt32 stored = (UInt32)Math.Min(this.numWrites, (UInt64)this.Capacity);
                this.readPos = (stored == 0) ? 0 : (this.writePos + this.Capacity - stored) % this.Capacity;
                this.numReads = this.numWrites - stored;
                if (this.numWrites == 0)
                {
                    this.dequeueTimeStamp = -1.0;
                    this.enqueueTimeStamp = -1.0;
                }
                else
                {
                    // The oldest readable slot gives the dequeue timestamp; the slot just before
                    // writePos, wrapping to the last slot when writePos is 0, holds the newest
                    // frame.
                    this.dequeueTimeStamp = this.messageArray[(int)this.readPos].ApplicationTimestamp;
                    if (this.writePos == 0)
                    {
                        this.enqueueTimeStamp = this.messageArray[(int)this.Capacity - 1].ApplicationTimestamp;
                    }
                    else
                    {
                        this.enqueueTimeStamp = this.messageArray[(int)this.writePos - 1].ApplicationTimestamp;
                    }
                }
                this.deltaTimeDict.Clear();
            }
        }

        /// <summary>
        /// Appends slots of the bus type's frame class and, when the stored frames wrap past the
        /// end of the list, moves slots so that the new empty ones sit at the write position and
        /// the oldest-to-newest order is kept. Example: old capacity 4, grow by 2, writePos 1,
        /// slots [a,b,c,d] with a newest: the list becomes [a,b,c,d,n1,n2], then b,c,d are copied
        /// to the end and removed from index 1, giving [a,n1,n2,b,c,d], and a readPos of 1 moves to
        /// 3. An unknown bus type adds nothing and moves nothing.
        /// </summary>
        public virtual void Grow(Int32 additionalCapacity)
        {
            lock (this.myLock)
            {
                if ((this.messageArray != null) && (this.Capacity > 0))
                {
                    int i;
                    UInt32 oldCapacity = this.Capacity;
                    switch (this.BusType)
                    {
                        case eBusType.CAN:
                            for (i = 0; i < additionalCapacity; i++)
                            {
                                this.messageArray.Add(new DSCCanFrame(8));
                            }
                            break;
                        case eBusType.LIN:
                            for (i = 0; i < additionalCapacity; i++)
                            {
                                this.messageArray.Add(new DSCLinFrame(8));
                            }
                            break;
                        case eBusType.FLX:
                            for (i = 0; i < additionalCapacity; i++)
                            {
                                this.messageArray.Add(new DSCFlxFrame(254));
                            }
                            break;
                        default:
                            break;
                    }
                    // numWrites above writePos means writing has wrapped, so the slots from
                    // writePos to the old end still hold older frames; otherwise the frames sit at
                    // the front and the new slots simply follow them.
                    if ((this.Capacity > oldCapacity) && (this.numWrites > this.writePos))
                    {// The stored frames run past the end of the list: the new frames take their place at the write position.
                        // With writePos 0 the newest frame is in the last old slot, so writing
                        // continues in the first new slot.
                        if (this.writePos == 0)
                        {
                            this.writePos = oldCapacity;
                        }
                        else
                        {
                            // The frames from writePos to the old end are the oldest ones;
                            // appending their references after the new slots and then removing the
                            // originals leaves the new empty slots starting at writePos.
                            int tail = (int)(oldCapacity - this.writePos);
                            this.messageArray.AddRange(this.messageArray.GetRange((int)this.writePos, tail));
                            this.messageArray.RemoveRange((int)this.writePos, tail);
                        }
                        // readPos follows the frames it points at: an empty queue reads from the
                        // write position, and a readPos inside the moved tail shifts by the number
                        // of added slots.
                        if (this.Count == 0)
                        {
                            this.readPos = this.writePos;
                        }
                        else if (this.readPos >= this.writePos)
                        {
                            this.readPos = this.readPos + (this.Capacity - oldCapacity);
                        }
                        // At most oldCapacity slots hold frames, so both totals drop by the same
                        // amount; Count is kept and ResetReadPos's min(numWrites, Capacity) then
                        // counts only filled slots, not the new empty ones.
                        if (this.numWrites > oldCapacity)
                        {// frames written over are no longer stored
                            this.numReads = this.numReads - (this.numWrites - oldCapacity);
                            this.numWrites = oldCapacity;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Discards the queue and rebuilds all slots with newCapacity fresh frames of the bus
        /// type's class; filters survive only when keepFilters is true, and overwriting and
        /// delta-time calculation are switched back on each time. CAN and LIN slots get 8 data
        /// bytes and FlexRay slots 254; an unknown bus type leaves zero slots.
        /// </summary>
        public virtual void Setup(Int32 newCapacity, bool keepFilters)
        {
            int i;
            lock (this.myLock)
            {
                this.Clear();
                if (!keepFilters)
                {
                    this.ClearFilters();
                }
                this.AllowOverwrite = true;
                this.CalcDeltaTime = true;
                this.messageArray = new System.Collections.Generic.List<IBusFrame>(newCapacity);
                switch (this.BusType)
                {
                    case eBusType.CAN:
                        for (i = 0; i < newCapacity; i++)
                        {
                            this.messageArray.Add(new DSCCanFrame(8));
                        }
                        break;
                    case eBusType.LIN:
                        for (i = 0; i < newCapacity; i++)
                        {
                            this.messageArray.Add(new DSCLinFrame(8));
                        }
                        break;
                    case eBusType.FLX:
                        for (i = 0; i < newCapacity; i++)
                        {
                            this.messageArray.Add(new DSCFlxFrame(254)); // Maximum DLC for FlexRay-bus
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Both filter lists are passed to the frame's PassesFilters on each enqueue; this method
        /// and addBlockFilter always return true.
        /// </summary>
        public virtual bool addPassFilter(eDirection direction, uint busIDLower, uint busIDUpper, int frameIDLower, int frameIDUpper)
        {
            lock (this.myLock)
            {
                IBusFrameFilter filter = new DSCBusFrameFilter(direction, busIDLower, busIDUpper, frameIDLower, frameIDUpper);
                this.passFilters.Add(filter);
            }
            return true;
        }

        public virtual bool addBlockFilter(eDirection direction, uint busIDLower, uint busIDUpper, int frameIDLower, int frameIDUpper)
        {
            lock (this.myLock)
            {
                IBusFrameFilter filter = new DSCBusFrameFilter(direction, busIDLower, busIDUpper, frameIDLower, frameIDUpper);
                this.blockFilters.Add(filter);
            }
            return true;
        }

        /// <summary>
        /// Copies the frame into the slot at writePos, so the caller may reuse aFrame afterwards;
        /// returns false when the filters reject it or when overwriting is off and the buffer is
        /// full.
        /// </summary>
        public virtual bool EnqueueBusFrame(IBusFrame aFrame)
        {
            lock (this.myLock)
            {
                // Calculate DeltaTime
                string uniqueID = aFrame.UniqueID;
                // Delta time is the gap to the previous frame with the same UniqueID, and the
                // first one gets 0; for example, frames of one ID at 1.0 and 1.25 get 0 and 0.25.
                // This runs before filtering and writes DeltaTime into the caller's frame, so
                // rejected frames still update the history.
                if (this.CalcDeltaTime)
                {
                    double appTime = 0.0;
                    if (this.deltaTimeDict.TryGetValue(uniqueID, out appTime))
                    {
                        this.deltaTimeDict[uniqueID] = aFrame.ApplicationTimestamp;
                        aFrame.DeltaTime = aFrame.ApplicationTimestamp - appTime;
                    }
                    else
                    {
                        this.deltaTimeDict.Add(uniqueID, aFrame.ApplicationTimestamp);
                        aFrame.DeltaTime = 0.0;
                    }
                }

                if (!aFrame.PassesFilters(this.passFilters, this.blockFilters))
                {
                    return false;
                }
                if (this.AllowOverwrite)
                {
                    // addPre drops the oldest frame when the buffer is full, so the slot written
                    // next never holds an unread frame; addPost then advances writePos and
                    // numWrites.
                    addPre();
                    this.messageArray[(int)this.writePos].DeepCopyFrom(aFrame, this.BusType);
                    addPost();
                    this.enqueueTimeStamp = aFrame.ApplicationTimestamp;
                    // readPos may have moved in addPre, so the oldest timestamp is read again
                    // after each write.
                    this.dequeueTimeStamp = this.messageArray[(int)this.readPos].ApplicationTimestamp;
                    return true;
                }
                else
                {
                    if (hasRoom())
                    {
                        this.messageArray[(int)this.writePos].DeepCopyFrom(aFrame, this.BusType);
                        addPost();
                        this.enqueueTimeStamp = aFrame.ApplicationTimestamp;
                        this.dequeueTimeStamp = this.messageArray[(int)this.readPos].ApplicationTimestamp;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Copies the oldest frame into the caller's frame and consumes it; the slot keeps its
        /// data, so ResetReadPos can bring it back. Returns false and leaves aFrame untouched when
        /// the queue is empty.
        /// </summary>
        public virtual bool DequeueBusFrame(IBusFrame aFrame)
        {
            lock (this.myLock)
            {
                if ((this.numWrites != 0) && (this.numReads < this.numWrites))
                {
                    aFrame.DeepCopyFrom(this.messageArray[(int)this.readPos], this.BusType);
                    this.incRead();
                    if (this.Count == 0)
                    {
                        this.enqueueTimeStamp = -1.0;
                        this.dequeueTimeStamp = -1.0;
                    }
                    else
                    {
                        this.dequeueTimeStamp = this.messageArray[(int)this.readPos].ApplicationTimestamp;
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Copies without consuming; index 0 is the oldest unread frame and Count-1 the newest, and
        /// an index at or beyond Count returns false.
        /// </summary>
        public virtual bool ReadBusFrame(IBusFrame aFrame, UInt32 index)
        {
            lock (this.myLock)
            {
                if ((this.numWrites != 0) && (this.numReads < this.numWrites))
                {
                    if (index >= this.Count)
                    {
                        return false;
                    }
                    UInt32 readPos = this.ReadPosFromIndex(index);
                    aFrame.DeepCopyFrom(this.messageArray[(int)readPos], this.BusType);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Builds a new frame of the bus type's class sized to the stored frame's DLC and
        /// deep-copies into it, so the result does not change with the slot; returns null when the
        /// queue is empty or the index is at or beyond Count.
        /// </summary>
        public virtual IBusFrame GetCopyOfBusFrame(UInt32 index)
        {
            lock (this.myLock)
            {
                if ((this.numWrites != 0) && (this.numReads < this.numWrites))
                {
                    if (index >= this.Count)
                    {
                        return null;
                    }
                    UInt32 readPos = this.ReadPosFromIndex(index);
                    UInt16 theDLC = this.messageArray[(int)readPos].DLC;
                    IBusFrame returnFrame = null;

                    switch (this.BusType)
                    {
                        case eBusType.CAN:
                            returnFrame = new DSCCanFrame(theDLC);
                            break;
                        case eBusType.LIN:
                            returnFrame = new DSCLinFrame(theDLC);
                            break;
                        case eBusType.FLX:
                            returnFrame = new DSCFlxFrame(theDLC);
                            break;
                        default:
                            break;
                    }

                    returnFrame.DeepCopyFrom(this.messageArray[(int)readPos], this.BusType);
                    return returnFrame;
                }
            }
            return null;
        }

        /// <summary>
        /// Span between the newest and oldest stored frame; with both timestamps at -1.0 on an
        /// empty buffer it is 0.
        /// </summary>
        public virtual double TimeStampRange
        {
            get
            {
                double ret;
                lock (this.myLock)
                {
                    ret = this.enqueueTimeStamp - this.dequeueTimeStamp;
                }
                return ret;
            }
        }

        public virtual double EnqueueTimeStamp
        {
            get
            {
                double ret;
                lock (this.myLock)
                {
                    ret = this.enqueueTimeStamp;
                }
                return ret;
            }
        }

        public virtual double DequeueTimeStamp
        {
            get
            {
                double ret;
                lock (this.myLock)
                {
                    ret = this.dequeueTimeStamp;
                }
                return ret;
            }
        }

        /// <summary>
        /// Returns this object itself after Reset, so all enumerations of one buffer share a single
        /// position; enumerating leaves readPos and numReads unchanged.
        /// </summary>
        public virtual System.Collections.IEnumerator GetEnumerator()
        {
            this.Reset();
            return this;
        }

        /// <summary>
        /// Returns the slot object itself, not a copy, so a later write into that slot changes what
        /// the caller holds.
        /// </summary>
        public virtual Object Current
        {
            get
            {
                Object ret;
                lock (this.myLock)
                {
                    ret = this.messageArray[(int)this.readPosForEnumerator];
                }
                return ret;
            }
        }

        /// <summary>
        /// The first call starts at readPos; later calls step forward with wraparound and return
        /// false once more than Count frames have been yielded. Example: capacity 4, readPos 3,
        /// Count 2 yields slots 3 and 0, then false.
        /// </summary>
        public virtual bool MoveNext()
        {
            lock (this.myLock)
            {
                if (this.Count == 0)
                {
                    return false;
                }
                else
                {
                    if (this.countForEnumerator == 0)
                    {
                        this.readPosForEnumerator = this.readPos;
                        this.countForEnumerator = 1;
                        return true;
                    }

                    this.readPosForEnumerator = this.readPosForEnumerator + 1;
                    this.countForEnumerator = this.countForEnumerator + 1;
                    if (this.readPosForEnumerator >= this.Capacity)
                    {
                        this.readPosForEnumerator = 0;
                    }
                    return ((this.countForEnumerator > this.Count) ? false : true);
                }
            }
        }

        public virtual void Reset()
        {
            lock (this.myLock)
            {
                this.readPosForEnumerator = 0;
                this.countForEnumerator = 0;
            }
        }

        #endregion - interface implementation -

        #region - inline helper functions -

        /// <summary>
        /// Maps a 0-based offset from the oldest unread frame to a slot, wrapping at Capacity;
        /// readPos 3, index 2 and capacity 4 give slot 1. An index at or beyond Count is clamped to
        /// the newest frame.
        /// </summary>
        private UInt32 ReadPosFromIndex(UInt32 index)
        {
            UInt32 ret;
            lock (this.myLock)
            {
                if (index >= this.Count)
                {
                    index = this.Count - 1;
                }
                ret = (this.readPos + index) % this.Capacity;
            }
            return ret;
        }

        /// <summary>
        /// Consumes one frame by stepping readPos with wraparound and counting the read.
        /// </summary>
        private void incRead()
        {
            lock (this.myLock)
            {
                this.readPos = this.readPos + 1;
                if (this.readPos >= this.Capacity)
                {
                    this.readPos = 0;
                }
                this.numReads = this.numReads + 1;
            }
        }

        /// <summary>
        /// False when unread frames fill every slot, which is how a non-overwriting enqueue
        /// refuses.
        /// </summary>
        private bool hasRoom()
        {
            lock (this.myLock)
            {
                if ((this.numWrites - this.numReads) >= this.Capacity)
                {
                    return false;
                }
                return true;
            }
        }

        private void addPre()
        {
            lock (this.myLock)
            {
                if ((this.numWrites - this.numReads) >= this.Capacity)
                {
                    incRead();
                }
            }
        }

        /// <summary>
        /// Runs after the copy into writePos, so the position moves on only once the slot holds the
        /// new frame.
        /// </summary>
        private void addPost()
        {
            lock (this.myLock)
            {
                this.writePos = this.writePos + 1;
                if (this.writePos >= this.Capacity)
                {
                    this.writePos = 0;
                }
                this.numWrites = this.numWrites + 1;
            }
        }

        #endregion - inline helper functions -
    }

    #endregion DSCBusFrameRingBuffer
}
