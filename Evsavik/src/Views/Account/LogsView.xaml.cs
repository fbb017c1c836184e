/*
 * Page that lists the logged API requests in the local database whose ResponseTime is empty,
 * showing each request URL with its stored log text. The constructor starts the load without
 * awaiting it, so the list fills in once the query finishes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evsavik.Dal;
using Evsavik.Dal.Entities;
using Evsavik.Helpers;
using Xamarin.Forms;

namespace Evsavik.Views.Account
{
    public partial class LogsView : ContentPage
    {
        public LogsView()
        {
            try
            {
                InitializeComponent();
                LoadErrosLogsTiUi();
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
            }
        }

        /// <summary>
        /// Declared async void so the constructor can start it; its own try/catch logs failures,
        /// since an async void method gives the constructor nothing to catch.
        /// </summary>
        private async void LoadErrosLogsTiUi()
        {
            try
            {
                var logs = await LocalDatabaseService.Instance.ApiResponseLogsTable.Where(x =>
                    x.ResponseTime == null).ToListAsync();

                var logsLst = new List<LogModel>();
                if (logs.Count > 0)
                {
                    foreach (var apiResponseTimeEntitiy in logs)
                    {
                        var log = new LogModel
                        {
                            LogMessage = apiResponseTimeEntitiy.RequestUrl,
                            LogException = apiResponseTimeEntitiy.LogString
                        };
                        logsLst.Add(log);
                    }
                }

                LogsListView.ItemsSource = logsLst;
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
            }
        }
    }
    /// <summary>
    /// Row shape bound to LogsListView: LogMessage carries the request URL and LogException carries
    /// the stored log string.
    /// </summary>
    public class LogModel
    {
        public string LogMessage { get; set; }
        public string LogException { get; set; }
    }
}
