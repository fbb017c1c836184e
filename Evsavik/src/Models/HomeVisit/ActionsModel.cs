/*
 * Wraps an ActionOverviewDto with display strings for one action row; every field, Id included, is
 * a string, so nothing here keeps them matched to the DTO.
 */
using Evsavik.Dtos;
using Evsavik.Dtos.Audits;

namespace Evsavik.Models.HomeVisit
{
    public class ActionsModel
    {
        public ActionOverviewDto ActionDto { get; set; }
        public string Assigned { get; set; }
        public string Category { get; set; }
        public string CreatedDate { get; set; }
        public string DueDate { get; set; }
        public string Id { get; set; }
        public string Kloe { get; set; }
        public string Priority { get; set; }
        public string PriorityColor { get; set; }
        public string Status { get; set; }
        public string Title { get; set; }
    }
}
