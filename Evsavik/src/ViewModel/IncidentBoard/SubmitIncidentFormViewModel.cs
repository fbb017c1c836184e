/*
 * Drives the final page of the incident form: it loads the saved support plan choice and comment,
 * saves a new choice to the server when reachable and always to local storage, and submits or
 * discards the form. The constructor starts loading in the background, so the plan, comment and
 * submit button fill in after the page is built. Submitting can pause on a TaskCompletionSource
 * that the popup's confirm and cancel commands complete, which ties the awaited submit flow to
 * user taps. Loading and saving both replace _valvodexSupportPlan, and each save reuses its Id and
 * creation fields.
 */
using Evsavik.Common;
using Evsavik.Dtos.IncidentManagement;
using Evsavik.Helpers;
using Evsavik.Models.IncidentBoard;
using Evsavik.Services;
using Evsavik.Services.Local;
using Evsavik.Views.IncidentBoard;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using static Evsavik.Controls.NetworkConnectionIdentifier;

namespace Evsavik.ViewModel.IncidentBoard
{
    /// <summary>
    /// Last step of the incident form: whether the support plan needs an update (1 yes, 2 no,
    /// 3 N/A, with comments), then submit or discard. Before submitting, a user the server asks it
    /// of confirms in IncidentSubmitPopup that the person on call was rung and the notes were
    /// written.
    /// </summary>
    public class SubmitIncidentFormViewModel : ValvodexIncidentFormViewModelBase
    {
        #region Member variables
        private readonly INavigation _navigation;
        /// <summary>
        /// Tag passed with every Enter, Exit and Error log call so entries can be traced to this
        /// view model.
        /// </summary>
        private readonly string _currentPage = "SubmitIncidentFormViewModel";
        private bool _isCommentMandatory;
        private bool _isSubmitEnable;
        private bool _submitAlertvisibility;
        private bool _isCallConfirmed;
        private bool _isNotesConfirmed;
        private string _supportplanNoDescription;
        /// <summary>
        /// The last plan loaded in InitializeData or written by SaveSupportPlanToserver. A null
        /// value means no plan exists yet, so the next save sends Id 0 and stamps the creation time
        /// and creator now.
        /// </summary>
        private ValvodexSupportPlanDto _valvodexSupportPlan;
        /// <summary>
        /// Created fresh for each submit that shows the popup. SubmitForm awaits its Task until the
        /// confirm command sets true or the cancel command sets false.
        /// </summary>
        private TaskCompletionSource<bool> _submitPopupResult;
        #endregion Member variables

        #region Constructor
        public SubmitIncidentFormViewModel(ValvodexIncidentAccidentModel valvodexIncidentAccidentModel, INavigation navigation)
        {
            try
            {
                LoggingManager.Enter("SubmitIncidentFormViewModel-Constructor", _currentPage);
                _navigation = navigation;
                ValvodexIncidentAccidentModel = valvodexIncidentAccidentModel;
                YesCommand = new RelayCommand(YesCommandHandler);
                NoCommand = new RelayCommand(NoCommandHandler);
                NACommand = new RelayCommand(NACommandHandler);
                ConfirmSubmitPopupCommand = new RelayCommand(ConfirmSubmitPopupCommandHandler);
                CancelSubmitPopupCommand = new RelayCommand(CancelSubmitPopupCommandHandler);
                // Fire-and-forget: the constructor returns before the plan is loaded.
                // InitializeData catches its own exceptions, so a load failure is only logged and
                // does not reach this catch.
                Task.Run(InitializeData);
                LoggingManager.Exit("SubmitIncidentFormViewModel-Constructor", _currentPage);
            }
            catch (Exception ex)
            {
                // Only failures in the synchronous setup above land here, and the view model is
                // still returned with whatever was assigned before the failure.
                LoggingManager.Error(ex);
            }
        }
        #endregion Constructor

        #region Public Properties
        /// <summary>
        /// Set by SubmitIncidentFormView after the view model is built; the support plan buttons
        /// are coloured through it.
        /// </summary>
        public SubmitIncidentFormView submitIncidentFormView { get; set; }

        public bool IsCommentMandatory
        {
            get { return _isCommentMandatory; }
            set
            {
                _isCommentMandatory = value;
                OnPropertyChanged(nameof(IsCommentMandatory));
            }
        }

