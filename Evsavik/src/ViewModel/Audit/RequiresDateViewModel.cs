/*
 * Supplies a bindable list of the twelve English month names. The constructor keeps the navigation
 * object and starts InitializeData on the thread pool without awaiting it. DatesList is therefore
 * filled after construction returns, and bound views receive it through the change notification
 * that its setter raises.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Evsavik.Helpers;
using Evsavik.ViewModel.Base;
using Evsavik.Views.Audit;
using Xamarin.Forms;

namespace Evsavik.ViewModel.Audit
{
    public class RequiresDateViewModel : ViewModelBase
    {
        private List<string> _datesList;
        private INavigation _navigation;

        public RequiresDateViewModel(INavigation navigation)
        {
            try
            {
                LoggingManager.Enter(nameof(RequiresDateViewModel) + '-' + "Constructor");
                _navigation = navigation;
                // This call is not awaited. Exceptions thrown inside InitializeData are caught and
                // logged there, so the catch below only sees failures of the logging calls or of
                // starting the task.
                Task.Run(InitializeData);
                LoggingManager.Exit(nameof(RequiresDateViewModel) + '-' + "Constructor");
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
            }
        }

        public override async Task InitializeData()
        {
            try
            {
                LoggingManager.Enter(nameof(InitializeData));
                DatesList = new List<string>()
                {
                    "January", "February", "March", "April", "May", "June", "July", "August", "September", "October",
                    "November", "December"
                };
                LoggingManager.Exit(nameof(InitializeData));
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
            }
        }

        public List<string> DatesList
        {
            get =>_datesList;
            set
            {
                _datesList = value;
                OnPropertyChanged(nameof(DatesList));
            }
        }
    }
}
