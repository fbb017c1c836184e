/*
 * Backs a Xamarin.Forms audit summary view whose bindings all resolve against the single
 * GenericAuditViewModel held in ApplicationContext, so edits here land on the same object the
 * handlers use. Focus handlers on the auditor and outcome inputs call the view model's update and
 * save methods, setting BusyCounter to 1 before the await and back to 0 afterwards or on failure.
 * The risk Yes and No buttons show or hide the risk details panel and recolour themselves, Cancel
 * hides the panel and blanks the risk fields, and Save hides it only when the view model returns
 * 1. Every handler catches and logs its own exceptions.
 */
using System;
using Evsavik.Helpers;
using Evsavik.Models;
using Evsavik.ViewModel.GenericAudits;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Views.GenericAudits
{
    public partial class AuditSummaryView : ContentView
    {
        private string RiskHazardPickerSelectedItem;
        private string _currentpage = "AuditSummaryView";
        GenericAuditViewModel _genericAuditViewModel;
        private INavigation _navigation;
        public AuditSummaryView(AuditInstanceModel auditInstance, INavigation navigation)
        {
            try
            {
                InitializeComponent();
                // The binding context is the shared view model, which is why the handlers below
                // can go through ApplicationContext directly and still act on what the XAML shows.
                _genericAuditViewModel = ApplicationContext.GenericAuditViewModelViewModel;
                this.BindingContext = _genericAuditViewModel;
                _navigation = navigation;
                // Both risk buttons start grey, so neither answer appears chosen until one is
                // clicked.
                RiskYesBtn.BackgroundColor = Color.FromHex("#D3D3D3");
                RiskNoBtn.BackgroundColor = Color.FromHex("#D3D3D3");
            }

            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// This is async void because it is an event handler, so exceptions must be caught here
        /// because no caller can observe them.
        /// </summary>
        private async void OnAuditorSelected(object sender, FocusEventArgs e)
        {
            try
            {
                LoggingManager.Enter("OnAuditorSelected", _currentpage);
                ApplicationContext.GenericAuditViewModelViewModel.BusyCounter = 1;
                await ApplicationContext.GenericAuditViewModelViewModel.UpdateAuditor();
                ApplicationContext.GenericAuditViewModelViewModel.BusyCounter = 0;
                LoggingManager.Exit("OnAuditorSelected", _currentpage);
            }
            catch (Exception ex)
            {
                // BusyCounter is reset here as well, so a failed update does not leave it at 1.
                ApplicationContext.GenericAuditViewModelViewModel.BusyCounter = 0;
                LoggingManager.Error(ex);
            }
        }
        private async void OnOutComeSelected(object sender, FocusEventArgs e)
        {
            try
            {
                LoggingManager.Enter("OnOutComeSelected", _currentpage);
                ApplicationContext.GenericAuditViewModelViewModel.BusyCounter = 1;
                await ApplicationContext.GenericAuditViewModelViewModel.SaveOutcome();
                ApplicationContext.GenericAuditViewModelViewModel.BusyCounter = 0;
                LoggingManager.Exit("OnOutComeSelected", _currentpage);
            }
            catch (Exception ex)
            {
                ApplicationContext.GenericAuditViewModelViewModel.BusyCounter = 0;
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// No hides the details panel, turns No green and greys Yes, which is the reverse of
        /// YesAnserClicked's red Yes and grey No.
        /// </summary>
        void NoAnswerClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("NoAnswerClicked", _currentpage);
                RiskDetailsStack.IsVisible = false;
                RiskYesBtn.BackgroundColor = Color.FromHex("#D3D3D3");
                RiskNoBtn.BackgroundColor = Color.FromHex("#82c686");
                LoggingManager.Exit("NoAnswerClicked", _currentpage);
            }catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        void YesAnserClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("YesAnserClicked", _currentpage);
                RiskDetailsStack.IsVisible = true;
                RiskYesBtn.BackgroundColor = Color.FromHex("#ee3d3d");
                RiskNoBtn.BackgroundColor = Color.FromHex("#D3D3D3");
                LoggingManager.Exit("YesAnserClicked", _currentpage);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Hides the panel and blanks all six risk fields in the view model, but leaves the Yes and
        /// No button colours as they were.
        /// </summary>
        public void CancelRiskClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("CancelRiskClicked", _currentpage);
                RiskDetailsStack.IsVisible = false;
                ApplicationContext.GenericAuditViewModelViewModel.Category = string.Empty;
                ApplicationContext.GenericAuditViewModelViewModel.Likelihood = string.Empty;
                ApplicationContext.GenericAuditViewModelViewModel.LevelOfHazard = string.Empty;
                ApplicationContext.GenericAuditViewModelViewModel.Title = string.Empty;
                ApplicationContext.GenericAuditViewModelViewModel.RiskComment = string.Empty;
                ApplicationContext.GenericAuditViewModelViewModel.Selectedimpacts = string.Empty;
                LoggingManager.Exit("CancelRiskClicked", _currentpage);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }

        }


        private async void SaveButton_Clicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("SaveButton_Clicked", _currentpage);
                var result = await ApplicationContext.GenericAuditViewModelViewModel.SaveRiskCommandhandler();
                // A result of 1 hides the panel; any other value keeps it visible, with the
                // entered fields untouched.
                RiskDetailsStack.IsVisible = result == 1 ? false:true;
                LoggingManager.Exit("SaveButton_Clicked", _currentpage);
            }catch (Exception ex)
            {
                // BusyCounter is reset on failure even though this handler never sets it itself.
                ApplicationContext.GenericAuditViewModelViewModel.BusyCounter = 0;
                LoggingManager.Error(ex);
            }

        }

        /// <summary>
        /// The new switch value carried in e is not passed on, because the view model handler is
        /// called with no arguments.
        /// </summary>
        private void Switch_OnToggled(object sender, ToggledEventArgs e)
        {
            try
            {
                ApplicationContext.GenericAuditViewModelViewModel.IsOnlyActionsRadioCommandHandler();
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
    }
}
