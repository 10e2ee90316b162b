/*
 * Unit tests of the bus frame types, frame filters and frame ring buffer, run with no bus: frames
 * are built in memory by the Can helper, which the CAN bus tests also use. DeepCopyFrom is checked
 * for CAN, LIN and FlexRay frames; filters for direction, bus and frame ID ranges in pass and
 * block lists; the ring buffer for queue order, indexed reads, time stamps, overwriting, growing,
 * replay reset, delta times and filters. The assembly attribute turns off parallel runs for the
 * whole test assembly, so tests that share static state cannot run at the same time.
 */
using System;
using System.Collections.Generic;
using CmnDSValueAccessCore;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CmnDSValueAccessCore.Tests
{
    public class BusFrameTests
    {
        /// <summary>
        /// Builds a CAN frame with the given ID, bus, direction and application time. DLC is the
        /// number of data bytes, which are copied to the start of Payload. The frame is constructed
        /// with 8, and callers pass at most 8 bytes.
        /// </summary>
        internal static DSCCanFrame Can(int id, uint bus, eDirection dir, double time, params byte[] data)
        {
            DSCCanFrame f = new DSCCanFrame(8);
            f.FrameID = id;
            f.BusID = bus;
            f.Direction = dir;
            f.ApplicationTimestamp = time;
            f.DLC = (ushort)data.Length;
            data.CopyTo(f.Payload, 0);
            return f;
        }

        [Fact]
        public void DeepCopyFollowsTheBusType()
        {
            DSCCanFrame can = Can(0x123, 2, eDirection.TX, 1.5, 1, 2, 3);
            can.CANBusStatus = eCanBusStatus.BUS_WARNING;
            IBusFrame canCopy = new DSCCanFrame(8);
            canCopy.DeepCopyFrom(can, eBusType.CAN);
            Assert.Equal(eCanBusStatus.BUS_WARNING, ((ICanFrame)canCopy).CANBusStatus);
            Assert.Equal(new byte[] { 1, 2, 3 }, canCopy.Payload[0..canCopy.DLC]);
            // 0x123 is 291 in decimal, so the expected ID joins bus 2, frame ID 291, the standard
            // CAN type the frame has with FrameType left unset, and the TX direction.
            Assert.Equal("2_291_CAN_STD_TX", canCopy.UniqueID);

            DSCLinFrame lin = new DSCLinFrame(8);
            lin.LINChecksum = 0x5A;
            lin.LINEventID = eLinEventID.WakeUp;
            lin.LINChecksumValid = false;
            IBusFrame linCopy = new DSCLinFrame(8);
            linCopy.DeepCopyFrom(lin, eBusType.LIN);
            Assert.Equal(0x5A, ((ILinFrame)linCopy).LINChecksum);
            Assert.Equal(eLinEventID.WakeUp, ((ILinFrame)linCopy).LINEventID);
            Assert.False(((ILinFrame)linCopy).LINChecksumValid);

            DSCFlxFrame flx = new DSCFlxFrame(254);
            flx.DLC = 20;
            flx.Payload[19] = 0x77;
            flx.IsChannelA = false;
            flx.CycleCount = 63;
            flx.MessageStatus = eMessageStatus.ContentError;
            // The copy is constructed with 4 and the source with 254 and a DLC of 20. Reading
            // index 19 of the copy expects DeepCopyFrom to give it a payload long enough for the
            // source's 20 bytes.
            IBusFrame flxCopy = new DSCFlxFrame(4);
            flxCopy.DeepCopyFrom(flx, eBusType.FLX);
            Assert.Equal(0x77, flxCopy.Payload[19]);
            Assert.Equal(63, ((IFlxFrame)flxCopy).CycleCount);
            Assert.Equal(eMessageStatus.ContentError, ((IFlxFrame)flxCopy).MessageStatus);
            // With IsChannelA false, the copy's UniqueID ends in the B channel mark.
            Assert.EndsWith("_B", flxCopy.UniqueID);
        }

        [Fact]
        public void FiltersPassAndBlockByDirectionBusAndFrameRanges()
        {
            DSCCanFrame f = Can(100, 3, eDirection.RX, 0.0);
            List<IBusFrameFilter> none = new List<IBusFrameFilter>();
            // With empty pass and block lists, every frame passes.
            Assert.True(f.PassesFilters(none, none));

            // the default filter is a wildcard for everything
            Assert.True(f.MatchesFilter(new DSCBusFrameFilter()));
            // The filter arguments are direction, first and last bus, and first and last frame ID,
            // as the cases below show for bus 3 and ID 100. TX alone misses an RX frame and TXRX
            // matches it; bus ranges 4..9 and 0..2 miss it, and so do ID ranges 101..200 and
            // 0..99.
            Assert.True(f.MatchesFilter(new DSCBusFrameFilter(eDirection.RX, 3, 3, 100, 100)));
            Assert.False(f.MatchesFilter(new DSCBusFrameFilter(eDirection.TX, 3, 3, 100, 100)));
            Assert.True(f.MatchesFilter(new DSCBusFrameFilter(eDirection.TXRX, 3, 3, 100, 100)));
            Assert.False(f.MatchesFilter(new DSCBusFrameFilter(eDirection.RX, 4, 9, 100, 100)));
            Assert.False(f.MatchesFilter(new DSCBusFrameFilter(eDirection.RX, 0, 2, 100, 100)));
            Assert.False(f.MatchesFilter(new DSCBusFrameFilter(eDirection.RX, 3, 3, 101, 200)));
            Assert.False(f.MatchesFilter(new DSCBusFrameFilter(eDirection.RX, 3, 3, 0, 99)));
            // Lower bounds above the upper ones, uint.MaxValue over bus 3 and 0x7fffffff over ID
            // 100, still match, so such a filter does not block everything.
            Assert.True(f.MatchesFilter(new DSCBusFrameFilter(eDirection.RX, uint.MaxValue, 3, 0x7fffffff, 100)));

            // Frame 100 on bus 3 misses the first pass filter's IDs 200..300 but matches the
            // second, and one matching pass filter is enough.
            List<IBusFrameFilter> pass = new List<IBusFrameFilter> { new DSCBusFrameFilter(eDirection.TXRX, 0, 9, 200, 300), new DSCBusFrameFilter(eDirection.RX, 0, 9, 50, 150) };
            List<IBusFrameFilter> block = new List<IBusFrameFilter> { new DSCBusFrameFilter(eDirection.TXRX, 3, 3, 90, 110) };
            Assert.True(f.PassesFilters(pass, none));
            // The block filter covers bus 3 and IDs 90..110; a match there refuses the frame even
            // though a pass filter matches.
            Assert.False(f.PassesFilters(pass, block));
            // A non-empty pass list in which no filter matches refuses the frame.
            Assert.False(f.PassesFilters(new List<IBusFrameFilter> { pass[0] }, none));
        }

        [Fact]
        public void RingBufferQueuesReadsAndCopiesByIndex()
        {
            DSCBusFrameRingBuffer rb = new DSCBusFrameRingBuffer(4, eBusType.CAN);
            Assert.Equal(4u, rb.Capacity);
            // An empty buffer reports -1.0 as its enqueue time stamp.
            Assert.Equal(-1.0, rb.EnqueueTimeStamp);
            for (int i = 0; i < 3; i++)
            {
                Assert.True(rb.EnqueueBusFrame(Can(i, 1, eDirection.RX, 1.0 + i, (byte)i)));
            }
            Assert.Equal(3u, rb.Count);
            // Three frames at 1.0, 2.0 and 3.0 are stored. The dequeue stamp is the oldest frame's
            // time, the enqueue stamp the newest's, and the range is 3.0 - 1.0 = 2.0.
            Assert.Equal(1.0, rb.DequeueTimeStamp);
            Assert.Equal(3.0, rb.EnqueueTimeStamp);
            Assert.Equal(2.0, rb.TimeStampRange);

            IBusFrame read = new DSCCanFrame(8);
            // Reads and copies address stored frames by index from the oldest one. Index 3 is past
            // the three frames, so ReadBusFrame fails and GetCopyOfBusFrame returns null.
            Assert.True(rb.ReadBusFrame(read, 2));
            Assert.Equal(2, read.FrameID);
            Assert.False(rb.ReadBusFrame(read, 3));
            ICanFrame copy = (ICanFrame)rb.GetCopyOfBusFrame(1);
            Assert.Equal(1, copy.FrameID);
            Assert.Null(rb.GetCopyOfBusFrame(3));

            List<int> ids = new List<int>();
            // Enumeration yields the frames oldest first.
            foreach (IBusFrame f in rb)
            {
                ids.Add(f.FrameID);
            }
            Assert.Equal(new[] { 0, 1, 2 }, ids);

            // Each dequeue takes the oldest frame and moves the dequeue stamp to the next one.
            // Once all three are taken, a dequeue fails and the stamp goes back to -1.0.
            Assert.True(rb.DequeueBusFrame(read));
            Assert.Equal(0, read.FrameID);
            Assert.Equal(2.0, rb.DequeueTimeStamp);
            Assert.True(rb.DequeueBusFrame(read));
            Assert.True(rb.DequeueBusFrame(read));
            Assert.False(rb.DequeueBusFrame(read));
            Assert.Equal(-1.0, rb.DequeueTimeStamp);

            // a replay starts again from the first frame
            rb.ResetReadPos();
            // Dequeued frames stay stored, so after the reset all three count again.
            Assert.Equal(3u, rb.Count);
            Assert.Equal(1.0, rb.DequeueTimeStamp);
            Assert.Equal(3.0, rb.EnqueueTimeStamp);
        }

        [Fact]
        public void RingBufferOverwritesOrRefusesWhenFull()
        {
            DSCBusFrameRingBuffer rb = new DSCBusFrameRingBuffer(2, eBusType.CAN);
            for (int i = 0; i < 3; i++)
            {
                // All three enqueues into two slots succeed: the third overwrites frame 0, leaving
                // frames 1 and 2.
                Assert.True(rb.EnqueueBusFrame(Can(i, 1, eDirection.RX, i)));
            }
            Assert.Equal(2u, rb.Count);
            Assert.Equal(1, rb.GetCopyOfBusFrame(0).FrameID);

            // a replay starts again from the oldest frame still stored
            IBusFrame read = new DSCCanFrame(8);
            rb.DequeueBusFrame(read);
            rb.ResetReadPos();
            Assert.Equal(2u, rb.Count);
            // Frame 1 was enqueued at time 1.0, so after the reset the oldest stored frame sets
            // the dequeue stamp again.
            Assert.Equal(1.0, rb.DequeueTimeStamp);
            Assert.Equal(new[] { 1, 2 }, Ids(rb));

            rb.AllowOverwrite = false;
            // With overwriting off, a full buffer refuses the frame and keeps what it holds.
            Assert.False(rb.EnqueueBusFrame(Can(9, 1, eDirection.RX, 9)));
            Assert.Equal(1, rb.GetCopyOfBusFrame(0).FrameID);

            rb.Clear();
            Assert.True(rb.NextEnqueueOverwrites == false);
            rb.EnqueueBusFrame(Can(1, 1, eDirection.RX, 0));
            Assert.False(rb.NextEnqueueOverwrites);
            rb.EnqueueBusFrame(Can(2, 1, eDirection.RX, 0));
            // Two frames fill capacity 2, so the next enqueue would overwrite. Grow(2) adds two
            // slots, making four, so the buffer is no longer full.
            Assert.True(rb.NextEnqueueOverwrites);
            rb.Grow(2);
            Assert.Equal(4u, rb.Capacity);
            Assert.False(rb.NextEnqueueOverwrites);
            Assert.True(rb.EnqueueBusFrame(Can(3, 1, eDirection.RX, 0)));
            Assert.True(rb.EnqueueBusFrame(Can(4, 1, eDirection.RX, 0)));
            Assert.Equal(new[] { 1, 2, 3, 4 }, Ids(rb));

            // growing a buffer whose frames wrap past the end keeps their order
            rb.AllowOverwrite = true;
            rb.DequeueBusFrame(read);
            rb.DequeueBusFrame(read);
            // After frames 1 and 2 are dequeued, the four slots still hold frames 1 to 4. Frame 5
            // overwrites frame 1, the oldest, while frame 2, dequeued but still stored, is kept,
            // as the reset below shows by listing 2 to 6.
            rb.EnqueueBusFrame(Can(5, 1, eDirection.RX, 0));
            rb.Grow(2);
            Assert.Equal(new[] { 3, 4, 5 }, Ids(rb));
            rb.EnqueueBusFrame(Can(6, 1, eDirection.RX, 0));
            Assert.Equal(new[] { 3, 4, 5, 6 }, Ids(rb));
            rb.ResetReadPos();
            // Growing to six slots made room for frame 6 without overwriting, so the five stored
            // frames 2 to 6 come back.
            Assert.Equal(new[] { 2, 3, 4, 5, 6 }, Ids(rb));
        }

        /// <summary>
        /// Lists the frame IDs from the read position onward, since GetCopyOfBusFrame counts its
        /// index from the oldest unread frame, as the lists taken after dequeues show.
        /// </summary>
        private static int[] Ids(IBusFrameRingBuffer rb)
        {
            int[] ids = new int[rb.Count];
            for (uint i = 0; i < rb.Count; i++)
            {
                ids[i] = rb.GetCopyOfBusFrame(i).FrameID;
            }
            return ids;
        }

        [Fact]
        public void RingBufferDeltaTimeIsPerUniqueIdAndFiltersApply()
        {
            DSCBusFrameRingBuffer rb = new DSCBusFrameRingBuffer(8, eBusType.CAN);
            rb.EnqueueBusFrame(Can(1, 1, eDirection.RX, 1.0));
            rb.EnqueueBusFrame(Can(2, 1, eDirection.RX, 1.5));
            rb.EnqueueBusFrame(Can(1, 1, eDirection.RX, 1.25));
            rb.EnqueueBusFrame(Can(1, 1, eDirection.TX, 2.0));
            // DeltaTime is the time since the previous frame with the same UniqueID. The frame
            // with ID 2 has none before it, so it gets 0.0. The second RX frame with ID 1 gets
            // 1.25 - 1.0 = 0.25. The TX frame with ID 1 has a UniqueID of its own because the
            // direction is part of it, so it gets 0.0.
            Assert.Equal(0.0, rb.GetCopyOfBusFrame(1).DeltaTime);
            Assert.Equal(0.25, rb.GetCopyOfBusFrame(2).DeltaTime);
            Assert.Equal(0.0, rb.GetCopyOfBusFrame(3).DeltaTime);

            // With CalcDeltaTime off, the buffer keeps the DeltaTime the frame already carries.
            rb.CalcDeltaTime = false;
            DSCCanFrame noDelta = Can(1, 1, eDirection.RX, 3.0);
            noDelta.DeltaTime = 7.0;
            rb.EnqueueBusFrame(noDelta);
            Assert.Equal(7.0, rb.GetCopyOfBusFrame(4).DeltaTime);

            // Setup(8, false) runs before the filters are added.
            rb.Setup(8, false);
            Assert.True(rb.addPassFilter(eDirection.TXRX, 0, 10, 0x100, 0x1FF));
            Assert.True(rb.addBlockFilter(eDirection.TX, 0, 10, 0x180, 0x180));
            // 0x180 lies inside the pass range 0x100..0x1FF, and the block filter catches only its
            // TX copy. 0x200 lies outside every pass filter.
            Assert.True(rb.EnqueueBusFrame(Can(0x180, 1, eDirection.RX, 0)));
            Assert.False(rb.EnqueueBusFrame(Can(0x180, 1, eDirection.TX, 0)));
            Assert.False(rb.EnqueueBusFrame(Can(0x200, 1, eDirection.RX, 0)));
            rb.Setup(8, true);
            // The filters survive Setup(8, true); only ClearFilters lets 0x200 through.
            Assert.False(rb.EnqueueBusFrame(Can(0x200, 1, eDirection.RX, 0)));
            rb.ClearFilters();
            Assert.True(rb.EnqueueBusFrame(Can(0x200, 1, eDirection.RX, 0)));
        }
    }
}