        public bool IsSubmitEnable
        {
            get { return _isSubmitEnable; }
            set
            {
                _isSubmitEnable = value;
                OnPropertyChanged(nameof(IsSubmitEnable));
            }
        }

        /// <summary>
        /// Holds the comment for whichever choice is current, not only for 2. InitializeData fills
        /// it from the matching comment column, and SaveSupportPlanToserver writes it back to that
        /// same column.
        /// </summary>
        public string SupportplanNoDescription
        {
            get { return _supportplanNoDescription; }
            set
            {
                _supportplanNoDescription = value;
                OnPropertyChanged(nameof(SupportplanNoDescription));
            }
        }

        /// <summary>
        /// Shows IncidentSubmitPopup.
        /// </summary>
        public bool SubmitAlertvisibility
        {
            get { return _submitAlertvisibility; }
            set
            {
                _submitAlertvisibility = value;
                OnPropertyChanged(nameof(SubmitAlertvisibility));
            }
        }

        public bool IsCallConfirmed
        {
            get { return _isCallConfirmed; }
            set
            {
                _isCallConfirmed = value;
                OnPropertyChanged(nameof(IsCallConfirmed));
            }
        }

        public bool IsNotesConfirmed
        {
            get { return _isNotesConfirmed; }
            set
            {
                _isNotesConfirmed = value;
                OnPropertyChanged(nameof(IsNotesConfirmed));
            }
        }

        public string RingAlertMessage
        {
            get { return AppConstants.UserRingAlert; }
        }

        public string NotesAlertMessage
        {
            get { return AppConstants.UserCarsysNoteAlert2; }
        }

        public RelayCommand YesCommand { get; set; }
        public RelayCommand NoCommand { get; set; }
        public RelayCommand NACommand { get; set; }
        public RelayCommand ConfirmSubmitPopupCommand { get; set; }
        public RelayCommand CancelSubmitPopupCommand { get; set; }
        #endregion Public Properties

