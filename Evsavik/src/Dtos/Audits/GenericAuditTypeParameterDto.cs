namespace Evsavik.Dtos.Audits
{
    /// <summary>
    /// A parameter of an audit type. No member of it is read.
    /// </summary>
    public class GenericAuditTypeParameterDto
    {
    }
}
