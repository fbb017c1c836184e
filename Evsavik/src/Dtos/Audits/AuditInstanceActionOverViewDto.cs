namespace Evsavik.Dtos.Audits
{
    /// <summary>
    /// Reply of api/Action/GetAllActions for a home. No member of it is read.
    /// </summary>
    public class AuditInstanceActionOverViewDto
    {
    }
}
