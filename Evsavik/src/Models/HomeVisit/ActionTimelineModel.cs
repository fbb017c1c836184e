/*
 * Pairs an ActionTimeline record with the date, time, field, description and image strings that
 * show it.
 */
using Evsavik.Dtos;

namespace Evsavik.Models.HomeVisit
{
    public class ActionTimelineModel
    {
        public ActionTimeline ActionTimeline { get; set; } 
        public string DateChanged { get; set; }
        public string Description { get; set; }
        public string Field { get; set; }
        public string ImageShown { get; set; }
        public string TimeChanged { get; set; }
    }
}
