/*
 * Collects monitored CAN, LIN or FlexRay frames in a DSCBusFrameRingBuffer that does not overwrite
 * and computes no delta times, and lets callers read them back by index, as copies or by
 * enumeration. The Enqueue*DeviceFrame methods and the two MM batch methods grow the buffer by
 * 1000 slots whenever it is full before enqueuing, so capacity does not limit how many frames are
 * kept. The plain Enqueue*Frame methods do not grow and return false on a full buffer. The batch
 * methods convert each time step into a reused scratch frame, which works because the ring buffer
 * deep-copies what it stores.
 */
namespace CmnDSValueAccessCore
{
    using System;
    using System.Collections;
    using System.Collections.Generic;


    #region DSCBusMonitoringData

    public class DSCBusMonitoringData : IBusMonitoringData
    {
        private IBusFrameRingBuffer monitoringRingBuffer;
        private ICanFrame canFrame;
        private ILinFrame linFrame;
        /// <summary>
        /// Static, so each new instance replaces the frame that every instance passes to
        /// LINMMConverter.
        /// </summary>
        private static ILinFrame zeroLinFrame;
        private IFlxFrame flxFrame;
        /// <summary>
        /// Both start at -1.0 and are only stored and returned here, through TAppMinusTHWSample and
        /// TApp0.
        /// </summary>
        private double tAppMinustHWSample;
        private double tApp0;

        #region - interface implementation -
        public DSCBusMonitoringData(Int32 capacity, eBusType busType)
        {
            this.monitoringRingBuffer = new DSCBusFrameRingBuffer(capacity, busType);
            // Set after construction because the ring buffer's Setup turns both options on.
            this.monitoringRingBuffer.CalcDeltaTime = false;
            this.monitoringRingBuffer.AllowOverwrite = false;
            this.canFrame = new DSCCanFrame(8);
            this.linFrame = new DSCLinFrame(8);
            zeroLinFrame = new DSCLinFrame(0);
            this.flxFrame = new DSCFlxFrame(254);
            this.tAppMinustHWSample = -1.0;
            this.tApp0 = -1.0;
            this.Clear();
        }

        /// <summary>
        /// Empties the buffer but keeps its grown capacity and its filters, and leaves
        /// TAppMinusTHWSample and TApp0 as they are.
        /// </summary>
        public virtual void Clear()
        {
            this.monitoringRingBuffer.Clear();
        }

        /// <summary>
        /// Reads u32NumTimeSteps entries from parallel arrays, one element of each per time step.
        /// Only one pointer walks forward; the ID, SERVICE and DATA2 arrays are reached through
        /// their fixed byte distance from the DATA1 array, so element i of each is read together.
        /// Stops and returns false at the first frame the buffer refuses, leaving the earlier ones
        /// enqueued.
        /// </summary>
        public virtual unsafe bool EnqueueCanMMFrames(UInt32 u32NumTimeSteps, double* pdAppTimeBuffer, UInt32* pcIDBuffer, UInt32* pcSERVICEBuffer, UInt32* pcDATA1Buffer, UInt32* pcDATA2Buffer)
        {
            UInt32* from = pcDATA1Buffer;
            long idOff = (long)((byte*)pcIDBuffer - (byte*)pcDATA1Buffer);
            long seOff = (long)((byte*)pcSERVICEBuffer - (byte*)pcDATA1Buffer);
            long d2Off = (long)((byte*)pcDATA2Buffer - (byte*)pcDATA1Buffer);
            for (UInt32 i = 0; i < u32NumTimeSteps; ++i)
            {
                // Convert single Can-MM frame into ValueAccess Can frame
                CANMMConverter.fromCANMM(this.canFrame, *(pdAppTimeBuffer + i), *(UInt32*)((byte*)from + idOff), *(UInt32*)((byte*)from + seOff), *from, *(UInt32*)((byte*)from + d2Off));

                // Overwriting is off, so a full buffer would refuse the frame; it is grown by 1000
                // slots first.
                if (this.monitoringRingBuffer.NextEnqueueOverwrites)
                {
                    this.monitoringRingBuffer.Grow(1000);
                }
                // Enqueue it
                if (!this.EnqueueCanFrame(this.canFrame))
                {
                    return false;
                }
                from++;
            }
            return true;
        }

