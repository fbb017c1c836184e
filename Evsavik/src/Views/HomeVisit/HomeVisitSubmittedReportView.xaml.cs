using Evsavik.Controls;
using Evsavik.Dtos.HomeVisit;
using Evsavik.Helpers;
using Evsavik.Models.HomeVisit;
using Evsavik.Services;
using Evsavik.ViewModel.HomeVisit;
using System;
using System.CodeDom.Compiler;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Views.HomeVisit
{
    /// <summary>
    /// HomeVisitSubmittedReport
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomeVisitSubmittedReportView : ContentPage
    {
        public HomeVisitSubmittedReportView(ReportInfoModel reportInfo)
        {
            LoggingManager.Enter("HomeVisitSubmittedReportView-Constructor", "HomeVisitSubmittedReportView");
            InitializeComponent();
            BindingContext = new HomeVisitReportSubmittedViewModel(reportInfo, Navigation);
            PdfReports.ItemSelected += (sender, e) => ((Xamarin.Forms.ListView)sender).SelectedItem = null;
            LoggingManager.Exit("HomeVisitSubmittedReportView-Constructor", "HomeVisitSubmittedReportView");
        }

       
        private async void Preview_Clicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("Preview_Clicked", "HomeVisitSubmittedReportView");

                if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                {
                    var selectedModel = (sender as Image).BindingContext as PdfReportListDto;

                    if (selectedModel != null)
                    {
                        selectedModel.IsInitialReport = true;
                        await Helper.NavigateToAsync(new ReportPdfViewer(selectedModel?.Id ?? 0, selectedModel?.SMRId ?? 0), Navigation);

                        var listSource = PdfReports.ItemsSource.Cast<PdfReportListDto>().ToList();

                        foreach (var item in listSource)
                        {
                            if (selectedModel.Id != item.Id)
                            {
                                item.IsInitialReport = false;
                            }
                        }
                    }
                }
                else
                {
                    await Helper.InformUser("Please connect to internet to preview");
                }
            

                LoggingManager.Exit("Preview_Clicked", "HomeVisitSubmittedReportView");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        private async void Send_Clicked(object sender, EventArgs e)
        {

            try
            {
                LoggingManager.Enter("Send_Clicked", "HomeVisitSubmittedReportView");
                if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                {
                    var selectedModel = (sender as Image).BindingContext as PdfReportListDto;

                    if (selectedModel != null)
                    {
                        var answer = await Helper.AskUserYesOrNo("Do you want to send out email for this audit?", "Do you want to email this report?");
                        if (answer)
                        {
                            await HomeVisitService.Instance.GeneratePdf("api/ManagerHomeVisitReport/SendEmail?homeID={0}&reportId={1}", selectedModel?.SMRId ?? 0, selectedModel?.Id ?? 0);

                            await Helper.InformUser("Email successfully sent!");
                        }
                        else
                        {
                            await Helper.InformUser("You have canceled sending email! You can always re-send this email by accessing this audit from home dashboard.");
                        }
                    }
                }
                else
                {
                    await Helper.InformUser("Please connect to internet to send a mail");
                }
                LoggingManager.Exit("Send_Clicked", "HomeVisitSubmittedReportView");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

    }
}
