namespace Evsavik.Models.IncidentBoard
{
    /// <summary>
    /// Group a person involved in an incident form is stored under (PeopleInvolvedType), as the
    /// form sync sends the groups: staff, service users affected, service users involved.
    /// </summary>
    public enum PeopleInvolvedEnum
    {
        StaffInvolved = 1,
        ServiceUsersAffected = 2,
        ServiceUsersInvolved = 3
    }
}
