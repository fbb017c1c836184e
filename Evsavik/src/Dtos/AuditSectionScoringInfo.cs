namespace Evsavik.Dtos
{
    /// <summary>
    /// Reply of api/NewAudit/GetSectionInfoForAudit: rating colours and progress of one mock
    /// inspection section.
    /// </summary>
    public class AuditSectionScoringInfo
    {
        public string RatingHexColor { get; set; }
        public string WeightedRatingHexColor { get; set; }
        public int? PercentComplete { get; set; }
    }
}