        #region Public Methods
        /// <summary>
        /// Reads the support plan saved for the form (from the server when online, then kept
        /// locally) and shows its choice and comment.
        /// </summary>
        public override async Task InitializeData()
        {
            try
            {
                LoggingManager.Enter("SubmitIncidentFormViewModel-InitializeData", _currentPage);
                // Marks the page busy during the load. It is reset on both the normal path and the
                // exception path, so the busy state never stays set after a failure.
                BusyCounter = 1;
                ValvodexSupportPlanDto supportPlan = null;
                // The server is asked only when online and when the form already has a server Id.
                // A form with Id null or 0 reads the plan from local storage by its Guid instead.
                if (NetworkConnectionStatus() && ValvodexIncidentAccidentModel.Id != null && ValvodexIncidentAccidentModel.Id != 0)
                {
                    supportPlan = await IncidentBoardService.Instance.GetValvodexSupportPlanFromServer(ValvodexIncidentAccidentModel.Id);
                    if (supportPlan != null)
                    {
                        // Caches the server copy under the form's Guid, so a later offline load
                        // finds the same plan.
                        await IncidentManagementLocalService.Instance.SaveValvodexSupportPlanToLocal(supportPlan, ValvodexIncidentAccidentModel.ValvodexIncidentAccidentGuid);
                    }
                }
                // Also covers the case where the server returned nothing, so a plan saved only
                // locally is still shown.
                if (supportPlan == null)
                {
                    supportPlan = await IncidentManagementLocalService.Instance.GetSupportPlanDetailsFromLocal(ValvodexIncidentAccidentModel.ValvodexIncidentAccidentGuid);
                }
                _valvodexSupportPlan = supportPlan;

                // The choice is shown only if the view has been attached by the time the plan
                // arrives. Any IsSupportPlanRequired value other than 1, 2 or 3 leaves the
                // buttons, comment and submit state unchanged.
                if (supportPlan != null && submitIncidentFormView != null)
                {
                    switch (supportPlan.IsSupportPlanRequired)
                    {
                        case 1:
                            // Passes false, unlike the command handlers below, which pass true for
                            // a user's tap.
                            submitIncidentFormView.OnYesClicked(false);
                            SupportplanNoDescription = supportPlan.SupportPlanRequiredYesComments;
                            IsSubmitEnable = true;
                            break;
                        case 2:
                            submitIncidentFormView.OnNoClicked(false);
                            SupportplanNoDescription = supportPlan.SupportPlanRequiredNoComments;
                            // Choice 2 enables submit only when a comment is present. For example,
                            // a saved "No" with comment "  " leaves submit disabled, while Yes and
                            // N/A enable it without one.
                            IsSubmitEnable = !string.IsNullOrWhiteSpace(SupportplanNoDescription);
                            break;
                        case 3:
                            submitIncidentFormView.OnNotApplicableClicked(false);
                            SupportplanNoDescription = supportPlan.SupportPlanRequiredNAComments;
                            IsSubmitEnable = true;
                            break;
                    }
                }
                BusyCounter = 0;
                LoggingManager.Exit("SubmitIncidentFormViewModel-InitializeData", _currentPage);
            }
            catch (Exception ex)
            {
                BusyCounter = 0;
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Saves the support plan choice (1 yes, 2 no, 3 N/A) with the comment, to the server when
        /// online and locally. 0 (nothing chosen yet) saves nothing.
        /// </summary>
        public async Task SaveSupportPlanToserver(int supportPlan)
        {
            try
            {
                LoggingManager.Enter("SaveSupportPlanToserver", _currentPage);
                if (supportPlan == 0)
                {
                    return;
                }
                // Only the comment column that matches the choice is filled and the other two are
                // sent as null. For example, choice 2 with comment "x" gives NoComments "x" and
                // null Yes and NA comments. Creation fields come from the previous plan, and the
                // update fields are always this user and now.
                var valvodexSupportPlanDto = new ValvodexSupportPlanDto()
                {
                    Id = _valvodexSupportPlan?.Id ?? 0,
                    ValvodexFormId = Convert.ToInt32(ValvodexIncidentAccidentModel.Id),
                    IsSupportPlanRequired = supportPlan,
                    IsSupportMailSendForTwoWeeks = _valvodexSupportPlan?.IsSupportMailSendForTwoWeeks,
                    IsSupportPlanUpdated = _valvodexSupportPlan?.IsSupportPlanUpdated,
                    SupportPlanCreatedAt = _valvodexSupportPlan?.SupportPlanCreatedAt ?? DateTimeOffset.Now,
                    SupportPlanCreatedById = _valvodexSupportPlan?.SupportPlanCreatedById ?? ApplicationContext.CurrentLoggedInUsedId,
                    SupportPlanUpdatedAt = DateTimeOffset.Now,
                    SupportPlanUpdatedById = ApplicationContext.CurrentLoggedInUsedId,
                    SupportPlanRequiredYesComments = supportPlan == 1 ? SupportplanNoDescription : null,
                    SupportPlanRequiredNoComments = supportPlan == 2 ? SupportplanNoDescription : null,
                    SupportPlanRequiredNAComments = supportPlan == 3 ? SupportplanNoDescription : null
                };
                // Same online-and-has-Id rule as InitializeData. A form without a server Id is
                // saved only locally.
                if (NetworkConnectionStatus() && ValvodexIncidentAccidentModel.Id != null && ValvodexIncidentAccidentModel.Id != 0)
                {
                    await IncidentBoardService.Instance.SaveValvodexSupportPlantoServer(valvodexSupportPlanDto);
                }
                // Runs even when offline, so the local copy always holds the newest choice. If the
                // server call throws, execution jumps to the catch, skipping this save and leaving
                // _valvodexSupportPlan unchanged.
                await IncidentManagementLocalService.Instance.SaveValvodexSupportPlanToLocal(valvodexSupportPlanDto, ValvodexIncidentAccidentModel.ValvodexIncidentAccidentGuid);
                // Keeping the sent DTO means the next save reuses its Id and creation data instead
                // of creating a new plan.
                _valvodexSupportPlan = valvodexSupportPlanDto;
                LoggingManager.Exit("SaveSupportPlanToserver", _currentPage);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Submits the form. When the server asks this user to confirm the call and the notes
        /// (GetUserCallPopupPermissions), the popup is shown first and the confirmations are saved
        /// on the form; cancelling the popup submits nothing. True when the server accepted the
        /// submit.
        /// </summary>
        public async Task<bool> SubmitForm()
        {
            try
            {
                LoggingManager.Enter("SubmitForm", _currentPage);
                var callPopupPermission = await IncidentBoardService.Instance.GetUserCallPopuppermissionsFromServer(ValvodexIncidentAccidentModel.Id);
                // A reply that does not parse as a boolean is treated as false, so the popup is
                // skipped and the form is submitted straight away.
                if (bool.TryParse(callPopupPermission, out bool showCallPopup) && showCallPopup)
                {
                    // Seeds the popup check boxes from confirmations already stored on the form,
                    // so a user who confirmed earlier sees them ticked.
                    IsCallConfirmed = ValvodexIncidentAccidentModel.IsCallConfirmed == true;
                    IsNotesConfirmed = ValvodexIncidentAccidentModel.IsCaresysNotesConfirmed == true;
                    _submitPopupResult = new TaskCompletionSource<bool>();
                    SubmitAlertvisibility = true;
                    // Suspends here until one of the popup commands completes the source. The
                    // popup is hidden whichever result arrives.
                    bool isConfirmed = await _submitPopupResult.Task;
                    SubmitAlertvisibility = false;
                    if (!isConfirmed)
                    {
                        return false;
                    }
                    ValvodexIncidentAccidentModel.IsCallConfirmed = true;
                    ValvodexIncidentAccidentModel.IsCaresysNotesConfirmed = true;
                    // Stores both confirmations on the form before the submit call, so they are
                    // kept even if the submit below fails.
                    await SaveValvodexIncidentAccident(false);
                }

                var result = await IncidentBoardService.Instance.SubmitInsidentFormToserver(ValvodexIncidentAccidentModel.Id, AppConstants.ValvodexIncidentManagementVersion);
                // Any reply other than AppConstants.SuccessResponse tells the user and returns
                // false, leaving the page in place.
                if (result == AppConstants.SuccessResponse)
                {
                    LoggingManager.Exit("SubmitForm", _currentPage);
                    return true;
                }
                await Helper.InformUser("Something went wrong.Please try again later");
                LoggingManager.Exit("SubmitForm", _currentPage);
                return false;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                // An exception is logged and reported as a failed submit. If it happens while the
                // popup is open, SubmitAlertvisibility stays true.
                return false;
            }
        }

        /// <summary>
        /// Marks the form inactive and saves it (see SaveValvodexIncidentAccident).
        /// </summary>
        public async Task DiscardTheForm()
        {
            try
            {
                LoggingManager.Enter("DiscardTheForm", _currentPage);
                BusyCounter = 1;
                // Passing true is what separates a discard from the save with false that
                // SubmitForm uses after the popup.
                await SaveValvodexIncidentAccident(true);
                BusyCounter = 0;
                LoggingManager.Exit("DiscardTheForm", _currentPage);
            }
            catch (Exception ex)
            {
                BusyCounter = 0;
                LoggingManager.Error(ex);
            }
        }
        #endregion Public Methods

        #region Private Methods
        private void YesCommandHandler()
        {
            // The null-conditional makes a tap before the view is attached do nothing.
            submitIncidentFormView?.OnYesClicked(true);
        }

        private void NoCommandHandler()
        {
            submitIncidentFormView?.OnNoClicked(true);
        }

        private void NACommandHandler()
        {
            submitIncidentFormView?.OnNotApplicableClicked(true);
        }

        private async void ConfirmSubmitPopupCommandHandler()
        {
            try
            {
                // Leaves the popup open and the awaiting submit pending until both boxes are
                // ticked.
                if (!IsCallConfirmed || !IsNotesConfirmed)
                {
                    await Helper.InformUser("Please confirm both before submitting");
                    return;
                }
                // TrySetResult ignores a second completion, so a repeated tap after the result is
                // set has no effect. The null check covers a tap when no submit is waiting.
                _submitPopupResult?.TrySetResult(true);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        private void CancelSubmitPopupCommandHandler()
        {
            try
            {
                // Completing with false makes SubmitForm return false without submitting or saving
                // the confirmations.
                _submitPopupResult?.TrySetResult(false);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        #endregion Private Methods
    }
}
