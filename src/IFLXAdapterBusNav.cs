/*
 * The Flx counterpart of the CAN adapter: receive only, with the serial number as a string, and
 * reading and starting the controller with an IFlxControllerConfig.
 */
namespace CmnDSValueAccessCore
{
	public interface IFLXAdapterBusNav
	{
		bool isOnline();

		void goOffline();

		string getUsedHwSerialNumber();

		uint getUsedControllerIndex();

		string getUsedAdapterTypeName();

		long getTargetTimeTicks();

		double getTargetTime();

		uint NumRxErrors();

		uint NumRx();

		IFlxFrame[] flxRx(ref uint numFrames);

		bool getConfiguration(IFlxControllerConfig config);

		bool startController(IFlxControllerConfig config);

		bool startMonitoring(IBusFrameRingBuffer rb, int timerResolutionMS);

		bool stopMonitoring();

		int supportedMinTimerResolutionMS();
	}
}
