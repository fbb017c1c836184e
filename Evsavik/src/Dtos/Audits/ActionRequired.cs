namespace Evsavik.Dtos.Audits
{
    /// <summary>
    /// When an answer requires an action: Type is the EActionRequired code; for numeric answers
    /// Rule (1 to 6: ==, !=, >, <, >=, <=) compares the entered value with TextValue.
    /// </summary>
    public class ActionRequired
    {
        public int? Type { get; set; }
        public int? Rule { get; set; }
        public string TextValue { get; set; }
    }
}