        /// <summary>
        /// Same walk as EnqueueCanMMFrames, converting each step into the reused LIN frame together
        /// with the shared zeroLinFrame.
        /// </summary>
        public virtual unsafe bool EnqueueLinMMFrames(UInt32 u32NumTimeSteps, double* pdAppTimeBuffer, UInt32* pcIDBuffer, UInt32* pcSERVICEBuffer, UInt32* pcDATA1Buffer, UInt32* pcDATA2Buffer)
        {
            UInt32* from = pcDATA1Buffer;
            long idOff = (long)((byte*)pcIDBuffer - (byte*)pcDATA1Buffer);
            long seOff = (long)((byte*)pcSERVICEBuffer - (byte*)pcDATA1Buffer);
            long d2Off = (long)((byte*)pcDATA2Buffer - (byte*)pcDATA1Buffer);
            for (UInt32 i = 0; i < u32NumTimeSteps; ++i)
            {
                // Convert single Lin-MM frame into ValueAccess Lin frame
                LINMMConverter.fromLINMM(this.linFrame, DSCBusMonitoringData.zeroLinFrame, *(pdAppTimeBuffer + i), *(UInt32*)((byte*)from + idOff), *(UInt32*)((byte*)from + seOff), *from, *(UInt32*)((byte*)from + d2Off));

                if (this.monitoringRingBuffer.NextEnqueueOverwrites)
                {
                    this.monitoringRingBuffer.Grow(1000);
                }
                // Enqueue it
                if (!this.EnqueueLinFrame(this.linFrame))
                {
                    return false;
                }
                from++;
            }
            return true;
        }

        /// <summary>
        /// Grows a full buffer by 1000 slots before enqueuing, as the batch methods do.
        /// </summary>
        public virtual bool EnqueueCanDeviceFrame(ICanFrame aFrame)
        {
            if (this.monitoringRingBuffer.NextEnqueueOverwrites)
            {
                this.monitoringRingBuffer.Grow(1000);
            }
            return (this.EnqueueCanFrame(aFrame));
        }

        public virtual bool EnqueueLinDeviceFrame(ILinFrame aFrame)
        {
            if (this.monitoringRingBuffer.NextEnqueueOverwrites)
            {
                this.monitoringRingBuffer.Grow(1000);
            }
            return (this.EnqueueLinFrame(aFrame));
        }

        public virtual bool EnqueueFlxDeviceFrame(IFlxFrame aFrame)
        {
            if (this.monitoringRingBuffer.NextEnqueueOverwrites)
            {
                this.monitoringRingBuffer.Grow(1000);
            }
            return (this.EnqueueFlxFrame(aFrame));
        }

        /// <summary>
        /// Does not grow, so with overwriting off a full buffer makes this return false.
        /// </summary>
        public virtual bool EnqueueCanFrame(ICanFrame aFrame)
        {
            return (this.monitoringRingBuffer.EnqueueBusFrame(aFrame));
        }

        public virtual bool EnqueueLinFrame(ILinFrame aFrame)
        {
            return (this.monitoringRingBuffer.EnqueueBusFrame(aFrame));
        }

        public virtual bool EnqueueFlxFrame(IFlxFrame aFrame)
        {
            return (this.monitoringRingBuffer.EnqueueBusFrame(aFrame));
        }

        /// <summary>
        /// Index 0 is the oldest stored frame; returns false when the index is not below the stored
        /// count.
        /// </summary>
        public virtual bool ReadCanFrame(ICanFrame aFrame, UInt32 index)
        {
            return (this.monitoringRingBuffer.ReadBusFrame(aFrame, index));
        }

        public virtual bool ReadLinFrame(ILinFrame aFrame, UInt32 index)
        {
            return (this.monitoringRingBuffer.ReadBusFrame(aFrame, index));
        }

        public virtual bool ReadFlxFrame(IFlxFrame aFrame, UInt32 index)
        {
            return (this.monitoringRingBuffer.ReadBusFrame(aFrame, index));
        }

        /// <summary>
        /// Null when the index is out of range; otherwise a newly built frame that does not change
        /// with the buffer.
        /// </summary>
        public virtual ICanFrame GetCopyOfCanFrame(UInt32 index)
        {
            return (ICanFrame)(this.monitoringRingBuffer.GetCopyOfBusFrame(index));
        }

        public virtual ILinFrame GetCopyOfLinFrame(UInt32 index)
        {
            return (ILinFrame)(this.monitoringRingBuffer.GetCopyOfBusFrame(index));
        }

        public virtual IFlxFrame GetCopyOfFlxFrame(UInt32 index)
        {
            return (IFlxFrame)(this.monitoringRingBuffer.GetCopyOfBusFrame(index));
        }

        /// <summary>
        /// The buffer itself, so changes made through it, such as to filters or AllowOverwrite,
        /// affect how this object enqueues.
        /// </summary>
        public virtual IBusFrameRingBuffer MonitoringRingBuffer
        {
            get
            {
                return this.monitoringRingBuffer;
            }
        }

        public virtual double TAppMinusTHWSample
        {
            get
            {
                return (this.tAppMinustHWSample);
            }
            set
            {
                this.tAppMinustHWSample = value;
            }
        }

        public virtual double TApp0
        {
            get
            {
                return (this.tApp0);
            }
            set
            {
                this.tApp0 = value;
            }
        }

        /// <summary>
        /// The buffer's shared enumerator, which yields the stored slot objects themselves rather
        /// than copies.
        /// </summary>
        public virtual System.Collections.IEnumerator GetEnumerator()
        {
            return (this.monitoringRingBuffer.GetEnumerator());
        }
        #endregion - interface implementation -
    }

    #endregion DSCBusMonitoringData
}
