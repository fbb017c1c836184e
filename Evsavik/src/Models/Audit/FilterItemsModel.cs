using Evsavik.ViewModel.Base;

namespace Evsavik.Models.Audit
{
    /// <summary>
    /// One choice of the "my audits" filters. FilterType tells which filter group it belongs to
    /// (1 category, 2 status, 3 open/closed, 4 period); for a category, HomeId holds the folder
    /// id. IsChecked and CheckedImage notify, so the tick follows the choice.
    /// </summary>
    public class FilterItemsModel : ViewModelBase
    {
        #region Constructor
        public FilterItemsModel(string name, bool isChecked, bool isFolder, int? homeId, int filterType)
        {
            Name = name;
            IsChecked = isChecked;
            IsFolder = isFolder;
            HomeId = homeId;
            FilterType = filterType;
            CheckedImage = isChecked ? "checkFilter.png" : "uncheckFilter.png";
        }
        #endregion

        #region Properties
        public string Name { get; set; }
        /// <summary>
        /// True for the choices of the category (folder) filter.
        /// </summary>
        public bool IsFolder { get; set; }
        public int? HomeId { get; set; }
        public int FilterType { get; set; }

        private bool _isChecked;
        public bool IsChecked
        {
            get => _isChecked;
            set
            {
                _isChecked = value;
                OnPropertyChanged(nameof(IsChecked));
            }
        }

        private string _checkedImage;
        public string CheckedImage
        {
            get => _checkedImage;
            set
            {
                _checkedImage = value;
                OnPropertyChanged(nameof(CheckedImage));
            }
        }
        #endregion
    }
}
