using Xamarin.Forms;

namespace Evsavik.Dtos
{
    /// <summary>
    /// RAG status of one KLOE prompt of a mock inspection section, with the cell colours the
    /// overview grid shows.
    /// </summary>
    public class AuditKLOEStatusOverviewDto
    {
        public string KLOEname { get; set; }
        public string KloeQuestion { get; set; }
        public string CurrentStatusText { get; set; }
        public int RAGStatusId { get; set; }
        public string RAGHexColor { get; set; }
        public int ActionCount { get; set; }
        public bool IsActionVisible { get; set; }
        public int RationaleCount { get; set; }
        public Color RationaleCountBgColour { get; set; }
        public Color OutstandingBgColour { get; set; }
        public Color GoodBgColour { get; set; }
        public Color ImprovementBgColour { get; set; }
        public Color InadequateBgColour { get; set; }
        public Color NotApplicableBgColour { get; set; }
        public Color selectRatingBgColour { get; set; }
    }
}
