/*
 * Carries one acquired option, an id and service text, listed as AcquiredTypes on
 * IncidentFormBaseData.
 */
namespace Evsavik.Dtos.IncidentManagement.BaseData
{
    public class AcquiredDto
    {
        public int Id { get; set; }
        public string Service { get; set; }
    }
}
