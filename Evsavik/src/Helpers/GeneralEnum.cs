namespace Evsavik.Helpers
{
    /// <summary>
    /// Lookup ids the incident pages compare against. The values follow the incident type ids of
    /// Enumerators.IncidentTypesEnum.
    /// </summary>
    public static class GeneralEnum
    {
        public enum IncidentType
        {
            AccidentSlipOrTrip = 11
        }
    }
}
