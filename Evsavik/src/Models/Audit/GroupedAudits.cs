using System.Collections.Generic;

namespace Evsavik.Models.Audit
{
    /// <summary>
    /// Group for a grouped list of audit types: the instance is the list of the folder's audits,
    /// and FolderName is the group header.
    /// </summary>
    public class GroupedAudits : List<GenericAuditsModel>
    {
        public string FolderName { get; set; }
    }
}
