namespace Evsavik.Common.Enum
{
    /// <summary>
    /// The stored value is the integer, so the 0 and 1 must not be renumbered.
    /// </summary>
    public enum AuditType
    {
        Section = 0,
        WithoutSection = 1,

        // Names the view models use when they set the type from whether the audit is related to
        // sections (KLOE): they stand for the two values above.
        StandardAudit = Section,
        GenericAudit = WithoutSection,
        Kloe = Section,
        Standard = WithoutSection
    }
}
