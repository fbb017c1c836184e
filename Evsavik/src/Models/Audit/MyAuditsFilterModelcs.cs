using System.Collections.Generic;

namespace Evsavik.Models.Audit
{
    /// <summary>
    /// One group of the "my audits" filters for a grouped list: the instance is the list of its
    /// choices, and FilterName is the group header.
    /// </summary>
    public class MyAuditsFilterModelcs : List<FilterItemsModel>
    {
        public string FilterName { get; set; }
        public int FilterType { get; set; }

        public MyAuditsFilterModelcs(string filterName, List<FilterItemsModel> filterItems, int filterType) : base(filterItems)
        {
            FilterName = filterName;
            FilterType = filterType;
        }
    }
}
