namespace Evsavik.Dtos.Audits
{
    /// <summary>
    /// A prompt connected to an action. No member of it is read.
    /// </summary>
    public class AuditActionOverviewDto
    {
    }
}
