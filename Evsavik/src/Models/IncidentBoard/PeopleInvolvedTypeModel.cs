/*
 * Pairs a people-type name with its integer type code.
 */
namespace Evsavik.Models.IncidentBoard
{
    public class PeopleInvolvedTypeModel
    {
        public string PeopleTypeName { get; set; }
        public int PeopleType { get; set; }
    }
}
