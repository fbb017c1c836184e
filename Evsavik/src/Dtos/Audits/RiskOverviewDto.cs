/*
 * Flattened summary of one risk. Category, factor, likelihood, severity and impacts arrive as
 * text, and the outcome comes as a name with a hex colour string.
 */
namespace Evsavik.Dtos.Audits
{
    public class RiskOverviewDto
    {
        public int RiskId { get; set; }
        public string RiskCategory { get; set; }
        public string RiskFactor { get; set; }
        public string RiskLikelihood { get; set; }
        public string RiskSeverity { get; set; }
        public string Impacts { get; set; }
        public string Outcome2Name { get; set; }
        public string Outcome2HexColor { get; set; }
        public int AuditInstanceId { get; set; }
        public int HomeId { get; set; }
    }
}
