/*
 * Code-behind for a summary panel whose handlers pass user actions to the shared
 * QuestionDetailWithSectionsViewModel, reached through ApplicationContext, and show or hide
 * RiskDetailsStack. The two focus handlers and the save handler set BusyCounter to 1 around an
 * awaited view-model call and set it back to 0 on both success and failure. The Yes and No
 * handlers change only section visibility and button colours. Cancel hides the section and blanks
 * the view model's risk fields. Each handler logs Enter and Exit through LoggingManager and
 * catches and logs its own exceptions.
 */
using Evsavik.Helpers;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace Evsavik.Controls
{
    public partial class SummaryControlView : StackLayout
    {
        string RiskHazardPickerSelectedItem;
        /// <summary>
        /// Tag passed to every LoggingManager Enter and Exit call so log entries name this control.
        /// </summary>
        string _currentpage = "SummaryControlView"; 
        public SummaryControlView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The try/catch matters here because an exception escaping an async void handler reaches
        /// no caller. BusyCounter is assigned 1 and then 0, not incremented and decremented.
        /// </summary>
        private async void OnAuditorSelected(object sender, FocusEventArgs e)
        {
            try
            {
                LoggingManager.Enter("OnAuditorSelected", _currentpage);
                ApplicationContext.QuestionDetailWithSectionsViewModel.BusyCounter = 1;
                await ApplicationContext.QuestionDetailWithSectionsViewModel.UpdateAuditor();
                ApplicationContext.QuestionDetailWithSectionsViewModel.BusyCounter = 0;
                LoggingManager.Exit("OnAuditorSelected", _currentpage);
            }
            catch (Exception ex)
            {
                // Reset here too, so a failing UpdateAuditor does not leave BusyCounter stuck at
                // 1.
                ApplicationContext.QuestionDetailWithSectionsViewModel.BusyCounter = 0;
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Same busy, await and reset pattern as OnAuditorSelected, applied to SaveOutcome.
        /// </summary>
        private async void OnOutComeSelected(object sender, FocusEventArgs e)
        {
            try
            {
                LoggingManager.Enter("OnOutComeSelected", _currentpage);
                ApplicationContext.QuestionDetailWithSectionsViewModel.BusyCounter = 1;
                await ApplicationContext.QuestionDetailWithSectionsViewModel.SaveOutcome();
                ApplicationContext.QuestionDetailWithSectionsViewModel.BusyCounter = 0;
                LoggingManager.Exit("OnOutComeSelected", _currentpage);
            }
            catch (Exception ex)
            {
                ApplicationContext.QuestionDetailWithSectionsViewModel.BusyCounter = 0;
                LoggingManager.Error(ex);
            }
        }

        void NoAnswerClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("NoAnswerClicked", _currentpage);
                // Only hides the section; risk fields in the view model keep their values, and
                // only CancelRiskClicked blanks them.
                RiskDetailsStack.IsVisible = false;
                RiskYesBtn.BackgroundColor = Color.FromHex("#D3D3D3");
                RiskNoBtn.BackgroundColor = Color.FromHex("#82c686");
                LoggingManager.Exit("NoAnswerClicked", _currentpage);
            }
            catch(Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        void YesAnserClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("YesAnserClicked", _currentpage);
                // Only reveals the section; no view-model state changes here.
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
        /// Unlike NoAnswerClicked, this also sets the six risk fields to empty strings, but it
        /// leaves the RiskYesBtn and RiskNoBtn colours unchanged.
        /// </summary>
        public void CancelRiskClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("CancelRiskClicked", _currentpage);
                RiskDetailsStack.IsVisible = false;
                ApplicationContext.QuestionDetailWithSectionsViewModel.Category = string.Empty;
                ApplicationContext.QuestionDetailWithSectionsViewModel.Likelihood = string.Empty;
                ApplicationContext.QuestionDetailWithSectionsViewModel.LevelOfHazard = string.Empty;
                ApplicationContext.QuestionDetailWithSectionsViewModel.Title = string.Empty;
                ApplicationContext.QuestionDetailWithSectionsViewModel.RiskComment = string.Empty;
                ApplicationContext.QuestionDetailWithSectionsViewModel.Selectedimpacts = string.Empty;
                LoggingManager.Exit("CancelRiskClicked", _currentpage);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        
        async void SaveButton_Clicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("SaveButton_Clicked", _currentpage);
                ApplicationContext.QuestionDetailWithSectionsViewModel.BusyCounter = 1;
                await ApplicationContext.QuestionDetailWithSectionsViewModel.SaveRiskCommandhandler();
                // Runs only after SaveRiskCommandhandler completes; if the save throws, control
                // jumps to the catch and the section stays open with its entered values.
                RiskDetailsStack.IsVisible = false;
                ApplicationContext.QuestionDetailWithSectionsViewModel.BusyCounter = 0;
                LoggingManager.Exit("SaveButton_Clicked", _currentpage);
            }

            catch (Exception ex)
            {
                ApplicationContext.QuestionDetailWithSectionsViewModel.BusyCounter = 0;
                LoggingManager.Error(ex);
            }
        }
    }
}
