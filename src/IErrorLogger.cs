/*
 * Logs errors by component, text and numeric code; also has Startup and Shutdown.
 */
namespace CmnDSValueAccessCore
{
	public interface IErrorLogger
	{
		void Startup();

		void Shutdown();

		void LogError(string component, string errorText, long componentInternalErrorCode);
	}
}
