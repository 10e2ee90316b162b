/*
 * A CAN adapter: online state, hardware details, traffic counters, receive and send, timed replay
 * from a ring buffer, and monitoring into one.
 */
namespace CmnDSValueAccessCore
{
	public interface IDCIAdapterBusNav
	{
		bool isOnline();

		void goOffline();

		uint getUsedHwSerialNumber();

		uint getUsedBaudrate();

		uint getUsedControllerIndex();

		string getUsedAdapterTypeName();

		bool flushReceiveQueue();

		long getTargetTimeTicks();

		double getTargetTime();

		uint NumTxErrors();

		uint NumRxErrors();

		uint NumTx();

		uint NumRx();

		uint NumRxErrorFrames();

		ICanFrame[] canRx(ref uint numFrames);

		bool canTx(ICanFrame mc);

		bool startReplay(int numPasses, double duration, IBusFrameRingBuffer rb, int timerResolutionMS);

		/// <summary>
		/// This overload also takes an IBusNavNotification client that receives the replay-finished
		/// and error callbacks.
		/// </summary>
		bool startReplay(int numPasses, double duration, IBusFrameRingBuffer rb, int timerResolutionMS, IBusNavNotification client);

		bool stopReplay();

		int replayPass();

		double replayActiveTime();

		bool replayConditionsValid();

		bool startMonitoring(IBusFrameRingBuffer rb, int timerResolutionMS);

		bool stopMonitoring();

		int supportedMinTimerResolutionMS();
	}
}
