/*
 * Pairs a mock inspection audit type identifier with its name.
 */
namespace Evsavik.Dtos
{
    public class MockInspectionAuditType
    {
        public string AuditTypeName { get; set; }
        public int Id { get; set; }
    }
}
