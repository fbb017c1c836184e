/*
 * Pushes mock inspections stored in the local database up to the server and writes the results
 * back into local storage. The public method walks every mock inspection home and reads that
 * home's serialized AuditV2 list. Audits with a nonzero Id whose tag rows carry a local-edit flag
 * go to the update path, and audits with Id 0 go to the create path. Both paths post a
 * MockInspectionSyncModel and then clear IsUpdatedInLocal on the tag rows; the create path also
 * writes the server-assigned Id into the home's JSON and into the tag rows. Each save method
 * catches and logs its own errors, so one failed audit does not stop the loop.
 */
using Evsavik.Common.ApiWrappers;
using Evsavik.Dal;
using Evsavik.Dal.Entities;
using Evsavik.Dal.Entities.Audits;
using Evsavik.Dtos;
using Evsavik.Dtos.Audits;
using Evsavik.Helpers;
using Evsavik.Models.Audit;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Evsavik.Services.Local
{
    public class GardarioWizardSyncService
    {
        /// <summary>
        /// Single shared instance through which callers reach the sync logic.
        /// </summary>
        public static readonly GardarioWizardSyncService Instance = new GardarioWizardSyncService();
        /// <summary>
        /// For each home, edited existing audits are sent first and then the new ones, so an audit
        /// that gets its server Id in this run is not also sent as an update in the same run.
        /// </summary>
        public async Task UpdateLocallySavedAndCreatedMockInspectionsAndSyncBackToLocal()
        {
            try
            {
                var totalMockInspectionHomesList = await LocalDatabaseService.Instance.MockInspectionHomesTable.ToListAsync();
                if (totalMockInspectionHomesList.Count > 0)
                {
                    foreach (var home in totalMockInspectionHomesList)
                    {
                        // Only the first MockInspections row for a home is read; its ResultString
                        // holds the JSON list of that home's audits.
                        var mockInspectionModel = await LocalDatabaseService.Instance.MockInspectionsTable.Where(x => x.HomeId == home.Id).FirstOrDefaultAsync();
                        if (mockInspectionModel != null && !string.IsNullOrWhiteSpace(mockInspectionModel.ResultString))
                        {
                            List<AuditV2> auditsList = JsonConvert.DeserializeObject<List<AuditV2>>(mockInspectionModel.ResultString);
                            if (auditsList != null && auditsList.Count > 0)
                            {
                                if (auditsList.Any(x => x.Id != 0))
                                {
                                    var existingAuditsList = auditsList.Where(x => x.Id != 0).ToList();
                                    if (existingAuditsList != null)
                                    {
                                        foreach (var audit in existingAuditsList)
                                        {
                                            var mockInspectionAuditTagsEntityList = await LocalDatabaseService.Instance.MockInspectionAuditTagsTable.Where(x => x.AuditId == audit.Id).ToListAsync();
                                            if (mockInspectionAuditTagsEntityList.Count > 0)
                                            {
                                                // An update is sent only if at least one tag row is
                                                // flagged, but the tags from every row for the audit
                                                // are combined. For example, rows holding 3 and 2
                                                // tags give one post with 5 tags.
                                                if (mockInspectionAuditTagsEntityList.Any(x => x.IsUpdatedInLocal))
                                                {
                                                    List<AuditTag> auditTags = new List<AuditTag>();
                                                    foreach (var item in mockInspectionAuditTagsEntityList)
                                                    {
                                                        // If a row's string deserializes to null, AddRange
                                                        // throws and the outer catch ends the whole run,
                                                        // including any remaining homes.
                                                        var list = JsonConvert.DeserializeObject<List<AuditTag>>(item.AuditTagsString);
                                                        auditTags.AddRange(list);
                                                    }
                                                    await SaveUpdatedMockInspectionsToServer(audit, auditTags, mockInspectionAuditTagsEntityList);
                                                }
                                            }
                                        }
                                    }

                                }

                                if (auditsList.Any(x => x.Id == 0))
                                {
                                    // auditsList is narrowed to the new audits only; the full list
                                    // is not used after this point.
                                    auditsList = auditsList.Where(x => x.Id == 0).ToList();
                                    foreach (var audit in auditsList)
                                    {
                                        // Every new audit has Id 0, so its own tag rows are
                                        // found by its local Guid, not by AuditId.
                                        var mockInspectionAuditTagsEntityList = await LocalDatabaseService.Instance.MockInspectionAuditTagsTable.Where(x => x.AuditGuild == audit.MockInnpectionLocalId).ToListAsync();
                                        // Unlike the update path, a new audit is sent even when
                                        // none of its rows are flagged. In that case auditTags
                                        // stays empty unless the save method rebuilds it.
                                        List<AuditTag> auditTags = new List<AuditTag>();
                                        if (mockInspectionAuditTagsEntityList.Count > 0)
                                        {
                                            if (mockInspectionAuditTagsEntityList.Any(x => x.IsUpdatedInLocal))
                                            {
                                                foreach (var item in mockInspectionAuditTagsEntityList)
                                                {
                                                    var list = JsonConvert.DeserializeObject<List<AuditTag>>(item.AuditTagsString);
                                                    auditTags.AddRange(list);
                                                }
                                            }
                                        }
                                        await SaveNewMockInspectionsToServer(audit, auditTags, mockInspectionAuditTagsEntityList);
                                    }

                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Sends an existing audit together with its locally stored tags to the update endpoint.
        /// </summary>
        private async Task SaveUpdatedMockInspectionsToServer(AuditV2 audit, List<AuditTag> auditTags, List<MockInspectionAuditTagsEntity> mockInspectionAuditTagsEntity)
        {
            try
            {
                MockInspectionSyncModel mockInspectionSyncModelItem = new MockInspectionSyncModel();
                mockInspectionSyncModelItem.AuditDetails = audit;
                mockInspectionSyncModelItem.AuditTagsList = auditTags;
                var result = await ApiWrapperForAuditApp.PostentityToApi<MockInspectionSyncModel>("api/NewAudit/SyncMobileUpdatedMockInspectionToServer", mockInspectionSyncModelItem);
                // Flags are cleared only when the post returns without throwing. The entities
                // passed in from the caller are written back, so the next run skips this audit
                // until it is edited again.
                mockInspectionAuditTagsEntity.ForEach(x => x.IsUpdatedInLocal = false);
                await LocalDatabaseService.Instance.UpdateAllAsync(mockInspectionAuditTagsEntity);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Sends a new audit to the create endpoint. Then it records the returned Id in the home's
        /// stored JSON and in the audit's tag rows.
        /// </summary>
        private async Task SaveNewMockInspectionsToServer(AuditV2 audit, List<AuditTag> auditTags, List<MockInspectionAuditTagsEntity> mockInspectionAuditTagsEntity)
        {
            try
            {
                MockInspectionSyncModel mockInspectionSyncModelItem = new MockInspectionSyncModel();
                // audit.Id is always 0 on this path, so GetInitialData is called with 0.
                var localTags = await GenericAuditService.Instance.GetInitialData(audit.Id);

                if (localTags != null && localTags.AuditSections != null)
                {
                    var sections = localTags.AuditSections.ToList();
                    if (sections != null && sections.Count > 0)
                    {
                        // The serialize/deserialize round trip turns the section objects into
                        // AuditSectionModel instances.
                        string sectionJsonString = JsonConvert.SerializeObject(sections.ToList());
                        List<AuditSectionModel> sectionsList = JsonConvert.DeserializeObject<List<AuditSectionModel>>(sectionJsonString);

                        if (sectionsList?.Count > 0)
                        {
                            // Both colour properties of every section are set to the same grey.
                            // Sections are sorted by SectionName, so tags are collected in
                            // section-name order.
                            sectionsList.ForEach(x => x.RatingHexColor = Color.FromHex("#e6e7e8"));
                            sectionsList.ForEach(x => x.WeightedRatingHexColor = Color.FromHex("#e6e7e8"));
                            sectionsList = sectionsList.OrderBy(x => x.SectionName).ToList();

                            // When sections exist, the tags passed in by the caller are discarded
                            // and rebuilt per section. Otherwise the caller's list is sent
                            // unchanged.
                            auditTags = new List<AuditTag>();
                            for (int i = 0; i < sectionsList.Count; i++)
                            {
                                var auditTagsForSection = await GenericAuditService.Instance.GetTagsForAudit(audit, sectionsList[i].Id);
                                auditTags.AddRange(auditTagsForSection);
                            }
                        }
                    }
                }


                mockInspectionSyncModelItem.AuditDetails = audit;
                mockInspectionSyncModelItem.AuditTagsList = auditTags;
                var result = await ApiWrapperForAuditApp.PostentityToApi<MockInspectionSyncModel>("api/NewAudit/SyncNewlyCreatedMockInspectionFromMobileToserver", mockInspectionSyncModelItem);
                if (result != null)
                {
                    // The post result is read as the new server Id, and 0 means nothing is written
                    // back. A non-numeric result makes Convert.ToInt32 throw, and the error is
                    // logged by the catch below.
                    if (Convert.ToInt32(result) != 0)
                    {
                        int auditId = Convert.ToInt32(result);
                        // The home row is re-read here instead of reusing the caller's copy. When
                        // one home has several new audits, each earlier save has already rewritten
                        // ResultString, and re-reading keeps those assigned Ids.
                        var mockInspectionEntity = await LocalDatabaseService.Instance.MockInspectionsTable.Where(x => x.HomeId == audit.HomeId).FirstOrDefaultAsync();
                        if (mockInspectionEntity != null && !string.IsNullOrWhiteSpace(mockInspectionEntity.ResultString))
                        {
                            List<AuditV2> auditsList = JsonConvert.DeserializeObject<List<AuditV2>>(mockInspectionEntity.ResultString);
                            // The audit is matched by its local Guid because every new audit still
                            // has Id 0.
                            var auditItem = auditsList.FirstOrDefault(x => x.MockInnpectionLocalId == audit.MockInnpectionLocalId);
                            if (auditItem != null)
                            {
                                var index = auditsList.IndexOf(auditItem);
                                auditItem.Id = auditId;
                                // Once the tag rows carry the server Id, later runs find them
                                // through AuditId on the update path.
                                mockInspectionAuditTagsEntity.ForEach(x => x.AuditId = auditId);
                                auditsList[index] = auditItem;
                                mockInspectionEntity.ResultString = JsonConvert.SerializeObject(auditsList);
                                // The audit JSON is saved before the tag rows. If the second write
                                // fails, the audit already has its Id but its rows stay flagged.
                                await LocalDatabaseService.Instance.UpdateAsync(mockInspectionEntity);
                                mockInspectionAuditTagsEntity.ForEach(x => x.IsUpdatedInLocal = false);
                                await LocalDatabaseService.Instance.UpdateAllAsync(mockInspectionAuditTagsEntity);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
    }
}
