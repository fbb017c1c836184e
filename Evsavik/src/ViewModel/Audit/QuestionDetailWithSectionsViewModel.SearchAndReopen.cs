/*
 * Handles the impact picker, the name filters, section question loading and the reopening of a
 * finished audit for the question detail screen. The impact handlers rebuild ImpactsList from
 * _riskImpactsListCopy and keep the shared ImpactSelectedList in step with each item's IsSelected
 * flag. The search methods filter the employee and resident name lists against an untouched copy
 * list, so clearing the text restores every name. Reopening writes the "In Progress" state to the
 * local tables, tries to tell the server when online, then reloads the screen through
 * InitializeData. Whether the reopen button shows depends on a "ReOpenAudit" feature name, read
 * from the server when online or from the local cache otherwise.
 */
using Evsavik.Controls;
using Evsavik.Dal;
using Evsavik.Dtos.Audits;
using Evsavik.Helpers;
using Evsavik.Models;
using Evsavik.Models.Audit;
using Evsavik.Services;
using Evsavik.Services.Local.AuditLocalServices;
using Evsavik.ViewModel.Audit;
using Evsavik.ViewModel.Base;
using SegmentedControl.FormsPlugin.Abstractions;
using SimpleInjector;
using SQLite;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using static Evsavik.Helpers.ApplicationContext;

namespace Evsavik.ViewModel.Audit
{
    public partial class QuestionDetailWithSectionsViewModel : ViewModelBase
    {
        private void ClearAllImpactsCmdhandler()
        {
            LoggingManager.Enter(nameof(ClearAllImpactsCmdhandler), _currentPage);

            // A new list is built and assigned at the end, so ImpactsList gets a different
            // reference rather than the same list changed in place.
            List<RiskImpactsModel> list = new List<RiskImpactsModel>();
            // The selection list lives on the instance held by ApplicationContext, not on this
            // object's own members, so other code reading that shared instance sees the cleared
            // state.
            ApplicationContext.QuestionDetailWithSectionsViewModel.ImpactSelectedList.Clear();
            foreach (var impact in _riskImpactsListCopy)
            {
                list.Add(impact);
                impact.IsSelected = false;
                ApplicationContext.QuestionDetailWithSectionsViewModel.ImpactSelectedList.Remove(impact.Name);
            }
            // Each item keeps its identity from the copy list; only its IsSelected flag has been
            // changed to false above.
            ImpactsList = list;

            LoggingManager.Exit(nameof(ClearAllImpactsCmdhandler), _currentPage);
        }

        private void SelecteAllImpactsCmdHandler()
        {
            List<RiskImpactsModel> list = new List<RiskImpactsModel>();
            // Clearing first means the loop below leaves one name per impact in the copy list; if
            // two impacts share a name, that name is added twice.
            ApplicationContext.QuestionDetailWithSectionsViewModel.ImpactSelectedList.Clear();
            foreach (var impact in _riskImpactsListCopy)
            {
                list.Add(impact);
                // Every impact in the copy list is marked selected, including any not shown in the
                // current ImpactsList.
                impact.IsSelected = true;
                ApplicationContext.QuestionDetailWithSectionsViewModel.ImpactSelectedList.Add(impact.Name);
            }

            var q = ApplicationContext.QuestionDetailWithSectionsViewModel.ImpactSelectedList.Distinct();
            ImpactsList = list;
        }


        /// <summary>
        /// Joins the numbers with commas and no spaces. Each value is written after a comma, and
        /// the leading comma is then cut off: for [3, 7, 12] the builder holds ",3,7,12" and the
        /// result is "3,7,12". An empty list leaves the builder empty, so the method returns an
        /// empty string.
        /// </summary>
        private async Task<string> ConvertImpactsListToString(List<int> impactsList)
        {
            string result = string.Empty;
            int impactCount = impactsList.Count();

            StringBuilder builder = new StringBuilder();
            foreach (var impact in impactsList)
            {
                builder.Append(",");
                builder.Append(impact);
            }

            // The length check keeps Remove(0, 1) from running on an empty builder, where it would
            // throw.
            if (builder.Length > 0)
            {
                builder.Remove(0, 1);
                result = builder.ToString();
            }

            return result;

        }

