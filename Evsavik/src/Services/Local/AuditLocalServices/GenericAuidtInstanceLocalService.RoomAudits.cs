/*
 * Creates, reads and updates room audit records in the local SQLite store, along with their answer
 * sets, overall notes and cached overview image rows. Each method gets its own connection from
 * SQLiteConnectionHelper and returns early when none is available. Failures are logged through
 * InsightsAnalyticsHelper and reported to the caller as a string, a null or nothing, instead of
 * being rethrown. Audit instances are looked up by AuditInstanceId together with the home id.
 * CachedImageEntity rows added by GetCachedImage are later removed by SaveAuditOverviewDetails or
 * DeleteImageAudit, each of which matches a different combination of the overview flags.
 */
using Evsavik.Converters;
using Evsavik.Dal.Entities;
using Evsavik.Dal.Entities.Audits;
using Evsavik.Dtos.Audits;
using Evsavik.Resources.Strings;
using Evsavik.Services.Common;
using Evsavik.Services.Dtos.AuditsDto;
using Evsavik.Services.Dtos.AuditsDto.Manager;
using Evsavik.Services.Messaging;
using Message = Evsavik.Dal.Entities.MessageEntity;
using Common.Transaction;
using ImageEntity = Evsavik.Dal.Entities.ImageEntity;
using Evsavik.Enumerations;
using Evsavik.Helpers;
using Evsavik.Models.Audit;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using SQLite;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using static Evsavik.Services.Common.Constants;
using GenericAuditsModel = Evsavik.Models.GenericAuditsModel;
namespace Evsavik.Services.Local.AuditLocalServices
{
    public partial class GenericAuidtInstanceLocalService
    {
        /// <summary>
        /// Updated method for Get Audits
        /// </summary>
        public async Task<string> GetAllGenericAuditTypesAsync(int auditTypeId, Models.Audit.RoomDetailsModel roomDetails, Models.GenericAuditsModel selectedAudit)
        {
            // A null selection returns this literal message before any connection is opened, so
            // nothing is written.
            if (selectedAudit == null) return "Audit Not Selected";
            SQLiteAsyncConnection conn = null;
            try
            {
                var audInstance = new AuditInstaceOverViewEntity();

                // A missing connection produces an empty string rather than an error message, so
                // callers have to treat "" as a separate failure case.
                conn = await SQLiteConnectionHelper.GetConnection();
                if (conn == null) { return ""; }

                // The audit row inserted below and the note updates further down belong to one
                // transaction, which is committed only at the end. Any early return after this
                // point, such as the missing-managers case, rolls the transaction back.
                conn.BeginTransaction();
                // The audit type is only read further down, to copy its AuditTypeName into a newly
                // created instance.
                var auditType = await conn.Table<AuditTypesEntity>().Where(x => x.HomeId == selectedAudit.HomeId
                                                                        && x.AuditTypeId == auditTypeId).FirstOrDefaultAsync();

                var allauditquestions = await conn.Table<AuditQuestionsEntity>().Where(x => x.AuditTypeId == auditTypeId && x.HomeId == selectedAudit.HomeId).ToListAsync();

                var questionIds = allauditquestions.Select(x => x.QuestionId).ToList();
                var questionInstanceListEntity = new List<QuestionInstanceDetailsEntity>();

                var allOption = new List<Option>();
                var allSelectedAnswer = new List<AnswerScore>();

                // An empty AuditInstanceId means the room has no audit yet, so the else branch
                // builds and inserts one. A non-empty id loads the existing row instead.
                if (roomDetails.AuditInstanceId != Guid.Empty)
                {
                    audInstance = await conn.Table<AuditInstaceOverViewEntity>().Where(x => x.AuditInstanceId == roomDetails.AuditInstanceId).FirstOrDefaultAsync();
                }
                else
                {
                    // The first home list item for the selected home supplies GenericLocationId
                    // for the new instance.
                    var location = await conn.Table<HomeListItemEntity>().Where(x => x.OrganisationHomeId == selectedAudit.HomeId)
                                                                             .FirstOrDefaultAsync();
                    audInstance.AuditInstanceId = Guid.NewGuid();
                    audInstance.AuditInstanceName = roomDetails.OfficeHouseName;
                    audInstance.AuditTypeId = auditTypeId;
                    audInstance.StatusId = 1;
                    audInstance.OrganisationHomeId = selectedAudit.HomeId;
                    audInstance.GenericLocationId = location.Id;
                    audInstance.OrganisationId = selectedAudit.OrganisationId;
                    audInstance.AuditDate = roomDetails.AuditDate;
                    audInstance.Notes = roomDetails.OverAllAuditNotes;
                    // StartTime, AuditFinishTime and AuditSubmittedTime are all stamped with the
                    // current UTC time when the audit is created, so the three values start out
                    // almost identical.
                    audInstance.StartTime = DateTime.UtcNow;
                    audInstance.AuditFinishTime = DateTime.UtcNow;
                    audInstance.AuditSubmittedTime = DateTime.UtcNow;
                    // The room's NoteId is stored as text in AnswerSetId.
                    audInstance.AnswerSetId = roomDetails.NoteId.ToString();
                    audInstance.IsAuditInProgress = false;
                    audInstance.AuditScore = 0;
                    audInstance.AuditTypeName = auditType.AuditTypeName;
                    audInstance.AuditVoidReasonId = Constants.AUDIT_VOID_ID;
                    // This insert is inside the open transaction, so a later rollback, such as the
                    // no-managers case, removes the new audit again.
                    await conn.InsertAsync(audInstance);

                    var message = string.Format(Messages.AddingAuditToDatabase, roomDetails.OfficeHouseName);
                    InsightsAnalyticsHelper.TrackEventWithErrorMessage(message, $"AuditInstanceId:{audInstance.AuditInstanceId}");
                }

                if (audInstance != null)
                {
                    // The answer set is matched on the resolved instance's id and the home. Its
                    // options and answer scores are copied into the local lists one at a time.
                    var answers = await conn.Table<AnswerSetEntity>().Where(x => x.InstanceId == audInstance.AuditInstanceId
                                                                            && x.HomeId == selectedAudit.HomeId).FirstOrDefaultAsync();
                    if (answers != null)
                    {
                        foreach (var option in answers.Options)
                        {
                            allOption.Add(option);
                        }

                        foreach (var answer in answers.AnswerScores)
                        {
                            allSelectedAnswer.Add(answer);
                        }

                    }
                }

                // A non-null PauseTimer marks a paused audit. RestAuditTimer receives the row's
                // integer Id and this same connection.
                if (audInstance.PauseTimer != null)
                {
                    await RestAuditTimer(audInstance.Id, conn);
                }

                // Only managers of this organisation and home with role id 7 and an active
                // ManagerStatus are counted.
                var Managers = await conn.Table<ManagerRoleEntity>()
                               .Where(x => x.OrganisationId == selectedAudit.OrganisationId
                               && x.RoleId == 7 && x.HomeId == selectedAudit.HomeId && x.ManagerStatus == true)
                               .ToListAsync();

                // With no matching manager the whole transaction is rolled back, a newly inserted
                // audit included, and a resource message is returned instead of SUCCESS.
                if (Managers != null && !Managers.Any())
                {
                    conn.Rollback();
                    return Resx.AppResources.NoManagersAssignedtothisHomeIdentifier;
                }

                // These generic answers are selected by the instance id exactly as passed in
                // roomDetails, together with the home id.
                var genericAnswersList = await conn.Table<GenericAnswersEntity>().Where(x => x.InstanceId == roomDetails.AuditInstanceId && x.HomeId == selectedAudit.HomeId).ToListAsync();

                #region Updated code for Overall Notes
                foreach (var item in genericAnswersList)
                {
                    // Only the answer row for TEMPORARY_AUDIT_QUESTION_ID receives the overall
                    // note. Null, empty or whitespace-only notes are stored as "", so "  " becomes
                    // "".
                    if (item.QuestionId == TEMPORARY_AUDIT_QUESTION_ID)
                    {
                        var locationnotes = "";
                        if (!string.IsNullOrWhiteSpace(roomDetails.OverAllAuditNotes))
                        {
                            locationnotes = roomDetails.OverAllAuditNotes;
                        }
                        item.LocationNote = locationnotes;
                        await conn.UpdateAsync(item);
                    }
                }
                // The commit makes the new audit and the note updates visible together.
                conn.Commit();
                #endregion


                return Constants.SUCCESS;
            }
            catch (Exception e)
            {
                Debug.WriteLine(e);
                InsightsAnalyticsHelper.TrackEventWithErrorMessage("Local", "GetAllGenericAuditTypes", e);
                // Any exception after the connection is opened undoes the transaction, and the
                // exception text is returned as the result.
                if (conn != null) conn.Rollback();
                return e.Message;
            }
        }

