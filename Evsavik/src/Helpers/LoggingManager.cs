using System;
using System.Runtime.CompilerServices;
using Evsavik.Dal;
using Evsavik.Dal.Entities;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;

namespace Evsavik.Helpers
{
    public static class LoggingManager
    {
        public static void Debug(string message)
        {
#if DEBUG
            Info("Debug: " + message);
#endif
        }

        public static void Enter([CallerMemberName] string methodName = null, string pageName = null)
        {
#if DEBUG
            Info("Enter method: " + methodName + (pageName != null ? " in file " + pageName : string.Empty));
#endif
        }

        public static void Error(string message)
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent(DateTime.Now.ToLocalTime().ToString() + " Exception" + message + " in " + Application.Current.MainPage?.Title + " by " + ApplicationContext.CurrentLoggedUserName);

#if DEBUG
            Info("Error: " + message);
#endif
        }

        public static async void Error(Exception exception)
        {
            if (exception != null)
            {
                LogErrorToLocalDatabase(exception);
                var properties = new System.Collections.Generic.Dictionary<string, string>
                {
                    { "Screen Name", Application.Current?.MainPage?.Title },
                    { "Stack trace", exception.StackTrace},
                };
                Crashes.TrackError(exception, properties);
                Error(exception.InnerException);
            }

        }

        public static void Exit([CallerMemberName] string methodName = null, string pageName = null)
        {
#if DEBUG
            Info("Exit method: " + methodName + (pageName != null ? " in file " + pageName : string.Empty));
#endif
        }

        public static async void LogErrorToLocalDatabase(Exception exception)
        {
            try
            {
                ApiResponseTimeEntitiy responseTimeEntitiy = new ApiResponseTimeEntitiy()
                {
                    Id = Guid.NewGuid(),
                    RequestUrl = exception.Message,
                    RequestTime = DateTime.Now.ToString(),
                    LogString = DateTime.Now.ToLocalTime().ToString() + " Error: " + exception?.ToString()
                };

                await LocalDatabaseService.Instance.InsertAsync(responseTimeEntitiy);
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
            }
        }

        public static void Info(string message)
        {
#if DEBUG
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent(message);
#endif
        }

        public static void Information(string message)
        {
            Info(message);
        }

        public static async void LogApiResponseTimeInLocal(string requestUrl, string requestTime, string responseTime, string totalCallTime)
        {
        }
    }
}
