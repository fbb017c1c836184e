using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Evsavik.ViewModel.Base
{
    /// <summary>
    /// Base of the view models and of the bindable models. BusyCounter above 0 means busy:
    /// IsBusy follows it, and the busy overlay binds to IsBusy and BusyIndicatorMessage.
    /// The soft labels (the company's own words for resident, employee and home) are filled by
    /// LoadConfiguredSoftLabels in the second piece of this class. InitializeData loads a view
    /// model's data when its page asks; the base loads nothing.
    /// </summary>
    public partial class ViewModelBase : INotifyPropertyChanged, ICanBeInitialized
    {
        #region Fields

        private int _busyCounter;
        private string _busyIndicatorMessage = "Loading...";
        private string _residentLabelString = "Resident";
        private string _employeesLabelString = "Employee";
        private string _homeLabelString = "Home";

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        #region Properties

        public int BusyCounter
        {
            get
            {
                return _busyCounter;
            }
            set
            {
                _busyCounter = value;
                OnPropertyChanged("BusyCounter");
                OnPropertyChanged("IsBusy");
            }
        }

        public bool IsBusy
        {
            get
            {
                return _busyCounter > 0;
            }
        }

        public string BusyIndicatorMessage
        {
            get
            {
                return _busyIndicatorMessage;
            }
            set
            {
                _busyIndicatorMessage = value;
                OnPropertyChanged("BusyIndicatorMessage");
            }
        }

        public string ResidentLabelString
        {
            get
            {
                return _residentLabelString;
            }
            set
            {
                _residentLabelString = value;
                OnPropertyChanged("ResidentLabelString");
            }
        }

        public string EmployeesLabelString
        {
            get
            {
                return _employeesLabelString;
            }
            set
            {
                _employeesLabelString = value;
                OnPropertyChanged("EmployeesLabelString");
            }
        }

        public string HomeLabelString
        {
            get
            {
                return _homeLabelString;
            }
            set
            {
                _homeLabelString = value;
                OnPropertyChanged("HomeLabelString");
            }
        }

        #endregion

        public virtual Task InitializeData()
        {
            return Task.CompletedTask;
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
