namespace Evsavik.Enums
{
    /// <summary>
    /// Values of an audit type's HideCQCRating setting that the audit screens check: with
    /// NotDetermined the rating and its question show, with HideAuditRating neither.
    /// </summary>
    public enum GenericAuditRating
    {
        NotDetermined = 0,
        HideAuditRating = 1
    }
}
