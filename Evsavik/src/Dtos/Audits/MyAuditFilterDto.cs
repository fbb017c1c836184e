/*
 * Holds the start and end of a period as unparsed strings, not dates.
 */
namespace Evsavik.Dtos.Audits
{
     public class MyAuditFilterDto
    {
        public string PeriodFromStr { get; set; }

        public string PeriodToStr { get; set; }
    }
}
