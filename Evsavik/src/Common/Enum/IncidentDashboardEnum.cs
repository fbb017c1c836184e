/*
 * Three incident dashboard lists numbered 0 to 2; an unset value is IncidentAccident.
 */
namespace Evsavik.Common.Enum
{
    public enum IncidentDashboardEnum
    {
        IncidentAccident = 0,
        AdmissionToHospital = 1,
        SeriousIncidents = 2
    }
}
