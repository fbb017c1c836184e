using Evsavik.ViewModel.Base;

namespace Evsavik.Models
{
    /// <summary>
    /// One choice of a filter pop-over. TickMarkVisibility notifies, so the tick moves to the
    /// chosen row.
    /// </summary>
    public class PopOverModel : ViewModelBase
    {
        #region Properties
        public string Name { get; set; }
        private bool _tickMarkVisibility;
        public bool TickMarkVisibility
        {
            get => _tickMarkVisibility;
            set
            {
                _tickMarkVisibility = value;
                OnPropertyChanged(nameof(TickMarkVisibility));
            }
        }
        #endregion
    }
}
