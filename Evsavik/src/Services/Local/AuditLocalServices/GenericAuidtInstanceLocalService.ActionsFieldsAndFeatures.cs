/*
 * Reads and writes audit data in the local SQLite store through the shared
 * LocalDatabaseService.Instance tables. It covers single audit actions, the "not required" answer
 * state inside a cached audit instance, mandatory-field configuration and the user's permitted
 * feature names. Each loader that takes a server list replaces the whole local table: existing
 * rows are deleted, then the converted list is inserted through the second connection. Readers
 * convert entities back to DTOs. Every public method catches exceptions and logs them without
 * rethrowing, so callers see null, an empty list, an empty DTO or a silent no-op instead of an
 * error.
 */
using Evsavik.Dal;
using Evsavik.Dal.Entities.Audits;
using Evsavik.Dtos.Audits;
using Evsavik.Dtos.HomeVisit;
using Evsavik.Helpers;
using Evsavik.Models.Audit;
using Evsavik.Services.GenericAudit;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms.Internals;
using Evsavik.Dal.Entities;
using Xamarin.Forms;


namespace Evsavik.Services.Local.AuditLocalServices
{
    public partial class GenericAuidtInstanceLocalService
    {
        private string userRoles = string.Empty;
        public GenericAuidtInstanceLocalService() { }
        /// <summary>
        /// Shared instance that callers use to reach these methods. The constructor is public, so
        /// separate instances can still be created, and each would hold its own copy of instance
        /// fields such as userRoles.
        /// </summary>
        public static readonly GenericAuidtInstanceLocalService Instance = new GenericAuidtInstanceLocalService();
        /// <summary>
        /// Finds one action row and copies it field by field into an ActionOverviewDto. A nonzero
        /// actionId selects the lookup by ActionId; a zero actionId falls back to matching
        /// ActionGuid. If no row matches, the caller gets an empty DTO with default values, not
        /// null. Null is returned only when an exception is thrown.
        /// </summary>
        public async Task<ActionOverviewDto> GetActionDetailsBySectionIdAndAuditInstanceId(int sectionId, string actionGuid, int actionId)
        {
            try
            {
                ActionOverviewDto actionDetails = new ActionOverviewDto();
                LoggingManager.Enter("GetActionDetails", null);
                AuditActionsEntity auditAction = new AuditActionsEntity();
                // Zero is the signal to look the action up by its GUID. For example, actionId 0
                // with a GUID of "abc" runs the ActionGuid query, and actionId 42 ignores the GUID
                // entirely.
                if (actionId == 0)
                {
                    auditAction = await LocalDatabaseService.Instance.GenericAuditActionTable.Where(x => x.ActionGuid == actionGuid).FirstOrDefaultAsync();
                }
                else
                {
                    auditAction = await LocalDatabaseService.Instance.GenericAuditActionTable.Where(x => x.ActionId == actionId).FirstOrDefaultAsync();
                }
                if (auditAction != null)
                {
                    DateTime? dueDate = null;
                    // DateDue is stored as a string and parsed with Convert.ToDateTime, which uses
                    // the current culture. A blank value leaves DateDue null. An unparseable value
                    // throws FormatException, which sends the method to the catch block and makes
                    // it return null instead of a partly filled DTO.
                    if (!string.IsNullOrWhiteSpace(auditAction.DateDue))
                        dueDate = Convert.ToDateTime(auditAction.DateDue);
                    actionDetails.ActionDescription = auditAction.ActionDescription;
                    actionDetails.ActionId = auditAction.ActionId;
                    actionDetails.ActionIdView = auditAction.ActionIdView;
                    actionDetails.ActionOwnerFullName = auditAction.ActionOwnerFullName;
                    actionDetails.ActionOwnerGradeId = auditAction.ActionOwnerGradeId;
                    actionDetails.ActionOwnerGradeName = auditAction.ActionOwnerGradeName;
                    actionDetails.ActionResponsibleEmpFullName = auditAction.ActionResponsibleEmpFullName;
                    actionDetails.ActionResponsibleEmpGradeId = auditAction.ActionResponsibleEmpGradeId;
                    actionDetails.ActionResponsibleEmpGradeName = auditAction.ActionResponsibleEmpGradeName;
                    actionDetails.ActionTitle = auditAction.ActionTitle;
                    actionDetails.ArchivedDate = auditAction.ArchivedDate;
                    actionDetails.AreaManagerEmail = auditAction.AreaManagerEmail;
                    actionDetails.AreaManagerFullName = auditAction.AreaManagerFullName;
                    actionDetails.AuditInstanceId = auditAction.AuditInstanceId;
                    actionDetails.CategoryDesc = auditAction.CategoryDesc;
                    actionDetails.CategoryFk = auditAction.CategoryFk;
                    actionDetails.CategoryIconPath = auditAction.CategoryIconPath;
                    actionDetails.CategoryShort = auditAction.CategoryShort;
                    actionDetails.CompletitionPercentage = auditAction.CompletitionPercentage;
                    actionDetails.CreatedByFk = auditAction.CreatedByFk;
                    actionDetails.CreatedByFullName = auditAction.CreatedByFullName;
                    // Only DateDue is converted here; every other field is copied unchanged from
                    // the entity.
                    actionDetails.DateDue = dueDate;
                    actionDetails.EmployeeFk = auditAction.EmployeeFk;
                    actionDetails.EndDate = auditAction.EndDate;
                    actionDetails.ExternalReportId = auditAction.ExternalReportId;
                    actionDetails.FirstUpdateRequest = auditAction.FirstUpdateRequest;
                    actionDetails.FlagClearedDate = auditAction.FlagClearedDate;
                    actionDetails.Flagged = auditAction.Flagged;
                    actionDetails.FlagSetDate = auditAction.FlagSetDate;
                    actionDetails.HomeId = auditAction.HomeId;
                    actionDetails.HomeManagerEmail = auditAction.HomeManagerEmail;
                    actionDetails.IsArchived = auditAction.IsArchived;
                    actionDetails.KLOEDesc = auditAction.KLOEDesc;
                    actionDetails.KLOEIconPath = auditAction.KLOEIconPath;
                    actionDetails.KLOEId = auditAction.KLOEId;
                    actionDetails.LastUpdateRequest = auditAction.LastUpdateRequest;
                    actionDetails.LoggedUserEmail = auditAction.LoggedUserEmail;
                    actionDetails.LoggedUserFullName = auditAction.LoggedUserFullName;
                    actionDetails.ManagerRoleName = auditAction.ManagerRoleName;
                    actionDetails.OwnerFk = auditAction.OwnerFk;
                    actionDetails.OwnerString = auditAction.OwnerString;
                    actionDetails.PriorityDesc = auditAction.PriorityDesc;
                    actionDetails.PriorityFK = auditAction.PriorityFK;
                    actionDetails.PriorityShort = auditAction.PriorityShort;
                    actionDetails.QuestionInstanceId = auditAction.QuestionInstanceId;
                    actionDetails.RegionName = auditAction.RegionName;
                    actionDetails.RelatedKloes = auditAction.RelatedKloes;
                    actionDetails.ResponsibleString = auditAction.ResponsibleString;
                    actionDetails.SecondUpdateRequest = auditAction.SecondUpdateRequest;
                    actionDetails.StartDate = auditAction.StartDate;
                    actionDetails.StateDescription = auditAction.StateDescription;
                    actionDetails.StateDescriptionShort = auditAction.StateDescriptionShort;
                    actionDetails.StateFk = auditAction.StateFk;
                    actionDetails.StatusDescription = auditAction.StatusDescription;
                    actionDetails.StatusDescriptionShort = auditAction.StatusDescriptionShort;
                    actionDetails.StatusFk = auditAction.StatusFk;
                    actionDetails.ThirdUpdateRequest = auditAction.ThirdUpdateRequest;
                    actionDetails.ActionTipComment = auditAction.ActionTipComment;
                    actionDetails.TipAddedDate = auditAction.TipAddedDate;
                    actionDetails.TipAddedByEmployeeId = auditAction.TipAddedByEmployeeId;
                    actionDetails.TipAddedByEmployeeName = auditAction.TipAddedByEmployeeName;
                    actionDetails.ActionGuid = auditAction.ActionGuid;
                    actionDetails.HomeName = auditAction.HomeName;
                    actionDetails.LessonsLearnt = auditAction.LessonsLearnt;
                    actionDetails.IsCqcBreach = auditAction.IsCqcBreach;
                    actionDetails.SectionId = auditAction.SectionId;
                    actionDetails.LevelId = auditAction.LevelId;
                }
                LoggingManager.Exit("GetActionDetails", null);
                return actionDetails;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }
        public async Task LoadActionFiltersToLocal(ActionPlanViewFiltersDto actionPlanViewFiltersDto)
        {

        }
        /// <summary>
        /// Marks the stored answer of a question as having no action. It loads the audit instance
        /// details from local storage and finds the question. It clears ActionCreated on the
        /// question's first selected answer and copies over the comment from the incoming DTO's
        /// first answer. Finally it serializes the whole details object back into the instance's
        /// JSON string row. It does nothing when the details, the question or the stored row cannot
        /// be found.
        /// </summary>
        public async Task SaveNotRequiredActionInLocal(GenericQuestionDto generiauditAction)
        {
            try
            {
                Evsavik.Helpers.LoggingManager.Enter(nameof(SaveNotRequiredActionInLocal), null);
                // A null AuditInstanceGild is replaced with Guid.Empty's string form, so the Guid
                // constructor never receives null. A non-GUID string still throws FormatException;
                // that exception is caught below, and nothing is saved.
                AuditInstanceDetailsDto auditInstanceDetailsDto = await GenericAuditInstanceService.Instance.AuditInstanceDetailsFromLocal(generiauditAction.AuditInstanceId, new Guid(generiauditAction.AuditInstanceGild ?? Guid.Empty.ToString()));
                if (auditInstanceDetailsDto != null && auditInstanceDetailsDto.Questions != null && auditInstanceDetailsDto.Questions.ToList().Count > 0)
                {
                    // Flattens the top-level questions together with one level of their
                    // sub-questions, so the search below can match either kind. Questions nested
                    // deeper than that are not searched.
                    var fulllist = new List<QuestionInstanceDetailsDto>();
                    fulllist.AddRange(auditInstanceDetailsDto.Questions);
                    foreach (var item in auditInstanceDetailsDto.Questions)
                    {
                        if (item.SubQuestions != null && item.SubQuestions.ToList().Count > 0)
                        {
                            fulllist.AddRange(item.SubQuestions);
                        }
                    }
                    // A nonzero Id is matched by Id; otherwise the QuestionInstanceGuid is used.
                    // For example, Id 0 with GUID "q1" finds the entry whose QuestionInstanceGuid
                    // is "q1".
                    var currentQuestion = generiauditAction.Id != 0 ? fulllist.FirstOrDefault(x => x.Id == generiauditAction.Id) : fulllist.FirstOrDefault(x => x.QuestionInstanceGuid == generiauditAction.QuestionInstanceGuid);
                    if (currentQuestion != null)
                    {
                        // Both this question and the incoming DTO must have at least one selected
                        // answer. An empty list throws ArgumentOutOfRangeException, which is
                        // caught and logged, and nothing is written.
                        var selectedanswer = currentQuestion.SelectedAnswers.ToList()[0];
                        selectedanswer.ActionCreated = false;
                        selectedanswer.Comment = generiauditAction.SelectedAnswers.ToList()[0].Comment;
                        // A non-blank parent GUID marks a sub-question. In that case the parent is
                        // looked up among the top-level questions only.
                        if (!string.IsNullOrWhiteSpace(currentQuestion.ParentQuestionInstanceGuid))
                        {
                            var parent = auditInstanceDetailsDto.Questions.FirstOrDefault(x => x.QuestionInstanceGuid == currentQuestion.ParentQuestionInstanceGuid);
                            if (parent != null && parent.SubQuestions != null && parent.SubQuestions.ToList().Count > 0)
                            {
                                var child = parent.SubQuestions.FirstOrDefault(x => x.QuestionInstanceGuid == currentQuestion.QuestionInstanceGuid);
                                if (child != null)
                                {
                                    child.SelectedAnswers.ToList()[0] = selectedanswer;
                                    parent.SubQuestions.ToList()[parent.SubQuestions.IndexOf(child)].SelectedAnswers = child.SelectedAnswers;
                                    auditInstanceDetailsDto.Questions.ToList()[auditInstanceDetailsDto.Questions.IndexOf(parent)] = parent;
                                }
                            }
                        }
                        else
                        {
                            currentQuestion.SelectedAnswers.ToList()[0] = selectedanswer;
                            auditInstanceDetailsDto.Questions.ToList()[auditInstanceDetailsDto.Questions.IndexOf(currentQuestion)] = currentQuestion;
                        }
                        // The GUID is rebuilt the same way as above. Here it decides which key is
                        // used to find the stored JSON row.
                        Guid auditInstanceGuid = new Guid(generiauditAction.AuditInstanceGild ?? Guid.Empty.ToString());
                        // When a real GUID is present, the row is matched by AuditInstanceGuid.
                        // When the GUID is empty, the lookup falls back to AuditInstanceId.
                        if (auditInstanceGuid != Guid.Empty)
                        {
                            GenericAuditInstanceStringEntity auditInstanceStringEntity = await LocalDatabaseService.Instance.GenericAuditInstanceStringTable.Where(x => x.AuditInstanceGuid == auditInstanceGuid).FirstOrDefaultAsync();
                            // Only an existing row with non-blank JSON is overwritten. No row is
                            // inserted when one is missing, so the edit is dropped.
                            if (auditInstanceStringEntity != null && !string.IsNullOrWhiteSpace(auditInstanceStringEntity.GenericAuditString))
                            {
                                // The entire details object is serialized with Newtonsoft.Json,
                                // replacing the previous string rather than patching part of it.
                                auditInstanceStringEntity.GenericAuditString = JsonConvert.SerializeObject(auditInstanceDetailsDto);
                                await LocalDatabaseService.Instance.UpdateAsync(auditInstanceStringEntity);
                            }
                        }
                        else
                        {
                            GenericAuditInstanceStringEntity auditInstanceStringEntity = await LocalDatabaseService.Instance.GenericAuditInstanceStringTable.Where(x => x.AuditInstanceId == generiauditAction.AuditInstanceId).FirstOrDefaultAsync();
                            if (auditInstanceStringEntity != null && !string.IsNullOrWhiteSpace(auditInstanceStringEntity.GenericAuditString))
                            {
                                auditInstanceStringEntity.GenericAuditString = JsonConvert.SerializeObject(auditInstanceDetailsDto);
                                await LocalDatabaseService.Instance.UpdateAsync(auditInstanceStringEntity);
                            }
                        }
                    }
                }
                Evsavik.Helpers.LoggingManager.Exit(nameof(SaveNotRequiredActionInLocal), null);
            }
            catch (Exception ex)
            {
                Evsavik.Helpers.LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Replaces the local mandatory-field configuration with the server's list. A null or empty
        /// list returns before anything is deleted, so the existing configuration stays in place.
        /// If the conversion or the insert throws, the error is logged and the method returns
        /// normally.
        /// </summary>
        public async Task LoadManditoryFieldDetailsInLocal(List<MandatoryFieldsConfigDto> answerTypesListFromServer)
        {
            try
            {
                if (answerTypesListFromServer != null && answerTypesListFromServer.Count > 0)
                {
                    var mandatoryfieldslist = await LocalDatabaseService.Instance.MandatoryFieldConfigTable.ToListAsync();
                    // The table is read first and cleared only when it already holds rows.
                    // Deletion goes through SqlLiteAsyncConnection, while the insert below uses
                    // the second-connection helper.
                    if (mandatoryfieldslist.Count > 0)
                    {
                        await LocalDatabaseService.Instance.SqlLiteAsyncConnection.DeleteAllAsync<MandatoryFieldsConfigEntity>();
                    }
                    // Every DTO is converted to an entity before anything is inserted, so all rows
                    // are written in a single batch.
                    var lstMandatoryFields = answerTypesListFromServer.Select(x => this.ConvertManditoryFieldDtoToEntity(x)).ToList();
                    await LocalDatabaseService.Instance.InsertAllInSecondConnectionAsync<MandatoryFieldsConfigEntity>(lstMandatoryFields);
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Copies the five configuration fields one to one. The server's ID is kept as the entity
        /// ID rather than being generated locally.
        /// </summary>
        private MandatoryFieldsConfigEntity ConvertManditoryFieldDtoToEntity(MandatoryFieldsConfigDto mandatoryFieldsConfigDto)
        {
            return new MandatoryFieldsConfigEntity()
            {
                ID = mandatoryFieldsConfigDto.ID,
                FieldName = mandatoryFieldsConfigDto.FieldName,
                FormName = mandatoryFieldsConfigDto.FormName,
                IsActive = mandatoryFieldsConfigDto.IsActive,
                IsMandatory = mandatoryFieldsConfigDto.IsMandatory
            };
        }


        /// <summary>
        /// Returns the stored mandatory-field configuration as DTOs. An empty table or an exception
        /// yields a new empty list, never null, so callers can iterate over the result without a
        /// null check.
        /// </summary>
        public async Task<List<MandatoryFieldsConfigDto>> GetMandataryFieldsDetailsFromLocal()
        {
            try
            {
                var lstMandatoryFields = new List<MandatoryFieldsConfigDto>();
                var mandatoryFieldsList = await LocalDatabaseService.Instance.MandatoryFieldConfigTable.ToListAsync();
                if (mandatoryFieldsList.Count > 0)
                {
                    lstMandatoryFields = mandatoryFieldsList.Select(x => this.ConvertMandatoryEntityToDto(x)).ToList();
                    if (lstMandatoryFields.Count > 0)
                    {
                        return lstMandatoryFields;
                    }
                }
                return new List<MandatoryFieldsConfigDto>();
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return new List<MandatoryFieldsConfigDto>();
            }
        }
        /// <summary>
        /// The inverse of ConvertManditoryFieldDtoToEntity, copying the same five fields back into
        /// a DTO.
        /// </summary>
        private MandatoryFieldsConfigDto ConvertMandatoryEntityToDto(MandatoryFieldsConfigEntity mandatoryFieldsConfigEntity)
        {
            return new MandatoryFieldsConfigDto()
            {
                FieldName = mandatoryFieldsConfigEntity.FieldName,
                FormName = mandatoryFieldsConfigEntity.FormName,
                ID = mandatoryFieldsConfigEntity.ID,
                IsActive = mandatoryFieldsConfigEntity.IsActive,
                IsMandatory = mandatoryFieldsConfigEntity.IsMandatory
            };
        }
        /// <summary>
        /// Replaces the stored permitted-feature names with the given list. A null or empty list
        /// skips both the delete and the insert, so the previous features remain in the table.
        /// </summary>
        public async Task LoadUserPermittedFeaturesToLocal(List<string> userPermittedFeatures)
        {
            try
            {
                if (userPermittedFeatures != null && userPermittedFeatures.Count > 0)
                {
                    // The delete runs unconditionally once the list is non-empty, so the old rows
                    // are gone before the new ones are built.
                    await LocalDatabaseService.Instance.SqlLiteAsyncConnection.DeleteAllAsync<UserPermittedFeaturesEntity>();
                    List<UserPermittedFeaturesEntity> userPermittedFeatureslist = new List<UserPermittedFeaturesEntity>();
                    for (int i = 0; i < userPermittedFeatures.Count; i++)
                    {
                        // Ids are assigned 1..n in list order, so ["Audit", "Reports"] becomes Id
                        // 1 "Audit" and Id 2 "Reports". Duplicate names become separate rows with
                        // distinct Ids.
                        userPermittedFeatureslist.Add(new UserPermittedFeaturesEntity() { Id = i + 1, FeatureName = userPermittedFeatures[i] });
                    }
                    await LocalDatabaseService.Instance.InsertAllInSecondConnectionAsync<UserPermittedFeaturesEntity>(userPermittedFeatureslist);
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Returns the stored feature names as plain strings. The result is empty when the table
        /// has no rows or when an exception occurs.
        /// </summary>
        public async Task<List<string>> GetAllUserPermittedFeaturesFromLocal()
        {
            // The list is created before the try block so the catch path can still return it.
            // Because the assignment below happens in one step, an error always leaves this list
            // empty.
            List<string> userPermittedFeaturesFromLocalDatabase = new List<string>();
            try
            {
                LoggingManager.Enter(nameof(GetAllUserPermittedFeaturesFromLocal), null);
                // The table property on the singleton may not be set yet. EnsureTableExist
                // provides it, and its result is stored back so later calls reuse the same table.
                if (LocalDatabaseService.Instance.UserPermittedFeaturesTable == null)
                {
                    LocalDatabaseService.Instance.UserPermittedFeaturesTable = await LocalDatabaseService.Instance.EnsureTableExist<UserPermittedFeaturesEntity>();
                }
                List<UserPermittedFeaturesEntity> userPermittedFeatureListFromLocalDatabase = await LocalDatabaseService.Instance.UserPermittedFeaturesTable.ToListAsync();
                if (userPermittedFeatureListFromLocalDatabase.Count > 0)
                {
                    // Only FeatureName is projected; the Id values assigned during loading are
                    // dropped.
                    userPermittedFeaturesFromLocalDatabase = userPermittedFeatureListFromLocalDatabase.Select(x => x.FeatureName).ToList();
                }
                LoggingManager.Exit(nameof(GetAllUserPermittedFeaturesFromLocal), null);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
            return userPermittedFeaturesFromLocalDatabase;
        }
    }
}