        /// <summary>
        /// Returns null when there is no connection, when no audit matches both the id and the
        /// home, or when reading the row fails.
        /// </summary>
        public async Task<RoomDetailsModel> GetAuditInstanceDetailsByAuditIdAsync(Guid auditInstanceId, int homeId)
        {
            SQLiteAsyncConnection conn = null;
            try
            {
                conn = await SQLiteConnectionHelper.GetConnection();
                if (conn == null)
                {
                    return null;
                }

                var instance = await conn.Table<AuditInstaceOverViewEntity>().Where(test => test.AuditInstanceId == auditInstanceId && test.OrganisationHomeId == homeId).FirstOrDefaultAsync();
                if (instance == null)
                {
                    return null;
                }
                // Calling AuditDate.Value throws on a row without a date, and the catch below
                // turns that into a null result.
                return new RoomDetailsModel
                {
                    OfficeHouseName = instance.AuditInstanceName,
                    OverAllAuditNotes = instance.Notes,
                    AuditInstanceId = instance.AuditInstanceId,
                    AuditDate = instance.AuditDate.Value,
                    SelectedAuditType = instance.AuditTypeId,
                    Signature = instance.Signature,
                    SignatureName = instance.SignaturedName
                };
            }
            catch (Exception e)
            {
                Debug.WriteLine(e);
                InsightsAnalyticsHelper.TrackEventWithErrorMessage("Local", "GetAuditInstanceDetailsByAuditId", e);
                return null;
            }
        }

