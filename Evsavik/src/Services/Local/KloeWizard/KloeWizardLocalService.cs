/*
 * Keeps mock-inspection audits and their audit tags as JSON in local database rows, with one tag
 * row for each pair of audit local Guid and section id.
 * CreateNewMockInspectionInLocalAndGetAuditTags clones the stored audit for a home and appends the
 * clone to that home's inspection list. It then splits the cloned tags by KLOEId and passes each
 * group to LoadAuditTagsIntoLocal. GetAuditTagsFromServer reads a tag row back, and
 * SaveAuditTagInLocal replaces one tag inside it. Every method logs exceptions instead of throwing
 * them, and the methods that return values then return null.
 */
using Evsavik.Common;
using Evsavik.Controls;
using Evsavik.Dal;
using Evsavik.Dal.Entities;
using Evsavik.Dal.Entities.Audits;
using Evsavik.Dtos;
using Evsavik.Dtos.Audits;
using Evsavik.Helpers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Evsavik.Services.Local.KloeWizard
{
    /// <summary>
    /// Holds no fields of its own, so all shared state lives in the local database tables it
    /// queries.
    /// </summary>
    public class KloeWizardLocalService
    {
        public readonly static KloeWizardLocalService Instance = new KloeWizardLocalService();

        public async Task LoadAuditTagsIntoLocal(List<AuditTag> auditTags, AuditV2 auditDetails, int sectionId)
        {
            try
            {
                // Rows are matched on the audit's MockInnpectionLocalId and the section id, and
                // the first match is used; the other methods locate rows the same way.
                var savedAuditTags = await LocalDatabaseService.Instance.MockInspectionAuditTagsTable.Where(x => x.AuditGuild == auditDetails.MockInnpectionLocalId && x.SectionId == sectionId).FirstOrDefaultAsync();
                // With no matching row, a new entity is built with a fresh SectionGuid and the
                // audit's ids, then stored by the insert-or-replace below.
                if (savedAuditTags == null)
                {
                    savedAuditTags = new MockInspectionAuditTagsEntity();
                    savedAuditTags.SectionGuid = Guid.NewGuid();
                    savedAuditTags.AuditGuild = auditDetails.MockInnpectionLocalId;
                    savedAuditTags.AuditId = auditDetails.Id;
                    savedAuditTags.HomeId = auditDetails.HomeId;
                    savedAuditTags.SectionId = sectionId;
                }

                // A row already flagged IsUpdatedInLocal keeps its stored tags, so incoming tags
                // never overwrite edits saved offline by SaveAuditTagInLocal.
                if (!savedAuditTags.IsUpdatedInLocal)
                {
                    savedAuditTags.AuditTagsString = JsonConvert.SerializeObject(auditTags);
                    await LocalDatabaseService.Instance.InsertOrReplaceAsync(savedAuditTags);
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        public async Task<List<AuditTag>> GetAuditTagsFromServer(AuditV2 audit, int sectionId)
        {
            try
            {
                if (audit != null)
                {
                    // Despite the method name, this reads only the local row.
                    var auditTagsInLocal = await LocalDatabaseService.Instance.MockInspectionAuditTagsTable.Where(x => x.AuditGuild == audit.MockInnpectionLocalId && x.SectionId == sectionId).FirstOrDefaultAsync();
                    if (auditTagsInLocal != null && !string.IsNullOrWhiteSpace(auditTagsInLocal.AuditTagsString))
                    {
                        return JsonConvert.DeserializeObject<List<AuditTag>>(auditTagsInLocal.AuditTagsString);
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
            // Null is returned when the audit is null, no row exists, the stored string is blank,
            // or an exception is caught, so callers cannot tell these cases apart.
            return null;
        }

        public async Task SaveAuditTagInLocal(AuditV2 audit, AuditTag auditTag, int sectionId)
        {
            try
            {
                // If StatusId is not in AppConstants.AuditTagStatuses, the tag keeps whatever
                // StatusDescription and StatusWeight it already had.
                var status = AppConstants.AuditTagStatuses.FirstOrDefault(x => x.Id == auditTag.StatusId);
                if (status != null)
                {
                    auditTag.StatusDescription = status.StatusDescription;
                    auditTag.StatusWeight = status.Weight;
                }

                var auditTagsFromLocal = await LocalDatabaseService.Instance.MockInspectionAuditTagsTable.Where(x => x.AuditGuild == audit.MockInnpectionLocalId && x.SectionId == sectionId).FirstOrDefaultAsync();

                // Nothing is written when the section has no row, when its string is blank, or
                // when no stored tag has this Id; only existing tags are replaced.
                if (auditTagsFromLocal != null && !string.IsNullOrWhiteSpace(auditTagsFromLocal.AuditTagsString))
                {
                    var auditTagsFromLocalDeserialized = JsonConvert.DeserializeObject<List<AuditTag>>(auditTagsFromLocal.AuditTagsString);
                    var existingAuditTag = auditTagsFromLocalDeserialized.FirstOrDefault(x => x.Id == auditTag.Id);
                    if (existingAuditTag != null)
                    {
                        // Replacing at the found index keeps the list's order. For example, with
                        // stored Ids [7, 9, 12] and an incoming tag with Id 9, slot 1 is
                        // overwritten.
                        var index = auditTagsFromLocalDeserialized.IndexOf(auditTagsFromLocalDeserialized.FirstOrDefault(x => x.Id == auditTag.Id));
                        auditTagsFromLocalDeserialized[index] = auditTag;
                        auditTagsFromLocal.AuditTagsString = JsonConvert.SerializeObject(auditTagsFromLocalDeserialized);
                        // A save made offline sets the pending-sync flag; a later online save
                        // leaves it set, so earlier offline edits of the section are still synced.
                        if (!NetworkConnectionIdentifier.NetworkConnectionStatus())
                        {
                            auditTagsFromLocal.IsUpdatedInLocal = true;
                        }
                        await LocalDatabaseService.Instance.UpdateAsync(auditTagsFromLocal);
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        public async Task<AuditV2> CreateNewMockInspectionInLocalAndGetAuditTags(int homeId)
        {
            try
            {
                var audit = new AuditV2();
                // Only the first clone row for the home is used; without one, the method skips to
                // returning null.
                var auditDetailsInLocal = await LocalDatabaseService.Instance.MockInspectionCloneTable.Where(x => x.HomeId == homeId).FirstOrDefaultAsync();
                if (auditDetailsInLocal != null)
                {
                    audit = JsonConvert.DeserializeObject<AuditV2>(auditDetailsInLocal.AuditString);
                    audit.MockInnpectionLocalId = Guid.NewGuid();
                    // The clone is reset to Id 0 and gets a new MockInnpectionLocalId, which
                    // becomes the key for its tag rows.
                    audit.Id = 0;
                    audit.IsActive = true;
                    audit.IsNew = true;
                    audit.IsDiscarded = false;
                    audit.CreatorId = ApplicationContext.CurrentLoggedInUsedId;
                    audit.PublicationDate = null;
                    audit.OverallRating = null;
                    audit.CreatedDateTime = DateTime.UtcNow;
                    audit.DateCreated = DateTime.UtcNow;
                    audit.UpdatedDateTime = DateTime.UtcNow;

                    var localAudits = new List<AuditV2>();
                    // One entity per home holds every local inspection as a JSON list. For
                    // example, a stored list of 2 audits is saved back with 3.
                    var localAuditDetails = await LocalDatabaseService.Instance.MockInspectionsTable.Where(x => x.HomeId == homeId).FirstOrDefaultAsync();
                    if (localAuditDetails != null && !string.IsNullOrWhiteSpace(localAuditDetails.ResultString))
                        localAudits = JsonConvert.DeserializeObject<List<AuditV2>>(localAuditDetails.ResultString);
                    else
                    {
                        localAuditDetails = new MockInspectionsEntity();
                        localAuditDetails.HomeId = homeId;
                    }
                    localAudits.Add(audit);
                    var localAuditDetailsSerialized = JsonConvert.SerializeObject(localAudits);
                    localAuditDetails.ResultString = localAuditDetailsSerialized;
                    await LocalDatabaseService.Instance.InsertOrReplaceAsync(localAuditDetails);

                    var auditTags = JsonConvert.DeserializeObject<List<AuditTag>>(auditDetailsInLocal.AuditTagsString);
                    // Every cloned tag is reset to AuditId 0, StatusId 1 and StatusWeight 0 before
                    // it is stored.
                    auditTags.ForEach(x => x.AuditId = 0);
                    auditTags.ForEach(x => x.StatusId = 1);
                    auditTags.ForEach(x => x.StatusWeight = 0);

                    // Tags are grouped by KLOEId, which serves as the section id. For example,
                    // KLOEIds [3, 3, 5] give two calls, one with two tags for section 3 and one
                    // with one tag for section 5.
                    var distinctKloeIds = auditTags.Select(x => x.KLOEId).ToList();
                    distinctKloeIds = distinctKloeIds.Distinct().ToList();
                    foreach (var sectionId in distinctKloeIds)
                    {
                        var auditTagsWithSection = auditTags.Where(x => x.KLOEId == sectionId).ToList();
                        // Each call looks up the clone's new local Guid, finds no row, and creates
                        // one, so every section starts with unflagged tags.
                        await KloeWizardLocalService.Instance.LoadAuditTagsIntoLocal(auditTagsWithSection, audit, sectionId);
                    }
                    return audit;
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
            // Reached when the home has no clone row or an exception was caught.
            return null;
        }
    }
}
