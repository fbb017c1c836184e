namespace Evsavik.Dtos.Audits
{
    /// <summary>
    /// The action an answer or a section score suggests.
    /// </summary>
    public class SuggestedAction
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public int? PriorityFk { get; set; }
        public string PriorityDesc { get; set; }
        public int? CategoryFk { get; set; }
    }
}
