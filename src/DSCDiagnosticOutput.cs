/*
 * Writes a time-stamped line to the debug output and, for non-negative codes, also sends it to an
 * error logger registered process-wide through SetErrorLogger.
 */
namespace CmnDSValueAccessCore
{
    using System;
    using System.Diagnostics;

    public class DiagnosticOutput
    {
        private static IErrorLogger _errorLogger;

        public static void DiagnosticMessage(string componentName, string text, long internalErrorCode)
        {
            // A negative code skips both the logger and the "#errno" suffix. Until a logger is
            // set, or after setting null, messages go only to Debug output.
            if ((null != _errorLogger) && (internalErrorCode >= 0L))
            {
                _errorLogger.LogError(componentName, text, internalErrorCode);
            }

            string str = string.Format("[DSVA] {0} {1}", DateTime.Now.ToString("HH:mm:ss:fff"), text);
            if (internalErrorCode >= 0L)
            {
                str = str + " #errno=" + internalErrorCode;
            }
            Debug.WriteLine(str);
        }

        public static void SetErrorLogger(IErrorLogger errorLogger)
        {
            _errorLogger = errorLogger;
        }
    }
}
