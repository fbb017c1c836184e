/*
 * Shows a tabbed page with two child pages: the generic audits dashboard first and the action
 * folders second. Both share one AuditsAndActionsViewModel as the page's binding context. The
 * shared ApplicationContext.IsFromGenericDashBoard flag records which tab is selected. The view
 * model's data is reloaded on every tab change and every time the page appears.
 */
using Evsavik.Helpers;
using Evsavik.ViewModel.GenericAudits;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Views.GenericAudits
{
    [XamlCompilation(XamlCompilationOptions.Skip)]
    public partial class MyTasksView : TabbedPage
    {
        /// <summary>
        /// Assigned once in the constructor. It stays null if the constructor throws before that
        /// assignment, which is why OnAppearing checks for null.
        /// </summary>
        private AuditsAndActionsViewModel _auditsAndActionsViewModel;

        public MyTasksView()
        {
            try
            {
                LoggingManager.Enter("MyTaskMainView-Constructor");
                InitializeComponent();
                NavigationPage.SetBackButtonTitle(this, "Back");
                Title = ApplicationContext.CurrentHomeName;
                _auditsAndActionsViewModel = new AuditsAndActionsViewModel(Navigation);
                BindingContext = _auditsAndActionsViewModel;
                var AuditQuestions = new GenericAuditsDashboard.GenericAuditsDashboardView();
                // Set to true because the dashboard, added as the first tab, is the one selected
                // when the page opens.
                ApplicationContext.IsFromGenericDashBoard = true;
                var ActionPlans = new ActionFoldersView();

                // Tab icons are set only on iOS.
                if (Device.RuntimePlatform == "iOS")
                {
                    AuditQuestions.Icon = "question.png";
                    ActionPlans.Icon = "action.png";
                }
                SetValue(BarBackgroundColorProperty, Color.FromHex("#0b1d35"));
                SetValue(BarTextColorProperty, Color.White);
                Children.Add(AuditQuestions);
                Children.Add(ActionPlans);

                this.CurrentPageChanged += OnCurrentTabChanged;
                LoggingManager.Exit("MyTaskMainView-Constructor");
            }

            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, so a failure here can leave the page only
                // partly built.
                LoggingManager.Error(ex);
            }
        }

        private void OnCurrentTabChanged(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("OnCurrentTabChanged");
                // Index 0 is the dashboard tab and any other index is the action folders tab. The
                // flag is set before InitializeData in both branches, so the reload sees the new
                // value.
                if (this.Children.IndexOf(this.CurrentPage) == 0)
                {
                    ApplicationContext.IsFromGenericDashBoard = true;
                    _auditsAndActionsViewModel.InitializeData();
                }
                else
                {
                    ApplicationContext.IsFromGenericDashBoard = false;
                    _auditsAndActionsViewModel.InitializeData();
                }
                LoggingManager.Exit("OnCurrentTabChanged");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        protected override async void OnAppearing()
        {
            try
            {
                base.OnAppearing();

                // Guards the case where the constructor failed before creating the view model.
                if (this._auditsAndActionsViewModel != null)
                    await this._auditsAndActionsViewModel.InitializeData();
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
    }
}
