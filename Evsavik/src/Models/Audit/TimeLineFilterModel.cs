using Evsavik.ViewModel.Base;

namespace Evsavik.Models.Audit
{
    /// <summary>
    /// One timeline entry type offered as a filter. IsSelected notifies, so the filter's tick
    /// follows the selection.
    /// </summary>
    public class TimeLineFilterModel : ViewModelBase
    {
        #region Properties
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        private bool _isSelected;
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }
        #endregion
    }
}
