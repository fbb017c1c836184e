using System;

namespace Evsavik.Helpers
{
    public static class ExceptionExtensions
    {
        /// <summary>
        /// Writes the exception to the log, as LoggingManager.Error does.
        /// </summary>
        public static void Error(this Exception exception)
        {
            LoggingManager.Error(exception);
        }
    }
}
