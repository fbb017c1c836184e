/*
 * Builds the actions list for an audit instance. It reads the instance's pending and answered
 * action data from local storage, turns each entry into a GenericQuestionModel, and publishes the
 * result through ActionsList and ActionsListVisibility. Pending questions and pending sections are
 * converted first and become the new ActionsList, and answered action questions and action
 * sections are appended after them. When an answered entry's stored action details are missing or
 * have a blank title, the action is fetched from the remote service if a network connection is
 * reported, written into the local action table, and read back before mapping. The whole load runs
 * in one try block and reports success or failure through the returned bool.
 */
using Evsavik.Controls;
using Evsavik.Dal;
using Evsavik.Dtos.Audits;
using Evsavik.Helpers;
using Evsavik.Models;
using Evsavik.Models.Audit;
using Evsavik.Services;
using Evsavik.Services.Local.AuditLocalServices;
using Evsavik.ViewModel.Base;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Evsavik.ViewModel.GenericAudits
{
    public partial class GenericAuditViewModel : ViewModelBase
    {
        /// <summary>
        /// Returns true when the load finishes and false when any exception is thrown inside it.
        /// The exception is logged and swallowed, so callers only see the bool. Every step is
        /// awaited in turn, so entries are added in the order the local service returns them and no
        /// two remote fetches overlap.
        /// </summary>
        public async Task<bool> LoadAuditActionsData()
        {
            try
            {
                // This enter log is paired with the exit log at the end of the try block. On
                // failure only the error is logged, so an enter with no matching exit marks a load
                // that threw.
                LoggingManager.Enter("ActionsCommandHandler", _currentPage);
                // Marks the page busy for the whole load; it is set back to 0 on success and on
                // failure.
                BusyCounter = 1;

                var actions = new GenericAuditDetailsDto();
                // The local service returns either null or a DTO holding four collections: pending
                // questions, pending sections, answered action questions and action sections. Any
                // of those collections may itself be null, and the guards below treat null the
                // same as empty.
                actions = await Services.Local.AuditLocalServices.GenericAuidtInstanceLocalService.Instance
                    .GetPendingQuestionsListFromLocal(_auditInstance);

                // When the local read yields null, nothing below runs and ActionsList keeps
                // whatever it held before. The visibility flag set after this block then reflects
                // that earlier list.
                if (actions != null)
                {
                    // Collects the pending entries. This collection replaces ActionsList as a
                    // whole rather than being merged into it, so entries from an earlier load are
                    // dropped.
                    ObservableCollection<GenericQuestionModel> pendingActionQuestionsModel =
                           new ObservableCollection<GenericQuestionModel>();

                    // The null test has to come first, because ToList on a null sequence throws.
                    // The count test skips the loop for an empty collection.
                    if (actions.PendingActionQuestions != null && actions.PendingActionQuestions.ToList().Count > 0)
                    {
                        foreach (var action in actions.PendingActionQuestions)
                        {
                            // Each pending question is converted one at a time with an await, so
                            // the model order matches the source order.
                            var pendingQuestionDto = await ConvertPendingQuestionDtoToModelAsync(action);
                            pendingActionQuestionsModel.Add(pendingQuestionDto);
                        }
                    }
                    // Pending sections go through the same async converter as pending questions
                    // and are appended after them. In the final list, all pending questions
                    // therefore come before all pending sections.
                    if (actions.PendingActionSections != null && actions.PendingActionSections.ToList().Count > 0)
                    {
                        foreach (var action in actions.PendingActionSections)
                        {
                            var pendingQuestionDto = await ConvertPendingQuestionDtoToModelAsync(action);
                            pendingActionQuestionsModel.Add(pendingQuestionDto);
                        }
                    }

                    // Assigned before the answered actions are built. Those entries are later
                    // added one by one to this same instance, so the pending entries are in place
                    // first and each answered entry follows as it is added.
                    ActionsList = pendingActionQuestionsModel;

                    // Holds answered action questions and action sections until both loops finish.
                    // They are appended to ActionsList only at the end, after the pending entries.
                    ObservableCollection<GenericQuestionModel> actionQuestionsModel =
                             new ObservableCollection<GenericQuestionModel>();

                    // For each answered action question, the local action record is looked up
                    // first. The remote path runs only when that lookup fails or returns a record
                    // with a blank title.
                    if (actions.ActionQuestions != null && actions.ActionQuestions.ToList().Count > 0)
                    {
                        foreach (var actionQuestion in actions.ActionQuestions)
                        {
                            var actionDetails = new ActionOverviewDto();
                            // Local lookup keyed on the question instance GUID, the same GUID that
                            // the row written below is stamped with.
                            actionDetails = await Services.Local.AuditLocalServices.GenericAuidtInstanceLocalService.Instance.GetActionDetails(actionQuestion.QuestionInstanceGuid);

                            // A record whose ActionTitle is null, empty or whitespace counts as
                            // not yet downloaded even when the record itself exists, so a partly
                            // filled row still triggers a refresh.
                            if (actionDetails == null || string.IsNullOrWhiteSpace(actionDetails.ActionTitle))
                            {
                                // The action id comes from the first selected answer only. With no
                                // selected answers the index throws and the load ends in the catch
                                // with false. A null ActionId on that answer becomes 0, and 0 is
                                // what is sent to the remote call.
                                int actionId = actionQuestion.SelectedAnswers.ToList()[0].ActionId.GetValueOrDefault();

                                //Action details not yet saved into local db; call actions API and save in local
                                if (Controls.NetworkConnectionIdentifier.NetworkConnectionStatus())
                                {
                                    // When no connection is reported, no fetch happens and control
                                    // drops to the second local read, with no new row written
                                    // here.
                                    var actionDto = await GenericAuditService.Instance.GetActionDetails(actionId);

                                    // A null result from the service skips the write, but the
                                    // local record is still re-read below.
                                    if (actionDto != null)
                                    {
                                        // Builds a local row from the remote action. ActionGuid
                                        // starts as a new GUID and is swapped for the stored one
                                        // below if a row for this action id exists. DateDue keeps
                                        // only the string form of the date part, or null when the
                                        // remote date is null. QuestionInstanceGuid ties the row
                                        // to this question for the next lookup. LevelId and the
                                        // risk-level ids come from the local record when there was
                                        // one; otherwise LevelId falls back to the remote value
                                        // and the risk ids take their default.
                                        var auditActionDetails = new Dal.Entities.Audits.AuditActionsEntity
                                        {
                                            ActionGuid = Guid.NewGuid().ToString(),
                                            ActionDescription = actionDto.ActionDescription,
                                            ActionId = actionDto.ActionId,
                                            ActionIdView = actionDto.ActionIdView,
                                            ActionOwnerFullName = actionDto.ActionOwnerFullName,
                                            ActionOwnerGradeId = actionDto.ActionOwnerGradeId,
                                            ActionOwnerGradeName = actionDto.ActionOwnerGradeName,
                                            ActionResponsibleEmpFullName = actionDto.ActionResponsibleEmpFullName,
                                            ActionResponsibleEmpGradeId = actionDto.ActionResponsibleEmpGradeId,
                                            ActionResponsibleEmpGradeName = actionDto.ActionResponsibleEmpGradeName,
                                            ActionTitle = actionDto.ActionTitle,
                                            ArchivedDate = actionDto.ArchivedDate,
                                            AreaManagerEmail = actionDto.AreaManagerEmail,
                                            AreaManagerFullName = actionDto.AreaManagerFullName,
                                            AuditInstanceId = actionDto.AuditInstanceId,
                                            CategoryDesc = actionDto.CategoryDesc,
                                            CategoryFk = actionDto.CategoryFk,
                                            CategoryIconPath = actionDto.CategoryIconPath,
                                            CategoryShort = actionDto.CategoryShort,
                                            CompletitionPercentage = actionDto.CompletitionPercentage,
                                            CreatedByFk = actionDto.CreatedByFk,
                                            CreatedByFullName = actionDto.CreatedByFullName,
                                            DateDue = actionDto.DateDue?.Date.ToString(),
                                            EmployeeFk = actionDto.EmployeeFk,
                                            EndDate = actionDto.EndDate,
                                            ExternalReportId = actionDto.ExternalReportId,
                                            FirstUpdateRequest = actionDto.FirstUpdateRequest,
                                            FlagClearedDate = actionDto.FlagClearedDate,
                                            Flagged = actionDto.Flagged,
                                            FlagSetDate = actionDto.FlagSetDate,
                                            HomeId = actionDto.HomeId,
                                            HomeManagerEmail = actionDto.HomeManagerEmail,
                                            HomeName = actionDto.HomeName,
                                            IsArchived = actionDto.IsArchived,
                                            KLOEDesc = actionDto.KLOEDesc,
                                            KLOEIconPath = actionDto.KLOEIconPath,
                                            KLOEId = actionDto.KLOEId,
                                            LastUpdateRequest = actionDto.LastUpdateRequest,
                                            LoggedUserEmail = actionDto.LoggedUserEmail,
                                            LoggedUserFullName = actionDto.LoggedUserFullName,
                                            ManagerRoleName = actionDto.ManagerRoleName,
                                            OwnerFk = actionDto.OwnerFk,
                                            OwnerString = actionDto.OwnerString,
                                            PriorityDesc = actionDto.PriorityDesc,
                                            PriorityFK = actionDto.PriorityFK,
                                            PriorityShort = actionDto.PriorityShort,
                                            QuestionInstanceId = actionDto.QuestionInstanceId,
                                            RegionName = actionDto.RegionName,
                                            RelatedKloes = actionDto.RelatedKloes,
                                            ResponsibleString = actionDto.ResponsibleString,
                                            SecondUpdateRequest = actionDto.SecondUpdateRequest,
                                            StartDate = actionDto.StartDate,
                                            StateDescription = actionDto.StateDescription,
                                            StateDescriptionShort = actionDto.StateDescriptionShort,
                                            StateFk = actionDto.StateFk,
                                            StatusDescription = actionDto.StatusDescription,
                                            StatusDescriptionShort = actionDto.StatusDescriptionShort,
                                            StatusFk = actionDto.StatusFk,
                                            ThirdUpdateRequest = actionDto.ThirdUpdateRequest,
                                            ActionTipComment = actionDto.ActionTipComment,
                                            TipAddedDate = actionDto.TipAddedDate,
                                            TipAddedByEmployeeId = actionDto.TipAddedByEmployeeId,
                                            TipAddedByEmployeeName = actionDto.TipAddedByEmployeeName,
                                            QuestionInstanceGuid = actionQuestion.QuestionInstanceGuid,
                                            AuditTypeId = _auditInstance.GenericAuditTypeId,
                                            LevelId = actionDetails?.LevelId ?? actionDto.LevelId,
                                            LessonsLearnt = actionDto.LessonsLearnt,
                                            IsCqcBreach = actionDto.IsCqcBreach,
                                            RiskLevelLikelihoodId = actionDetails != null ? actionDetails.RiskLevelLikelihoodId : default,
                                            RiskLevelImpactDescriptorId = actionDetails != null ? actionDetails.RiskLevelImpactDescriptorId : default
                                        };

                                        // Looks for an existing local row by the action id taken
                                        // from the answer, not the id in the remote DTO.
                                        var action = await LocalDatabaseService.Instance.GenericAuditActionTable.Where(x => x.ActionId == actionId).FirstOrDefaultAsync();
                                        // Reusing the stored ActionGuid means the written row
                                        // carries the identifier already stored for this action,
                                        // rather than the new GUID made above.
                                        if (action!=null)
                                            auditActionDetails.ActionGuid = action.ActionGuid;

                                        // Insert-or-replace adds the row, or replaces a stored row
                                        // with the same primary key.
                                        await LocalDatabaseService.Instance.InsertOrReplaceAsync(auditActionDetails);
                                    }
                                }
                                // Re-reads through the same local lookup, so the mapping below
                                // uses the local representation both after a successful write and
                                // when the fetch was skipped. The result can still be null or have
                                // no title.
                                actionDetails = await Services.Local.AuditLocalServices.GenericAuidtInstanceLocalService.Instance.GetActionDetails(actionQuestion.QuestionInstanceGuid);
                            }

                            // Starts the model from the question DTO itself. When a record exists,
                            // the action fields copied below overwrite whatever the converter set;
                            // otherwise the model carries only the converter's output.
                            var actionDTo = ConvertActionQuestionDtoToModel(actionQuestion);

                            // When the local record is still null, every action field stays as the
                            // converter set it, and only the owner and responsible placeholders
                            // below apply.
                            if (actionDetails != null)
                            {
                                // Copies the stored action onto the model field by field. The
                                // values are the local record's, whether they came from an earlier
                                // save or from the row just written.
                                actionDTo.ActionDescription = actionDetails.ActionDescription;
                                actionDTo.ActionId = actionDetails.ActionId;
                                actionDTo.ActionIdView = actionDetails.ActionIdView;
                                actionDTo.ActionOwnerFullName = actionDetails.ActionOwnerFullName;
                                actionDTo.ActionOwnerGradeId = actionDetails.ActionOwnerGradeId;
                                actionDTo.ActionOwnerGradeName = actionDetails.ActionOwnerGradeName;
                                actionDTo.ActionResponsibleEmpFullName = actionDetails.ActionResponsibleEmpFullName;
                                actionDTo.ActionResponsibleEmpGradeId = actionDetails.ActionResponsibleEmpGradeId;
                                actionDTo.ActionResponsibleEmpGradeName = actionDetails.ActionResponsibleEmpGradeName;
                                actionDTo.ActionTipComment = actionDetails.ActionTipComment;
                                actionDTo.ActionTitle = actionDetails.ActionTitle;
                                actionDTo.Activities = actionDetails.Activities;
                                actionDTo.AdditionalManagerEmails = actionDetails.AdditionalManagerEmails;
                                actionDTo.ArchivedDate = actionDetails.ArchivedDate;
                                actionDTo.AreaManagerEmail = actionDetails.AreaManagerEmail;
                                actionDTo.AreaManagerFullName = actionDetails.AreaManagerFullName;
                                actionDTo.CategoryDesc = actionDetails.CategoryDesc;
                                actionDTo.CategoryFk = actionDetails.CategoryFk;
                                actionDTo.CategoryIconPath = actionDetails.CategoryIconPath;
                                actionDTo.CategoryShort = actionDetails.CategoryShort;
                                actionDTo.CompletitionPercentage = actionDetails.CompletitionPercentage;
                                actionDTo.ConnectedPrompts = actionDetails.ConnectedPrompts;
                                actionDTo.CreatedByFk = actionDetails.CreatedByFk;
                                actionDTo.CreatedByFullName = actionDetails.CreatedByFullName;
                                actionDTo.DateDue = actionDetails.DateDue;
                                actionDTo.EmployeeFk = actionDetails.EmployeeFk;
                                actionDTo.EndDate = actionDetails.EndDate;
                                actionDTo.ExternalReport = actionDetails.ExternalReport;
                                actionDTo.ExternalReportId = actionDetails.ExternalReportId;
                                actionDTo.FirstUpdateRequest = actionDetails.FirstUpdateRequest;
                                actionDTo.FlagClearedDate = actionDetails.FlagClearedDate;
                                actionDTo.Flagged = actionDetails.Flagged;
                                // IsFlagged is true whenever Flagged holds any value, whatever
                                // that value is. Only a null Flagged gives false.
                                actionDTo.IsFlagged = actionDetails.Flagged.HasValue ;
                                actionDTo.FlagSetDate = actionDetails.FlagSetDate;
                                actionDTo.HomeId = actionDetails.HomeId;
                                actionDTo.HomeManagerEmail = actionDetails.HomeManagerEmail;
                                actionDTo.HomeName = actionDetails.HomeName;
                                actionDTo.IsArchived = actionDetails.IsArchived;
                                actionDTo.KLOEDesc = actionDetails.KLOEDesc;
                                actionDTo.KLOEIconPath = actionDetails.KLOEIconPath;
                                actionDTo.KLOEId = actionDetails.KLOEId;
                                actionDTo.LastUpdateRequest = actionDetails.LastUpdateRequest;
                                actionDTo.LoggedUserEmail = actionDetails.LoggedUserEmail;
                                actionDTo.LoggedUserFullName = actionDetails.LoggedUserFullName;
                                actionDTo.ManagerRoleName = actionDetails.ManagerRoleName;
                                actionDTo.OwnerFk = actionDetails.OwnerFk;
                                // OwnerString falls back to the owner's full name only when it is
                                // null. An empty or whitespace string is kept here and then
                                // replaced by the placeholder below.
                                actionDTo.OwnerString = actionDetails.OwnerString != null ? actionDetails.OwnerString : actionDetails.ActionOwnerFullName;
                                actionDTo.PriorityDesc = actionDetails.PriorityDesc;
                                actionDTo.PriorityFK = actionDetails.PriorityFK;
                                actionDTo.PriorityShort = actionDetails.PriorityShort;
                                actionDTo.QuestionInstanceId = actionDetails.QuestionInstanceId;
                                actionDTo.RegionName = actionDetails.RegionName;
                                actionDTo.RelatedKloes = actionDetails.RelatedKloes;
                                // Uses the same null-only fallback as OwnerString, drawing on the
                                // responsible employee's full name.
                                actionDTo.ResponsibleString = actionDetails.ResponsibleString != null ? actionDetails.ResponsibleString : actionDetails.ActionResponsibleEmpFullName;
                                actionDTo.SecondUpdateRequest = actionDetails.SecondUpdateRequest;
                                actionDTo.StartDate = actionDetails.StartDate;
                                actionDTo.StateDescription = actionDetails.StateDescription;
                                actionDTo.StateDescriptionShort = actionDetails.StateDescriptionShort;
                                actionDTo.StateFk = actionDetails.StateFk;
                                actionDTo.StatusDescription = actionDetails.StatusDescription;
                                actionDTo.StatusDescriptionShort = actionDetails.StatusDescriptionShort;
                                actionDTo.StatusFk = actionDetails.StatusFk;
                                actionDTo.ThirdUpdateRequest = actionDetails.ThirdUpdateRequest;
                                actionDTo.TipAddedByEmployeeId = actionDetails.TipAddedByEmployeeId;
                                actionDTo.TipAddedByEmployeeName = actionDetails.TipAddedByEmployeeName;
                                actionDTo.TipAddedDate = actionDetails.TipAddedDate;
                                // Convert.ToDateTime reads DateDue using the current culture, and
                                // the result is rendered day first. In a custom format the "/"
                                // becomes the culture's date separator. A null DateDue gives an
                                // empty string; text that Convert.ToDateTime can't read throws and
                                // ends the load in the catch.
                                actionDTo.DateSelected = actionDetails.DateDue != null ? Convert.ToDateTime(actionDetails.DateDue).ToString("dd/MM/yyyy") : string.Empty;
                                actionDTo.CategoryFk = actionDetails.CategoryFk;
                            }

                            // The placeholder applies both when the record had no owner and when
                            // no record was found, so every entry shows some owner text.
                            if (string.IsNullOrWhiteSpace(actionDTo.OwnerString))
                            {
                                actionDTo.OwnerString = "N/K";
                            }
                            // The same placeholder rule applies to the responsible person.
                            if (string.IsNullOrWhiteSpace(actionDTo.ResponsibleString))
                            {
                                actionDTo.ResponsibleString = "N/K";
                            }

                            // Added to the holding list, not to ActionsList, so all action
                            // questions come before all action sections once appended.
                            actionQuestionsModel.Add(actionDTo);
                        }
                    }
                    //get sections with actions from list

                    if (actions.ActionSections != null && actions.ActionSections.ToList().Count > 0)
                    {
                        // Action sections follow the same fetch, store, re-read and map sequence
                        // as action questions. The lookup is keyed on the section's Id, ActionGuid
                        // and ActionId instead of a question instance GUID.
                        foreach (var actionQuestion in actions.ActionSections)
                        {
                            var actionDetails = new ActionOverviewDto();
                            // The lookup takes three keys, and a null ActionId on the section is
                            // passed as 0.
                            actionDetails = await Services.Local.AuditLocalServices.GenericAuidtInstanceLocalService.Instance
                                .GetActionDetailsBySectionIdAndAuditInstanceId(
                                    actionQuestion.Id, actionQuestion.ActionGuid, actionQuestion.ActionId.GetValueOrDefault());

                            if (actionDetails == null || string.IsNullOrWhiteSpace(actionDetails.ActionTitle))
                            {
                                // Unlike the question branch, the id is read straight from the
                                // section, with no selected-answer indexing. A null ActionId
                                // becomes 0, and that 0 is sent to the remote call.
                                int actionId = actionQuestion.ActionId.GetValueOrDefault();

                                //Action details not yet saved into local db; call actions API and save in local
                                if (Controls.NetworkConnectionIdentifier.NetworkConnectionStatus())
                                {
                                    var actionDto = await GenericAuditService.Instance.GetActionDetails(actionId);

                                    if (actionDto != null)
                                    {
                                        // This row differs from the question row in three ways. It
                                        // stores SectionId from the remote DTO and no
                                        // QuestionInstanceGuid. It takes LevelId only from the
                                        // local record, giving null when there is none and never
                                        // falling back to the remote value. It leaves the
                                        // risk-level ids unset.
                                        var auditActionDetails = new Dal.Entities.Audits.AuditActionsEntity
                                        {
                                            ActionGuid = Guid.NewGuid().ToString(),
                                            ActionDescription = actionDto.ActionDescription,
                                            ActionId = actionDto.ActionId,
                                            ActionIdView = actionDto.ActionIdView,
                                            ActionOwnerFullName = actionDto.ActionOwnerFullName,
                                            ActionOwnerGradeId = actionDto.ActionOwnerGradeId,
                                            ActionOwnerGradeName = actionDto.ActionOwnerGradeName,
                                            ActionResponsibleEmpFullName = actionDto.ActionResponsibleEmpFullName,
                                            ActionResponsibleEmpGradeId = actionDto.ActionResponsibleEmpGradeId,
                                            ActionResponsibleEmpGradeName = actionDto.ActionResponsibleEmpGradeName,
                                            ActionTitle = actionDto.ActionTitle,
                                            ArchivedDate = actionDto.ArchivedDate,
                                            AreaManagerEmail = actionDto.AreaManagerEmail,
                                            AreaManagerFullName = actionDto.AreaManagerFullName,
                                            AuditInstanceId = actionDto.AuditInstanceId,
                                            CategoryDesc = actionDto.CategoryDesc,
                                            CategoryFk = actionDto.CategoryFk,
                                            CategoryIconPath = actionDto.CategoryIconPath,
                                            CategoryShort = actionDto.CategoryShort,
                                            CompletitionPercentage = actionDto.CompletitionPercentage,
                                            CreatedByFk = actionDto.CreatedByFk,
                                            CreatedByFullName = actionDto.CreatedByFullName,
                                            DateDue = actionDto.DateDue?.Date.ToString(),
                                            EmployeeFk = actionDto.EmployeeFk,
                                            EndDate = actionDto.EndDate,
                                            ExternalReportId = actionDto.ExternalReportId,
                                            FirstUpdateRequest = actionDto.FirstUpdateRequest,
                                            FlagClearedDate = actionDto.FlagClearedDate,
                                            Flagged = actionDto.Flagged,
                                            FlagSetDate = actionDto.FlagSetDate,
                                            HomeId = actionDto.HomeId,
                                            HomeManagerEmail = actionDto.HomeManagerEmail,
                                            HomeName = actionDto.HomeName,
                                            IsArchived = actionDto.IsArchived,
                                            KLOEDesc = actionDto.KLOEDesc,
                                            KLOEIconPath = actionDto.KLOEIconPath,
                                            KLOEId = actionDto.KLOEId,
                                            LastUpdateRequest = actionDto.LastUpdateRequest,
                                            LoggedUserEmail = actionDto.LoggedUserEmail,
                                            LoggedUserFullName = actionDto.LoggedUserFullName,
                                            ManagerRoleName = actionDto.ManagerRoleName,
                                            OwnerFk = actionDto.OwnerFk,
                                            OwnerString = actionDto.OwnerString,
                                            PriorityDesc = actionDto.PriorityDesc,
                                            PriorityFK = actionDto.PriorityFK,
                                            PriorityShort = actionDto.PriorityShort,
                                            QuestionInstanceId = actionDto.QuestionInstanceId,
                                            RegionName = actionDto.RegionName,
                                            RelatedKloes = actionDto.RelatedKloes,
                                            ResponsibleString = actionDto.ResponsibleString,
                                            SecondUpdateRequest = actionDto.SecondUpdateRequest,
                                            StartDate = actionDto.StartDate,
                                            StateDescription = actionDto.StateDescription,
                                            StateDescriptionShort = actionDto.StateDescriptionShort,
                                            StateFk = actionDto.StateFk,
                                            StatusDescription = actionDto.StatusDescription,
                                            StatusDescriptionShort = actionDto.StatusDescriptionShort,
                                            StatusFk = actionDto.StatusFk,
                                            ThirdUpdateRequest = actionDto.ThirdUpdateRequest,
                                            ActionTipComment = actionDto.ActionTipComment,
                                            TipAddedDate = actionDto.TipAddedDate,
                                            TipAddedByEmployeeId = actionDto.TipAddedByEmployeeId,
                                            TipAddedByEmployeeName = actionDto.TipAddedByEmployeeName,
                                            AuditTypeId = _auditInstance.GenericAuditTypeId,
                                            LevelId = actionDetails?.LevelId,
                                            LessonsLearnt = actionDto.LessonsLearnt,
                                            IsCqcBreach = actionDto.IsCqcBreach,
                                            SectionId = actionDto.SectionId
                                        };

                                        // Matched on the section's action id, so an existing row
                                        // keeps its ActionGuid, as in the question branch.
                                        var action = await LocalDatabaseService.Instance.GenericAuditActionTable.Where(x => x.ActionId == actionId).FirstOrDefaultAsync();
                                        if (action != null)
                                            auditActionDetails.ActionGuid = action.ActionGuid;

                                        // Uses the same insert-or-replace write as the question
                                        // branch.
                                        await LocalDatabaseService.Instance.InsertOrReplaceAsync(auditActionDetails);
                                    }
                                }
                                // Re-reads with the same three keys. If the stored row isn't found
                                // by them, actionDetails stays null or without a title, and the
                                // model gets only the converter output plus placeholders.
                                actionDetails = await Services.Local.AuditLocalServices.GenericAuidtInstanceLocalService.Instance
                                .GetActionDetailsBySectionIdAndAuditInstanceId(
                                    actionQuestion.Id, actionQuestion.ActionGuid, actionQuestion.ActionId.GetValueOrDefault());
                            }
                            // Uses the same synchronous converter as action questions, so sections
                            // and questions end up as one model type in a single list.
                            var actionDTo = ConvertActionQuestionDtoToModel(actionQuestion);

                            if (actionDetails != null)
                            {
                                // Copies the stored section action field by field, mirroring the
                                // question branch.
                                actionDTo.ActionDescription = actionDetails.ActionDescription;
                                actionDTo.ActionId = actionDetails.ActionId;
                                actionDTo.ActionIdView = actionDetails.ActionIdView;
                                actionDTo.ActionOwnerFullName = actionDetails.ActionOwnerFullName;
                                actionDTo.ActionOwnerGradeId = actionDetails.ActionOwnerGradeId;
                                actionDTo.ActionOwnerGradeName = actionDetails.ActionOwnerGradeName;
                                actionDTo.ActionResponsibleEmpFullName = actionDetails.ActionResponsibleEmpFullName;
                                actionDTo.ActionResponsibleEmpGradeId = actionDetails.ActionResponsibleEmpGradeId;
                                actionDTo.ActionResponsibleEmpGradeName = actionDetails.ActionResponsibleEmpGradeName;
                                actionDTo.ActionTipComment = actionDetails.ActionTipComment;
                                actionDTo.ActionTitle = actionDetails.ActionTitle;
                                actionDTo.Activities = actionDetails.Activities;
                                actionDTo.AdditionalManagerEmails = actionDetails.AdditionalManagerEmails;
                                actionDTo.ArchivedDate = actionDetails.ArchivedDate;
                                actionDTo.AreaManagerEmail = actionDetails.AreaManagerEmail;
                                actionDTo.AreaManagerFullName = actionDetails.AreaManagerFullName;
                                actionDTo.CategoryDesc = actionDetails.CategoryDesc;
                                actionDTo.CategoryFk = actionDetails.CategoryFk;
                                actionDTo.CategoryIconPath = actionDetails.CategoryIconPath;
                                actionDTo.CategoryShort = actionDetails.CategoryShort;
                                actionDTo.CompletitionPercentage = actionDetails.CompletitionPercentage;
                                actionDTo.ConnectedPrompts = actionDetails.ConnectedPrompts;
                                actionDTo.CreatedByFk = actionDetails.CreatedByFk;
                                actionDTo.CreatedByFullName = actionDetails.CreatedByFullName;
                                actionDTo.DateDue = actionDetails.DateDue;
                                actionDTo.EmployeeFk = actionDetails.EmployeeFk;
                                actionDTo.EndDate = actionDetails.EndDate;
                                actionDTo.ExternalReport = actionDetails.ExternalReport;
                                actionDTo.ExternalReportId = actionDetails.ExternalReportId;
                                actionDTo.FirstUpdateRequest = actionDetails.FirstUpdateRequest;
                                actionDTo.FlagClearedDate = actionDetails.FlagClearedDate;
                                actionDTo.Flagged = actionDetails.Flagged;
                                actionDTo.IsFlagged = actionDetails.Flagged.HasValue;
                                actionDTo.FlagSetDate = actionDetails.FlagSetDate;
                                actionDTo.HomeId = actionDetails.HomeId;
                                actionDTo.HomeManagerEmail = actionDetails.HomeManagerEmail;
                                actionDTo.HomeName = actionDetails.HomeName;
                                actionDTo.IsArchived = actionDetails.IsArchived;
                                actionDTo.KLOEDesc = actionDetails.KLOEDesc;
                                actionDTo.KLOEIconPath = actionDetails.KLOEIconPath;
                                actionDTo.KLOEId = actionDetails.KLOEId;
                                actionDTo.LastUpdateRequest = actionDetails.LastUpdateRequest;
                                actionDTo.LoggedUserEmail = actionDetails.LoggedUserEmail;
                                actionDTo.LoggedUserFullName = actionDetails.LoggedUserFullName;
                                actionDTo.ManagerRoleName = actionDetails.ManagerRoleName;
                                actionDTo.OwnerFk = actionDetails.OwnerFk;
                                actionDTo.OwnerString = actionDetails.OwnerString != null ? actionDetails.OwnerString : actionDetails.ActionOwnerFullName;
                                actionDTo.PriorityDesc = actionDetails.PriorityDesc;
                                actionDTo.PriorityFK = actionDetails.PriorityFK;
                                actionDTo.PriorityShort = actionDetails.PriorityShort;
                                actionDTo.QuestionInstanceId = actionDetails.QuestionInstanceId;
                                actionDTo.RegionName = actionDetails.RegionName;
                                actionDTo.RelatedKloes = actionDetails.RelatedKloes;
                                actionDTo.ResponsibleString = actionDetails.ResponsibleString != null ? actionDetails.ResponsibleString : actionDetails.ActionResponsibleEmpFullName;
                                actionDTo.SecondUpdateRequest = actionDetails.SecondUpdateRequest;
                                actionDTo.StartDate = actionDetails.StartDate;
                                actionDTo.StateDescription = actionDetails.StateDescription;
                                actionDTo.StateDescriptionShort = actionDetails.StateDescriptionShort;
                                actionDTo.StateFk = actionDetails.StateFk;
                                actionDTo.StatusDescription = actionDetails.StatusDescription;
                                actionDTo.StatusDescriptionShort = actionDetails.StatusDescriptionShort;
                                actionDTo.StatusFk = actionDetails.StatusFk;
                                actionDTo.ThirdUpdateRequest = actionDetails.ThirdUpdateRequest;
                                actionDTo.TipAddedByEmployeeId = actionDetails.TipAddedByEmployeeId;
                                actionDTo.TipAddedByEmployeeName = actionDetails.TipAddedByEmployeeName;
                                actionDTo.TipAddedDate = actionDetails.TipAddedDate;
                                actionDTo.DateSelected = actionDetails.DateDue != null ? Convert.ToDateTime(actionDetails.DateDue).ToString("dd/MM/yyyy") : string.Empty;
                                actionDTo.CategoryFk = actionDetails.CategoryFk ;
                                // Only the section branch copies LevelId onto the model; in the
                                // question branch LevelId stays as the converter set it.
                                actionDTo.LevelId = actionDetails.LevelId;

                            }

                            // Same owner placeholder rule as for action questions.
                            if (string.IsNullOrWhiteSpace(actionDTo.OwnerString))
                            {
                                actionDTo.OwnerString = "N/K";
                            }
                            // Same responsible placeholder rule as for action questions.
                            if (string.IsNullOrWhiteSpace(actionDTo.ResponsibleString))
                            {
                                actionDTo.ResponsibleString = "N/K";
                            }

                            // Section entries are collected after all action questions.
                            actionQuestionsModel.Add(actionDTo);
                        }
                    }

                    // Appends the answered entries after the pending ones already in ActionsList.
                    // The final order is pending questions, pending sections, action questions,
                    // then action sections.
                    foreach (GenericQuestionModel dto in actionQuestionsModel)
                    {
                        ActionsList.Add(dto);
                    }

                }

                // Visibility depends only on whether the final list has any entry, whichever group
                // it came from.
                ActionsListVisibility = ActionsList.Any();

                BusyCounter = 0;

                LoggingManager.Exit("ActionsCommandHandler", _currentPage);
                // True means the load completed, even when it produced an empty list or the local
                // read returned null.
                return true;
            }
            catch (Exception ex)
            {
                // Any failure lands here: local read, remote fetch, database write, conversion,
                // date parsing or indexing. ActionsList keeps whatever had been added before the
                // throw, and ActionsListVisibility is not updated.
                LoggingManager.Error(ex);
                BusyCounter = 0;
                // Callers get false with no exception detail; the error is recorded only in the
                // log.
                return false;
            }
        }
    }
}
