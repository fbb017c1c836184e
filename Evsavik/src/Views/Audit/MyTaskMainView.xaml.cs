/*
 * Builds a two-tab page for questions and actions, backed by a single MyTasksViewModel that is
 * stored in ApplicationContext and also used as this page's binding context. When the page
 * appears, it waits one second and then has that shared view model load its filters.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Forms;
using Evsavik.Helpers;
using Evsavik.Services;
using Evsavik.ViewModel.Audit;
using Evsavik.ViewModel;

namespace Evsavik.Views.Audit
{
    public partial class MyTaskMainView : TabbedPage
    {

        public MyTaskMainView()
        {
            try
            {
                LoggingManager.Enter(nameof(MyTaskMainView) + "-Constructor", null);

                InitializeComponent();
                NavigationPage.SetBackButtonTitle(this, "Back");
                // Each construction replaces the shared instance, and OnAppearing reads it from
                // ApplicationContext.
                ApplicationContext.MyTasksViewModel = new MyTasksViewModel(this.Navigation);
                BindingContext = ApplicationContext.MyTasksViewModel;

                MyTasksQuestionsView MyTasksQuestionsView = new MyTasksQuestionsView();
                MyTasksActionsView MyTasksActionsView = new MyTasksActionsView();

                // Only iOS gets tab icons and custom bar colours; other platforms keep the
                // defaults.
                if (Xamarin.Forms.Device.RuntimePlatform == Device.iOS)
                {
                    MyTasksQuestionsView.Icon = "question.png";
                    MyTasksActionsView.Icon = "action.png";

                    BarBackgroundColor = Color.FromHex("#273143");
                    BarTextColor = Color.White;
                }

                // Tabs show in the order they are added, so questions come first.
                Children.Add(MyTasksQuestionsView);
                Children.Add(MyTasksActionsView);

                LoggingManager.Exit(nameof(MyTaskMainView) + "-Constructor", null);

            }
            catch(Exception ex)
            {
                // The error is logged and swallowed, which can leave the page partly built.
                LoggingManager.Error(ex);
            }
        }


      

        protected async override void OnAppearing()
        {
            try
            {

                await Task.Delay(1000);
                // If this throws, base.OnAppearing is skipped and the error is only logged.
                ApplicationContext.MyTasksViewModel.LoadFiltersFromData();
                base.OnAppearing();

              
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
     
    }
}
