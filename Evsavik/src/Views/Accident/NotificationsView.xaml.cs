/*
 * Builds the notifications page from its markup and binds it to a newly created view model.
 */
using Evsavik.ViewModel.Accident;
using Evsavik.Views.Base;

namespace Evsavik.Views.Accident
{
    public partial class NotificationsView : ViewBase
    {
        public NotificationsView()
        {
            InitializeComponent();
            // Each page instance gets its own view model; markup bindings resolve against it once
            // set.
            BindingContext = new NotificationsViewModel();
        }
    }
}
