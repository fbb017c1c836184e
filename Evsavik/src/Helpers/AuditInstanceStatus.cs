namespace Evsavik.Helpers
{
    /// <summary>
    /// State ids of an audit instance (StateId / AuditInstanceStatusId), as the server sends them.
    /// </summary>
    public enum AuditInstanceStatus
    {
        InProgress = 1,
        Submitted = 2
    }
}
