namespace Evsavik.Models.Audit
{
    /// <summary>
    /// A section of the audit being answered. The question page only keeps a list of them.
    /// </summary>
    public class SectionModel
    {
    }
}
