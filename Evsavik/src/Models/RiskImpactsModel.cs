using Evsavik.ViewModel.Base;

namespace Evsavik.Models
{
    /// <summary>
    /// Selectable impact of a risk. IsSelected notifies, so the impact's tick follows the
    /// selection.
    /// </summary>
    public class RiskImpactsModel : ViewModelBase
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