        /// <summary>
        /// Inserts a CachedImageEntity for the audit and manager and returns "done". It returns ""
        /// when there is no connection and the exception message on failure.
        /// </summary>
        public async Task<string> GetCachedImage(string instanceId, int homeId, int managerId, Guid? QuestionInstanceId = null, bool isoverview = true, bool isAuditOverview = true)
        {
            try
            {
                // Guid.Parse throws on text that is not a GUID. The catch then returns the
                // parser's message and nothing is inserted.
                var cachEntity = new CachedImageEntity
                {
                    QuestionInstanceId = QuestionInstanceId,
                    HomeId = homeId,
                    AuditInstanceId = Guid.Parse(instanceId),
                    ManagerId = managerId,
                    IsoverView = isoverview,
                    IsAuditOverview = isAuditOverview,
                    CreatedDate = DateTime.Now
                };
                var conn = await SQLiteConnectionHelper.GetConnection();
                if (conn == null) return "";
                await conn.InsertAsync(cachEntity);
                return "done";
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                InsightsAnalyticsHelper.TrackEventWithErrorMessage("Local", "GetAllGenericAuditTypes", e);
                return e.Message;
            }
        }


        /// <summary>
        /// Adds one empty AnswerSetEntity per question entry, each with a fresh AnswerSetId, on a
        /// connection the caller supplies. This method neither begins nor commits a transaction.
        /// </summary>
        public async Task InsertAuditAnswerToDatabase(List<SectionWiseQuestionInstanceDetails> questionsByAuditTypeId,
                                                       int managerId, Guid instanceId, Guid auditTypeId, SQLiteAsyncConnection conn)
        {
            try
            {
                // An exception ends the loop and is only logged, so the caller cannot see it. Rows
                // inserted before the failure are not removed here.
                foreach (var question in questionsByAuditTypeId)
                {
                    AnswerSetEntity answerSetObj = new AnswerSetEntity();

                    answerSetObj.AnswerSetId = Guid.NewGuid();
                    answerSetObj.AuditTypeId = auditTypeId;
                    answerSetObj.InstanceId = instanceId;
                    answerSetObj.CreatedBy = managerId;
                    answerSetObj.IsCompleted = false;
                    answerSetObj.AnswerRecords = null;
                    answerSetObj.CreatedOn = DateTime.Now;
                    answerSetObj.QuestionId = question.QuestionId;
                    // Response and Feedback start as empty strings, and IsCompleted starts false
                    // until answers are recorded.
                    answerSetObj.Response = "";
                    answerSetObj.Feedback = "";
                    await conn.InsertAsync(answerSetObj);
                    Debug.WriteLine("insert question:" + answerSetObj.QuestionId);
                    var message = $"Adding new question {answerSetObj.QuestionId} in audit {instanceId} to Database";
                    InsightsAnalyticsHelper.TrackEvent(message);
                }
            }
            catch (Exception e)
            {
                Debug.WriteLine(e);
                InsightsAnalyticsHelper.TrackEventWithErrorMessage("Local", "InsertAuditAnswerToDatabase", e);
            }
        }

