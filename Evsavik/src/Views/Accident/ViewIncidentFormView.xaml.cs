/*
 * Shows one incident on a Xamarin.Forms page by wrapping the given IncidentModel in a view model
 * used as the binding context.
 */
using Evsavik.Models;
using Evsavik.ViewModel.Accident;
using Evsavik.Views.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Views.Accident
{
    public partial class ViewIncidentFormView : ViewBase
    {
        public ViewIncidentFormView(IncidentModel incidentModel)
        {
            InitializeComponent();
            // Each page builds its own view model from the incident it was given.
            this.BindingContext = new ViewIncidentAccidentViewModel(incidentModel);
        }
    }
}
