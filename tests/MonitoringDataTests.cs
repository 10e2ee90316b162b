/*
 * Checks the bus monitoring buffer from both ends. Raw CAN and LIN monitoring words are placed in
 * one large unmanaged block and turned into typed frames. Ready-made FlexRay frames are enqueued
 * one at a time, and FlexRay transport packets are reassembled into frames. Each test fills a
 * DSCBusMonitoringData or FlxTpBuffer before reading anything back, through indexed copies, reads
 * into frames the caller owns, or enumeration, so the assertions also fix the order in which
 * frames are stored.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using CmnDSValueAccessCore;
using Xunit;

namespace CmnDSValueAccessCore.Tests
{
    public class MonitoringDataTests
    {
        /// <summary>
        /// Far is 3 GiB minus 64 bytes, 3221225408, so the DATA1 words written there still end
        /// inside the block FarApart allocates; no word array here holds more than four words, 16
        /// bytes.
        /// </summary>
        private const long Far = (3L << 30) - 64;

        // ID, SERVICE and DATA2 at 0, 64 and 128 of a 3 GB block, DATA1 at Far: further apart than an int reaches
        private static unsafe byte* FarApart(uint[] id, uint[] service, uint[] data1, uint[] data2)
        {
            // The block is not zeroed, so only the copied bytes are defined; the caller frees it
            // with NativeMemory.Free after the words have been enqueued.
            byte* block = (byte*)NativeMemory.Alloc((nuint)(3L << 30));
            id.CopyTo(new Span<uint>(block, id.Length));
            service.CopyTo(new Span<uint>(block + 64, service.Length));
            data2.CopyTo(new Span<uint>(block + 128, data2.Length));
            data1.CopyTo(new Span<uint>(block + Far, data1.Length));
            return block;
        }

        /// <summary>
        /// Three CAN frames go into a buffer built with room for two, so growth is covered too. The
        /// block is freed before any read, so every assertion after the free depends on the enqueue
        /// having copied the words out of native memory.
        /// </summary>
        [Fact]
        public unsafe void CanMMWordsBecomeCanFrames()
        {
            DSCBusMonitoringData md = new DSCBusMonitoringData(2, eBusType.CAN);
            double[] time = { 0.5, 0.6, 0.7 };
            uint[] id = { 0x123, 0x1ABCDE, 0x7FF };
            // The first service word reads back as bus 2 with DLC 3. The third carries 15 at the
            // same shift as that 3, yet it reads back with DLC 8.
            uint[] service = { (2u << 17) | (3u << 1), 0x40000000u | (1u << 17) | (8u << 1) | 1u, 15u << 1 };
            uint[] data1 = { 0x04030201, 0x44332211, 0 };
            uint[] data2 = { 0xFFFFFFFF, 0x88776655, 0 };
            byte* b = FarApart(id, service, data1, data2);
            fixed (double* t = time)
            {
                Assert.True(md.EnqueueCanMMFrames(3, t, (uint*)b, (uint*)(b + 64), (uint*)(b + Far), (uint*)(b + 128)));
            }
            NativeMemory.Free(b);

            // the monitoring buffer grows instead of overwriting
            Assert.True(md.MonitoringRingBuffer.Capacity > 2);
            Assert.Equal(3u, md.MonitoringRingBuffer.Count);

            ICanFrame std = md.GetCopyOfCanFrame(0);
            Assert.Equal(eBusFrameType.CAN_STD, std.FrameType);
            Assert.Equal(eDirection.RX, std.Direction);
            Assert.Equal(2u, std.BusID);
            Assert.Equal(3, std.DLC);
            // DATA1 0x04030201 is laid out low byte first, giving 1, 2, 3 within DLC 3; its top
            // byte 4 lies past the DLC.
            Assert.Equal(new byte[] { 1, 2, 3 }, std.Payload[0..3]);
            Assert.Equal(0.5, std.ApplicationTimestamp);

            // ReadCanFrame fills a frame the caller owns, here with payload room for 8 bytes. The
            // extended frame's eight bytes come from DATA1 and then DATA2, each low byte first.
            ICanFrame ext = new DSCCanFrame(8);
            Assert.True(md.ReadCanFrame(ext, 1));
            Assert.Equal(eBusFrameType.CAN_EXT, ext.FrameType);
            Assert.Equal(eDirection.TX, ext.Direction);
            Assert.Equal(0x1ABCDE, ext.FrameID);
            Assert.Equal(new byte[] { 0x11, 0x22, 0x33, 0x44, 0x55, 0x66, 0x77, 0x88 }, ext.Payload);

            Assert.Equal(8, md.GetCopyOfCanFrame(2).DLC);
            // Index 3 is one past the three stored frames, and the copy call returns null for it.
            Assert.Null(md.GetCopyOfCanFrame(3));
        }

        /// <summary>
        /// The LIN words use the same four-array layout. Flag bits above bit 16 of each id word
        /// show up as the checksum and error properties asserted below, and the third id word, the
        /// only one with bit 30 set, reads back as an event.
        /// </summary>
        [Fact]
        public unsafe void LinMMWordsBecomeDataAndEventFrames()
        {
            DSCBusMonitoringData md = new DSCBusMonitoringData(10, eBusType.LIN);
            double[] time = { 1.0, 2.0, 3.0, 4.0 };
            // checksum error and enhanced checksum; loopback with slave not responding, data lost and framing error; a sleep event; data again
            uint[] id = { 0x25u | (33u << 16), 0x3Fu | ((16u | 8u | 4u | 2u) << 16), (1u << 30) | (2u << 16) | (4u << 8), 0x10u };
            uint[] service = { (1u << 16) | (0xABu << 8) | 2u, (1u << 16) | 12u, 3u << 16, 1u };
            uint[] data1 = { 0xBBAA, 0x04030201, 0, 0x55 };
            uint[] data2 = { 0, 0x08070605, 0, 0 };
            byte* b = FarApart(id, service, data1, data2);
            fixed (double* t = time)
            {
                Assert.True(md.EnqueueLinMMFrames(4, t, (uint*)b, (uint*)(b + 64), (uint*)(b + Far), (uint*)(b + 128)));
            }
            NativeMemory.Free(b);

            ILinFrame data = md.GetCopyOfLinFrame(0);
            Assert.Equal(eBusFrameType.LIN_DATA, data.FrameType);
            Assert.Equal(0x25, data.FrameID);
            Assert.Equal(1u, data.BusID);
            // The checksum 0xAB comes from bits 8 to 15 of the first service word, and that word's
            // bits from 16 up give bus 1.
            Assert.Equal(0xAB, data.LINChecksum);
            Assert.False(data.LINChecksumValid);
            Assert.True(data.LINChecksumEnhanced);
            Assert.False(data.LINSlaveNotResponding);
            Assert.Equal(eDirection.RX, data.Direction);
            // DATA1 0xBBAA is stored low byte first, so the payload starts 0xAA, 0xBB.
            Assert.Equal(new byte[] { 0xAA, 0xBB }, data.Payload[0..2]);

            ILinFrame looped = md.GetCopyOfLinFrame(1);
            Assert.Equal(eDirection.TX, looped.Direction);
            // The second service word carries 12 in its low bits, but the frame comes back with
            // DLC 8, all that DATA1 and DATA2 hold together; payload[7] is the top byte of DATA2
            // 0x08070605.
            Assert.Equal(8, looped.DLC);
            Assert.True(looped.LINChecksumValid);
            Assert.True(looped.LINSlaveNotResponding && looped.LINDataLost && looped.LINFramingError);
            Assert.Equal(8, looped.Payload[7]);

            ILinFrame ev = new DSCLinFrame(8);
            Assert.True(md.ReadLinFrame(ev, 2));
            Assert.Equal(eBusFrameType.LIN_EVENT, ev.FrameType);
            Assert.Equal(eLinEventID.Sleep, ev.LINEventID);
            Assert.Equal(eLinEventSubID.NoBusActivity, ev.LINEventSubID);
            // The event frame reads back with FrameID 255 and DLC 0 rather than values from its
            // words; its bus 3 comes from the service word 3u << 16.
            Assert.Equal(255, ev.FrameID);
            Assert.Equal(3u, ev.BusID);
            Assert.Equal(0, ev.DLC);

            // the data frame after the event carries no event ids
            ILinFrame after = md.GetCopyOfLinFrame(3);
            Assert.Equal(eBusFrameType.LIN_DATA, after.FrameType);
            Assert.Equal(eLinEventID.None, after.LINEventID);
            Assert.Equal(eLinEventSubID.None, after.LINEventSubID);
        }

        /// <summary>
        /// FlexRay device frames get payload room for 254 bytes. Each of the three enqueues into a
        /// buffer sized for two succeeds, so this path grows the buffer.
        /// </summary>
        [Fact]
        public void DeviceFramesGrowTheBufferAndReadBack()
        {
            DSCBusMonitoringData md = new DSCBusMonitoringData(2, eBusType.FLX);
            for (int i = 0; i < 3; i++)
            {
                DSCFlxFrame f = new DSCFlxFrame(254);
                f.FrameID = i;
                f.DLC = 100;
                f.Payload[99] = (byte)i;
                Assert.True(md.EnqueueFlxDeviceFrame(f));
            }
            Assert.Equal(3u, md.MonitoringRingBuffer.Count);
            IFlxFrame read = new DSCFlxFrame(254);
            Assert.True(md.ReadFlxFrame(read, 2));
            Assert.Equal(2, read.Payload[99]);
            Assert.Equal(1, md.GetCopyOfFlxFrame(1).FrameID);
            List<int> ids = new List<int>();
            // Enumeration runs oldest first and yields the frame IDs in enqueue order.
            foreach (IBusFrame f in md)
            {
                ids.Add(f.FrameID);
            }
            Assert.Equal(new[] { 0, 1, 2 }, ids);

            // a plain enqueue does not grow a full buffer
            DSCBusMonitoringData small = new DSCBusMonitoringData(1, eBusType.CAN);
            Assert.True(small.EnqueueCanFrame(new DSCCanFrame(8)));
            // The second enqueue into the one-slot buffer returns false, and Clear empties the
            // buffer afterwards.
            Assert.False(small.EnqueueCanFrame(new DSCCanFrame(8)));
            small.Clear();
            Assert.Equal(0u, small.MonitoringRingBuffer.Count);
        }

        /// <summary>
        /// Builds one transport packet: two leading bytes, then four copies of a 26-byte record
        /// with the last two bytes cut off, 2 + 4 × 26 − 2 = 104 bytes in all.
        /// </summary>
        private static List<byte> SelfTestPacket()
        {
            List<byte> frame = new List<byte> { 4, 4, 253, 184, 30, 133, 235, 81, 56, 38, 64, 106, 1, 133, 27, 252, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 };
            List<byte> bytes = new List<byte> { 18, 51 };
            for (int i = 0; i < 4; i++)
            {
                bytes.AddRange(frame);
            }
            bytes.RemoveRange(bytes.Count - 2, 2);
            return bytes;
        }

        /// <summary>
        /// After the static SelfTest, the packet yields three whole records as frames, and the 24
        /// bytes of the cut fourth record (26 − 2) wait in the buffer as ByteCount.
        /// </summary>
        [Fact]
        public void FlexRayTpPacketsReassembleIntoFrames()
        {
            FlxTpBuffer.SelfTest();

            FlxTpBuffer tp = new FlxTpBuffer();
            Assert.True(tp.EnqueueTPRawFrame(0.0, SelfTestPacket()));
            Assert.False(tp.IsComplete);
            List<IFlxFrame> first = tp.TPFrames[0].FlxFrames;
            Assert.Equal(3, first.Count);
            Assert.Equal(24, tp.ByteCount);
            IFlxFrame f = first[0];
            Assert.Equal(eBusFrameType.FLX_DATA, f.FrameType);
            Assert.Equal(4u, f.BusID);
            Assert.False(f.IsChannelA);
            Assert.Equal(eDirection.RX, f.Direction);
            Assert.Equal(11.11, f.ApplicationTimestamp);
            Assert.Equal(11, f.FrameID);
            Assert.Equal(63, f.CycleCount);
            Assert.Equal(55, f.HeaderCRC);
            Assert.True(f.IsSyncFrame && f.IsPayloadPreambleSet);
            Assert.False(f.IsNullFrame || f.IsStartupFrame);
            Assert.True(f.IsMessageStatusSupported);
            Assert.Equal(eMessageStatus.None, f.MessageStatus);
            Assert.Equal(10, f.DLC);
            Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 }, f.Payload);
            Assert.Equal(0.0, tp.TPFrames[0].HWTime);

            // The follow-up packet ends in 9 and 10, the two bytes the held record lacks. The
            // record becomes the single frame of the second entry, payload[9] is 10, and ByteCount
            // drops to 0.
            Assert.True(tp.EnqueueTPRawFrame(0.1, new List<byte> { 34, 1, 9, 10 }));
            Assert.True(tp.IsComplete);
            Assert.Single(tp.TPFrames[1].FlxFrames);
            Assert.Equal(10, tp.TPFrames[1].FlxFrames[0].Payload[9]);
            Assert.Equal(0, tp.ByteCount);
        }

        /// <summary>
        /// After the same first packet, three variants of the accepted follow-up {0x22, 1, 9, 10}
        /// are refused: two change its first byte and one its second. WritePos is 102 afterwards.
        /// </summary>
        [Fact]
        public void FlexRayTpRefusesForeignOrBrokenPackets()
        {
            FlxTpBuffer tp = new FlxTpBuffer();
            Assert.True(tp.EnqueueTPRawFrame(0.0, SelfTestPacket()));
            Assert.False(tp.EnqueueTPRawFrame(0.1, new List<byte> { 0x23, 1, 9, 10 }));
            Assert.False(tp.EnqueueTPRawFrame(0.1, new List<byte> { 0x12, 1, 9, 10 }));
            Assert.False(tp.EnqueueTPRawFrame(0.1, new List<byte> { 0x22, 2, 9, 10 }));
            Assert.Equal(102, tp.WritePos);
        }
    }
}
