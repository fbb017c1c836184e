/*
 * sqlite-net row for a support plan attached to an incident form, keyed by a string GUID and
 * linked both by the integer ValvodexFormId and by ValvodexFormGuid.
 */
using System;
using SQLite;
namespace Evsavik.Dal.Entities.ValvodexIncidentBase
{
    public class ValvodexSupportPlanEntity
    {
        [PrimaryKey]
        public string ValvodexSupportPlanGuid { get; set; }
        public int SupportPlanLocalId { get; set; }
        public int Id { get; set; }
        public int ValvodexFormId { get; set; }
        /// <summary>
        /// An int? rather than a bool, so it can hold more than yes or no; separate Yes, No and NA
        /// comment columns follow.
        /// </summary>
        public int? IsSupportPlanRequired { get; set; }
        public DateTimeOffset? SupportPlanCreatedAt { get; set; }
        public int? SupportPlanCreatedById { get; set; }
        public bool? IsSupportPlanUpdated { get; set; }
        public DateTimeOffset? SupportPlanUpdatedAt { get; set; }
        public int? SupportPlanUpdatedById { get; set; }
        public bool? IsSupportMailSendForTwoWeeks { get; set; }
        public string SupportPlanRequiredYesComments { get; set; }
        public string SupportPlanRequiredNoComments { get; set; }
        public string SupportPlanRequiredNAComments { get; set; }
        public string ValvodexFormGuid { get; set; }

    }
}
