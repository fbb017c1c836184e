/*
 * Shows the action-type audits for the room in ApplicationContext.SelectedRoom, using the shared
 * MyTasksViewModel from ApplicationContext as its binding context. Each time the page appears, it
 * empties the filtered list, awaits the view model's RefreshActions for that room, and rebuilds
 * the toolbar for the platform. Android gets four overflow items wired straight to filter
 * commands. iOS gets one filter icon bound by name, and the view model loads the rest for
 * "Actions". Tapping a row opens TaskDetailsView, and the create button pushes RequiredActionView
 * with LoadAllActions as its callback.
 */
using Evsavik.Dtos.Audits;
using Evsavik.Helpers;
using Evsavik.Models;
using Evsavik.ViewModel.Audit;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Views.Audit
{
    public partial class MyTasksActionsView : ContentPage
    {
        /// <summary>
        /// The same instance held in ApplicationContext and used as BindingContext, so XAML
        /// bindings and this code-behind read and change one shared object.
        /// </summary>
        private readonly MyTasksViewModel _myTasksViewModel;
        public MyTasksActionsView()
        {
            try
            {
                LoggingManager.Enter("MyTasksActionsView-Constructor");
                // Sets the back-button text that pages pushed from this one show, so leaving
                // TaskDetailsView or RequiredActionView reads as "Cancel".
                NavigationPage.SetBackButtonTitle(this, "Cancel");
                // Must run before RoomNameLabel is touched, because the named XAML elements are
                // assigned here.
                InitializeComponent();
                _myTasksViewModel = ApplicationContext.MyTasksViewModel;
                BindingContext = _myTasksViewModel;
                // With no room chosen yet, the label shows the prompt "Select" instead of an empty
                // string.
                RoomNameLabel.Text = ApplicationContext.SelectedRoom ?? "Select";

                LoggingManager.Exit("MyTasksActionsView-Constructor");

            }
            catch (Exception ex)
            {
                // Failures are logged and not rethrown, so constructing the page still completes.
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// The method is async void because it overrides a void lifecycle method; exceptions after
        /// an await are caught only by the try below.
        /// </summary>
        protected async override void OnAppearing()
        {
            try
            {
                LoggingManager.Enter("MyTasksActionsView-OnAppearing");
                base.OnAppearing();
                //Get only Actions
                if (ApplicationContext.SelectedRoom != null && _myTasksViewModel != null)
                {
                    RoomNameLabel.Text = ApplicationContext.SelectedRoom;

                    // The list is emptied before RefreshActions is awaited, so rows from an
                    // earlier visit or room are gone during the reload.
                    _myTasksViewModel.FilteredActionAudits = new List<GenericAuditsModel>();

                    await _myTasksViewModel.RefreshActions(ApplicationContext.SelectedRoom);
                    _myTasksViewModel.SelectedAuditFolder = null;
                    // The room picker is enabled only after a room and view model exist and the
                    // refresh has finished.
                    RoomPickerStack.IsEnabled = true;
                }

                // Platform names are compared as strings, so on any platform other than Android or
                // iOS the toolbar is left unchanged.
                if (Device.RuntimePlatform == "Android")
                {
                    //Loads the Toolbar item only in Android
                    LoadToolbarItemsForAndroid();
                }

                if (Device.RuntimePlatform == "iOS")
                {
                    LoadToolbarItemsForIos();
                }
                LoggingManager.Exit("MyTasksActionsView-OnAppearing");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        private void LoadToolbarItemsForAndroid()
        {
            try
            {
                LoggingManager.Enter("LoadToolbarItemsForAndroid");
                // OnAppearing calls this on every appearance, so clearing first keeps the four
                // items from piling up as duplicates.
                ToolbarItems.Clear();
                // Secondary order places the items in the overflow menu, and each Command is read
                // from the view model once, when the item is built.
                ToolbarItems.Add(new ToolbarItem
                {
                    Text = "All",
                    Order = ToolbarItemOrder.Secondary,
                    Command = _myTasksViewModel.ViewAllQuestionsCommand
                });
                ToolbarItems.Add(new ToolbarItem
                {
                    Text = "Overdue",
                    Order = ToolbarItemOrder.Secondary,
                    Command = _myTasksViewModel.ViewOverdueActionsCommand
                });
                ToolbarItems.Add(new ToolbarItem
                {
                    Text = "Due now",
                    Order = ToolbarItemOrder.Secondary,
                    Command = _myTasksViewModel.ViewDuenowActionsCommand
                });
                ToolbarItems.Add(new ToolbarItem
                {
                    Text = "Not due",
                    Order = ToolbarItemOrder.Secondary,
                    Command = _myTasksViewModel.ViewNotdueActionsCommand
                });

                LoggingManager.Exit("LoadToolbarItemsForAndroid");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Loads toolbar items based on Ios actions from model
        /// </summary>
        private async void LoadToolbarItemsForIos()
        {
            try
            {
                LoggingManager.Enter("LoadToolbarItemsForIos");
                this.ToolbarItems.Clear();


                //Filter Button
                ToolbarItem FilterEditToolbarItem = new ToolbarItem()
                {
                    Icon = "filterIcon.png",
                    Priority = 1
                };

                // Unlike the Android items, the command is bound by path, so it resolves against
                // the page's BindingContext, which is the view model.
                FilterEditToolbarItem.SetBinding(MenuItem.CommandProperty,
                    new Binding("ToolbarImageVisibilityCommand"));

                this.ToolbarItems.Add(FilterEditToolbarItem);

                // OnAppearing does not await this async void method, so its exit log can be
                // written before the view model finishes loading.
                await _myTasksViewModel.LoadToolbarItemBasedOnType("Actions");
                _myTasksViewModel.CustomToolbarItemVisibility = false;
                LoggingManager.Exit("LoadToolbarItemsForIos");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        private async void OnItemSelected(object sender, ItemTappedEventArgs e)
        {
            try
            {
                LoggingManager.Enter("OnItemSelected");
                string actionName;
                // A null e.Item casts to null, and the check below then skips navigation.
                var genericAuditsModel = (GenericAuditsModel)e.Item;
                ((ListView)sender).SelectedItem = null;
                if (genericAuditsModel != null)
                {
                    actionName = genericAuditsModel.AuditName;
                    // The tapped model is passed along with its AuditName, which serves as the
                    // action name.
                    await Helper.NavigateToAsync(new TaskDetailsView(genericAuditsModel, actionName), this.Navigation);
                }
                LoggingManager.Exit("OnItemSelected");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        private void CreateNewAction_Clicked(object sender, EventArgs e)
        {
            try
            {
                // LoadAllActions goes to RequiredActionView as a callback. PushAsync is not
                // awaited, so the flag below is set right after the push starts.
                this.Navigation.PushAsync(new RequiredActionView(null, LoadAllActions, true, false, null));
                ApplicationContext.IsFromActionRequiredView = false;
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
            }
        }


        /// <summary>
        /// Reloads all actions.
        /// </summary>
        private async Task LoadAllActions()
        {
            try
            {
                // Does nothing if the view model is null; otherwise the reload is delegated to the
                // view model's LoadAllActions.
                _myTasksViewModel?.LoadAllActions();
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Handles Room Selection Event.
        /// </summary>
        private async void OnRoomSelectedClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("OnRoomSelectedClicked");

                LoggingManager.Exit("OnRoomSelectedClicked");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        private void FolderSelection_Unfocused(object sender, FocusEventArgs e)
        {
            try
            {
                // The as cast yields null when the picker has no selection or holds another type.
                var auditFolder = FolderSelectionPicker.SelectedItem as AuditFolder;

                if (!string.IsNullOrEmpty(auditFolder.Name) && !string.IsNullOrWhiteSpace(auditFolder.Name))
                {
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }

        }
    }
}
