namespace Evsavik.Dtos.Audits
{
    /// <summary>
    /// Reply of api/GenericAudit/GetMyAuditSchedulesForMobile. No member of it is read.
    /// </summary>
    public class AuditHomeDataDto
    {
    }
}