        #region Search Methods
        /// <summary>
        /// Filters EmployeesList by prefix against EmployeesCopyList, which holds the full set of
        /// names and is never changed here. If the copy list is null or empty, EmployeesList is
        /// left as it was.
        /// </summary>
        private void EmployeeSearch()
        {
            try
            {
                Helpers.LoggingManager.Enter(nameof(this.EmployeeSearch), this._currentPage);
                if (!string.IsNullOrWhiteSpace(this.EmployeeSearchText))
                {
                    if (this.EmployeesCopyList != null && this.EmployeesCopyList.Count > 0)
                    {
                        List<string> nameModels = new List<string>();
                        foreach (var item in this.EmployeesCopyList)
                        {
                            nameModels.Add(item);
                        }

                        List<string> managersSearchModels = new List<string>();
                        foreach (var manager in nameModels)
                        {
                            // The match ignores case and only looks at the start of the name: the
                            // text "jo" matches "John" and "JOANNA" but not "Ben Jones".
                            // Surrounding spaces in the search text are not trimmed.
                            if (manager.StartsWith(this.EmployeeSearchText.ToLower(), StringComparison.OrdinalIgnoreCase))
                            {
                                managersSearchModels.Add(manager);
                            }
                        }

                        // A search that matches nothing still replaces the list, leaving it empty.
                        this.EmployeesList = managersSearchModels;
                    }
                }
                else
                {
                    if (this.EmployeesCopyList != null && this.EmployeesCopyList.Count > 0)
                    {
                        List<string> nameModels = new List<string>();
                        foreach (var item in this.EmployeesCopyList)
                        {
                            nameModels.Add(item);
                        }

                        // Empty or whitespace-only search text restores the full list; here
                        // EmployeesList is given the copy list object itself, not a new list.
                        this.EmployeesList = this.EmployeesCopyList;
                    }
                }

                Helpers.LoggingManager.Exit(nameof(this.EmployeeSearch), this._currentPage);
            }
            catch (Exception ex)
            {
                // On an exception only the error is logged; the Exit log entry is skipped and
                // EmployeesList keeps whatever it held before.
                Helpers.LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Works the same way as EmployeeSearch, on the resident lists and ResidentSearchText.
        /// </summary>
        private void ResidentSearch()
        {
            try
            {
                Helpers.LoggingManager.Enter(nameof(this.ResidentSearch), this._currentPage);
                if (!string.IsNullOrWhiteSpace(this.ResidentSearchText))
                {
                    if (this.ResidentsCopyList != null && this.ResidentsCopyList.Count > 0)
                    {
                        List<string> nameModels = new List<string>();
                        foreach (var item in this.ResidentsCopyList)
                        {
                            nameModels.Add(item);
                        }

                        List<string> managersSearchModels = new List<string>();
                        foreach (var manager in nameModels)
                        {
                            if (manager.StartsWith(this.ResidentSearchText.ToLower(), StringComparison.OrdinalIgnoreCase))
                            {
                                managersSearchModels.Add(manager);
                            }
                        }

                        this.ResidentsList = managersSearchModels;
                    }
                }
                else
                {
                    if (this.ResidentsCopyList != null && this.ResidentsCopyList.Count > 0)
                    {
                        List<string> nameModels = new List<string>();
                        foreach (var item in this.ResidentsCopyList)
                        {
                            nameModels.Add(item);
                        }

                        // Unlike the employee filter, the full list is restored as a new List
                        // built from the copy, so ResidentsList and ResidentsCopyList stay
                        // separate objects.
                        this.ResidentsList = nameModels;
                    }
                }

                Helpers.LoggingManager.Exit(nameof(this.ResidentSearch), this._currentPage);
            }
            catch (Exception ex)
            {
                Helpers.LoggingManager.Error(ex);
            }
        }

        #endregion

        /// <summary>
        /// Replaces Questions with the questions of one section, read from the locally stored
        /// details of the current audit instance, which is looked up by its AuditInstanceGuid.
        /// </summary>
        public async Task LoadAllSectionQuestions(int sectionId)
        {
            try
            {
                var auditInstanceDetails = await GenericAuditLocalServices.Instance.GetAuditInstanceDetailsFromLocal(_auditInstance.AuditInstanceGuid);

                var instanceDetailsQuestions = auditInstanceDetails.Questions.Where(x => x.SectionId == sectionId).ToList();

                List<QuestionModel> responseQuestions = new List<QuestionModel>();

                var submittedQuestions = instanceDetailsQuestions;

                // Questions is reset before the filter result is checked, so a section with no
                // questions leaves the screen with an empty collection instead of the previous
                // section's questions.
                Questions = new ObservableCollection<QuestionModel>();
                var questions1 = submittedQuestions.ToList();
                var questions = Questions.ToList();

                if (submittedQuestions.Count > 0)
                {
                    this.CarePlanAuditQuestions = new List<QuestionModel>();
                    // Each DTO is turned into a QuestionModel through ConvertQuestionDtoToModel;
                    // CarePlanAuditQuestions and Questions then hold the same model objects.
                    this.CarePlanAuditQuestions = submittedQuestions.Select(this.ConvertQuestionDtoToModel).ToList();
                    this.Questions.Clear();
                    this.Questions = new ObservableCollection<QuestionModel>(this.CarePlanAuditQuestions);
                }
            }
            catch (Exception ex)
            {
                // A failure here, such as no local details for the guid, is only logged; Questions
                // stays empty if it had already been reset.
                Helpers.LoggingManager.Error(ex);
            }
        }

        private void CancelSectionsCommandHandler()
        {
            try
            {
                this.SectionsPopUpVisibility = false;
            }
            catch (Exception ex)
            {
                Helpers.LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// The handler is async void, so callers cannot await it; the outer catch keeps an
        /// exception from leaving the method and resets BusyCounter on failure.
        /// </summary>
        public async void ReopenAuditCommandHandler()
        {
            try
            {
                LoggingManager.Enter(nameof(ReopenAuditCommandHandler), _currentPage);
                // The handler only acts for a saved instance (non-zero Id) that is not already
                // open for editing; otherwise it just sets BusyCounter to 0.
                if (_instanceDetails.Id != 0 && !IsEditEnable)
                {
                    BusyCounter = 1;

                    CanConductAudit = ApplicationContext.CurrentGenericAuditsModel.CanConduct;
                    var auditInstanceOverViewDetails = await LocalDatabaseService.Instance.GenericAuditInstanceOverViewTable.Where(x => x.AuditInstanceId == _instanceDetails.Id).FirstOrDefaultAsync();

                    if (auditInstanceOverViewDetails != null)
                    {
                        var audInstanceDetails = new AuditInstanceDetailsDto()
                        {
                            Id = _instanceDetails.Id,
                            StateKey = "InProgress",
                        };

                        // The server is asked to move the instance to the "InProgress" state only
                        // when a connection is reported.
                        if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                        {
                            bool isServerUpdated = false;
                            try
                            {
                                var response = await GenericAuditService.Instance.UpdateAuditor(audInstanceDetails);
                                // A null response counts as failure, the same as an exception.
                                isServerUpdated = response != null;
                            }
                            catch (Exception updateEx)
                            {
                                LoggingManager.Error(updateEx);
                            }

                            if (!isServerUpdated)
                            {
                                // The flag is set when the server did not accept the change,
                                // either because the call failed or because the device is offline,
                                // so the overview row records that the local state differs from
                                // the server.
                                auditInstanceOverViewDetails.IsAuditInstanceUpdated = true;
                            }
                        }
                        else
                        {
                            auditInstanceOverViewDetails.IsAuditInstanceUpdated = true;
                        }

                        auditInstanceOverViewDetails.AuditInstanceStatus = "In Progress";
                        auditInstanceOverViewDetails.SubmittedDate = null;
                        // The overview row is saved whether or not the server call worked, so the
                        // audit shows as in progress on this device in every case.
                        await LocalDatabaseService.Instance.UpdateAsync(auditInstanceOverViewDetails);

                        var auditInstanceDetailsTable = await LocalDatabaseService.Instance.GenericAuditInstanceDetailsTable.Where(x => x.Id == _instanceDetails.Id).FirstOrDefaultAsync();
                        if (auditInstanceDetailsTable != null)
                        {
                            auditInstanceDetailsTable.SubmittedDate = null;
                            auditInstanceDetailsTable.AuditInstanceStatusId = (int)AuditInstanceStatus.InProgress;
                            auditInstanceDetailsTable.AuditInstanceStatusName = "In Progress";
                            auditInstanceDetailsTable.StateId = (int)AuditInstanceStatus.InProgress;
                            auditInstanceDetailsTable.StateName = "In Progress";
                            auditInstanceDetailsTable.StateKey = "InProgress";
                        }

                        // The details row gets both the status and the state fields set to the
                        // in-progress id, name and key, so both sets of fields agree.
                        await LocalDatabaseService.Instance.UpdateAsync(auditInstanceDetailsTable);
                        // The connection is checked again here, so the state may differ from the
                        // first check. When online, the full instance is fetched again and stored
                        // locally, replacing what the local updates above wrote.
                        if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                        {
                            var auditInstanceCompleteDetailsDto = await GenericAuditService.Instance.GetAuditInstanceDetails(_instanceDetails.Id, true);
                            if (auditInstanceCompleteDetailsDto != null)
                            {
                                await GenericAuditLocalServices.Instance.LoadAuditInstaceDetailsToLocal(auditInstanceCompleteDetailsDto);
                            }
                        }

                        ReopenAuditVisibility = false;

                        // The only-actions option is turned off before InitializeData runs, so the
                        // reload uses the cleared _isOnlyActions value.
                        IsOnlyActionsRadio = "uncheck.png";
                        _isOnlyActions = false;

                        await InitializeData();

                        // Only the Questions tab colour is set to white, which leaves the
                        // questions view shown as the active tab after reopening.
                        ActionsColour = Color.Transparent;
                        QuestionsColour = Color.White;
                        IsSummaryColour = Color.Transparent;
                        ReportColor = Color.Transparent;

                    }
                }

                BusyCounter = 0;

                LoggingManager.Exit(nameof(ReopenAuditCommandHandler), _currentPage);
            }
            catch (Exception ex)
            {
                BusyCounter = 0;

                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Sets ReopenAuditVisibility only when editing is not enabled; otherwise the current value
        /// is kept. Like the reopen handler it is async void and catches its own exceptions.
        /// </summary>
        private async void CheckForAuditreopenVisibiity()
        {
            try
            {
                LoggingManager.Enter(nameof(CheckForAuditreopenVisibiity), _currentPage);

                CanConductAudit = ApplicationContext.CurrentGenericAuditsModel.CanConduct;

                if (!IsEditEnable)
                {
                    if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                    {
                        var featuresResponse = await GenericAuditService.Instance.GetUserPermittedFeatures();

                        if (featuresResponse != null && featuresResponse.Count > 0)
                        {
                            // The fetched features are stored locally so the offline branch below
                            // can make the same choice without a connection.
                            await GenericAuidtInstanceLocalService.Instance.LoadUserPermittedFeaturesToLocal(featuresResponse);

                            // The button shows when any feature name equals "ReOpenAudit" ignoring
                            // case; for example "reopenaudit" matches, while "ReOpenAuditLog" does
                            // not.
                            ReopenAuditVisibility = featuresResponse?.FirstOrDefault(x => x.ToLower().Equals("ReOpenAudit".ToLower())) != null ? true : false;
                        }
                        else
                        {
                            // A null or empty server response hides the button, and the local
                            // cache is not updated.
                            ReopenAuditVisibility = false;
                        }
                    }
                    else
                    {
                        var features = await GenericAuidtInstanceLocalService.Instance.GetAllUserPermittedFeaturesFromLocal();

                        if (features.Count > 0)
                        {
                            ReopenAuditVisibility = features?.FirstOrDefault(x => x.ToLower().Equals("ReOpenAudit".ToLower())) != null ? true : false;
                        }
                        else
                        {
                            ReopenAuditVisibility = false;
                        }
                    }
                }

                LoggingManager.Exit(nameof(CheckForAuditreopenVisibiity), _currentPage);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }


        /// <summary>
        /// Toggles the only-actions option. The image name doubles as the state: any value other
        /// than "check.png", including null, switches to checked and sets _isOnlyActions to true.
        /// </summary>
        private async void IsOnlyActionsRadioCommandHandler()
        {
            try
            {
                Helpers.LoggingManager.Enter(nameof(this.IsOnlyActionsRadioCommandHandler), this._currentPage);
                if (this.IsOnlyActionsRadio == "check.png")
                {
                    this.IsOnlyActionsRadio = "uncheck.png";
                    this._isOnlyActions = false;
                }
                else
                {
                    this.IsOnlyActionsRadio = "check.png";
                    this._isOnlyActions = true;
                }

                Helpers.LoggingManager.Exit(nameof(this.IsOnlyActionsRadioCommandHandler), this._currentPage);
            }
            catch (Exception ex)
            {
                Helpers.LoggingManager.Error(ex);
            }
        }
    }
}
