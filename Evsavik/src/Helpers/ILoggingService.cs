/*
 * Logging contract with debug, info and error levels; errors accept either text or an exception.
 */
namespace Evsavik.Helpers
{
    using System;

    public interface ILoggingService
    {
        void Debug(string message);

        void Error(string message);

        void Error(Exception exception);

        void Info(string message);
    }
}
