/*
 * A monitoring store that takes CAN, LIN and Flx frames one at a time, or CAN and LIN frames in
 * batches, reads or copies them back by index, and exposes a ring buffer.
 */
using System.Collections;
namespace CmnDSValueAccessCore
{
	public interface IBusMonitoringData : IEnumerable
	{
		void Clear();

		/// <summary>
		/// The batch methods are unsafe, so callers pass raw pointers to an application time buffer
		/// and four uint buffers, along with u32NumTimeSteps, from an unsafe context.
		/// </summary>
		unsafe bool EnqueueCanMMFrames(uint u32NumTimeSteps, double* pdAppTimeBuffer, uint* pcIDBuffer, uint* pcSERVICEBuffer, uint* pcDATA1Buffer, uint* pcDATA2Buffer);

		unsafe bool EnqueueLinMMFrames(uint u32NumTimeSteps, double* pdAppTimeBuffer, uint* pcIDBuffer, uint* pcSERVICEBuffer, uint* pcDATA1Buffer, uint* pcDATA2Buffer);

		bool EnqueueCanDeviceFrame(ICanFrame aFrame);

		bool EnqueueLinDeviceFrame(ILinFrame aFrame);

		bool EnqueueFlxDeviceFrame(IFlxFrame aFrame);

		bool EnqueueCanFrame(ICanFrame aFrame);

		bool EnqueueLinFrame(ILinFrame aFrame);

		bool EnqueueFlxFrame(IFlxFrame aFrame);

		bool ReadCanFrame(ICanFrame aFrame, uint index);

		bool ReadLinFrame(ILinFrame aFrame, uint index);

		bool ReadFlxFrame(IFlxFrame aFrame, uint index);

		ICanFrame GetCopyOfCanFrame(uint index);

		ILinFrame GetCopyOfLinFrame(uint index);

		IFlxFrame GetCopyOfFlxFrame(uint index);

		IBusFrameRingBuffer MonitoringRingBuffer { get; }

		double TAppMinusTHWSample { get; set; }

		double TApp0 { get; set; }

		IEnumerator GetEnumerator();
	}
}
