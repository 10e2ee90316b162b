/*
 * A frame store with capacity: enqueue, dequeue and indexed reads or copies, pass and block
 * filters, resizing through Setup and Grow, and enumeration.
 */
using System.Collections;
namespace CmnDSValueAccessCore
{
	public interface IBusFrameRingBuffer : IEnumerable
	{
		/// <summary>
		/// Both filter kinds take a direction and lower and upper bounds for bus ID and frame ID,
		/// the same fields IBusFrameFilter holds.
		/// </summary>
		bool addBlockFilter(eDirection direction, uint busIDLower, uint busIDUpper, int frameIDLower, int frameIDUpper);

		bool addPassFilter(eDirection direction, uint busIDLower, uint busIDUpper, int frameIDLower, int frameIDUpper);

		void Clear();

		void ClearFilters();

		bool DequeueBusFrame(IBusFrame aBusFrame);

		bool ReadBusFrame(IBusFrame aFrame, uint index);

		IBusFrame GetCopyOfBusFrame(uint index);

		bool EnqueueBusFrame(IBusFrame aFrame);

		double TimeStampRange { get; }

		double EnqueueTimeStamp { get; }

		double DequeueTimeStamp { get; }

		void ResetReadPos();

		void Setup(int newCapacity, bool keepFilters);

		void Grow(int additionalCapacity);

		bool AllowOverwrite { get; set; }

		bool CalcDeltaTime { get; set; }

		eBusType BusType { get; }

		uint Capacity { get; }

		uint Count { get; }

		bool NextEnqueueOverwrites { get; }

		IEnumerator GetEnumerator();
	}
}
