/*
 * Callbacks for replay completion and internal errors, passed to startReplay.
 */
namespace CmnDSValueAccessCore
{
	public interface IBusNavNotification
	{
		void InternalErrorOccured();

		void ReplayFinished();
	}
}
