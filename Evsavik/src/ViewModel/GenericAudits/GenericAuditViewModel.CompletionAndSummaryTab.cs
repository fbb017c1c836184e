/*
 * Works out, from the locally stored copy of an audit instance, whether one section or the whole
 * audit is complete, and fills the summary tab. CheckSectionCompletion sets the IsSectionCompleted
 * flag of one SectionsList entry. CheckComplete decides whether the audit may be submitted and
 * mirrors that in IsSubmitEnabled. SummaryHandler first reloads the instance details. When online,
 * it pulls the summary from the server into local storage, then always reads the summary back from
 * local storage to fill the risk, rating and timeline properties. It finishes by loading the risk
 * option lists and, when online, re-running CheckComplete. FilterFoldersCommandHandler lets the
 * user pick a section folder from an action sheet.
 */
using Evsavik.Controls;
using Evsavik.Helpers;
using Evsavik.Models;
using Evsavik.Models.Audit;
using Evsavik.ViewModel.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Evsavik.ViewModel.GenericAudits
{
    public partial class GenericAuditViewModel : ViewModelBase
    {
        /// <summary>
        /// Reloads the instance from local storage and walks only the questions of the given
        /// section. On the first missing answer that counts, it marks that section incomplete and
        /// returns. Each question that passes sets the flag to true, so it ends true only if every
        /// question in the section passes. The section is expected to be present in SectionsList.
        /// Exceptions are logged and swallowed.
        /// </summary>
        public async Task CheckSectionCompletion(int sectionId)
        {
            try
            {
                LoggingManager.Enter(nameof(CheckSectionCompletion), _currentPage);
                var detailsDto = new Dtos.Audits.AuditInstanceDetailsDto();
               
                // A null or blank GUID becomes Guid.Empty. A non-blank string that is not a GUID
                // makes the Guid constructor throw, which lands in the catch below.
                var GuId = string.IsNullOrWhiteSpace(_auditInstanceDetails.AuditInstanceGuid) ? Guid.Empty : new Guid(_auditInstanceDetails.AuditInstanceGuid);
                

                detailsDto = await Services.GenericAudit.GenericAuditInstanceService
                .Instance
                .AuditInstanceDetailsFromLocal(_auditInstanceDetails.Id, GuId);
                
                
                
                // With no questions at all, the section flag is left as it was.
                if (detailsDto.Questions.ToList().Count > 0)
                {
                    foreach (var item in detailsDto.Questions.ToList().Where(x => x.SectionId == sectionId).ToList())
                    {
                        // A non-MultiAnswer question that is optional and unanswered, and a
                        // MultiAnswer question with no answers, skip the first-answer checks and
                        // do not fail the section.
                        var skipFirstAnswerCheck = false;
                        // The answer-type test ignores case here, so "multianswer" and
                        // "MultiAnswer" are treated alike. The subquestion filters below compare
                        // case-sensitively.
                        if (item.SelectedAnswers == null || !item.SelectedAnswers.Any())
                        {
                            if (item.AnswerType.ToLower() != "MultiAnswer".ToLower())
                            {
                                if (item.IsAnswerRequired)
                                {
                                    SectionsList.Where(x => x.Id == sectionId).FirstOrDefault().IsSectionCompleted = false;
                                    return;
                                }
                            }
                            skipFirstAnswerCheck = true;
                        }
                        // When the first answer neither produces an action nor shows subquestions,
                        // nothing further is required. When it shows subquestions, each remaining
                        // subquestion needs at least one answer, whether or not it is required.
                        if (!skipFirstAnswerCheck && item.SelectedAnswers.ToList()[0].ProduceAction == false)
                        {
                            if (item.SelectedAnswers.ToList()[0].ShowSubQuestion == true)
                            {
                                // This overwrites SubQuestions on the loaded DTO, dropping
                                // MultiAnswer subquestions before they are checked.
                                item.SubQuestions = item.SubQuestions.Where(x => x.AnswerType != "MultiAnswer").ToList();
                                foreach (var subitem in item.SubQuestions.ToList())
                                {
                                    if (subitem.SelectedAnswers == null || !subitem.SelectedAnswers.Any())
                                    {
                                        SectionsList.Where(x => x.Id == sectionId).FirstOrDefault().IsSectionCompleted = false;
                                        return;
                                    }
                                }
                            }
                        }
                        // FirstOrDefault with the null-conditional operator covers the skipped
                        // cases, where SelectedAnswers is null or empty. In those cases answerDto
                        // is null and this block does nothing.
                        var answerDto = item.SelectedAnswers?.FirstOrDefault();
                        if (answerDto != null)
                        {
                            if (answerDto.ProduceAction == false)
                            {
                                if (answerDto.ShowSubQuestion == true)
                                {
                                    item.SubQuestions = item.SubQuestions.Where(x => x.AnswerType != "MultiAnswer").ToList();

                                    foreach (var subitem in item.SubQuestions)
                                    {
                                        if (subitem.SelectedAnswers == null || !subitem.SelectedAnswers.Any())
                                        {
                                            SectionsList.Where(x => x.Id == sectionId).FirstOrDefault().IsSectionCompleted = false;
                                            return;
                                        }
                                    }
                                }
                            }
                        }


                        // If a later question in the loop fails, it resets this to false and
                        // returns. A passing question therefore only leaves the flag true
                        // provisionally.
                        SectionsList.Where(x => x.Id == sectionId).FirstOrDefault().IsSectionCompleted = true;
                    }
                }
                // Exit is logged only when the loop runs to the end. Early returns and exceptions
                // skip it.
                LoggingManager.Exit(nameof(CheckSectionCompletion), _currentPage);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Returns true only when every check passes. The checks run in this order: question
        /// answers, subquestion answers, pending action questions, pending action sections,
        /// auditor, then rating. Each failing branch sets IsSubmitEnabled to false before
        /// returning. If an exception is thrown, the method returns false but leaves
        /// IsSubmitEnabled unchanged.
        /// </summary>
        public async Task<bool> CheckComplete()
        {
            try
            {
                LoggingManager.Enter(nameof(CheckComplete), _currentPage);
                var instanceDetails = new Dtos.Audits.AuditInstanceDetailsDto();

                // An instance with a server id is looked up by that id and Guid.Empty. Otherwise
                // it is looked up by its local GUID with no id.
                if (_auditInstance.AuditInstanceId != 0)
                {
                    instanceDetails = await Services.GenericAudit.GenericAuditInstanceService
                        .Instance
                        .AuditInstanceDetailsFromLocal(_auditInstance.AuditInstanceId, Guid.Empty);
                }
                else
                {
                    instanceDetails = await Services.GenericAudit.GenericAuditInstanceService
                        .Instance
                        .AuditInstanceDetailsFromLocal(null, new Guid(_auditInstance.AuditInstanceGuid ?? Guid.Empty.ToString()));
                }
                bool result = true;

                // Questions without a section are ignored, but only if at least one question has a
                // section. For example, section ids 5, null and 7 check two questions, while null,
                // null and null check all three.
                if (instanceDetails.Questions.Any(x => x.SectionId != null))
                {
                    instanceDetails.Questions = instanceDetails.Questions.Where(x => x.SectionId != null).ToList();
                }
                foreach (var item in instanceDetails.Questions)
                {


                    // A required question fails the audit when it has no answers.
                    if (item.IsAnswerRequired)
                    {
                        if (item.SelectedAnswers == null || item.SelectedAnswers.Count() <= 0)
                        {
                            result = false;

                            IsSubmitEnabled = result;
                            return result;
                        }


                        // For an answered required question, the first answer decides about
                        // subquestions. If that answer produces no action and shows subquestions,
                        // each required non-MultiAnswer subquestion must be answered.
                        var answerDto = item.SelectedAnswers?.FirstOrDefault();
                        if (answerDto != null)
                        {
                            if (answerDto.ProduceAction == false)
                            {
                                if (answerDto.ShowSubQuestion == true)
                                {

                                    item.SubQuestions = item.SubQuestions.Where(x => x.AnswerType != "MultiAnswer").ToList();

                                    foreach (var subitem in item.SubQuestions)
                                    {
                                        if (subitem.IsAnswerRequired)
                                        {
                                            if (subitem.SelectedAnswers == null || subitem.SelectedAnswers.Count() <= 0)
                                            {
                                                result = false;

                                                IsSubmitEnabled = result;
                                                return result;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Optional questions are not checked themselves, but their required
                        // subquestions can still block submission.
                        if (item.AnswerType != "MultiAnswer")
                        {
                            // This branch handles an optional, unanswered non-MultiAnswer
                            // question.
                            if (item.SelectedAnswers == null || item.SelectedAnswers.Count() <= 0)
                            {
                                item.SubQuestions = item.SubQuestions.Where(x => x.AnswerType != "MultiAnswer").ToList();
                                foreach (var subitem in item.SubQuestions)
                                {
                                    if (subitem.IsAnswerRequired && item.SelectedAnswers != null && item.SelectedAnswers.Count() > 0)
                                    {

                                        if (subitem.SelectedAnswers == null || subitem.SelectedAnswers.Count() <= 0)
                                        {
                                            result = false;

                                            IsSubmitEnabled = result;
                                            return result;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // For an answered optional question, required subquestions count
                                // only when the first answer's ShowSubQuestion converts to true.
                                // Unlike the required branch, ProduceAction is not consulted here.
                                item.SubQuestions = item.SubQuestions.Where(x => x.AnswerType != "MultiAnswer").ToList();

                                foreach (var subitem in item.SubQuestions)
                                {
                                    if (subitem.IsAnswerRequired && Convert.ToBoolean(item.SelectedAnswers.ToList()[0].ShowSubQuestion))
                                    {
                                        if (subitem.SelectedAnswers == null || subitem.SelectedAnswers.Count() <= 0)
                                        {
                                            result = false;
                                            IsSubmitEnabled = result;
                                            return result;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // For an optional MultiAnswer question, each required non-MultiAnswer
                            // subquestion must be answered, whatever the question's own answers
                            // are.
                            item.SubQuestions = item.SubQuestions.Where(x => x.AnswerType != "MultiAnswer").ToList();
                            foreach (var subitem in item.SubQuestions)
                            {
                                if (subitem.IsAnswerRequired)
                                {
                                    if (subitem.SelectedAnswers == null || subitem.SelectedAnswers.Count() <= 0)
                                    {
                                        result = false;
                                        IsSubmitEnabled = result;
                                        return result;
                                    }
                                }
                            }
                        }
                    }
                }


                // Fetches the questions and sections that still have pending actions for this
                // instance from local storage.
                var resul = await Services.Local
                    .AuditLocalServices
                    .GenericAuidtInstanceLocalService
                    .Instance
                    .GetPendingQuestionsListFromLocal(_auditInstance);

                if (resul?.PendingActionQuestions != null && resul.PendingActionQuestions.ToList().Count > 0)
                {
                    foreach (var ques in resul.PendingActionQuestions)
                    {
                        // Only the first selected answer is inspected. It passes if an action was
                        // created or it carries a non-blank comment. For example, ActionCreated
                        // false with the comment "ok" passes, while ActionCreated null with a
                        // comment of spaces fails.
                        if (ques.SelectedAnswers.ToList()[0].ActionCreated != true &&
                            string.IsNullOrWhiteSpace(ques.SelectedAnswers.ToList()[0].Comment))
                        {
                            result = false;
                            IsSubmitEnabled = result;
                            return result;
                        }
                    }
                }

                // Any pending action section at all blocks submission.
                if (resul?.PendingActionSections != null && resul.PendingActionSections.ToList().Count > 0)
                {
                    result = false;
                    IsSubmitEnabled = result;
                    return result;
                }
                // An auditor employee must be set. While the rating question is visible, an
                // outcome status is required as well.
                if (instanceDetails.AuditedByEmployeeId.HasValue)
                {
                    if (AuditRatingQuestionVisibility)
                    {
                        if (instanceDetails.AuditOutcomeStatusId.HasValue)
                        { }
                        else
                        {
                            result = false;
                            IsSubmitEnabled = result;
                            return result;
                        }
                    }
                }
                else
                {
                    result = false;
                    IsSubmitEnabled = result;
                    return result;
                }
                // Reached only when no check has failed, so submission becomes enabled.
                IsSubmitEnabled = result;
                LoggingManager.Exit(nameof(CheckComplete), _currentPage);
                return result;
            }
            catch (System.Exception ex)
            {
                LoggingManager.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Offers the folder names in an action sheet and selects the folder whose name matches the
        /// choice. With duplicate names, the first match wins. When the result matches no name, for
        /// example after a dismissal, the current selection is kept.
        /// </summary>
        private async Task FilterFoldersCommandHandler()
        {
            try
            {
                
                if (AuditSectionFolders != null && AuditSectionFolders.Count > 0)
                {
                    var filterFolderIds = new List<string>();
                    foreach (var data in AuditSectionFolders)
                    {
                        filterFolderIds.Add(data.Name);
                    }
                    var actionSheetResult = await Application.Current.MainPage.DisplayActionSheet(
                        "Select folder", "Cancel", null, filterFolderIds.ToArray());

                    var selectedFilterItem = AuditSectionFolders.FirstOrDefault(x => x.Name == actionSheetResult);

                    if (selectedFilterItem != null)
                    {
                        SelectedAuditSectionFolder = selectedFilterItem;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// BusyCounter is set for the whole load. The summary is read from local storage even when
        /// online, so offline users see the last summary that was cached.
        /// </summary>
        public async Task SummaryHandler()
        {
            try
            {
                LoggingManager.Enter("SummaryCommandHandler", _currentPage);
                // BusyCounter is reset to 0 on the success path and in the outer catch.
                BusyCounter = 1;
                // The instance details are reloaded before anything else on the summary tab is
                // filled.
                await ReloadAuditInstanceDetails(true);
                // The risk and overall-comment buttons follow the current edit permission.
                IsRiskEnable = IsEditEnable;
                IsOverAllCommentBtnenable = IsEditEnable;
                // Both yes and no buttons are reset to grey.
                YesBtnColor = Color.FromHex("#D3D3D3");
                NoBtnColor = Color.FromHex("#D3D3D3");

                var summaryDetails = new Dtos.Audits.AuditSummaryDto();
                // A server fetch happens only with a network connection and a server-side instance
                // id. The fetched summary is cached locally under the instance GUID.
                if (NetworkConnectionIdentifier.NetworkConnectionStatus() && _auditInstance.AuditInstanceId != 0)
                {
                    summaryDetails = await Services.GenericAuditService.Instance.GetAuditSummary(_auditInstance.AuditInstanceId);

                    await Services.Local
                        .AuditLocalServices
                        .GenericAuditLocalServices
                        .Instance
                        .LoadAuditSummaryToLocal(summaryDetails,_auditInstance.AuditInstanceGuid);
                }

                // This always reads from local storage, so after a fetch it returns the copy just
                // stored.
                summaryDetails = await Services.Local
                    .AuditLocalServices
                    .GenericAuditLocalServices
                    .Instance
                    .GetAuditSummaryFromLocal(_auditInstance.AuditInstanceGuid);



                if (summaryDetails != null)
                {
                    // Missing risk data falls back to "no risk", "no rating" or grey (#D3D3D3).
                    // Each details/no-details visibility pair is set as complements, so exactly
                    // one of the two is shown.
                    CurrentAuditStaus = summaryDetails.RiskOverviewDetails?.CurrentAuditLastRisk?.RiskFactor ?? "no risk";
                    AuditStatusColor = GetRsikFactorColor(summaryDetails.RiskOverviewDetails?.CurrentAuditLastRisk?.RiskFactor);
                    Factor = summaryDetails.RiskOverviewDetails?.CurrentAuditLastRisk?.RiskFactor;
                    Severity = summaryDetails.RiskOverviewDetails?.CurrentAuditLastRisk?.RiskSeverity;
                    CurrentAuditlikliHood = summaryDetails.RiskOverviewDetails?.CurrentAuditLastRisk?.RiskLikelihood;
                    Impacts = summaryDetails.RiskOverviewDetails?.CurrentAuditLastRisk?.Impacts;
                    CategoryOfRisk = summaryDetails.RiskOverviewDetails?.CurrentAuditLastRisk?.RiskCategory;
                    RiskDetailsOfCurrentAuditVisibility = summaryDetails.RiskOverviewDetails?.CurrentAuditLastRisk?.RiskFactor != null;
                    NoRiskDetailsAlertForCurrentAuditVisibility = RiskDetailsOfCurrentAuditVisibility != true;
                    CurrentAuditRiskStatus = summaryDetails?.RiskOverviewDetails?.CurrentAuditLastRisk?.Outcome2Name ?? "no rating";
                    CurrentAuditRateBackground = Color.FromHex(summaryDetails.RiskOverviewDetails?.CurrentAuditLastRisk?.Outcome2HexColor ?? "#D3D3D3");
                    AuditRating = summaryDetails?.RiskOverviewDetails?.CurrentAuditLastRisk?.Outcome2Name;
                    CurrentAuditRatingVisibility = !string.IsNullOrWhiteSpace(AuditRating);
                    NoratingAlertForCurrentAuditVisibility = CurrentAuditRatingVisibility != true;
                    PreviousAuditStatus = summaryDetails.RiskOverviewDetails?.PreviousAuditLastRisk?.RiskFactor ?? "no risks";
                    PreviousRiskLevelStatusColor = GetRsikFactorColor(summaryDetails.RiskOverviewDetails?.PreviousAuditLastRisk?.RiskFactor);
                    PreviousFactor = summaryDetails.RiskOverviewDetails?.PreviousAuditLastRisk?.RiskFactor;
                    PreviousSeverity = summaryDetails.RiskOverviewDetails?.PreviousAuditLastRisk?.RiskSeverity;
                    PreviousLikelihood = summaryDetails.RiskOverviewDetails?.PreviousAuditLastRisk?.RiskLikelihood;
                    PreviousImpacts = summaryDetails.RiskOverviewDetails?.PreviousAuditLastRisk?.Impacts;
                    PreviousCategory = summaryDetails.RiskOverviewDetails?.PreviousAuditLastRisk?.RiskCategory;
                    // For previous-audit risk, details count as present only when the factor is
                    // non-blank, whereas current-audit details need only a non-null factor.
                    PreviousAuditRiskdetails = !string.IsNullOrWhiteSpace(PreviousFactor);
                    NoPreviousRiskVisibility = PreviousAuditRiskdetails != true;
                    PreviousAuditatingSatus = summaryDetails.RiskOverviewDetails?.PreviousAuditLastRisk?.Outcome2Name ?? "no rating";
                    PreviousAuditRateBackgroundColor = Color.FromHex(summaryDetails.RiskOverviewDetails?.PreviousAuditLastRisk?.Outcome2HexColor ?? "#D3D3D3");
                    PreviousAuditRating = summaryDetails.RiskOverviewDetails?.PreviousAuditLastRisk?.Outcome2Name;
                    PreviousratingDetailsVisibility = !string.IsNullOrWhiteSpace(PreviousAuditRating);
                    NoRatingAlertForCurrentAuditVisibility = PreviousratingDetailsVisibility != true;

                    // TimeLineFilterItems and _timeLineFilterListCopy2 are given the same list
                    // instance, not two copies.
                    if (summaryDetails.TimelineEntryTypes != null)
                    {
                        var timeLimeFilterData = new List<TimeLineFilterModel>();
                        foreach (var data in summaryDetails.TimelineEntryTypes)
                        {
                            var timeLine = new TimeLineFilterModel();
                            timeLine = ConvertDtoToModel(data);
                            timeLimeFilterData.Add(timeLine);
                        }

                        TimeLineFilterItems = timeLimeFilterData;
                        _timeLineFilterListCopy2 = timeLimeFilterData;
                    }

                    // Every filter starts selected. If the summary has no entry types, the
                    // existing TimeLineFilterItems are used.
                    SelectedTimeLineFilterList = TimeLineFilterItems.Select(x => x.Name).ToList();

                    // Each filter row is given 33 units of height, so 4 filters give 132.
                    TimeLinefilterHeight = TimeLineFilterItems.Count * 33;
                    var result = new List<TimeLineModel>();
                    foreach (var item in summaryDetails.AuditTimelineEntries)
                    {
                        var timeline = ConvertDtoToModel(item);
                        result.Add(timeline);
                    }
                    // The copy and the displayed source are the same list reference.
                    TimrLineItemSourceCopy = result;
                    TimrLineItemSource = TimrLineItemSourceCopy;
                }
                // Loads the lists of risk options: categories, likelihoods, hazard levels and
                // impacts. Any list that is null, or whose parent object is null, becomes an empty
                // list.
                var detailsDto = await Services.Local
                    .AuditLocalServices
                    .GenericAuditLocalServices
                    .Instance
                    .GetRiskOverViewDetailsFromServer();
                var categoriesDto = detailsDto?.RiskCategories;
                var categoryDescriptions = new List<string>();
                if (categoriesDto != null)
                {
                    foreach (var item in categoriesDto)
                    {
                        // Only each category's Description text is kept for display.
                        categoryDescriptions.Add(item.Description);
                    }
                }
                Categories = categoryDescriptions;
                var likelihoods = detailsDto?.RiskLikelihoods;
                var likelihoodDescriptions = new List<string>();
                if (likelihoods != null)
                {
                    foreach (var item in likelihoods)
                    {
                        likelihoodDescriptions.Add(item.Description);
                    }
                }
                Likelihoods = likelihoodDescriptions;
                var hazards = detailsDto?.LevelOfHazards;
                var hazardDescriptions = new List<string>();
                if (hazards != null)
                {
                    foreach (var item in hazards)
                    {
                        hazardDescriptions.Add(item.Description);
                    }
                }
                Hazards = hazardDescriptions;
                var impactsDto = detailsDto?.Impacts;
                var impactModels = new List<RiskImpactsModel>();
                if (impactsDto != null)
                {
                    foreach (var item in impactsDto)
                    {
                        var model = ConvertDtoToModel(item);
                        impactModels.Add(model);
                    }
                }
                // _riskImpactsListCopy keeps the full impact list, and _totalAvailableImpacts
                // records its size. For example, 6 impacts give 6.
                _riskImpactsListCopy = impactModels;
                ImpactsList = _riskImpactsListCopy;
                _totalAvailableImpacts = _riskImpactsListCopy.Count;

                // Completion is re-checked only when online and the instance has a server id. A
                // failure is logged here without stopping the rest of the summary load.
                if (NetworkConnectionIdentifier.NetworkConnectionStatus() && _auditInstance.AuditInstanceId != 0)
                {
                    try
                    {
                        await CheckComplete();
                    }
                    catch (System.Exception ex)
                    {
                        LoggingManager.Error(ex);
                    }
                }

                // SearchTimeLine runs after the timeline lists have been rebuilt above.
                SearchTimeLine();
                // BusyCounter is cleared on success here, and on failure in the catch.
                BusyCounter = 0;
                LoggingManager.Exit("SummaryCommandHandler", _currentPage);
            }
            catch (System.Exception ex)
            {
                LoggingManager.Error(ex);
                // The busy state is cleared even when loading fails partway.
                BusyCounter = 0;
            }
        }
    }
}
