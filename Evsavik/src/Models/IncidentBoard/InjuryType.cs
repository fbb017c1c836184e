namespace Evsavik.Models.IncidentBoard
{
    /// <summary>
    /// Injury kind of a person involved in an incident form (TypeOfPeople), as the form sync
    /// sends them.
    /// </summary>
    public enum InjuryType
    {
        SelfInjured = 1,
        Perpetrator = 2,
        ThirdPerson = 3,
        Colleague = 4,
        Other = 5
    }
}
