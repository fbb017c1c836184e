/*
 * Represents a grade with an optional grade type and manager role. Only IsGradeSelected notifies
 * on change, so toggling it updates bound views; the other properties notify nothing.
 */
using Evsavik.ViewModel.Base;

namespace Evsavik.Models
{
    public class EmployeeGradeModel : ViewModelBase
    {
        private bool _isGradeSelected;
        public int Id { get; set; }
        public string Grade { get; set; }
        public int? GradeTypeFk { get; set; }
        public int? ManagerRoleId { get; set; }

        public bool IsGradeSelected
        {
            get => _isGradeSelected;
            set
            {
                _isGradeSelected = value;
                OnPropertyChanged(nameof(IsGradeSelected));
            }
        }
    }
}
