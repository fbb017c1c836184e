/*
 * A selectable impact option with an id, name and description; IsSelected notifies on every set so
 * a bound check control can follow the choice.
 */
using Evsavik.Dtos;
using Evsavik.ViewModel.Base;

namespace Evsavik.Models.Audit
{
    public class ImpactsModel : ViewModelBase
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }

        bool _isSelected;
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }
    }
}
