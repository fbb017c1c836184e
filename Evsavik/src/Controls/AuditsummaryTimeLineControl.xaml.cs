/*
 * A semi-transparent timeline overlay that forwards each tapped filter entry to the shared audit
 * view model.
 */
using System;
using Evsavik.Helpers;
using Evsavik.Models.Audit;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AuditsummaryTimeLineControl : ContentView
    {
        public AuditsummaryTimeLineControl()
        {
            InitializeComponent();
            // Black at 40% opacity, so content behind the control stays visible.
            BackgroundColor = new Color(0, 0, 0, 0.4);
            // Ten units taller than the screen height stored in the application context.
            HeightRequest = ApplicationContext.ScreenHeight + 10;
        }

        private void ToolbarItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
        }

        void OnKloeSelected(object sender, EventArgs e)
        {
            // The sender must be a StackLayout; a binding context of another type becomes null and
            // is still forwarded.
            var kloe = ((StackLayout)sender).BindingContext as TimeLineFilterModel;
            ApplicationContext.GenericAuditViewModelViewModel.OnKloeSelected(kloe);
        }
    }
}
