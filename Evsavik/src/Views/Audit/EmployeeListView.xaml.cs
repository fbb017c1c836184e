/*
 * Shows the employees for one audit instance and handles a tap on a row. The "Add new" row opens
 * AddNewEmployeeView. Any other row is first handled by the view model, then opens
 * QuestionDetailsWithSectionsView and takes this page off the navigation stack. The constructor
 * stores the audit context for those later pages, registers the page in ApplicationContext, and
 * builds the view model that becomes the BindingContext. BusyCounter is 1 while that work runs and
 * goes back to 0 afterwards.
 */
using System;
using System.Threading.Tasks;
using Evsavik.Helpers;
using Evsavik.Models;
using Evsavik.ViewModel.Audit;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Views.Audit
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmployeeListView : Controls.CustomBackButtonControl
    {
        /// <summary>
        /// Created once in the constructor and used as the BindingContext, so the handlers below
        /// change the same state the XAML is bound to.
        /// </summary>
        private readonly QuestionDetailWithSectionsViewModel _questionDetailWithSectionsViewModel;
        /// <summary>
        /// These stored constructor arguments are passed on unchanged to whichever page this one
        /// opens next.
        /// </summary>
        private string _auditName;
        private AuditInstanceModel _auditInstanceModel;
        private GenericAuditsModel _genericAuditsModel;
        private int _homeId;
        private bool _residentButtonVisibility;


        public EmployeeListView(string title, AuditInstanceModel auditInstance, GenericAuditsModel genericAuditsModel, int homeId, bool residentButtonVisibility)
        {
            InitializeComponent();
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "Back");
            AuditInstanceLabel.Text = title;
            _auditName = title;
            _auditInstanceModel = auditInstance;
            _genericAuditsModel = genericAuditsModel;
            _homeId = homeId;
            _residentButtonVisibility = residentButtonVisibility;
            ApplicationContext.EmployeeListView = this;
            _questionDetailWithSectionsViewModel = new QuestionDetailWithSectionsViewModel(auditInstance, genericAuditsModel,homeId,residentButtonVisibility,Navigation);
            this.BindingContext = _questionDetailWithSectionsViewModel;
            // Set after the BindingContext so the view model also keeps a reference to this page.
            _questionDetailWithSectionsViewModel.employeeListView = this;
        }

    protected async override void OnAppearing()
        {
            try
            {
                base.OnAppearing();
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        private async void OnHomeSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                _questionDetailWithSectionsViewModel.SelectedEmployee = e.SelectedItem.ToString();

                // The "Add new" row is found only by its text: if EmployeesLabelString is "Staff",
                // the row "Add new Staff" opens the add page, and any other text is treated as an
                // employee.
                if (_questionDetailWithSectionsViewModel.SelectedEmployee=="Add new " + _questionDetailWithSectionsViewModel.EmployeesLabelString)
                {
                    await Helper.NavigateToAsync(new Views.Audit.AddNewEmployeeView(_auditInstanceModel, _genericAuditsModel,_homeId,_residentButtonVisibility), this.Navigation);
                   
                    (sender as ListView).SelectedItem = null;
                }
                else
                {
                    // Raised before the awaited selection work so the bound UI shows busy for the
                    // whole handling and navigation.
                    _questionDetailWithSectionsViewModel.BusyCounter = 1;
                    // Awaited before navigating so the view model has handled the chosen employee
                    // before the question page is built.
                    await _questionDetailWithSectionsViewModel.SelectEmployeeCommandHandler();
                    await Helper.NavigateToAsync(new Views.Audit.QuestionDetailsWithSectionsView(_auditName, _auditInstanceModel, _genericAuditsModel, _homeId, true), this.Navigation);
                    
                    // Removed after the new page is pushed, so going back from the question page
                    // skips this list.
                    this.Navigation.RemovePage(this);
                    _questionDetailWithSectionsViewModel.BusyCounter = 0;
                    (sender as ListView).SelectedItem = null;
                }
                // Runs after either branch, so the resident flag is cleared whichever row was
                // tapped.
                _questionDetailWithSectionsViewModel.IsResidentsSeleted = false;

            }
            catch (Exception ex)
            {
                // Resets the busy state so a failed selection or navigation does not leave the
                // page showing busy.
                _questionDetailWithSectionsViewModel.BusyCounter = 0;
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Opens the question page without the employee-selection step. Like the handler above, it
        /// removes this page once the push completes, and BusyCounter is set back to 0 before that
        /// removal.
        /// </summary>
        public async Task NavigateToViewQuestionView()
        {
            try
            {
                _questionDetailWithSectionsViewModel.BusyCounter = 1;
                await Helper.NavigateToAsync(new Views.Audit.QuestionDetailsWithSectionsView(_auditName, _auditInstanceModel, _genericAuditsModel, _homeId, true), this.Navigation);

                _questionDetailWithSectionsViewModel.BusyCounter = 0;
                this.Navigation.RemovePage(this);
                
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
           
        }  
    }
}
