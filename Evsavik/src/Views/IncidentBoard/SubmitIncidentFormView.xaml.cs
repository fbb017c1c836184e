/*
 * Code-behind for a page where the user picks a support plan for an incident or accident record
 * (yes, no or not applicable) and then submits, discards or leaves the form. Each of the three
 * choice methods restyles the buttons on the main thread, stores a code of 1, 2 or 3 and sets
 * whether a comment is mandatory. When called with isFromSubmit, it also saves that code through
 * the view model and updates SupportplanNoDescription and IsSubmitEnable. Submit and discard first
 * check connectivity and the record's Id, then ask for confirmation before acting. Each handler
 * catches and logs its own exceptions.
 */
using System;
using Evsavik.Controls;
using Evsavik.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Evsavik.ViewModel.IncidentBoard;
using Evsavik.Models.IncidentBoard;

namespace Evsavik.Views.IncidentBoard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SubmitIncidentFormView : ContentPage
    {
        /// <summary>
        /// Created once in the constructor and also used as BindingContext, so every handler reads
        /// and writes the bound state through it.
        /// </summary>
        private readonly SubmitIncidentFormViewModel _submitIncidentFormViewModel;
        /// <summary>
        /// Page name passed to LoggingManager Enter and Exit.
        /// </summary>
        private string _currentPage = "SubmitIncidentFormView";
        /// <summary>
        /// Code of the last chosen plan: 1 yes, 2 no, 3 not applicable, and 0 until a choice is
        /// made. It is assigned inside the queued main-thread action, not at call time.
        /// </summary>
        private int selectedSupportplan;
        public SubmitIncidentFormView(ValvodexIncidentAccidentModel valvodexIncidentAccidentModel)
        {
            try
            {
                InitializeComponent();
                // Hands the page's Navigation object to the view model along with the record being
                // edited.
                _submitIncidentFormViewModel = new SubmitIncidentFormViewModel(valvodexIncidentAccidentModel,
                                                                Navigation);
                BindingContext = _submitIncidentFormViewModel;
                // Gives the view model a reference back to this page.
                _submitIncidentFormViewModel.submitIncidentFormView = this;
            }
            catch (Exception ex)
            {
                // A failure here is only logged, so construction still completes.
                LoggingManager.Error(ex);
            }
        }


        /// <summary>
        /// Public and async void, so callers cannot await it, and a failed server save is caught
        /// and logged here rather than reaching the caller.
        /// </summary>
        public async void OnYesClicked(bool isFromSubmit = false)
        {
            try
            {
                LoggingManager.Enter("OnYesClicked", _currentPage);
                // The restyling is queued to the main thread, so the save below can start before
                // this action has run.
                Device.BeginInvokeOnMainThread(() =>
                {
                    yesButton.BackgroundColor = Color.Red;
                    noButton.BackgroundColor = Color.Transparent;
                    naButton.BackgroundColor = Color.Transparent;

                    //Comments is not mandotory for Yes Support plan.
                    _submitIncidentFormViewModel.IsCommentMandatory = false;

                    yesButton.TextColor = Color.White;
                    noButton.TextColor = Color.Green;

                    selectedSupportplan = 1;

                });

                // Order for yes: clear the "no" description, save code 1, then enable submit.
                if (isFromSubmit)
                {
                    //If the Support plan is yes need to clear No Description
                    _submitIncidentFormViewModel.SupportplanNoDescription = string.Empty;
                    await _submitIncidentFormViewModel?.SaveSupportPlanToserver(1);
                    _submitIncidentFormViewModel.IsSubmitEnable = true;
                }


                LoggingManager.Exit("OnYesClicked", _currentPage);
            }
            catch (Exception axc)
            {
                LoggingManager.Error(axc);
            }



        }

        /// <summary>
        /// Choosing "no" makes the comment mandatory; Handle_Unfocused re-enables submit once a
        /// non-blank description is present.
        /// </summary>
        public async void OnNoClicked(bool isFromSubmit = false)
        {
            try
            {
                LoggingManager.Enter("OnNoClicked", _currentPage);
                Device.BeginInvokeOnMainThread(() =>
                {
                    yesButton.BackgroundColor = Color.Transparent;
                    noButton.BackgroundColor = Color.Green;
                    naButton.BackgroundColor = Color.Transparent;

                    //Comments is mandotory for No Support plan.
                    _submitIncidentFormViewModel.IsCommentMandatory = true;

                    yesButton.TextColor = Color.Red;
                    noButton.TextColor = Color.White;

                    selectedSupportplan = 2;

                });
                // Submit is disabled before saving code 2 and the description is cleared after the
                // save.
                if (isFromSubmit)
                {
                    _submitIncidentFormViewModel.IsSubmitEnable = false;
                    await _submitIncidentFormViewModel?.SaveSupportPlanToserver(2);

                    _submitIncidentFormViewModel.SupportplanNoDescription = string.Empty;

                }
                LoggingManager.Exit("OnNoClicked", _currentPage);

            }
            catch (Exception axc)
            {
                LoggingManager.Error(axc);
            }
        }

        /// <summary>
        /// Not applicable keeps comments optional and marks its button with a grey background
        /// instead of red or green.
        /// </summary>
        public async void OnNotApplicableClicked(bool isFromSubmit = false)
        {
            try
            {
                LoggingManager.Enter("OnNotApplicableClicked", _currentPage);
                Device.BeginInvokeOnMainThread(() =>
                {
                    yesButton.BackgroundColor = Color.Transparent;
                    noButton.BackgroundColor = Color.Transparent;
                    naButton.BackgroundColor = Color.FromHex("#d2d9db");

                    //Comments is not mandotory for NA Support plan.
                    _submitIncidentFormViewModel.IsCommentMandatory = false;

                    yesButton.TextColor = Color.Red;
                    noButton.TextColor = Color.Green;

                    selectedSupportplan = 3;

                });
                // Same steps as yes, except the description is cleared after saving code 3 rather
                // than before.
                if (isFromSubmit)
                {
                    await _submitIncidentFormViewModel?.SaveSupportPlanToserver(3);

                    _submitIncidentFormViewModel.SupportplanNoDescription = string.Empty;
                    _submitIncidentFormViewModel.IsSubmitEnable = true;

                }

                LoggingManager.Exit("OnNotApplicableClicked", _currentPage);
            }
            catch (Exception axc)
            {
                LoggingManager.Error(axc);
            }


        }



        /// <summary>
        /// Submission requires a connection and a record with a non-zero Id, then explicit
        /// confirmation.
        /// </summary>
        private async void OnSubmitClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("OnSubmitClicked", _currentPage);

                //Offline Submit will be disabled.
                if (!NetworkConnectionIdentifier.NetworkConnectionStatus())
                {
                    // Offline, the user is informed and sent back to the incidents board without
                    // submitting.
                    await Helpers.Helper.InformUser("You cannot submit the form without internet");
                    App.RemoveHistoryAndGoToIncidentsBoard();
                }
                else if ((NetworkConnectionIdentifier.NetworkConnectionStatus() && _submitIncidentFormViewModel.ValvodexIncidentAccidentModel.Id == null) || _submitIncidentFormViewModel.ValvodexIncidentAccidentModel.Id == 0)
                {
                    
                        await Helpers.Helper.InformUser("You cannot submit the offline form beofore syncing.Please try again after sometime");
                        App.RemoveHistoryAndGoToIncidentsBoard();
                    
                }
                else
                {
                    if (await Helper.AskUserYesOrNo("Submit", "Are you sure to submit?"))
                    {
                        // BusyCounter is set to 1 for the duration of SubmitForm, and the finally
                        // block resets it to 0 even if SubmitForm throws or returns false.
                        _submitIncidentFormViewModel.BusyCounter = 1;
                        try
                        {
                        // The page only navigates away when SubmitForm returns true; otherwise the
                        // user stays on the form.
                        if (await _submitIncidentFormViewModel.SubmitForm())
                        {
                            App.RemoveHistoryAndGoToIncidentsBoard();
                        }
                        }
                        finally
                        {
                        _submitIncidentFormViewModel.BusyCounter = 0;
                        }
                    }
                }
                LoggingManager.Exit("OnSubmitClicked", _currentPage);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Leaves after confirmation without saving or submitting anything here.
        /// </summary>
        private async void OnExitClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("OnExitClicked", _currentPage);

                if (await Helper.AskUserYesOrNo("Exit", "Are you sure to exit?"))
                {
                    App.RemoveHistoryAndGoToIncidentsBoard();
                }
                LoggingManager.Exit("OnExitClicked", _currentPage);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Uses the same connectivity and Id checks as submit, with a discard confirmation instead.
        /// </summary>
        private async void OnDiscardClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("OnDiscardClicked", _currentPage);

                if (!NetworkConnectionIdentifier.NetworkConnectionStatus())
                {
                    await Helpers.Helper.InformUser("You cannot Discard the form without internet");
                    App.RemoveHistoryAndGoToIncidentsBoard();
                }
                else if ((NetworkConnectionIdentifier.NetworkConnectionStatus() && _submitIncidentFormViewModel.ValvodexIncidentAccidentModel.Id == null) || _submitIncidentFormViewModel.ValvodexIncidentAccidentModel.Id == 0)
                {

                    await Helpers.Helper.InformUser("You cannot discard the offline form beofore syncing.Please try again after sometime");
                    App.RemoveHistoryAndGoToIncidentsBoard();

                }
                else {
                    if (await Helper.AskUserYesOrNo("Discard", "Are you sure to discard?"))
                    {
                        // The discard is awaited before navigation, so the board is shown only
                        // after it completes.
                        await _submitIncidentFormViewModel.DiscardTheForm();

                        App.RemoveHistoryAndGoToIncidentsBoard();
                    }
                }
                LoggingManager.Exit("OnDiscardClicked", _currentPage);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Only calls the base implementation, wrapped so an exception is logged.
        /// </summary>
        protected async override void OnAppearing() {
            try
            {
                base.OnAppearing();
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Runs when the bound field loses focus and saves the currently selected plan code. If no
        /// plan was chosen yet, it saves code 0.
        /// </summary>
        private async void Handle_Unfocused(object sender, FocusEventArgs e) {
            try
            {
                // Submit is enabled only when "no" is selected and the description has
                // non-whitespace text. For example, a description of "   " leaves submit disabled.
                if (selectedSupportplan == 2 && !string.IsNullOrWhiteSpace(_submitIncidentFormViewModel.SupportplanNoDescription) && !string.IsNullOrEmpty(_submitIncidentFormViewModel.SupportplanNoDescription))
                {
                    _submitIncidentFormViewModel.IsSubmitEnable =true;
                }
                await _submitIncidentFormViewModel.SaveSupportPlanToserver(selectedSupportplan);

            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
    }
}
