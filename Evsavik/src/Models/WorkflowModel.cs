using Xamarin.Forms;

namespace Evsavik.Models
{
    /// <summary>
    /// One step of an incident report's workflow history: who did what, its state and colour,
    /// when, and the comment left with it.
    /// </summary>
    public class WorkflowModel
    {
        #region Properties
        public string Title { get; set; }
        public string Status { get; set; }
        public Color Color { get; set; }
        public string Date { get; set; }
        public string Comments { get; set; }
        #endregion
    }
}
