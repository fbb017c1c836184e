/*
 * A named group that is itself a list of actions, plus a separate ActionsList that is not
 * synchronised with it.
 */
using System.Collections.Generic;

namespace Evsavik.Models
{
    public class GroupedActionOverviewModel : List<ActionOverviewModel>
    {
        public string ActionTypeName { get; set; }
        public int ActionTypeId { get; set; }

        public List<ActionOverviewModel> ActionsList { get; set; }

    }
}
