namespace Evsavik.Models.IncidentBoard
{
    /// <summary>
    /// Kind of person involved in an incident, as the people-involved codes number them.
    /// </summary>
    public enum PeopleInvolvedInType
    {
        ServiceUser = 1,
        Employee = 2,
        OtherProfessional = 3,
        FamilyOrFriend = 4,
        Visitors = 5
    }
}
