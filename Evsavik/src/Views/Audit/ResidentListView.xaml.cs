/*
 * Shows a selection list for an audit and moves on to the question page once an entry is picked.
 * Choosing the add entry instead switches the view model into its new-resident state. The
 * constructor hands itself to the view model through residentListView, which lets the view model
 * call NavigateToViewQuestionView to make the same forward move. Each forward move pushes
 * QuestionDetailsWithSectionsView with residentButtonVisibility true and then removes this page
 * from the stack.
 */
using Evsavik.Helpers;
using Evsavik.Models;
using Evsavik.ViewModel.Audit;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Views.Audit
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResidentListView : Controls.CustomBackButtonControl
    {
        readonly QuestionDetailWithSectionsViewModel _questionDetailWithSectionsViewModel;
        string _auditName;
        AuditInstanceModel _auditInstanceModel;
        GenericAuditsModel _genericAuditsModel;
        int _homeId;
        public ResidentListView(string title, AuditInstanceModel auditInstance, GenericAuditsModel genericAuditsModel, int homeId, bool residentButtonVisibility)
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "Back");
            AuditInstanceLabel.Text = title;
            _auditName = title;
            _auditInstanceModel = auditInstance;
            _genericAuditsModel = genericAuditsModel;
            _homeId = homeId;

            _questionDetailWithSectionsViewModel = new QuestionDetailWithSectionsViewModel(auditInstance, genericAuditsModel, homeId, residentButtonVisibility, Navigation);
            BindingContext = _questionDetailWithSectionsViewModel;
            _questionDetailWithSectionsViewModel.residentListView = this;
        }

        private async void OnHomeSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                // Clearing SelectedItem below raises this handler again with a null item, which
                // returns here.
                if (e.SelectedItem == null)
                    return;
                _questionDetailWithSectionsViewModel.SelectedResident = e.SelectedItem?.ToString();
                // The add entry is matched by text: with ResidentLabelString "Resident" the item
                // "Add new Resident" flips the flags to show the new-resident form instead of
                // navigating.
                if (_questionDetailWithSectionsViewModel.SelectedResident == "Add new " + _questionDetailWithSectionsViewModel.ResidentLabelString)
                {
                    _questionDetailWithSectionsViewModel.ResidentSelectionVisibility = true;
                    _questionDetailWithSectionsViewModel.IsSelectResidentVisibility = false;
                    _questionDetailWithSectionsViewModel.IsResidentSelectionEnabled = false;
                    _questionDetailWithSectionsViewModel.NewResidentVisibility = true;
                    ((ListView)sender).SelectedItem = null;
                }
                else
                {
                    _questionDetailWithSectionsViewModel.BusyCounter = 1;

                    // The choice is stored in SelectedResident before SelectResidentCommandHandler
                    // is awaited, and navigation only follows once that completes.
                    await _questionDetailWithSectionsViewModel.SelectResidentCommandHandler();
                    await Helper.NavigateToAsync(new QuestionDetailsWithSectionsView(_auditName, _auditInstanceModel, _genericAuditsModel, _homeId, true), Navigation);
                    Navigation.RemovePage(this);
                    _questionDetailWithSectionsViewModel.BusyCounter = 0;
                    ((ListView)sender).SelectedItem = null;
                }
                // Reached after both branches, but skipped when an exception jumps to the catch.
                _questionDetailWithSectionsViewModel.IsResidentsSeleted = false;
            }
            catch (Exception ex)
            {
                _questionDetailWithSectionsViewModel.BusyCounter = 0;
                LoggingManager.Error(ex);
            }
        }

        public async Task NavigateToViewQuestionView()
        {
            try
            {
                await Helper.NavigateToAsync(new QuestionDetailsWithSectionsView(_auditName, _auditInstanceModel, _genericAuditsModel, _homeId, true), Navigation);
                Navigation.RemovePage(this);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        protected override async void OnAppearing()
        {
            LoggingManager.Enter("MyTasksQuestionsView-OnAppearing");
            base.OnAppearing();
        }

        /// <summary>
        /// Shows NewResidentControl directly rather than through the view-model flags that
        /// OnHomeSelected sets.
        /// </summary>
        void Toolbaritemclicked(object sender, EventArgs e)
        {
            try
            {
                NewResidentControl.IsVisible = true;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
}
}
