using Evsavik.ViewModel.Base;

namespace Evsavik.Models
{
    /// <summary>
    /// A question that a reference can point to, with its radio-button image. The image
    /// notifies, so only the chosen question shows as checked.
    /// </summary>
    public class ReferQuestionModel : ViewModelBase
    {
        #region Properties
        public string Question { get; set; }
        public string QuestionNumber { get; set; }
        private string _checkOrUncheckImage;
        public string CheckOrUncheckImage
        {
            get => _checkOrUncheckImage;
            set
            {
                _checkOrUncheckImage = value;
                OnPropertyChanged(nameof(CheckOrUncheckImage));
            }
        }
        #endregion
    }
}
