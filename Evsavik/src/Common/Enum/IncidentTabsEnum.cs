/*
 * Seven incident form tabs numbered 0 to 6 without gaps; the default is InjuryDetails.
 */
namespace Evsavik.Common.Enum
{
    public enum IncidentTabsEnum
    {
        InjuryDetails = 0,
        PersonsInformed = 1,
        Admission = 2,
        MedicalIntervntion = 3,
        Notification = 4,
        WorkFlow = 5,
        Download = 6
    }
}
