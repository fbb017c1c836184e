/*
 * Models an action level with its permissions and per-role permission rows, in both comma-joined
 * string form and as lists, plus two display flags. ActionLevelRolePermission ties one level and
 * one role to a permission id string, and records which user changed it and when.
 * ActionLevelPermission wraps a list of those rows. LevelPermission is a plain id and name pair.
 */
using System;
using System.Collections.Generic;

namespace Evsavik.Dtos
{
    public class ActionLevel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string PermissionIds { get; set; } //"2,6,8"
        public string Permission { get; set; } //"Manange,Edit,Delete"

        public List<string> Permissions { get; set; }
        public string RoleIds { get; set; } //"9:[2,6,8],3:[4,5,2]
        public string Roles { get; set; } //"Home Manager,Area Manager

        public List<LevelPermission> LevelPermissions { get; set; }
        public List<ActionLevelRolePermission> RolePermissions { get; set; }
        public List<Actions> Actions { get; set; }




        //used for displaying in the UI

        public bool ShowTipsBox { get; set; }
        public bool ShowLevelSelector { get; set; }
    }

    public class ActionLevelRolePermission
    {
        public int Id { get; set; }
        public int LevelId { get; set; }
        public int RoleId { get; set; }
        public string PermissionIds { get; set; }
        public int UserId { get; set; }
        public virtual Employee Employee { get; set; }
        public DateTime UpdatedDate { get; set; }
        /// <summary>
        /// Nullable, so an unset state stays distinct from inactive.
        /// </summary>
        public bool? IsActive { get; set; }
    }

    public class LevelPermission
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    public class ActionLevelPermission
    {
        public List<ActionLevelRolePermission> RolePermissions { get; set; }
    }

}
