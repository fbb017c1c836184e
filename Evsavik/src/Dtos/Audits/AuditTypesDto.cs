/*
 * Settings holder for one audit type: name, description, a set of boolean switches, a nullable
 * parent type and folder id, and a list of AuditQuestionsDto.
 */
using System.Collections.Generic;

namespace Evsavik.Dtos.Audits
{
    public class AuditTypesDto
    {
        public int Id { get; set; }

        public int? ParentAuditTypeId { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public bool ShowInDashboard { get; set; }

        public bool IsActive { get; set; }

        public bool RequiresResident { get; set; }

        public bool RequiresEmployee { get; set; }

        public bool RequiresRoom { get; set; }

        public bool RequiresDate { get; set; }

        /// <summary>
        /// RoleIds holds all role ids in one string rather than in a collection.
        /// </summary>
        public string RoleIds { get; set; }

        public List<AuditQuestionsDto> Questions { get; set; }

        public bool ShowKloes { get; set; }

        /// <summary>
        /// HideCQCRating is an int, not a bool, so it can carry more than two values.
        /// </summary>
        public int HideCQCRating { get; set; }

        public bool HideRisksOrHazards { get; set; }


          public int? FolderId { get; set; }
    }
}
