namespace Evsavik.Dtos.Audits
{
    /// <summary>
    /// Reply of api/GenericAudit/GetAuditRelatedDetailsFromServer. No member of it is read.
    /// </summary>
    public class AuditDetailsDto
    {
    }
}
