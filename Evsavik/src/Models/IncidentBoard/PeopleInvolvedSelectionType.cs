namespace Evsavik.Models.IncidentBoard
{
    /// <summary>
    /// Role of a person involved in an incident.
    /// </summary>
    public enum PeopleInvolvedSelectionType
    {
        Instigator = 1,
        Victim = 2,
        Witness = 3
    }
}
