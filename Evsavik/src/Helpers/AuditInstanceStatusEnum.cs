namespace Evsavik.Helpers
{
    /// <summary>
    /// State ids a new local audit instance starts in, the same ids
    /// GenericAuditInstanceService writes (1 In Progress, 4 Requires Resident, 6 Requires
    /// Employee, 12 Requires Date).
    /// </summary>
    public enum AuditInstanceStatusEnum
    {
        InProgress = 1,
        RequiresResident = 4,
        RequiresEmployee = 6,
        RequiresDate = 12
    }
}
