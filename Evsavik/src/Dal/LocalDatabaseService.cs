/*
 * Keeps the app's local SQLite store through sqlite-net. Initialize gets a connection from the
 * platform's ISqLite service once. SetupDatabase then creates or migrates each entity's table and
 * keeps a query handle for it in a public property. The generic write methods (single and list
 * insert, update, delete and upsert) queue on one static async lock, return 1 unless they throw,
 * and retry on SQLite Error or Constraint results. A second connection field normally points at
 * the same object as the first. Clearing tables, raw SQL and loading workflow states run without
 * the lock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using Evsavik.Common;
using Evsavik.Dal.Entities;
using Evsavik.Dal.Entities.Audits;
using Evsavik.Helpers;
using Evsavik.Interfaces;
using SQLite;
using Xamarin.Forms;
using AuditAnswersEntity = Evsavik.Dal.Entities.Audits.AuditAnswersEntity;
using AuditTypesEntity = Evsavik.Dal.Entities.Audits.AuditTypesEntity;
using GenericAnswersEntity = Evsavik.Dal.Entities.Audits.GenericAnswersEntity;
using GenericAuditSectionsEntity = Evsavik.Dal.Entities.Audits.GenericAuditSectionsEntity;
using ManagerRoleEntity = Evsavik.Dal.Entities.Audits.ManagerRoleEntity;
using SectionsEntity = Evsavik.Dal.Entities.Audits.SectionsEntity;

namespace Evsavik.Dal
{
    /// <summary>
    /// Holds the table handles and both connection fields as instance state, while the lock is
    /// static. The connection is obtained in Initialize and kept until a caller assigns another
    /// through the property, and nothing here closes or disposes it.
    /// </summary>
    public class LocalDatabaseService
    {
        /// <summary>
        /// Shared instance that callers reach the database through. The class still has the
        /// compiler's public parameterless constructor, so an instance built separately would start
        /// with its own null connection and null table properties, yet share the static lock with
        /// this one.
        /// </summary>
        public static readonly LocalDatabaseService Instance = new LocalDatabaseService();
        /// <summary>
        /// Static, so it covers both connections and every caller of Instance. The retry paths take
        /// it again, most by calling their own method. By then they have left the using block, so the
        /// lock is released before the retry, and another waiting writer can run between the
        /// failure and the retry.
        /// </summary>
        private static readonly AsyncLock AsyncLock = new AsyncLock();
        #region Singleton

        /// <summary>
        /// Primary connection. It stays null until Initialize obtains one or a caller assigns
        /// SqlLiteAsyncConnection. While it is null the write methods skip the database call and
        /// still return 1, ClearAllContent logs the resulting exception, and ExecuteAsync logs it
        /// and rethrows.
        /// </summary>
        private SQLiteAsyncConnection _sqlLiteAsyncConnection;
        /// <summary>
        /// Connection for the methods whose names mention a second connection. Initialize and the
        /// SqlLiteAsyncConnection setter both copy the primary into it, so it holds the same object
        /// as the primary unless SqlLiteAsyncConnection2 is assigned afterwards.
        /// </summary>
        private SQLiteAsyncConnection _sqlLiteAsyncConnection2;

        /// <summary>
        /// Each table property below is filled by SetupDatabase with the handle that
        /// EnsureTableExist returns. Before Initialize has run, and for any table whose creation
        /// failed, the property is null. The setters are public, and nothing here checks what is
        /// assigned to them.
        /// </summary>
        public AsyncTableQuery<RegistrationEntity> RegisterTable { get; set; }
        public AsyncTableQuery<Dal.Entities.Audits.AuditEntity> GenericAudittable { get; set; }
        public AsyncTableQuery<Dal.Entities.Audits.AuditInstaceOverViewEntity> GenericAuditInstanceOverViewTable { get; set; }
        public AsyncTableQuery<Dal.Entities.Audits.AuditActionsEntity> GenericAuditActionTable { get; set; }
        public AsyncTableQuery<Dal.Entities.Audits.AuditInstanceDetailsEntity> GenericAuditInstanceDetailsTable { get; set; }
        public AsyncTableQuery<Dal.Entities.Audits.QuestionInstanceDetailsEntity> GenericAuditQuestionInstancesTable { get; set; }
        public AsyncTableQuery<Entities.Audits.AuditAnswersEntity> GenericAuditAnswersTable { get; set; }
        public AsyncTableQuery<Dal.Entities.Audits.AuditTypesEntity> GenericAuditTypesTable { get; set; }
        public AsyncTableQuery<Dal.Entities.Audits.AuditQuestionsEntity> GenericAuditQuestionsTable { get; set; }
        public AsyncTableQuery<Dal.Entities.Audits.AsnwersListEntity> GenericAuditAnswersListTable { get; set; }
        public AsyncTableQuery<Dal.Entities.Audits.SelectedAnswersListEntity> GenericAuditSelectedAnswersListTable { get; set; }
        public AsyncTableQuery<AnswerSetEntity> AnswersSetTable { get; set; }
        public AsyncTableQuery<Dal.Entities.Audits.SectionsEntity> AuditSectionsTable { get; set; }
        public AsyncTableQuery<NewResidentEntity> NewResidentTable { get; set; }
        public AsyncTableQuery<NewEmployeeEntity> NewEmployeeTable { get; set; }
        public AsyncTableQuery<EmployeeGradeEntity> EmployeeGradeTable { get; set; }
        public AsyncTableQuery<GenericAnswersEntity> GenericAnswersTable { get; set; }
        public AsyncTableQuery<GenericAuditSectionsEntity> GenericAuditSectionsTable { get; set; }
        public AsyncTableQuery<ManagerRoleEntity> ManagerRoleTable { get; set; }
        public AsyncTableQuery<Entities.IncidentAccidentEntity> IncidentAccidentTable { get; set; }
        public AsyncTableQuery<Entities.AccidentLocationEntity> AccidentLocationTable { get; set; }
        public AsyncTableQuery<AbuseActionTakenEntity> AbuseActionTable { get; set; }
        public AsyncTableQuery<CauseOfInjuryEntity> CasueOfInjuryTable { get; set; }
        public AsyncTableQuery<EmployeeEntity> EmployeeTable { get; set; }
        public AsyncTableQuery<IncidentManagementWorkflowEntity> WorkflowTable { get; set; }
        public AsyncTableQuery<IncidentWayEntity> IncidentWayTable { get; set; }
        public AsyncTableQuery<MedicalInterventionEntity> MedicalInterventionTable { get; set; }
        public AsyncTableQuery<ServiceUserEntity> ServiceUserTable { get; set; }
        public AsyncTableQuery<HomeEntity> HomeTable { get; set; }
        public AsyncTableQuery<HouseholdEntity> HouseholdTable { get; set; }
        /// <summary>
        /// Same entity type as MedicalInterventionTable, so both properties are handles on one
        /// table. SetupDatabase runs EnsureTableExist for this type twice, and the second run finds
        /// the table already present.
        /// </summary>
        public AsyncTableQuery<MedicalInterventionEntity> MdeicalInterventionTable { get; set; }
        public AsyncTableQuery<NotificationGenderEntity> NotificationTable { get; set; }
        public AsyncTableQuery<DiscusionSendToHospitalEntity> DiscussionEntity { get; set; }
        public AsyncTableQuery<HurtTypeEntity> HurtTypeTable { get; set; }
        public AsyncTableQuery<PlaceOfCareEntity> PlaceCareTable { get; set; }
        public AsyncTableQuery<ReasonForAdmissionEntity> ReasonTable { get; set; }
        public AsyncTableQuery<TreatmentReceivedEntity> TreatmentTable { get; set; }
        public AsyncTableQuery<HomeListItemEntity> VillageTable { get; set; }
		public AsyncTableQuery<WorkFlowStateEntity> WorkflowStateTable { get; set; }
        public AsyncTableQuery<ReviewerEntity> ReviewerTable { get; set; }
        public AsyncTableQuery<ManageHomeVisitReportEntity> HomeVisitReportTable { get; set; }
        public AsyncTableQuery<ActionOverViewEntity> ActionOverViewTable { get; set; }
        public AsyncTableQuery<Entities.HomeVisit.ActionCategoryEntity> ActionCategoryTable { get; set; }
        public AsyncTableQuery<Entities.HomeVisit.ActionPriorityEntity> ActionPriorityTable { get; set; }
        public AsyncTableQuery<Entities.HomeVisit.ActionStatusEntity> ActionStatusTable { get; set; }
        /// <summary>
        /// Entities.HomeVisit.AuditSectionEntity has the same class name as the Entities.Audits
        /// type behind AuditRelatedKloeTable. TableExists looks tables up by that short name only,
        /// so both types check the same sqlite_master entry.
        /// </summary>
        public AsyncTableQuery<Entities.HomeVisit.AuditSectionEntity> AuditSectionTable { get; set; }
        public AsyncTableQuery<Entities.HomeVisit.EmployeeParamsEntity> EmployeeParamsTable { get; set; }
        public AsyncTableQuery<Entities.HomeVisit.SectionKloesEntity> SectionKloesTable { get; set; }
        public AsyncTableQuery<Entities.HomeVisit.AuditPromptEntity> AuditPromptTable { get; set; }
        public AsyncTableQuery<Entities.HomeVisit.ActionsEntity> ActionsTable { get; set; }
        public AsyncTableQuery<Entities.HomeVisit.ActionRelatedKloesEntity> ActionRelatedKloesTable { get; set; }
        public AsyncTableQuery<Entities.HomeVisit.ActionCommentEntity> ActionCommentTable { get; set; }
        public AsyncTableQuery<Entities.Audits.ResidentEntity> ResidentsTable { get; set; }
        public AsyncTableQuery<Entities.Audits.ResidentTypeEntity> ResidentTypeTable { get; set; }
        public AsyncTableQuery<Entities.Audits.EmployeesEntity> AuditEmployeeTable { get; set; }
        public AsyncTableQuery<Entities.Audits.AuditOutComesEntity> AuditOutComesTable { get; set; }
        public AsyncTableQuery<Entities.Audits.RoomDetailsEntity> RoomMattressTable { get; set; }
        public AsyncTableQuery<Entities.Audits.MattressTypesEntity> RoomMattressTypesTable { get; set; }
        public AsyncTableQuery<Entities.Audits.RoomsEntity> CreateMattressRoomTable { get; set; }
        public AsyncTableQuery<Entities.Audits.RoomSetUpEntity> CreateMattressRoomSetUpTable { get; set; }
        public AsyncTableQuery<Entities.Audits.RiskOverViewEntity> RiskOverViewtable { get; set; }
        public AsyncTableQuery<Entities.Audits.ImpactsEntity> ImpactsTable { get; set; }
        public AsyncTableQuery<Entities.Audits.CategoriesEntity> Categoriestable { get; set; }
        public AsyncTableQuery<Entities.Audits.RiskLikelihoodEntity> RiskLikelihoodtable { get; set; }
        public AsyncTableQuery<Entities.Audits.LevelOfHazardEntity> LevelOfHazardTable { get; set; }
        public AsyncTableQuery<Entities.Audits.TimelineEntryTypeEntity> TimeLineEntryTypetable { get; set; }
        public AsyncTableQuery<Entities.Audits.AuditTimelineEntriesEntity> AuditTimelineEntriesTable { get; set; }
        public AsyncTableQuery<Entities.Audits.AuditSectionKloeEntity> AuditSectionWiseKloesTable { get; set; }
        public AsyncTableQuery<Entities.Audits.AuditSectionEntity> AuditRelatedKloeTable { get; set; }
        public AsyncTableQuery<Entities.Audits.RelatedKloeEntity> RelatedKloesTable { get; set; }
        public AsyncTableQuery<Entities.Audits.AuditKloeEntity> NewAuditRelatedKloeTable { get; set; }
        public AsyncTableQuery<Entities.Audits.AuditFileDetailsEntity> AuditAttachmentsTable { get; set; }
        public AsyncTableQuery<Entities.Audits.RiskEntity> RiskTable { get; set; }
        public AsyncTableQuery<Entities.Audits.RiskCategoryEntity> RiskCategorytable { get; set; }
        public AsyncTableQuery<Entities.Audits.RiskLevelOfHazardEntity> RiskLevelOfhazardTabel { get; set; }
        /// <summary>
        /// This table's type comes from the Dtos namespace, but SetupDatabase and
        /// ClearAllContentInLocalDatabase handle it like any of the entity types.
        /// </summary>
        public AsyncTableQuery<Dtos.Audits.RiskImpactsEntity> RiskImpactsTable { get; set; }
        public AsyncTableQuery<Entities.Audits.LikelihoodEntity> RiskLilelihoodTable { get; set; }
        public AsyncTableQuery<ApiResponseTimeEntitiy> ApiResponseLogsTable { get; set; }
        public AsyncTableQuery<Entities.FeatureInfoEntity> FeatureInformationTable { get; set; }
        public AsyncTableQuery<Entities.ActionLevelEntity> ActionLevelTable { get; set; }
        public AsyncTableQuery<Entities.Audits.MandatoryFieldsConfigEntity> MandatoryFieldConfigTable { get; set; }
        public AsyncTableQuery<Entities.UserPermittedFeaturesEntity> UserPermittedFeaturesTable { get; set; }
        public AsyncTableQuery<Entities.Audits.AuditFolderEntity> AuditFoldersTable { get; set; }
        public AsyncTableQuery<Entities.AuditSectionFolderEntity> AuditSectionFoldersTable { get; set; }
        public AsyncTableQuery<Entities.IncidentManagementDetailsEntity> IncidentManagementDetailsTable { get; set; }
        public AsyncTableQuery<Entities.ServiceUsersEntity> ServiceUsersTable { get; set; }
        public AsyncTableQuery<IncidentManagementStateEntity> IncidentManagementStateTable { get; set; }
        public AsyncTableQuery<LookUpPeriodEntity> LookUpPeriodTable { get; set; }
        public AsyncTableQuery<IncidentTypesEntity> IncidentTypesTable { get; set; }
        public AsyncTableQuery<Entities.ValvodexIncidentBase.FallTypeEntity> FallTypetable { get; set; }
        public AsyncTableQuery<Entities.Audits.SuggestedActionTimeLineEntity> SuggestedActionTimeLineTable { get; set; }
        public AsyncTableQuery<Entities.ValvodexIncidentBase.AbuseTypeEntity> AbuseTypeTable { get; set; }
        public AsyncTableQuery<Entities.ValvodexIncidentBase.ComplainedPersonTypeEntity> ComplainedPersonTypeTable { get; set; }
        public AsyncTableQuery<Entities.ValvodexIncidentBase.EnvironmentalIncidentTypeEntity> EnvironmentalIncidentTypeTable { get; set; }
        public AsyncTableQuery<Entities.ValvodexIncidentBase.FinancialIncidentTypeEntity> FinancialIncidentTypeTable { get; set; }
        public AsyncTableQuery<Entities.ValvodexIncidentBase.GradeTypeEntity> GradeTypeTable { get; set; }
        public AsyncTableQuery<Entities.ValvodexIncidentBase.IncidentLocationEntity> IncidentLocationTable { get; set; }
        public AsyncTableQuery<Entities.ValvodexIncidentBase.IncidentTypeEntity> IncidentTypeTable { get; set; }
        public AsyncTableQuery<Entities.ValvodexIncidentBase.IncidentWorkflowTaskEntity> IncidentWorkflowTaskTable { get; set; }
        public AsyncTableQuery<Entities.ValvodexIncidentBase.LevelOfIncidentDescriptionEntity> LevelOfIncidentDescriptionTable { get; set; }
        public AsyncTableQuery<Entities.ValvodexIncidentBase.LevelOfIncidentEntity> LevelOfIncidentTable { get; set; }
        public AsyncTableQuery<Entities.ValvodexIncidentBase.LevelOfMedicalAttentionEntity> LevelOfMedicalAttentionTable { get; set; }
        public AsyncTableQuery<Entities.ValvodexIncidentBase.MedicationIncidentTypeEntity> MedicationIncidentTypeTable { get; set; }
        public AsyncTableQuery<Entities.ValvodexIncidentBase.NatureOfComplaintEntity> NatureOfCompliantTable { get; set; }
        public AsyncTableQuery<Entities.ValvodexIncidentBase.NotificationTypeEntity> NotificationTypeTable { get; set; }
        public AsyncTableQuery<Entities.ValvodexIncidentBase.OutcomeEntity> OutcomeTable { get; set; }
        public AsyncTableQuery<Entities.ValvodexIncidentBase.PrnTypeEntity> PrnTypeTable { get; set; }
        public AsyncTableQuery<Entities.ValvodexIncidentBase.RestraintTypeEntity> RestriantTypeTable { get; set; }
        public AsyncTableQuery<Entities.ValvodexIncidentBase.SelfProtectionTypeEntity> SelfProtectionTypeTable { get; set; }
        public AsyncTableQuery<Entities.ValvodexIncidentBase.StateEntity> StateTable { get; set; }
        public AsyncTableQuery<Entities.ValvodexIncidentBase.ValvodexLevelOfIncidentEntity> ValvodexLevelOfIncidentTable { get; set; }
        public AsyncTableQuery<Entities.ValvodexIncidentBase.ValvodexNotificationTypeEntity> ValvodexNotificationTypeTable { get; set; }
        public AsyncTableQuery<ValvodexIncidentAccidentEntity> ValvodexIncidentAccidentTable { get; set; }
        public AsyncTableQuery<Entities.ValvodexIncidentBase.HomeServiceUserEntity> HomeServiceUserTable { get; set; }
        public AsyncTableQuery<Entities.ValvodexIncidentBase.HomeEmployeeEntity> HomeEmployeeTable { get; set; }
        public AsyncTableQuery<Entities.ValvodexIncidentBase.HomeOtherPeopleEntity> HomeOtherPeopleTable { get; set; }
        public AsyncTableQuery<ValvodexIncidentFormPeopleInvolvedEntity> ValvodexIncidnetFormPeopleInvolvedTable { get; set; }
        public AsyncTableQuery<Entities.ValvodexIncidentBase.IncidentUserPermissionEntity> IncidentUserPermissionTable { get; set; }
        public AsyncTableQuery<Entities.ValvodexIncidentBase.ValvodexPeopleInvolvedInAccidentEntity> ValvodexPeopleInvolvedInAccidentTable { get; set; }
        public AsyncTableQuery<Entities.ValvodexIncidentBase.ValvodexSupportPlanEntity> ValvodexSupportPlanTable { get; set; }
        public AsyncTableQuery<SoftLabelEntity> SoftLabelTable { get; set; }
        public AsyncTableQuery<AppConfigEntity> AppConfigTable { get; set; }
        public AsyncTableQuery<CompanyLogoEntity> CompanyLogosTable { get; set; }
        public AsyncTableQuery<AuditHomeSchedulerEntity> AuditHomeSchedulerTable { get; set; }
        public AsyncTableQuery<GenericAuditFilterConfigurationEntity> GenericAuditFilterConfigurationTable { get; set; }
        public AsyncTableQuery<AuditHomesAndStatusCountEntity> AuditHomesAndStatusCountTable { get; set; }
        public AsyncTableQuery<GenericAuditInstanceStringEntity> GenericAuditInstanceStringTable { get; set; }
        public AsyncTableQuery<GenericAuditInstanceReferenceEntity> GenericAuditReferenceTable { get; set; }
        public AsyncTableQuery<MockInspectionHomesEntity> MockInspectionHomesTable { get; set; }
        public AsyncTableQuery<MockInspectionsEntity> MockInspectionsTable { get; set; }
        public AsyncTableQuery<AuditInitialInfoEntity> AuditsBasicDataTable { get; set; }
        public AsyncTableQuery<AuditKLOEStatusOverviewEntity> AuditKLOEStatusOverviewTable { get; set; }
        public AsyncTableQuery<AuditSectionScoringInfoEntity> AuditSectionScoringInfoTable { get; set; }
        public AsyncTableQuery<MockInspectionAuditTagsEntity> MockInspectionAuditTagsTable { get; set; }
        public AsyncTableQuery<MockInspectionCloneEntity> MockInspectionCloneTable { get; set; }
        public AsyncTableQuery<RiskMatrixDetails> RiskMatrixTable { get; set; }
        /// <summary>
        /// Assigning the primary connection through this setter also points the second connection
        /// at it. It does not run SetupDatabase again, so the table properties keep the handles
        /// made during setup. To hold two different connections, assign this property first and
        /// SqlLiteAsyncConnection2 after it, because this setter overwrites the second field.
        /// </summary>
        public SQLiteAsyncConnection SqlLiteAsyncConnection
        {
            get => _sqlLiteAsyncConnection;
            set
            {
                _sqlLiteAsyncConnection = value;
                // The getter here returns the field set on the line above, so both fields end up
                // holding the same object.
                _sqlLiteAsyncConnection2 = SqlLiteAsyncConnection;
            }
        }

        /// <summary>
        /// Assigning here changes only the second field. A later assignment to
        /// SqlLiteAsyncConnection overwrites it, and so does an Initialize call that creates a
        /// connection.
        /// </summary>
        public SQLiteAsyncConnection SqlLiteAsyncConnection2
        {
            get => _sqlLiteAsyncConnection2;
            set => _sqlLiteAsyncConnection2 = value;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Ensures the connection.
        /// </summary>
        public async Task Initialize()
        {
            // Only a call that finds no primary connection does any work. Once the field is set,
            // later calls just log entry and exit. Initialize takes no lock. Writes made before
            // the field is set find it null and are skipped.
            LoggingManager.Enter(nameof(Initialize), GetType().Name);
            try
            {
                // The null test is the only guard. The field is assigned on the next lines before
                // SetupDatabase is awaited, so a second call made while the first is still
                // creating tables sees a connection and returns at once, before the table
                // properties are filled.
                if (_sqlLiteAsyncConnection == null)
                {
                    LoggingManager.Info("Creating a new connection.");
                    // DependencyService.Get resolves the platform's registered ISqLite
                    // implementation. If none is registered, the call on its null result throws
                    // NullReferenceException. If GetAsyncConnection throws, the field also stays
                    // null. In both cases the catch below logs the error, and a later call tries
                    // again.
                    _sqlLiteAsyncConnection = DependencyService.Get<ISqLite>().GetAsyncConnection();
                    // SetupDatabase runs before the second field is copied, so during setup the
                    // second connection still holds its earlier value, which is null unless a
                    // caller assigned one. SetupDatabase catches its own failures, so this await
                    // completes even when some tables could not be made.
                    await SetupDatabase();
                    // The copy comes only after setup. When nobody assigned the second connection,
                    // the second-connection methods therefore skip their writes until every table
                    // has been set up.
                    _sqlLiteAsyncConnection2 = _sqlLiteAsyncConnection;
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so the caller's await completes normally. The
                // caller can only tell success from failure by checking the connection and table
                // properties.
                LoggingManager.Error(ex);
            }
            LoggingManager.Exit(nameof(Initialize), GetType().Name);
        }

        /// <summary>
        /// Inserts the entity.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="entity">The entity.</param>
        public async Task<int> InsertAsync<T>(T entity)
        {
            try
            {
                // Holds the shared lock for the whole write, so this call cannot overlap any other
                // locked write on either connection. Leaving the using block releases the lock,
                // including when the insert throws.
                using (await AsyncLock.LockAsync())
                {
                    // With no connection the insert is skipped and the method still returns 1, so
                    // the result does not show whether a row was written.
                    if (_sqlLiteAsyncConnection != null)
                    {
                        // The row count that the library returns is discarded. Every call that
                        // completes reports 1.
                        await _sqlLiteAsyncConnection.InsertAsync(entity);
                    }
                    return 1;
                }
            }
            catch (SQLiteException ex)
            {
                // Only the generic SQLITE_ERROR and SQLITE_CONSTRAINT results are retried. Other
                // result codes, such as busy or locked, are rethrown below. Exceptions that are
                // not SQLiteException are never caught here.
                if (ex.Result == SQLite3.Result.Error || ex.Result == SQLite3.Result.Constraint)
                {
                    // A retry sends the same entity again once, with no delay. If that fails too,
                    // its exception reaches the caller.
                    using (await AsyncLock.LockAsync())
                    {
                        if (_sqlLiteAsyncConnection != null)
                        {
                            await _sqlLiteAsyncConnection.InsertAsync(entity);
                        }
                        return 1;
                    }
                }
                // Rethrowing with a bare throw keeps the original exception and its stack trace.
                throw;
            }
        }


        /// <summary>
        /// Inserts the or replace.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="entity">The entity.</param>
        public async Task<int> InsertOrReplaceAsync<T>(T entity)
        {
            try
            {
                // sqlite-net's InsertOrReplaceAsync issues INSERT OR REPLACE. A row that clashes
                // on its primary key or a unique column is therefore replaced rather than
                // rejected.
                using (await AsyncLock.LockAsync())
                {
                    if (_sqlLiteAsyncConnection != null)
                    {
                        // Same null rule as InsertAsync: with no connection nothing is written and
                        // 1 is returned.
                        await _sqlLiteAsyncConnection.InsertOrReplaceAsync(entity);
                    }
                    return 1;
                }
            }
            catch (SQLiteException ex)
            {
                // Only Error and Constraint lead to another call; any other SQLiteException
                // propagates at once. Each failed attempt adds one more pending call on the await
                // chain, and the first attempt that succeeds returns 1 back through all of them.
                if (ex.Result == SQLite3.Result.Error || ex.Result == SQLite3.Result.Constraint)
                {
                    // Retries with the same entity and no limit. The lock is
                    // released before the call.
                    return await InsertOrReplaceAsync(entity);
                }
                throw;
            }
        }

        /// <summary>
        /// Updates the entity.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="entity">The entity.</param>
        /// <returns></returns>
        public async Task<int> UpdateAsync<T>(T entity)
        {
            try
            {
                // sqlite-net's UpdateAsync writes the entity's mapped columns to the row whose
                // primary key matches. If no row matches, that is not an error: the library's
                // count of 0 is discarded and 1 is still returned.
                using (await AsyncLock.LockAsync())
                {
                    if (_sqlLiteAsyncConnection != null)
                    {
                        await _sqlLiteAsyncConnection.UpdateAsync(entity);
                    }
                    return 1;
                }
            }
            catch (SQLiteException ex)
            {
                // A second Error or Constraint failure is thrown from inside this catch, so it
                // reaches the caller with no further retry.
                if (ex.Result == SQLite3.Result.Error || ex.Result == SQLite3.Result.Constraint)
                {
                    // Retries once with the same entity, as in InsertAsync.
                    using (await AsyncLock.LockAsync())
                    {
                        if (_sqlLiteAsyncConnection != null)
                        {
                            await _sqlLiteAsyncConnection.UpdateAsync(entity);
                        }
                        return 1;
                    }
                }
                throw;
            }
        }

        /// <summary>
        /// Delete
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="entity"></param>
        /// <returns></returns>
        public async Task<int> DeleteAsync<T>(T entity)
        {
            try
            {
                // sqlite-net deletes the row matching the entity's primary key. When no row
                // matches, nothing is removed and 1 is still returned.
                using (await AsyncLock.LockAsync())
                {
                    if (_sqlLiteAsyncConnection != null)
                    {
                        await _sqlLiteAsyncConnection.DeleteAsync(entity);
                    }
                    return 1;
                }
            }
            catch (SQLiteException ex)
            {
                // Deleting the same key again is harmless if an earlier attempt already removed
                // the row, because the library then deletes nothing.
                if (ex.Result == SQLite3.Result.Error || ex.Result == SQLite3.Result.Constraint)
                {
                    // Retries with the same entity and no limit.
                    return await DeleteAsync(entity);
                }
                throw;
            }
        }


        /// <summary>
        /// Insert a List
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="entityList"></param>
        /// <returns></returns>
        public async Task<int> InsertAllAsync<T>(List<T> entityList)
        {
            try
            {
                // The whole list goes to the library in one call while the lock is held, so no
                // other locked write can land between its rows.
                using (await AsyncLock.LockAsync())
                {
                    if (_sqlLiteAsyncConnection != null)
                    {
                        // sqlite-net's InsertAllAsync runs the list in one transaction by default.
                        // A failure part way through rolls back the earlier rows, so the single
                        // retry below inserts the list from its first item again.
                        await _sqlLiteAsyncConnection.InsertAllAsync(entityList);
                    }
                    // An empty list is passed to the library as it is, and the method returns 1
                    // without any rows written.
                    return 1;
                }
            }
            catch (SQLiteException ex)
            {
                if (ex.Result == SQLite3.Result.Error || ex.Result == SQLite3.Result.Constraint)
                {
                    // Retries the full list once, as in InsertAsync.
                    using (await AsyncLock.LockAsync())
                    {
                        if (_sqlLiteAsyncConnection != null)
                        {
                            await _sqlLiteAsyncConnection.InsertAllAsync(entityList);
                        }
                        return 1;
                    }
                }
                throw;
            }

        }

        /// <summary>
        /// Update List
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="entityList"></param>
        /// <returns></returns>
        public async Task<int> UpdateAllAsync<T>(List<T> entityList)
        {
            try
            {
                using (await AsyncLock.LockAsync())
                {
                    if (_sqlLiteAsyncConnection != null)
                    {
                        // As with InsertAllAsync, the library applies the list in one transaction
                        // by default. Each retry below therefore starts from the state before the
                        // failed attempt, not from a half-updated list.
                        await _sqlLiteAsyncConnection.UpdateAllAsync(entityList);
                    }
                    return 1;
                }
            }
            catch (SQLiteException ex)
            {
                if (ex.Result == SQLite3.Result.Error || ex.Result == SQLite3.Result.Constraint)
                {
                    // Retries the full list with no limit.
                    return await UpdateAllAsync(entityList);
                }
                throw;
            }

        }

        /// <summary>
        /// Insert or Replace a list
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="entityList"></param>
        /// <returns></returns>
        public async Task<int> InsertOrReplaceAllAsync<T>(List<T> entityList)
        {
            try
            {
                using (await AsyncLock.LockAsync())
                {
                    if (_sqlLiteAsyncConnection != null)
                    {
                        // Rows are upserted one call at a time with no surrounding transaction.
                        // When a later item fails, the earlier items stay written, and the retry
                        // replays the whole list from its first item; upserting those again
                        // replaces them with the same objects. A null list throws
                        // NullReferenceException here, which is not a SQLiteException and so is
                        // not retried.
                        foreach (var itemList in entityList)
                        {
                            await _sqlLiteAsyncConnection.InsertOrReplaceAsync(itemList);
                        }
                    }
                    // Returns 1 for any list. With an empty list, or with no connection, nothing
                    // is written.
                    return 1;
                }
            }
            catch (SQLiteException ex)
            {
                if (ex.Result == SQLite3.Result.Error || ex.Result == SQLite3.Result.Constraint)
                {
                    // The repeated call takes the lock again inside itself and begins at the first
                    // item of the list, not at the item that failed.
                    return await InsertOrReplaceAllAsync(entityList);
                }
                throw;
            }

        }

        /// <summary>
        /// Per-item upsert with the same retry rule as InsertOrReplaceAllAsync, but on the second
        /// connection field. That field normally holds the primary connection, so the writes reach
        /// the same connection object unless SqlLiteAsyncConnection2 was assigned on its own.
        /// </summary>
        public async Task<int> InsertOrReplaceAllInSecondConnectionAsync<T>(List<T> entityList)
        {
            try
            {
                using (await AsyncLock.LockAsync())
                {
                    // Checks only the second field. Until Initialize has copied the primary into
                    // it, or a caller has assigned it, nothing is written and 1 is returned.
                    if (_sqlLiteAsyncConnection2 != null)
                    {
                        foreach (var itemList in entityList)
                        {
                            await _sqlLiteAsyncConnection2.InsertOrReplaceAsync(itemList);
                        }
                    }
                    return 1;
                }
            }
            catch (SQLiteException ex)
            {
                if (ex.Result == SQLite3.Result.Error || ex.Result == SQLite3.Result.Constraint)
                {
                    return await InsertOrReplaceAllInSecondConnectionAsync(entityList);
                }
                throw;
            }

        }

        /// <summary>
        /// List insert on the second connection with the same one-transaction default as
        /// InsertAllAsync. Unlike InsertAllAsync, its retry path calls the method again instead of
        /// trying once inline.
        /// </summary>
        public async Task<int> InsertAllInSecondConnectionAsync<T>(List<T> entityList)
        {
            try
            {
                using (await AsyncLock.LockAsync())
                {
                    if (_sqlLiteAsyncConnection2 != null)
                    {
                        // An empty list is passed through unchanged and still yields 1.
                        await _sqlLiteAsyncConnection2.InsertAllAsync(entityList);
                    }
                    return 1;
                }
            }
            catch (SQLiteException ex)
            {
                if (ex.Result == SQLite3.Result.Error || ex.Result == SQLite3.Result.Constraint)
                {
                    // Retries the full list with no limit.
                    return await InsertAllInSecondConnectionAsync(entityList);
                }
                throw;
            }

        }

        #endregion
        #region Private Methods
        /// <summary>
        /// Setups the database.
        /// </summary>
        /// <returns></returns>
        private async Task SetupDatabase()
        {
            // Tables are created one after another, each awaited before the next starts.
            // EnsureTableExist catches its own errors and returns null, so a table that fails
            // leaves its property null while setup goes on with the rest.
            try
            {
                // Each line stores a handle on the primary connection. The assignment order
                // decides only which handle exists first if setup stops early.
                UserPermittedFeaturesTable = await EnsureTableExist<UserPermittedFeaturesEntity>();
                AuditHomeSchedulerTable = await EnsureTableExist<AuditHomeSchedulerEntity>();
                GenericAuditFilterConfigurationTable = await EnsureTableExist<GenericAuditFilterConfigurationEntity>();
                AuditHomesAndStatusCountTable = await EnsureTableExist<AuditHomesAndStatusCountEntity>();
                GenericAuditInstanceStringTable = await EnsureTableExist<GenericAuditInstanceStringEntity>();
                GenericAuditReferenceTable = await EnsureTableExist<GenericAuditInstanceReferenceEntity>();
                CompanyLogosTable = await EnsureTableExist<CompanyLogoEntity>();
                RegisterTable = await EnsureTableExist<RegistrationEntity>();
                GenericAudittable = await EnsureTableExist<AuditEntity>();
                GenericAuditInstanceOverViewTable = await EnsureTableExist<AuditInstaceOverViewEntity>();
                GenericAuditActionTable = await EnsureTableExist<AuditActionsEntity>();
                GenericAuditInstanceDetailsTable = await EnsureTableExist<AuditInstanceDetailsEntity>();
                GenericAuditQuestionInstancesTable = await EnsureTableExist<QuestionInstanceDetailsEntity>();
                GenericAuditAnswersTable = await EnsureTableExist<AuditAnswersEntity>();
                GenericAuditTypesTable = await EnsureTableExist<AuditTypesEntity>();
                GenericAuditQuestionsTable = await EnsureTableExist<AuditQuestionsEntity>();
                GenericAuditAnswersListTable = await EnsureTableExist<AsnwersListEntity>();
                GenericAuditSelectedAnswersListTable = await EnsureTableExist<SelectedAnswersListEntity>();
                AnswersSetTable = await EnsureTableExist<AnswerSetEntity>();
                AuditSectionsTable = await EnsureTableExist<SectionsEntity>();
                NewResidentTable = await EnsureTableExist<NewResidentEntity>();
                NewEmployeeTable = await EnsureTableExist<NewEmployeeEntity>();
                GenericAnswersTable = await EnsureTableExist<GenericAnswersEntity>();
                GenericAuditSectionsTable = await EnsureTableExist<GenericAuditSectionsEntity>();
                ManagerRoleTable = await EnsureTableExist<ManagerRoleEntity>();
                EmployeeGradeTable = await EnsureTableExist<EmployeeGradeEntity>();
                IncidentAccidentTable = await EnsureTableExist<IncidentAccidentEntity>();
                AccidentLocationTable = await EnsureTableExist<AccidentLocationEntity>();
                AbuseActionTable = await EnsureTableExist<AbuseActionTakenEntity>();
                CasueOfInjuryTable = await EnsureTableExist<CauseOfInjuryEntity>();
                EmployeeTable = await EnsureTableExist<EmployeeEntity>();
                WorkflowTable = await EnsureTableExist<IncidentManagementWorkflowEntity>();
                MedicalInterventionTable = await EnsureTableExist<MedicalInterventionEntity>();
                ServiceUserTable = await EnsureTableExist<ServiceUserEntity>();
                IncidentWayTable = await EnsureTableExist<IncidentWayEntity>();
                HomeTable = await EnsureTableExist<HomeEntity>();
                HouseholdTable = await EnsureTableExist<HouseholdEntity>();
                // Second handle for MedicalInterventionEntity. The table already exists from the
                // earlier line, so this run takes the existing-table branch and returns another
                // handle on the same table.
                MdeicalInterventionTable = await EnsureTableExist<MedicalInterventionEntity>();
                NotificationTable = await EnsureTableExist<NotificationGenderEntity>();
                DiscussionEntity = await EnsureTableExist<DiscusionSendToHospitalEntity>();
                HurtTypeTable = await EnsureTableExist<HurtTypeEntity>();
                PlaceCareTable = await EnsureTableExist<PlaceOfCareEntity>();
                ReasonTable = await EnsureTableExist<ReasonForAdmissionEntity>();
                TreatmentTable = await EnsureTableExist<TreatmentReceivedEntity>();
                VillageTable = await EnsureTableExist<HomeListItemEntity>();
                WorkflowStateTable = await EnsureTableExist<WorkFlowStateEntity>();
                HomeVisitReportTable = await EnsureTableExist<ManageHomeVisitReportEntity>();
                ActionOverViewTable = await EnsureTableExist<ActionOverViewEntity>();
                ActionCategoryTable = await EnsureTableExist<Entities.HomeVisit.ActionCategoryEntity>();
                ActionPriorityTable = await EnsureTableExist<Entities.HomeVisit.ActionPriorityEntity>();
                ActionStatusTable = await EnsureTableExist<Entities.HomeVisit.ActionStatusEntity>();
                AuditSectionTable = await EnsureTableExist<Entities.HomeVisit.AuditSectionEntity>();
                EmployeeParamsTable = await EnsureTableExist<Entities.HomeVisit.EmployeeParamsEntity>();
                SectionKloesTable = await EnsureTableExist<Entities.HomeVisit.SectionKloesEntity>();
                AuditPromptTable = await EnsureTableExist<Entities.HomeVisit.AuditPromptEntity>();
                ActionsTable = await EnsureTableExist<Entities.HomeVisit.ActionsEntity>();
                ActionRelatedKloesTable = await EnsureTableExist<Entities.HomeVisit.ActionRelatedKloesEntity>();
                ActionCommentTable = await EnsureTableExist<Entities.HomeVisit.ActionCommentEntity>();
                SuggestedActionTimeLineTable = await EnsureTableExist<Entities.Audits.SuggestedActionTimeLineEntity>();
                ResidentsTable = await EnsureTableExist<Entities.Audits.ResidentEntity>();
                ResidentTypeTable = await EnsureTableExist<Entities.Audits.ResidentTypeEntity>();
                AuditEmployeeTable = await EnsureTableExist<Entities.Audits.EmployeesEntity>();
                AuditOutComesTable = await EnsureTableExist<Entities.Audits.AuditOutComesEntity>();
                RoomMattressTable = await EnsureTableExist<Entities.Audits.RoomDetailsEntity>();
                RoomMattressTypesTable = await EnsureTableExist<Entities.Audits.MattressTypesEntity>();
                CreateMattressRoomTable = await EnsureTableExist<Entities.Audits.RoomsEntity>();
                CreateMattressRoomSetUpTable = await EnsureTableExist<Entities.Audits.RoomSetUpEntity>();
                RiskOverViewtable = await EnsureTableExist<Entities.Audits.RiskOverViewEntity>();
                ImpactsTable = await EnsureTableExist<Entities.Audits.ImpactsEntity>();
                Categoriestable = await EnsureTableExist<Entities.Audits.CategoriesEntity>();
                RiskLikelihoodtable = await EnsureTableExist<Entities.Audits.RiskLikelihoodEntity>();
                LevelOfHazardTable = await EnsureTableExist<Entities.Audits.LevelOfHazardEntity>();
                TimeLineEntryTypetable = await EnsureTableExist<Entities.Audits.TimelineEntryTypeEntity>();
                AuditTimelineEntriesTable = await EnsureTableExist<Entities.Audits.AuditTimelineEntriesEntity>();
                // Entities.Audits.AuditSectionEntity has the same short name as the HomeVisit type
                // set up earlier, so TableExists finds that name already listed and only the debug
                // message differs. Which table each type really uses comes from sqlite-net's
                // mapping of the type, not from that lookup.
                AuditRelatedKloeTable = await EnsureTableExist<Entities.Audits.AuditSectionEntity>();
                RelatedKloesTable = await EnsureTableExist<Entities.Audits.RelatedKloeEntity>();
                AuditSectionWiseKloesTable = await EnsureTableExist<Entities.Audits.AuditSectionKloeEntity>();
                NewAuditRelatedKloeTable = await EnsureTableExist<Entities.Audits.AuditKloeEntity>();
                AuditAttachmentsTable = await EnsureTableExist<Entities.Audits.AuditFileDetailsEntity>();
                RiskTable = await EnsureTableExist<Entities.Audits.RiskEntity>();
                RiskCategorytable = await EnsureTableExist<Entities.Audits.RiskCategoryEntity>();
                RiskLevelOfhazardTabel = await EnsureTableExist<Entities.Audits.RiskLevelOfHazardEntity>();
                RiskImpactsTable = await EnsureTableExist<Dtos.Audits.RiskImpactsEntity>();
                RiskLilelihoodTable = await EnsureTableExist<Entities.Audits.LikelihoodEntity>();
                ApiResponseLogsTable = await EnsureTableExist<ApiResponseTimeEntitiy>();
                FeatureInformationTable = await EnsureTableExist<Entities.FeatureInfoEntity>();
                ActionLevelTable = await EnsureTableExist<Entities.ActionLevelEntity>();
                MandatoryFieldConfigTable = await EnsureTableExist<Entities.Audits.MandatoryFieldsConfigEntity>();
                AuditFoldersTable = await EnsureTableExist<Entities.Audits.AuditFolderEntity>();
                AuditSectionFoldersTable = await EnsureTableExist<Entities.AuditSectionFolderEntity>();
                IncidentManagementDetailsTable = await EnsureTableExist<Entities.IncidentManagementDetailsEntity>();
                ReviewerTable = await EnsureTableExist<ReviewerEntity>();
                ServiceUsersTable = await EnsureTableExist<Entities.ServiceUsersEntity>();
                IncidentManagementStateTable = await EnsureTableExist<IncidentManagementStateEntity>();
                LookUpPeriodTable = await EnsureTableExist<LookUpPeriodEntity>();
                IncidentTypesTable = await EnsureTableExist<IncidentTypesEntity>();
                AbuseTypeTable = await EnsureTableExist<Entities.ValvodexIncidentBase.AbuseTypeEntity>();
                ComplainedPersonTypeTable = await EnsureTableExist<Entities.ValvodexIncidentBase.ComplainedPersonTypeEntity>();
                EnvironmentalIncidentTypeTable = await EnsureTableExist<Entities.ValvodexIncidentBase.EnvironmentalIncidentTypeEntity>();
                FinancialIncidentTypeTable = await EnsureTableExist<Entities.ValvodexIncidentBase.FinancialIncidentTypeEntity>();
                GradeTypeTable = await EnsureTableExist<Entities.ValvodexIncidentBase.GradeTypeEntity>();
                IncidentLocationTable = await EnsureTableExist<Entities.ValvodexIncidentBase.IncidentLocationEntity>();
                IncidentTypeTable = await EnsureTableExist<Entities.ValvodexIncidentBase.IncidentTypeEntity>();
                IncidentWorkflowTaskTable = await EnsureTableExist<Entities.ValvodexIncidentBase.IncidentWorkflowTaskEntity>();
                LevelOfIncidentDescriptionTable = await EnsureTableExist<Entities.ValvodexIncidentBase.LevelOfIncidentDescriptionEntity>();
                LevelOfIncidentTable = await EnsureTableExist<Entities.ValvodexIncidentBase.LevelOfIncidentEntity>();
                LevelOfMedicalAttentionTable = await EnsureTableExist<Entities.ValvodexIncidentBase.LevelOfMedicalAttentionEntity>();
                MedicationIncidentTypeTable = await EnsureTableExist<Entities.ValvodexIncidentBase.MedicationIncidentTypeEntity>();
                NatureOfCompliantTable = await EnsureTableExist<Entities.ValvodexIncidentBase.NatureOfComplaintEntity>();
                NotificationTypeTable = await EnsureTableExist<Entities.ValvodexIncidentBase.NotificationTypeEntity>();
                OutcomeTable = await EnsureTableExist<Entities.ValvodexIncidentBase.OutcomeEntity>();
                PrnTypeTable = await EnsureTableExist<Entities.ValvodexIncidentBase.PrnTypeEntity>();
                RestriantTypeTable = await EnsureTableExist<Entities.ValvodexIncidentBase.RestraintTypeEntity>();
                SelfProtectionTypeTable = await EnsureTableExist<Entities.ValvodexIncidentBase.SelfProtectionTypeEntity>();
                StateTable = await EnsureTableExist<Entities.ValvodexIncidentBase.StateEntity>();
                FallTypetable = await EnsureTableExist<Entities.ValvodexIncidentBase.FallTypeEntity>();
                ValvodexLevelOfIncidentTable = await EnsureTableExist<Entities.ValvodexIncidentBase.ValvodexLevelOfIncidentEntity>();
                ValvodexNotificationTypeTable = await EnsureTableExist<Entities.ValvodexIncidentBase.ValvodexNotificationTypeEntity>();
                ValvodexIncidentAccidentTable = await EnsureTableExist<ValvodexIncidentAccidentEntity>();
                HomeServiceUserTable = await EnsureTableExist<Entities.ValvodexIncidentBase.HomeServiceUserEntity>();
                HomeEmployeeTable = await EnsureTableExist<Entities.ValvodexIncidentBase.HomeEmployeeEntity>();
                HomeOtherPeopleTable = await EnsureTableExist<Entities.ValvodexIncidentBase.HomeOtherPeopleEntity>();
                ValvodexIncidnetFormPeopleInvolvedTable = await EnsureTableExist<ValvodexIncidentFormPeopleInvolvedEntity>();
                IncidentUserPermissionTable = await EnsureTableExist<Entities.ValvodexIncidentBase.IncidentUserPermissionEntity>();
                ValvodexPeopleInvolvedInAccidentTable = await EnsureTableExist<Entities.ValvodexIncidentBase.ValvodexPeopleInvolvedInAccidentEntity>();
                ValvodexSupportPlanTable = await EnsureTableExist<Entities.ValvodexIncidentBase.ValvodexSupportPlanEntity>();
                SoftLabelTable = await EnsureTableExist<SoftLabelEntity>();
                AppConfigTable = await EnsureTableExist<AppConfigEntity>();
                MockInspectionHomesTable = await EnsureTableExist<MockInspectionHomesEntity>();
                MockInspectionsTable = await EnsureTableExist<MockInspectionsEntity>();
                AuditsBasicDataTable = await EnsureTableExist<AuditInitialInfoEntity>();
                AuditKLOEStatusOverviewTable = await EnsureTableExist<AuditKLOEStatusOverviewEntity>();
                AuditSectionScoringInfoTable = await EnsureTableExist<AuditSectionScoringInfoEntity>();
                MockInspectionAuditTagsTable = await EnsureTableExist<MockInspectionAuditTagsEntity>();
                MockInspectionCloneTable = await EnsureTableExist<MockInspectionCloneEntity>();
                // Last table set up. If any earlier line ends setup by throwing past
                // EnsureTableExist's handler, this property and every one after the failing line
                // stay null.
                RiskMatrixTable = await EnsureTableExist<RiskMatrixDetails>();
            }
            catch (Exception ex)
            {
                // Only failures that escape EnsureTableExist's own handler reach this catch, such
                // as an exception thrown while informing the user. The tables after the failing
                // line are then not set up, and their properties stay null.
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Ensures the table exist.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public async Task<AsyncTableQuery<T>> EnsureTableExist<T>()
            where T : class, new()
        {
            // SetupDatabase uses this for every table. Because it is public, it can also be called
            // from outside for further types. The class and new() constraints are what
            // sqlite-net's CreateTableAsync and Table need.
            try
            {
                // The existence check only decides which debug message is written, because both
                // branches call CreateTableAsync. That call creates the table when it is missing
                // and otherwise brings it up to date. The check compares the class's short name
                // with sqlite_master, so a type mapped to another table name always looks missing,
                // which does no harm for the same reason.
                if (!await TableExists(typeof(T).Name, _sqlLiteAsyncConnection))
                {
                    LoggingManager.Debug("table does not exist. So creating one. " + typeof(T).Name);
                    // For a new table, sqlite-net builds the columns and any indexes from the
                    // entity's mapped properties.
                    await _sqlLiteAsyncConnection.CreateTableAsync<T>();
                    LoggingManager.Debug("table does not exist. So created one. " + typeof(T).Name);
                }
                else
                {
                    LoggingManager.Debug("Table already exist. So, not creating one. " + typeof(T).Name);
                    // On an existing table this adds any columns the entity has gained.
                    await _sqlLiteAsyncConnection.CreateTableAsync<T>();
                }
                // Table returns a query handle built from the primary connection. It runs no query
                // until a caller executes it, so storing it here costs no database work.
                return _sqlLiteAsyncConnection.Table<T>();
            }
            catch (Exception ex)
            {
                // Any failure lands here, including a null primary connection, which makes
                // TableExists throw NullReferenceException. The failure is logged, then its
                // message is shown to the user, and null is returned below.
                LoggingManager.Error(ex);
                // InformUser is awaited inside the catch. If it throws, that exception leaves this
                // method and reaches SetupDatabase's handler, which ends setup for the remaining
                // tables.
                await Helper.InformUser(ex.Message);
            }
            // Null is the failure result, and SetupDatabase stores it in the matching table
            // property as it is.
            return null;
        }

        /// <summary>
        /// Loads available workflow states to the database
        /// </summary>
        /// <returns></returns>
        public async Task LoadWorkflowStates()
        {
            // Upserts each predefined state from AppConstants one row at a time. This runs outside
            // the shared lock and has no retry and no catch, so an error stops the loop and
            // reaches the caller, with the earlier states already written.
            foreach (var state in AppConstants.WorkFlowStateEntities)
            {
                // INSERT OR REPLACE lets repeat calls overwrite rows that clash on a key instead
                // of failing on them. This line goes through the SqlLiteAsyncConnection property,
                // so a null primary connection makes it throw NullReferenceException.
                await SqlLiteAsyncConnection.InsertOrReplaceAsync(state);
            }
        }

        /// <summary>
        /// Determines whether [is table available] [the specified table name].
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        /// <param name="asyncConnection">The asynchronous connection.</param>
        /// <returns>
        ///   <c>true</c> if [is table available] [the specified table name]; otherwise, <c>false</c>.
        /// </returns>
        private static async Task<bool> TableExists(string tableName, SQLiteAsyncConnection asyncConnection)
        {
            try
            {
                // The table name is passed as a bound parameter, not written into the SQL text.
                // The type filter leaves out views and indexes. ExecuteScalarAsync reads the first
                // column of the single result row, so the QtRecords alias has no effect here.
                var result = await asyncConnection.ExecuteScalarAsync<int>(
                    "SELECT COUNT(*) AS QtRecords FROM sqlite_master WHERE type = 'table' AND name = ?", tableName);
                // A count of 0 means no table of that exact name exists yet, and EnsureTableExist
                // then takes its create branch. Any other count, such as 1 for a table created on
                // an earlier launch, gives true.
                if (result == 0)
                {
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                // Logged here and then rethrown, so EnsureTableExist logs the same failure a
                // second time before informing the user.
                LoggingManager.Error(ex);
                throw;
            }
        }

        /// <summary>
        /// Empties each listed table but keeps the table itself. The list follows SetupDatabase,
        /// except that CompanyLogoEntity, MockInspectionAuditTagsEntity, MockInspectionCloneEntity
        /// and RiskMatrixDetails are absent, so their rows are kept, and MedicalInterventionEntity
        /// appears twice. Deletes run one table at a time, outside the shared lock, so a locked
        /// write can land between two of them.
        /// </summary>
        public async Task ClearAllContentInLocalDatabase()
        {
            try
            {
                LoggingManager.Enter(nameof(ClearAllContentInLocalDatabase), this.GetType().Name);
                // Each ClearAllContent call catches and logs its own failure, so a table that
                // cannot be cleared does not stop the tables after it.
                await ClearAllContent<GenericAuditInstanceStringEntity>();
                await ClearAllContent<GenericAuditInstanceReferenceEntity>();
                await ClearAllContent<RegistrationEntity>();
                await ClearAllContent<AuditHomesAndStatusCountEntity>();
                await ClearAllContent<AuditHomeSchedulerEntity>();
                await ClearAllContent<AuditEntity>();
                await ClearAllContent<AuditInstaceOverViewEntity>();
                await ClearAllContent<AuditActionsEntity>();
                await ClearAllContent<AuditInstanceDetailsEntity>();
                await ClearAllContent<QuestionInstanceDetailsEntity>();
                await ClearAllContent<AuditAnswersEntity>();
                await ClearAllContent<AuditTypesEntity>();
                await ClearAllContent<AuditQuestionsEntity>();
                await ClearAllContent<AsnwersListEntity>();
                await ClearAllContent<SelectedAnswersListEntity>();
                await ClearAllContent<AnswerSetEntity>();
                await ClearAllContent<SectionsEntity>();
                await ClearAllContent<NewResidentEntity>();
                await ClearAllContent<NewEmployeeEntity>();
                await ClearAllContent<GenericAnswersEntity>();
                await ClearAllContent<GenericAuditSectionsEntity>();
                await ClearAllContent<ManagerRoleEntity>();
                await ClearAllContent<EmployeeGradeEntity>();
                await ClearAllContent<IncidentAccidentEntity>();
                await ClearAllContent<AccidentLocationEntity>();
                await ClearAllContent<AbuseActionTakenEntity>();
                await ClearAllContent<CauseOfInjuryEntity>();
                await ClearAllContent<EmployeeEntity>();
                await ClearAllContent<IncidentManagementWorkflowEntity>();
                await ClearAllContent<MedicalInterventionEntity>();
                await ClearAllContent<ServiceUserEntity>();
                await ClearAllContent<IncidentWayEntity>();
                await ClearAllContent<HomeEntity>();
                await ClearAllContent<HouseholdEntity>();
                // Second delete for MedicalInterventionEntity, matching the two handles that
                // SetupDatabase made. Unless a write came in between, the first delete has already
                // emptied the table, so this one removes nothing.
                await ClearAllContent<MedicalInterventionEntity>();
                await ClearAllContent<NotificationGenderEntity>();
                await ClearAllContent<DiscusionSendToHospitalEntity>();
                await ClearAllContent<HurtTypeEntity>();
                await ClearAllContent<PlaceOfCareEntity>();
                await ClearAllContent<ReasonForAdmissionEntity>();
                await ClearAllContent<TreatmentReceivedEntity>();
                await ClearAllContent<HomeListItemEntity>();
                await ClearAllContent<WorkFlowStateEntity>();
                await ClearAllContent<ManageHomeVisitReportEntity>();
                await ClearAllContent<ActionOverViewEntity>();
                await ClearAllContent<Entities.HomeVisit.ActionCategoryEntity>();
                await ClearAllContent<Entities.HomeVisit.ActionPriorityEntity>();
                await ClearAllContent<Entities.HomeVisit.ActionStatusEntity>();
                await ClearAllContent<Entities.HomeVisit.AuditSectionEntity>();
                await ClearAllContent<Entities.HomeVisit.EmployeeParamsEntity>();
                await ClearAllContent<Entities.HomeVisit.SectionKloesEntity>();
                await ClearAllContent<Entities.HomeVisit.AuditPromptEntity>();
                await ClearAllContent<Entities.HomeVisit.ActionsEntity>();
                await ClearAllContent<Entities.HomeVisit.ActionRelatedKloesEntity>();
                await ClearAllContent<Entities.HomeVisit.ActionCommentEntity>();
                await ClearAllContent<Entities.Audits.SuggestedActionTimeLineEntity>();
                await ClearAllContent<Entities.Audits.ResidentEntity>();
                await ClearAllContent<Entities.Audits.ResidentTypeEntity>();
                await ClearAllContent<Entities.Audits.EmployeesEntity>();
                await ClearAllContent<Entities.Audits.AuditOutComesEntity>();
                await ClearAllContent<Entities.Audits.RoomDetailsEntity>();
                await ClearAllContent<Entities.Audits.MattressTypesEntity>();
                await ClearAllContent<Entities.Audits.RoomsEntity>();
                await ClearAllContent<Entities.Audits.RoomSetUpEntity>();
                await ClearAllContent<Entities.Audits.RiskOverViewEntity>();
                await ClearAllContent<Entities.Audits.ImpactsEntity>();
                await ClearAllContent<Entities.Audits.CategoriesEntity>();
                await ClearAllContent<Entities.Audits.RiskLikelihoodEntity>();
                await ClearAllContent<Entities.Audits.LevelOfHazardEntity>();
                await ClearAllContent<Entities.Audits.TimelineEntryTypeEntity>();
                await ClearAllContent<Entities.Audits.AuditTimelineEntriesEntity>();
                await ClearAllContent<Entities.Audits.AuditSectionEntity>();
                await ClearAllContent<Entities.Audits.RelatedKloeEntity>();
                await ClearAllContent<Entities.Audits.AuditSectionKloeEntity>();
                await ClearAllContent<Entities.Audits.AuditKloeEntity>();
                await ClearAllContent<Entities.Audits.AuditFileDetailsEntity>();
                await ClearAllContent<Entities.Audits.RiskEntity>();
                await ClearAllContent<Entities.Audits.RiskCategoryEntity>();
                await ClearAllContent<Entities.Audits.RiskLevelOfHazardEntity>();
                await ClearAllContent<Dtos.Audits.RiskImpactsEntity>();
                await ClearAllContent<Entities.Audits.LikelihoodEntity>();
                await ClearAllContent<ApiResponseTimeEntitiy>();
                await ClearAllContent<FeatureInfoEntity>();
                await ClearAllContent<ActionLevelEntity>();
                await ClearAllContent<Entities.Audits.MandatoryFieldsConfigEntity>();
                await ClearAllContent<UserPermittedFeaturesEntity>();
                await ClearAllContent<Entities.Audits.AuditFolderEntity>();
                await ClearAllContent<Entities.AuditSectionFolderEntity>();
                await ClearAllContent<Entities.IncidentManagementDetailsEntity>();
                await ClearAllContent<ReviewerEntity>();
                await ClearAllContent<Entities.ServiceUsersEntity>();
                await ClearAllContent<IncidentManagementStateEntity>();
                await ClearAllContent<LookUpPeriodEntity>();
                await ClearAllContent<IncidentTypesEntity>();
                await ClearAllContent<Entities.ValvodexIncidentBase.AbuseTypeEntity>();
                await ClearAllContent<Entities.ValvodexIncidentBase.ComplainedPersonTypeEntity>();
                await ClearAllContent<Entities.ValvodexIncidentBase.EnvironmentalIncidentTypeEntity>();
                await ClearAllContent<Entities.ValvodexIncidentBase.FinancialIncidentTypeEntity>();
                await ClearAllContent<Entities.ValvodexIncidentBase.GradeTypeEntity>();
                await ClearAllContent<Entities.ValvodexIncidentBase.IncidentLocationEntity>();
                await ClearAllContent<Entities.ValvodexIncidentBase.IncidentTypeEntity>();
                await ClearAllContent<Entities.ValvodexIncidentBase.IncidentWorkflowTaskEntity>();
                await ClearAllContent<Entities.ValvodexIncidentBase.LevelOfIncidentDescriptionEntity>();
                await ClearAllContent<Entities.ValvodexIncidentBase.LevelOfIncidentEntity>();
                await ClearAllContent<Entities.ValvodexIncidentBase.LevelOfMedicalAttentionEntity>();
                await ClearAllContent<Entities.ValvodexIncidentBase.MedicationIncidentTypeEntity>();
                await ClearAllContent<Entities.ValvodexIncidentBase.NatureOfComplaintEntity>();
                await ClearAllContent<Entities.ValvodexIncidentBase.NotificationTypeEntity>();
                await ClearAllContent<Entities.ValvodexIncidentBase.OutcomeEntity>();
                await ClearAllContent<Entities.ValvodexIncidentBase.PrnTypeEntity>();
                await ClearAllContent<Entities.ValvodexIncidentBase.RestraintTypeEntity>();
                await ClearAllContent<Entities.ValvodexIncidentBase.SelfProtectionTypeEntity>();
                await ClearAllContent<Entities.ValvodexIncidentBase.StateEntity>();
                await ClearAllContent<Entities.ValvodexIncidentBase.FallTypeEntity>();
                await ClearAllContent<Entities.ValvodexIncidentBase.ValvodexLevelOfIncidentEntity>();
                await ClearAllContent<Entities.ValvodexIncidentBase.ValvodexNotificationTypeEntity>();
                await ClearAllContent<ValvodexIncidentAccidentEntity>();
                await ClearAllContent<Entities.ValvodexIncidentBase.HomeServiceUserEntity>();
                await ClearAllContent<Entities.ValvodexIncidentBase.HomeEmployeeEntity>();
                await ClearAllContent<Entities.ValvodexIncidentBase.HomeOtherPeopleEntity>();
                await ClearAllContent<ValvodexIncidentFormPeopleInvolvedEntity>();
                await ClearAllContent<Entities.ValvodexIncidentBase.IncidentUserPermissionEntity>();
                await ClearAllContent<Entities.ValvodexIncidentBase.ValvodexPeopleInvolvedInAccidentEntity>();
                await ClearAllContent<Entities.ValvodexIncidentBase.ValvodexSupportPlanEntity>();
                await ClearAllContent<SoftLabelEntity>();
                await ClearAllContent<AppConfigEntity>();
                await ClearAllContent<GenericAuditFilterConfigurationEntity>();
                await ClearAllContent<MockInspectionHomesEntity>();
                await ClearAllContent<MockInspectionsEntity>();
                await ClearAllContent<AuditInitialInfoEntity>();
                await ClearAllContent<AuditKLOEStatusOverviewEntity>();
                await ClearAllContent<AuditSectionScoringInfoEntity>();
                // Written whenever the table calls above return. They swallow their own errors, so
                // the exit log is skipped only when something outside those handlers throws.
                LoggingManager.Exit(nameof(ClearAllContentInLocalDatabase), this.GetType().Name);
            }
            catch (Exception ex)
            {
                // Only failures outside ClearAllContent's own handlers land here. They are logged
                // and not rethrown, so the caller cannot tell a partial clear from a full one.
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Removes every row of T's table through sqlite-net's DeleteAllAsync on the primary
        /// connection, without the shared lock. A missing table or a null connection raises an
        /// exception that is only logged, so the caller sees a normal completion either way.
        /// </summary>
        public async Task ClearAllContent<T>()
        {
            try
            {
                await _sqlLiteAsyncConnection.DeleteAllAsync<T>();
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Same as ClearAllContent but on the second connection field. That field normally holds
        /// the primary connection, so by default this clears the same table.
        /// </summary>
        public async Task ClearAllContentInSecondConnectionString<T>()
        {
            try
            {
                await _sqlLiteAsyncConnection2.DeleteAllAsync<T>();
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Runs SQL text built by the caller on the primary connection. It takes no parameters, so
        /// any values must already be in the text, and it does not take the shared lock. The count
        /// of changed rows decides the result: 0 gives false and any other count gives true.
        /// Failures, including a null connection, are logged and rethrown.
        /// </summary>
        public async Task<bool> ExecuteAsync(string query)
        {
            try
            {
                var result = await _sqlLiteAsyncConnection.ExecuteAsync(query);
                // For example, an UPDATE or DELETE that matches no rows yields 0 and so returns
                // false, although it ran without error. Only the exception path marks a real
                // failure.
                if (result == 0)
                {
                    // Task.FromResult(...).Result produces the bool at once without waiting, so
                    // this is the same as returning false, and the line below the same as
                    // returning true.
                    return Task.FromResult(false).Result;
                }
                return Task.FromResult(true).Result;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                // Rethrown after logging, unlike the clear methods, so the caller sees the SQLite
                // error or the NullReferenceException from a missing connection.
                throw;
            }
        }
        #endregion
    }
}
