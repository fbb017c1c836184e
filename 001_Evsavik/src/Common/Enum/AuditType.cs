namespace Evsavik.Common.Enum
{
    /// <summary>
    /// The stored value is the integer, so the 0 and 1 must not be renumbered.
    /// </summary>
    public enum AuditType
    {
        Section = 0,
        WithoutSection = 1
    }
}