        /// <summary>
        /// Returns SUCCESS when saved, the empty string when the connection is null, or the
        /// exception message when saving fails, which is also logged.
        /// </summary>
        public async Task<string> SaveAuditOverviewDetails(int auditTypeId, RoomDetailsModel roomDetails,
                                                            GenericAuditsModel selectedaudit,
                                                            string signatureUrl, string signaturename,
                                                            bool isSaveTosharePoint, bool isDelete, Guid? signatureId = null,string signatureLocation = null)
        {
            SQLiteAsyncConnection conn = null;
            try
            {
                conn = await SQLiteConnectionHelper.GetConnection();
                if (conn == null) return "";
                conn.BeginTransaction();

                // The instance must match both the audit id and the selected home. When none
                // matches, no update takes place, yet the cached-image delete below still runs.
                var instance = await conn.Table<AuditInstaceOverViewEntity>().Where(x => x.AuditInstanceId == roomDetails.AuditInstanceId
                                                                                        && x.OrganisationHomeId == selectedaudit.HomeId).FirstOrDefaultAsync();
                if (instance != null)
                {
                    // Without the SharePoint flag the audit is saved as paused: still in progress,
                    // with PauseTimer set to the current local time. With the flag it is marked
                    // submitted, the pause is cleared and the submit time is stamped in UTC. Both
                    // branches mark the row as unsynced.
                    if (!isSaveTosharePoint)
                    {
                        instance.IsAuditInProgress = true;
                        instance.IsSynced = false;
                        instance.PauseTimer = DateTime.Now;
                        instance.AuditStatus = true;
                    }
                    else
                    {
                        instance.IsAuditInProgress = false;
                        instance.IsSynced = false;
                        instance.PauseTimer = null;
                        instance.AuditSubmittedTime = DateTime.UtcNow;
                        instance.AuditStatus = false;
                    }
                    // The notes, home and signature fields are overwritten on every save, so
                    // passing null for signatureId or signatureLocation clears them.
                    instance.Notes = roomDetails.OverAllAuditNotes;
                    instance.OrganisationHomeId = selectedaudit.HomeId;
                    instance.Signature = signatureUrl;
                    instance.SignaturedName = signaturename;
                    instance.SignatureId = signatureId;
                    instance.SignatureLocation = signatureLocation;
                    await conn.UpdateAsync(instance);

                }
                if (isDelete)
                {
                    // This only removes cached images flagged as both overview and audit overview
                    // for the selected manager. That matches the default flags of GetCachedImage.
                    var deletescreencapture = await conn.Table<CachedImageEntity>()
                                          .Where(x => x.AuditInstanceId == roomDetails.AuditInstanceId && x.HomeId == selectedaudit.HomeId
                                                    && x.ManagerId == selectedaudit.ManagerId && x.IsoverView && x.IsAuditOverview).DeleteAsync();
                }

                // The commit is reached only when no exception occurs. The catch logs the error
                // and returns its message without calling Rollback.
                conn.Commit();

            }
            catch (Exception e)
            {
                Debug.WriteLine(e);
                InsightsAnalyticsHelper.TrackEventWithErrorMessage("Local", "SaveAuditOverviewDetails", e);
                return e.Message;
            }
            return Constants.SUCCESS;
        }

