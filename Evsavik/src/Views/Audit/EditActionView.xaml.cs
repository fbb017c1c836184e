/*
 * Code-behind for a page that edits an action. It builds an EditActionViewModel from the given
 * ActionOverviewModel and binds it to the page and to KloePopOverControl. The constructor colours
 * three priority buttons from the model's PriorityDesc. Each button's click handler recolours all
 * three and writes the matching string into the view model's Priority. Other handlers copy the
 * picked due date into that same view model, reveal the status picker, and clear out-of-list flags
 * when a picker item is chosen. Handlers with a body wrap it in try/catch and pass any exception
 * to LoggingManager.Error, so a failure stops that handler partway.
 */
using System;
using Evsavik.Controls;
using Evsavik.Models;
using Xamarin.Forms;
using Microsoft.AppCenter;
using Evsavik.ViewModel.Audit;
using Evsavik.Helpers;

namespace Evsavik.Views.Audit
{
    public partial class EditActionView
    {
        /// <summary>
        /// The one view model instance shared by the constructor, the popover control and every
        /// handler that writes user input back.
        /// </summary>
        private EditActionViewModel _editActionViewModel;
        /// <summary>
        /// Read only by LoadPriorities for the starting PriorityDesc; no handler updates it.
        /// </summary>
        private ActionOverviewModel _actionOverviewModel;

        /// <summary>
        /// Both flags are passed on to the view model as given and default to false. The steps stop
        /// at the first exception, which is logged, so a failing view model constructor leaves
        /// BindingContext unassigned here and the buttons uncoloured.
        /// </summary>
        public EditActionView(ActionOverviewModel tasksEntity, bool isfromValvodex = false, bool isFromAuditsTab = false)
        {
            try
            {
                LoggingManager.Enter("EditActionView-Constructor");
                // Must run before any named control (DeadLinePicker, the priority buttons,
                // KloePopOverControl) is touched, because it sets up those fields.
                InitializeComponent();
                NavigationPage.SetBackButtonTitle(this, "Back");
                // Stored before LoadPriorities runs, because LoadPriorities reads it.
                _actionOverviewModel = tasksEntity;
                _editActionViewModel = new EditActionViewModel(tasksEntity, Navigation, LoadSelectedItem, isfromValvodex, isFromAuditsTab);
                BindingContext = _editActionViewModel;
                // Blocks past deadlines. The limit is today's date at construction time and is not
                // refreshed while the page stays open.
                DeadLinePicker.MinimumDate = DateTime.Today;
                LoadPriorities();

                // The popover gets both a direct reference and the same binding context, so it
                // works on the page's view model.
                KloePopOverControl.EditActionViewModel = _editActionViewModel;
                KloePopOverControl.BindingContext = _editActionViewModel;

                LoggingManager.Exit("EditActionView-Constructor");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        protected override async void OnAppearing()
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

        /// <summary>
        /// Highlights the button matching PriorityDesc with #82c686 and greys the other two with
        /// #d5d5d5. The match is exact and case-sensitive, so "high", an empty string or null
        /// leaves all three buttons with their XAML colours.
        /// </summary>
        private void LoadPriorities()
        {
            try
            {
                if (_actionOverviewModel.PriorityDesc == "High")
                {
                    lowBtn.BackgroundColor = Color.FromHex("#d5d5d5");
                    mediumBtn.BackgroundColor = Color.FromHex("#d5d5d5");
                    highBtn.BackgroundColor = Color.FromHex("#82c686");
                }
                else if (_actionOverviewModel.PriorityDesc == "Low")
                {
                    lowBtn.BackgroundColor = Color.FromHex("#82c686");
                    mediumBtn.BackgroundColor = Color.FromHex("#d5d5d5");
                    highBtn.BackgroundColor = Color.FromHex("#d5d5d5");
                }
                else if (_actionOverviewModel.PriorityDesc == "Medium")
                {
                    lowBtn.BackgroundColor = Color.FromHex("#d5d5d5");
                    mediumBtn.BackgroundColor = Color.FromHex("#82c686");
                    highBtn.BackgroundColor = Color.FromHex("#d5d5d5");
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// The three click handlers share one pattern: they recolour the buttons as LoadPriorities
        /// does and store "High", "Low" or "Medium" in Priority, the same strings LoadPriorities
        /// compares against.
        /// </summary>
        private void HighBtn_OnClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("HighBtn_OnClicked");
                lowBtn.BackgroundColor = Color.FromHex("#d5d5d5");
                mediumBtn.BackgroundColor = Color.FromHex("#d5d5d5");
                highBtn.BackgroundColor = Color.FromHex("#82c686");
                _editActionViewModel.Priority = "High";
                LoggingManager.Exit("HighBtn_OnClicked");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        private void LowBtn_OnClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("LowBtn_OnClicked");
                lowBtn.BackgroundColor = Color.FromHex("#82c686");
                mediumBtn.BackgroundColor = Color.FromHex("#d5d5d5");
                highBtn.BackgroundColor = Color.FromHex("#d5d5d5");
                _editActionViewModel.Priority = "Low";
                LoggingManager.Exit("LowBtn_OnClicked");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        private void MediumBtn_OnClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("MediumBtn_OnClicked");
                lowBtn.BackgroundColor = Color.FromHex("#d5d5d5");
                mediumBtn.BackgroundColor = Color.FromHex("#82c686");
                highBtn.BackgroundColor = Color.FromHex("#d5d5d5");
                _editActionViewModel.Priority = "Medium";
                LoggingManager.Exit("MediumBtn_OnClicked");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        private async void OnDelete(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("OnDelete");
                // The cast throws if the sender is not a MenuItem, and the catch logs it before
                // any prompt shows; the binding context itself is not used.
                _ = ((MenuItem)sender).BindingContext;
                // A Yes answer only shows a message; the handler itself changes no data.
                if (await Helper.AskUserYesOrNo("Delete", "Are you sure you want to delete this employee"))
                {
                    await Helper.InformUser("Employee Deleted");
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        private void Button_Clicked(object sender, EventArgs e)
        {
            try
            {
                _editActionViewModel.RelatedKloeControlVisibility = true;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        private void OnCommentTapped(object sender, ItemTappedEventArgs e)
        {
        }

        private void OnDueDateSelected(object sender, DateChangedEventArgs e)
        {
            try
            {
                // Copies the newly chosen date into the view model; if the sender is not a
                // DatePicker, the cast throws and the error is logged.
                _editActionViewModel.DueDate = ((DatePicker)sender).Date;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        private void LoadSelectedItem(int index)
        {
        }

        private void CategoryEntry_Focused(object sender, FocusEventArgs e) { }

        private void ActionStatusEntry_Focused(object sender, FocusEventArgs e)
        {
            try
            {
                // The picker is shown first and then focused, so focus passes from the entry to
                // the picker.
                ActionStatusPicker.IsVisible = true;
                ActionStatusPicker.Focus();
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        private void Owner_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Clearing the selection (SelectedItem null) leaves IsOwnerFromOutOfList as it
                // was; only an actual pick resets it to false.
                if (((Picker)sender).SelectedItem != null)
                {
                    _editActionViewModel.IsOwnerFromOutOfList = false;
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        private void ResposibleEmployee_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // As with the owner picker, only a non-null selection resets
                // IsResponsibleEmployeeFromOutOfList.
                if (((Picker)sender).SelectedItem != null)
                {
                    _editActionViewModel.IsResponsibleEmployeeFromOutOfList = false;
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        private void OnEmployeePickerUnFocused(object sender, FocusEventArgs e) { }
    }
}
