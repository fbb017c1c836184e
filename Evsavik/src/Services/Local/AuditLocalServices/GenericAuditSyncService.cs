/*
 * Pushes audit data saved on the device up to the server and marks each row sent so it is not sent
 * twice. SyncOfflineStorageToOnline starts a background run guarded by the shared
 * ApplicationContext.IsDataSyncing flag. When the user is logged in and online, that run syncs
 * audit instances, then actions not linked to a question plus edited actions with their comments,
 * then attachments. Each pass picks pending rows from LocalDatabaseService tables by a flag or a
 * zero server id, sends them one at a time, and writes the server id or cleared flag back. Every
 * method catches and logs its own exceptions.
 */
using Evsavik.Controls;
using Evsavik.Dal;
using Evsavik.Dal.Entities.Audits;
using Evsavik.Dal.Entities.HomeVisit;
using Evsavik.Dtos;
using Evsavik.Dtos.Audits;
using Evsavik.Helpers;
using Evsavik.Services.Local.AuditLocalServices;
using SQLite;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Evsavik.Services.Local.AuditLocalServices
{
    /// <summary>
    /// Holds no fields of its own; all sync state is in the local database rows and
    /// ApplicationContext.
    /// </summary>
    public class GenericAuditSyncService
    {
        /// <summary>
        /// Shared instance through which callers reach these passes.
        /// </summary>
        public static readonly GenericAuditSyncService Instance = new GenericAuditSyncService();

        /// <summary>
        /// Returns as soon as the work is queued with Task.Run, so callers do not wait for the sync
        /// to finish and get no result from it.
        /// </summary>
        public void SyncOfflineStorageToOnline()
        {
            try
            {
                Task.Run(async () =>
                {
                    // A run already in progress makes this call a no-op, because the flag is set
                    // before the work and cleared after it; the next call after that run will sync
                    // again.
                    if (!ApplicationContext.IsDataSyncing)
                    {
                        ApplicationContext.IsDataSyncing = true;
                        LoggingManager.Enter(nameof(SyncOfflineStorageToOnline));
                        // All three checks must pass to sync: the "isLogged" key must exist, its
                        // value must be true, and the network check must succeed; otherwise only
                        // the flag set and reset happen.
                        if (Application.Current.Properties.ContainsKey("isLogged")
                            && (bool) Application.Current.Properties["isLogged"]
                            && NetworkConnectionIdentifier.NetworkConnectionStatus())
                        {
                            LoggingManager.Info("Connected to internet");
                            await SyncLocalAuditInstances();
                        }
                        LoggingManager.Exit(nameof(SyncOfflineStorageToOnline));
                        // The flag is cleared before the mock inspection step below, so that step
                        // runs outside the guard and runs even when login or network checks
                        // failed.
                        ApplicationContext.IsDataSyncing = false;
                        await GardarioWizardSyncService.Instance.UpdateLocallySavedAndCreatedMockInspectionsAndSyncBackToLocal();
                    }
                });
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
            }
        }

        /// <summary>
        /// Order matters: audit instances first, then actions and their comments, then attachments.
        /// An exception in any step is logged here and skips the steps after it.
        /// </summary>
        private async Task SyncLocalAuditInstances()
        {
            try
            {
                LoggingManager.Enter(nameof(SyncLocalAuditInstances));

                await GenericAuditInstanceSyncService.Instance.SyncUpdatedAuditInstances();

                await SyncLocalNonAuditActions();

                // Attachments are sent last; the attachment pass only takes rows whose
                // QuestionInstanceId is not 0.
                await SyncAttachments();

                LoggingManager.Exit(nameof(SyncLocalAuditInstances));

            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
            }
        }

        /// <summary>
        /// Builds an Actions object from the first local action whose QuestionInstanceGuid matches
        /// the answer. It only builds the object and sends nothing. When no row matches, it returns
        /// a new Actions with default values rather than null.
        /// </summary>
        public async Task<Actions> SyncLocalQuestionAction(AnswerListDto answerDto)
        {
            try
            {
                LoggingManager.Enter("SyncLocalActionsToServer");
                var locallyCreatedAction = new Actions();
                var localaction = await LocalDatabaseService.Instance.GenericAuditActionTable
                    .Where(x => x.QuestionInstanceGuid == answerDto.QuestionInstanceGuid).FirstOrDefaultAsync();
                if (localaction != null)
                {
                    DateTime? dateDue = null;
                    // An empty or whitespace DateDue string gives a null due date; any other text
                    // goes through Convert.ToDateTime, and text it cannot parse throws and lands
                    // in the catch.
                    if (!string.IsNullOrWhiteSpace(localaction.DateDue))
                    {
                        dateDue = Convert.ToDateTime(localaction.DateDue);
                    }

                    locallyCreatedAction.ActionDescription = localaction.ActionDescription;
                    locallyCreatedAction.ActionIdView = localaction.ActionIdView;
                    locallyCreatedAction.ActionTipComment = localaction.ActionTipComment;
                    locallyCreatedAction.ActionTitle = localaction.ActionTitle;
                    locallyCreatedAction.AuditInstanceId = localaction.AuditInstanceId;
                    locallyCreatedAction.CategoryFk = localaction.CategoryFk;
                    locallyCreatedAction.CompletedPercent = localaction.CompletitionPercentage;
                    locallyCreatedAction.CreatedByFk = localaction.CreatedByFk;
                    locallyCreatedAction.DateDue = dateDue;
                    locallyCreatedAction.EmployeeFk = localaction.EmployeeFk;
                    locallyCreatedAction.EndDate = localaction.EndDate;
                    locallyCreatedAction.ExternalReportId = localaction.ExternalReportId;
                    locallyCreatedAction.FirstUpdateRequest = localaction.FirstUpdateRequest;
                    locallyCreatedAction.FlagClearedDate = localaction.FlagClearedDate;
                    locallyCreatedAction.Flagged = localaction.Flagged;
                    locallyCreatedAction.FlagSetDate = localaction.FlagSetDate;
                    locallyCreatedAction.HomeId = localaction.HomeId;
                    locallyCreatedAction.IsArchived = localaction.IsArchived;
                    locallyCreatedAction.LastUpdateRequest = localaction.LastUpdateRequest;
                    locallyCreatedAction.OwnerFK = localaction.OwnerFk;
                    locallyCreatedAction.OwnerString = localaction.OwnerString;
                    locallyCreatedAction.PriorityFK = localaction.PriorityFK;
                    locallyCreatedAction.QuestionInstanceGuid = localaction.QuestionInstanceGuid;
                    locallyCreatedAction.QuestionInstanceId = localaction.QuestionInstanceId;
                    locallyCreatedAction.RelatedKloes = localaction.RelatedKloes;
                    locallyCreatedAction.ResponsibleString = localaction.ResponsibleString;
                    locallyCreatedAction.SecondUpdateRequest = localaction.SecondUpdateRequest;
                    locallyCreatedAction.StartDate = localaction.StartDate;
                    locallyCreatedAction.StateFk = localaction.StateFk;
                    locallyCreatedAction.StatusFk = localaction.StatusFk;
                    locallyCreatedAction.ThirdUpdateRequest = localaction.ThirdUpdateRequest;
                    locallyCreatedAction.TipAddedByEmployeeId = localaction.TipAddedByEmployeeId;
                    locallyCreatedAction.TipAddedByEmployeeName = localaction.TipAddedByEmployeeName;
                    locallyCreatedAction.TipAddedDate = localaction.TipAddedDate;
                    locallyCreatedAction.LevelId = localaction.LevelId;
                    locallyCreatedAction.LessonsLearnt = localaction.LessonsLearnt;
                    locallyCreatedAction.IsCqcBreach = localaction.IsCqcBreach;
                    locallyCreatedAction.RiskLevelLikelihoodId = localaction.RiskLevelLikelihoodId;
                    locallyCreatedAction.RiskLevelImpactDescriptorId = localaction.RiskLevelImpactDescriptorId;
                    
                }
                LoggingManager.Exit("SyncLocalActionsToServer");
                return locallyCreatedAction;
            }
            catch (Exception e)
            {
                // On any exception the caller gets null, unlike the no-match case above, so
                // callers must handle both an empty object and null.
                LoggingManager.Error(e);
                return null;
            }
        }

        /// <summary>
        /// Runs two passes over the local action table. The first creates on the server the actions
        /// with no question link and no server id. The second sends edits for rows marked
        /// IsUpdated. The second query runs after the first pass has saved its ids, so a new action
        /// that is also marked IsUpdated is created and then updated in the same call.
        /// </summary>
        public async Task SyncLocalNonAuditActions()
        {
            try
            {
                LoggingManager.Enter(nameof(SyncLocalNonAuditActions));
                // ActionId 0 marks an action the server has not yet given an id, and a null
                // QuestionInstanceGuid keeps question-linked actions out of this pass.
                var localActions = await LocalDatabaseService.Instance.GenericAuditActionTable
                    .Where(x => x.QuestionInstanceGuid == null && x.ActionId == 0).ToListAsync();
                if (localActions != null && localActions.Count > 0)
                {
                    foreach (var localaction in localActions)
                    {
                        DateTime? dateDue = null;
                        if (!string.IsNullOrWhiteSpace(localaction.DateDue))
                        {
                            dateDue = Convert.ToDateTime(localaction.DateDue);
                        }

                        // ConnectedAudits is sent as an empty list, so the new action is created
                        // with no linked audits.
                        Actions locallyCreatedAction = new Actions
                        {
                            ActionDescription = localaction.ActionDescription,
                            ActionIdView = localaction.ActionIdView,
                            ActionTipComment = localaction.ActionTipComment,
                            ActionTitle = localaction.ActionTitle,
                            AuditInstanceId = localaction.AuditInstanceId,
                            CategoryFk = localaction.CategoryFk,
                            CompletedPercent = localaction.CompletitionPercentage,
                            CreatedByFk = localaction.CreatedByFk,
                            DateDue = dateDue,
                            EmployeeFk = localaction.EmployeeFk,
                            EndDate = localaction.EndDate,
                            ExternalReportId = localaction.ExternalReportId,
                            FirstUpdateRequest = localaction.FirstUpdateRequest,
                            FlagClearedDate = localaction.FlagClearedDate,
                            Flagged = localaction.Flagged,
                            FlagSetDate = localaction.FlagSetDate,
                            HomeId = localaction.HomeId,
                            IsArchived = localaction.IsArchived,
                            LastUpdateRequest = localaction.LastUpdateRequest,
                            OwnerFK = localaction.OwnerFk,
                            OwnerString = localaction.OwnerString,
                            PriorityFK = localaction.PriorityFK,
                            QuestionInstanceGuid = localaction.QuestionInstanceGuid,
                            QuestionInstanceId = localaction.QuestionInstanceId,
                            RelatedKloes = localaction.RelatedKloes,
                            ResponsibleString = localaction.ResponsibleString,
                            SecondUpdateRequest = localaction.SecondUpdateRequest,
                            StartDate = localaction.StartDate,
                            StateFk = localaction.StateFk,
                            StatusFk = localaction.StatusFk,
                            ThirdUpdateRequest = localaction.ThirdUpdateRequest,
                            TipAddedByEmployeeId = localaction.TipAddedByEmployeeId,
                            TipAddedByEmployeeName = localaction.TipAddedByEmployeeName,
                            TipAddedDate = localaction.TipAddedDate,
                            ConnectedAudits = new List<AuditAction>(),
                            LevelId = localaction.LevelId,
                            LessonsLearnt = localaction.LessonsLearnt,
                            IsCqcBreach = localaction.IsCqcBreach,
                            RiskLevelLikelihoodId = localaction.RiskLevelLikelihoodId,
                            RiskLevelImpactDescriptorId = localaction.RiskLevelImpactDescriptorId
                        };

                        var serverSyncResponse =
                            await HomeVisitService.Instance.CreateNewAction(locallyCreatedAction);

                        // A null response leaves ActionId at 0 and the row unchanged, so the same
                        // action is tried again on the next sync.
                        if (serverSyncResponse != null)
                        {
                            // Saving the server id right away removes the row from the ActionId ==
                            // 0 filter, so a later failure in this loop does not cause a duplicate
                            // create.
                            localaction.ActionId = Convert.ToInt32(serverSyncResponse);
                            await LocalDatabaseService.Instance
                                .UpdateAsync<AuditActionsEntity>(localaction);
                            var localComments = await LocalDatabaseService.Instance.ActionCommentTable
                                                    .Where(x => x.ActionGuid == localaction.ActionGuid)
                                                    .ToListAsync();
                            if (localComments != null && localComments.Count > 0)
                            {
                                // Comments are tied to the action by ActionGuid on the device, but
                                // the server needs ActionFK. Each comment is re-pointed to the new
                                // server id and saved before SyncComments runs, because
                                // SyncComments sends the ActionFK it reads back from the table.
                                // For example, a comment made offline with ActionFK 0 is sent with
                                // ActionFK 512 once the server returns id 512.
                                foreach (var localComment in localComments)
                                {
                                    localComment.ActionFK = localaction.ActionId;
                                    await LocalDatabaseService.Instance
                                        .UpdateAsync<ActionCommentEntity>(localComment);
                                }

                                await SyncComments(localaction.ActionGuid);
                            }
                        }
                    }
                }
               
                LoggingManager.Exit(nameof(SyncLocalNonAuditActions));

                // The second pass starts here and is logged under its own name, although it runs
                // inside the same method and the same try block.
                LoggingManager.Enter("SyncLocalUpdatedAuditActions");
                var localUpdatedActions = await LocalDatabaseService.Instance.GenericAuditActionTable
                    .Where(x => x.IsUpdated).ToListAsync();
                if (localUpdatedActions != null && localUpdatedActions.Count > 0)
                {
                    foreach (var localaction in localUpdatedActions)
                    {
                        DateTime? dateDue = null;
                        if (!string.IsNullOrWhiteSpace(localaction.DateDue))
                        {
                            dateDue = Convert.ToDateTime(localaction.DateDue);
                        }

                        // Unlike the create pass, this object carries Id set to the server
                        // ActionId, plus ValidatedComment and Outcomes, so the server knows which
                        // action to change.
                        Actions locallyCreatedAction = new Actions
                        {
                            ActionDescription = localaction.ActionDescription,
                            ActionIdView = localaction.ActionIdView,
                            ActionTipComment = localaction.ActionTipComment,
                            ActionTitle = localaction.ActionTitle,
                            AuditInstanceId = localaction.AuditInstanceId,
                            CategoryFk = localaction.CategoryFk,
                            CompletedPercent = localaction.CompletitionPercentage,
                            CreatedByFk = localaction.CreatedByFk,
                            DateDue = dateDue,
                            EmployeeFk = localaction.EmployeeFk,
                            EndDate = localaction.EndDate,
                            ExternalReportId = localaction.ExternalReportId,
                            FirstUpdateRequest = localaction.FirstUpdateRequest,
                            FlagClearedDate = localaction.FlagClearedDate,
                            Flagged = localaction.Flagged,
                            FlagSetDate = localaction.FlagSetDate,
                            HomeId = localaction.HomeId,
                            IsArchived = localaction.IsArchived,
                            LastUpdateRequest = localaction.LastUpdateRequest,
                            OwnerFK = localaction.OwnerFk,
                            OwnerString = localaction.OwnerString,
                            PriorityFK = localaction.PriorityFK,
                            QuestionInstanceGuid = localaction.QuestionInstanceGuid,
                            QuestionInstanceId = localaction.QuestionInstanceId,
                            RelatedKloes = localaction.RelatedKloes,
                            ResponsibleString = localaction.ResponsibleString,
                            SecondUpdateRequest = localaction.SecondUpdateRequest,
                            StartDate = localaction.StartDate,
                            StateFk = localaction.StateFk,
                            StatusFk = localaction.StatusFk,
                            ThirdUpdateRequest = localaction.ThirdUpdateRequest,
                            TipAddedByEmployeeId = localaction.TipAddedByEmployeeId,
                            TipAddedByEmployeeName = localaction.TipAddedByEmployeeName,
                            TipAddedDate = localaction.TipAddedDate,
                            ConnectedAudits = new List<AuditAction>(),
                            LevelId = localaction.LevelId,
                            LessonsLearnt = localaction.LessonsLearnt,
                            IsCqcBreach = localaction.IsCqcBreach,
                            Id = localaction.ActionId,
                            ValidatedComment = localaction.ValidatedComment,
                            Outcomes = localaction.Outcomes,
                            RiskLevelLikelihoodId = localaction.RiskLevelLikelihoodId,
                            RiskLevelImpactDescriptorId = localaction.RiskLevelImpactDescriptorId
                        };

                        // The flag is cleared once UpdateAction returns without throwing, and
                        // comments are sent after the action update. If UpdateAction throws, the
                        // catch ends the whole method, so this row keeps IsUpdated and the rows
                        // after it wait for the next run.
                        await GenericAuditService.Instance.UpdateAction(locallyCreatedAction);
                        localaction.IsUpdated = false;
                        await LocalDatabaseService.Instance.UpdateAsync<AuditActionsEntity>(localaction);
                        await SyncComments(localaction.ActionGuid);
                    }
                }
                LoggingManager.Exit("SyncLocalUpdatedAuditActions");
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
            }
        }

        /// <summary>
        /// This sends each local comment with the given ActionGuid that is still marked IsUpdated
        /// (added on the device), one request each, and clears the mark once the server took it,
        /// so a comment is sent once. If the list is empty, nothing is sent.
        /// </summary>
        public async Task SyncComments(string actionGuid)
        {
            try
            {
                LoggingManager.Enter("SyncComments.");
                // The IsUpdated filter limits this to comments not yet accepted by the server, so
                // a comment already sent is skipped even if it has the same ActionGuid.
                var localComments = await LocalDatabaseService.Instance.ActionCommentTable.Where(x => x.ActionGuid == actionGuid && x.IsUpdated).ToListAsync();
                foreach (var localComment in localComments)
                {
                    var addActionComment = new Dtos.HomeVisit.ActionCommentDto
                    {
                        Content = localComment.Content,
                        ActionFK = localComment.ActionFK
                    };
                    // A null reply leaves the comment marked, so it is retried on the next call;
                    // one thrown exception stops the rest of the list.
                    if (await HomeVisitService.Instance.AddActionComment(addActionComment) != null)
                    {
                        localComment.IsUpdated = false;
                        await LocalDatabaseService.Instance.UpdateAsync<ActionCommentEntity>(localComment);
                    }
                }

                LoggingManager.Exit("SyncComments.");
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
            }
        }

        /// <summary>
        /// This does the same kind of pass as the IsUpdated pass above, but it sends the edit
        /// through HomeVisitService. Here comments are sent before the
        /// action update, not after.
        /// </summary>
        public async Task SyncUpdatedActions()
        {
            try
            {
                LoggingManager.Enter(nameof(SyncUpdatedActions));
                // Reads the same IsUpdated rows as the second pass of SyncLocalNonAuditActions. If
                // both run, whichever runs first clears the flags and the other finds nothing.
                var localUpdatedActions = await LocalDatabaseService.Instance.GenericAuditActionTable
                    .Where(x => x.IsUpdated).ToListAsync();
                if (localUpdatedActions != null && localUpdatedActions.Count > 0)
                {
                    foreach (var localaction in localUpdatedActions)
                    {
                        DateTime? dateDue = null;
                        if (!string.IsNullOrWhiteSpace(localaction.DateDue))
                        {
                            dateDue = Convert.ToDateTime(localaction.DateDue);
                        }

                        // This object sets Id but no LevelId, ValidatedComment, Outcomes or
                        // ConnectedAudits, so those values are not part of this update request.
                        var updateActions = new Actions
                        {
                            ActionDescription = localaction.ActionDescription,
                            ActionIdView = localaction.ActionIdView,
                            ActionTipComment = localaction.ActionTipComment,
                            ActionTitle = localaction.ActionTitle,
                            AuditInstanceId = localaction.AuditInstanceId,
                            CategoryFk = localaction.CategoryFk,
                            CompletedPercent = localaction.CompletitionPercentage,
                            CreatedByFk = localaction.CreatedByFk,
                            DateDue = dateDue,
                            EmployeeFk = localaction.EmployeeFk,
                            EndDate = localaction.EndDate,
                            ExternalReportId = localaction.ExternalReportId,
                            FirstUpdateRequest = localaction.FirstUpdateRequest,
                            FlagClearedDate = localaction.FlagClearedDate,
                            Flagged = localaction.Flagged,
                            FlagSetDate = localaction.FlagSetDate,
                            HomeId = localaction.HomeId,
                            IsArchived = localaction.IsArchived,
                            LastUpdateRequest = localaction.LastUpdateRequest,
                            OwnerFK = localaction.OwnerFk,
                            OwnerString = localaction.OwnerString,
                            PriorityFK = localaction.PriorityFK,
                            QuestionInstanceGuid = localaction.QuestionInstanceGuid,
                            QuestionInstanceId = localaction.QuestionInstanceId,
                            RelatedKloes = localaction.RelatedKloes,
                            ResponsibleString = localaction.ResponsibleString,
                            SecondUpdateRequest = localaction.SecondUpdateRequest,
                            StartDate = localaction.StartDate,
                            StateFk = localaction.StateFk,
                            StatusFk = localaction.StatusFk,
                            ThirdUpdateRequest = localaction.ThirdUpdateRequest,
                            TipAddedByEmployeeId = localaction.TipAddedByEmployeeId,
                            TipAddedByEmployeeName = localaction.TipAddedByEmployeeName,
                            TipAddedDate = localaction.TipAddedDate,
                            Id = localaction.ActionId,
                            LessonsLearnt = localaction.LessonsLearnt,
                            IsCqcBreach = localaction.IsCqcBreach,
                            RiskLevelLikelihoodId = localaction.RiskLevelLikelihoodId,
                            RiskLevelImpactDescriptorId = localaction.RiskLevelImpactDescriptorId
                        };

                        // Comments are sent first; they use the ActionFK already stored on each
                        // comment row.
                        await SyncComments(localaction.ActionGuid);
                        await HomeVisitService.Instance.UpdateAction(updateActions);
                        // The flag is cleared only after UpdateAction returns; an exception skips
                        // this and leaves the row marked for another try.
                        localaction.IsUpdated = false;
                        await LocalDatabaseService.Instance
                            .UpdateAsync<AuditActionsEntity>(localaction);
                    }
                }
                LoggingManager.Exit(nameof(SyncUpdatedActions));
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
            }
        }
        
        /// <summary>
        /// Creates on the server each risk made on the device and stores the returned id locally.
        /// </summary>
        public async Task SubmitUpdatedInstanceRsikToServer()
        {
            try
            {
                // Id 0 means the server has not yet given an id; a nonzero AuditInstanceId
                // requires the risk to be tied to an audit instance. Because of this filter, the
                // Id copied into the DTO below is always 0.
                var localRisks = await LocalDatabaseService.Instance.RiskTable
                    .Where(x => x.IsCreatedLocally && x.Id == 0 && x.AuditInstanceId != 0).ToListAsync();
                if (localRisks != null && localRisks.Count > 0)
                {
                    foreach (var localRisk in localRisks)
                    {
                        var locallyCreatedRisk = new RiskDto
                        {
                            AuditInstanceId = localRisk.AuditInstanceId,
                            Created = localRisk.Created,
                            Description = localRisk.Description,
                            HomeId = localRisk.HomeId,
                            Id = localRisk.Id,
                            ImpactsOnIds = await GetImpactsIdList(localRisk.ImpactsIdString),
                            RiskCategory = localRisk.RiskCategory,
                            RiskCategoryId = localRisk.RiskCategoryId,
                            RiskLikelihood = localRisk.RiskLikelihood,
                            RiskLikelihoodId = localRisk.RiskLikelihoodId,
                            RiskSeverity = localRisk.RiskSeverity,
                            RiskSeverityId = localRisk.RiskSeverityId,
                            Title = localRisk.Title
                        };

                        var serverResponseForCurrentRisk =
                            await GenericAuditService.Instance.InsertRisk(locallyCreatedRisk);
                        // The server id and the cleared IsCreatedLocally flag together drop the
                        // risk from the filter above, so it is not inserted again.
                        localRisk.Id = Convert.ToInt32(serverResponseForCurrentRisk);
                        localRisk.IsCreatedLocally = false;
                        await LocalDatabaseService.Instance.UpdateAsync<RiskEntity>(localRisk);
                    }
                }
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
            }
        }

        /// <summary>
        /// Splits on commas and converts each part with Convert.ToInt32. For example, "3,7,12"
        /// gives [3, 7, 12], and spaces around a number such as "3, 7" are accepted. An empty
        /// string splits into one empty part, which fails to convert, and a null string fails on
        /// Split. Both cases land in the catch.
        /// </summary>
        private async Task<List<int>> GetImpactsIdList(string impactsList)
        {
            try
            {
                var impactIds = new List<int>();
                foreach (var listEntry in impactsList.Split(','))
                {
                    impactIds.Add(Convert.ToInt32(listEntry));
                }
                return impactIds;
            }
            catch (Exception e)
            {
                // Null is returned in place of a partial list, so one bad entry drops every impact
                // id of that risk.
                LoggingManager.Error(e);
                return null;
            }
        }

        /// <summary>
        /// Uploads each attachment saved on the device for a question and then marks it as sent.
        /// </summary>
        private async Task SyncAttachments()
        {
            try
            {
                LoggingManager.Enter(nameof(SyncAttachments));
                // Attachments whose QuestionInstanceId is still 0 are not picked and stay marked,
                // so they are picked up by a later run once that id is nonzero.
                var localAttachemnts = await LocalDatabaseService.Instance.AuditAttachmentsTable
                    .Where(x => x.IsCreatedlocally && x.QuestionInstanceId != 0).ToListAsync();
                if (localAttachemnts != null && localAttachemnts.Count > 0)
                {
                    foreach (var attachments in localAttachemnts)
                    {
                        AuditFileDetailsDto auditFileDto = new AuditFileDetailsDto
                        {
                            FileName = attachments.FileName,
                            FileType = attachments.FileType,
                            QuestionInstanceId = attachments.QuestionInstanceId,
                            FileStream = attachments.FileStream
                        };


                        // The file content goes from the stored FileStream field into the DTO as
                        // it is.
                        await GenericAuditService.Instance.UploadAttachmentForSelectedQuestion(auditFileDto);

                        // The mark is cleared once the upload call returns without throwing. If
                        // the upload throws, the catch ends the loop and this row and the ones
                        // after it stay marked for the next run.
                        attachments.IsCreatedlocally = false;
                        await LocalDatabaseService.Instance.UpdateAsync<AuditFileDetailsEntity>(attachments);
                    }
                }
                LoggingManager.Exit(nameof(SyncAttachments));
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
            }
        }
    }
}
