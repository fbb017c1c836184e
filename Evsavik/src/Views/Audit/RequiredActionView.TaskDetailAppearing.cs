/*
 * Each time the required-action page appears, it refreshes itself from the shared
 * ApplicationContext.CurrentTaskDetailPage. Popover info is copied across, and the risk matrix is
 * shown only when likelihood levels exist. The due date is seeded from the task detail page unless
 * that page's HasDetail flag was set.
 */
using Evsavik.Controls.DatePickers;
using Evsavik.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Views.Audit
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RequiredActionView : ContentPage
    {
        public RequiredActionView()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (ApplicationContext.CurrentTaskDetailPage != null)
            {
                if (KloePopOverControl != null)
                {
                    KloePopOverControl.KloeInfo = ApplicationContext.CurrentTaskDetailPage.KloeInfo;
                    KloePopOverControl.KloeInformationUrlString = ApplicationContext.CurrentTaskDetailPage.KloeInformationUrlString;
                }

                if (RiskMatrixStack != null)
                {
                    // When trust risk levels are disabled, RiskMatrixStack.IsVisible is left as it
                    // was, whatever the likelihood drop-down model holds.
                    if (ApplicationContext.IsTrustRiskLevelsEnabled)
                    {
                        if (ApplicationContext.CurrentTaskDetailPage.RiskLikelihoodLevelDropDownModel != null && ApplicationContext.CurrentTaskDetailPage.RiskLikelihoodLevelDropDownModel.Count > 0)
                        {
                            RiskMatrixStack.IsVisible = true;
                        }
                        else RiskMatrixStack.IsVisible = false;
                    }
                }
            }

            if (ApplicationContext.CurrentTaskDetailPage != null)
            {
                // With HasDetail false, the due-date binding is replaced by one on the empty path,
                // and the value is then set directly from CurrentTaskDetailPage.DueDate.
                if (ApplicationContext.CurrentTaskDetailPage.HasDetail == false)
                {
                    DueDate.SetBinding(MinimumDatePickerControl.SelectedDateProperty, "");
                    DueDate.SetValue(MinimumDatePickerControl.SelectedDateProperty, ApplicationContext.CurrentTaskDetailPage.DueDate);
                }

                // HasDetail is cleared on every appearance, so a true value skips the due-date
                // reset only once.
                ApplicationContext.CurrentTaskDetailPage.HasDetail = false;
            }
        }
    }
}
