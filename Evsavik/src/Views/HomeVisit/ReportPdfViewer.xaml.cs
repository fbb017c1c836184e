using Evsavik.Dal;
using Evsavik.Helpers;
using System;
using System.CodeDom.Compiler;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Views.HomeVisit
{
    /// <summary>
    /// Web view to serve the pdf for initial and submitted pdf view
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportPdfViewer : ContentPage
    {
        private readonly int _reportId;

        public ReportPdfViewer(int homeId, int reportId)
        {
            LoggingManager.Enter("ReportPdfViewer-Constructor", "ReportPdfViewer");

            InitializeComponent();
            this._reportId = reportId;

            LoggingManager.Exit("ReportPdfViewer-Constructor", "ReportPdfViewer");
        }


        protected async override void OnAppearing()
        {
            LoggingManager.Enter("OnAppearing", "ReportPdfViewer");
            base.OnAppearing();
            SetBusyIndicator(true);

            await FileManager.DownloadDocumentsAsync(this._reportId);
            webView.Uri = FileManager.GetFilePathFromRoot(this._reportId.ToString() + ".pdf");

            SetBusyIndicator(false);
            LoggingManager.Exit("OnAppearing", "ReportPdfViewer");
        }

        /// <summary>
        /// Set the busy indicator to display downloading message
        /// </summary>
        /// <param name="isBusyIndicatorIsVisible"></param>
        private void SetBusyIndicator(bool isBusyIndicatorIsVisible)
        {
            activity.IsRunning = activity.IsVisible = isBusyIndicatorIsVisible;
        }

        private async void CancelBtnClicked(object sender, EventArgs e)
        {
            LoggingManager.Enter("CancelBtnClicked", "ReportPdfViewer");
            await Navigation.PopAsync(true);
            LoggingManager.Exit("CancelBtnClicked", "ReportPdfViewer");
        }


        private void Handle_Navigating(object sender, WebNavigatingEventArgs e)
        {
            try
            {
                LoggingManager.Enter("Handle_Navigating", "ReportPdfViewer");
               
                activity.IsVisible = true;
                activity.IsRunning = true;

                LoggingManager.Exit("Handle_Navigating", "ReportPdfViewer");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        private void Handle_Navigated(object sender, WebNavigatedEventArgs e)
        {
            try
            {
                LoggingManager.Enter("Handle_Navigated", "ReportPdfViewer");
                
                activity.IsVisible = false;
                activity.IsRunning = false;

                LoggingManager.Exit("Handle_Navigated", "ReportPdfViewer");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
    }
}
