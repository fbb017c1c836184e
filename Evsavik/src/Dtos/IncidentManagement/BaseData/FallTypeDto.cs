/*
 * Carries one fall type option; unlike most base-data rows it also holds an Active flag.
 */
namespace Evsavik.Dtos.IncidentManagement.BaseData
{
    public class FallTypeDto
    {
        public int Id { get; set; }

        public string FallType { get; set; }

        public bool Active { get; set; }

        public string LookupKey { get; set; }
    }

}