        /// <summary>
        /// Deletes cached image rows that match the audit, home, manager and both flags exactly.
        /// With the defaults it removes rows where IsoverView is true and IsAuditOverview is false.
        /// </summary>
        public async Task DeleteImageAudit(Guid auditInstanceId, int homeId, int managerId, bool isoverview = true, bool isAuditOverview = false)
        {
            try
            {
                var conn = await SQLiteConnectionHelper.GetConnection();
                if (conn == null) return;
                // The delete runs inside its own transaction. Errors are logged and swallowed, so
                // callers get no sign of failure.
                conn.BeginTransaction();
                var deletescreencapture = await conn.Table<CachedImageEntity>()
                                         .Where(x => x.AuditInstanceId == auditInstanceId && x.HomeId == homeId
                                                    && x.ManagerId == managerId && x.IsoverView == isoverview && x.IsAuditOverview == isAuditOverview).DeleteAsync();
                conn.Commit();
            }
            catch (Exception e)
            {
                Debug.WriteLine(e);
                InsightsAnalyticsHelper.TrackEventWithErrorMessage("Local", "CallGenericAuditOverviewService", e);
            }
        }

        /// <summary>
        /// Builds a small audit summary from the stored instance and the home's organisation
        /// details. It returns null when the instance is missing or the lookup fails.
        /// </summary>
        public async Task<GenericAuditsModel> GetSelectedAttendedAuditDetailsAsync(int homeId, Guid auditInstanceId)
        {
            SQLiteAsyncConnection localConnection = null;
            try
            {
                localConnection = await SQLiteConnectionHelper.GetConnection();
                if (localConnection == null) return null;

                var auditInstance = await localConnection.Table<AuditInstaceOverViewEntity>()
                                            .FirstOrDefaultAsync(x => x.OrganisationHomeId == homeId
                                            && x.AuditInstanceId == auditInstanceId);

                if (auditInstance == null) return null;

                // A missing organisation record is tolerated: the name fields fall back to empty
                // strings.
                var organisationType = await localConnection.Table<OrganisationTypeDetailsEntity>()
                                    .FirstOrDefaultAsync(x => x.HomeId == homeId);
                // The pattern removes each bracketed segment lazily, up to the nearest closing
                // bracket. For example, "Oak House (North) [2]" becomes "Oak House  " with the
                // spaces left behind. The opening and closing brackets are matched independently,
                // so "(a]" is removed as well.
                var pattern = @"([\(\[]).*?([\)\]])";

                return new GenericAuditsModel
                {
                    HomeId = auditInstance.OrganisationHomeId,
                    OrganisationId = auditInstance.OrganisationId,
                    OrganisationName = organisationType?.OrganisationName ?? string.Empty,
                    HomeName = System.Text.RegularExpressions.Regex.Replace(organisationType?.HomeName ?? string.Empty, pattern, "")
                };
            }
            catch (Exception e)
            {
                Debug.WriteLine(e);
                InsightsAnalyticsHelper.TrackEventWithErrorMessage("Local", "GetSelectedAttendedAuditDetails", e);
                return null;
            }
            finally
            {
                // Disposal happens in finally, so the connection is released on success, on the
                // early null returns and after an exception.
                if (localConnection != null)
                {
                    localConnection.Dispose();
                }
            }
        }
    }
}
