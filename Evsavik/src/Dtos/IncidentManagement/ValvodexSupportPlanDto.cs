/*
 * Tracks the support plan step of one form: whether a plan is required, a two-week mail flag, and
 * creation and update audit fields.
 */
using System;

namespace Evsavik.Dtos.IncidentManagement
{
    public class ValvodexSupportPlanDto
    {

        public int Id { get; set; }

        public int ValvodexFormId { get; set; }

        /// <summary>
        /// IsSupportPlanRequired is a nullable int, not a bool, and separate comment strings follow
        /// for yes, no and NA answers.
        /// </summary>
        public int? IsSupportPlanRequired { get; set; }

        public bool? IsSupportMailSendForTwoWeeks { get; set; }

        public DateTimeOffset? SupportPlanCreatedAt { get; set; }

        public int? SupportPlanCreatedById { get; set; }

        public bool? IsSupportPlanUpdated { get; set; }

        public DateTimeOffset? SupportPlanUpdatedAt { get; set; }

        public int? SupportPlanUpdatedById { get; set; }

        public string SupportPlanRequiredYesComments { get; set; }

        public string SupportPlanRequiredNoComments { get; set; }

        public string SupportPlanRequiredNAComments { get; set; }
    }
}
