/*
 * Hides the witness pick-lists and sets or clears the IsSelected flag on every item in a witness
 * list. Each handler has the same shape: log entry, change one piece of view-model state, then log
 * exit. Any exception is caught and logged rather than rethrown. Close handlers only flip a
 * visibility flag, so ticks made in a list are still there after it is closed. Cancel and clear
 * handlers reset the ticks and leave visibility alone. Every handler ignores its command
 * parameter.
 */
using System;
using System.Runtime.CompilerServices;

using Xamarin.Forms;
using Xamarin.Forms.Internals;

using Evsavik.Interfaces;
using Evsavik.Services;
using Evsavik.Helpers;
using Evsavik.Models.IncidentBoard;
using SimpleInjector;
using Plugin.Media;
using System.Net.Http;
using MvvmHelpers;
using Xamarin.Forms.DataGrid;

namespace Evsavik.ViewModel.IncidentBoard
{
    public partial class PeopleInvolvedViewModel : ValvodexIncidentFormViewModelBase
    {
        #region close witness pop ups method
        /// <summary>
        /// Hides the service-user witness list by setting its visibility flag to false. The items
        /// and their IsSelected values are left as they are, so reopening the list shows the same
        /// ticks.
        /// </summary>
        private async void CloseWitnessServiceUsersPopUpCommandHandler(object commandParameter)
        {
            try
            {
                // Enter and Exit bracket the work with the method and class names. If the body
                // throws, Exit is skipped and only the Error entry is written.
                LoggingManager.Enter("CloseWitnessServiceUsersPopUpCommandHandler", "PeopleInvolvedViewModel");
                WitnessServiceUsersListVisibiliy = false;
                LoggingManager.Exit("CloseWitnessServiceUsersPopUpCommandHandler", "PeopleInvolvedViewModel");
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so nothing reaches the caller and the
                // flag keeps whatever value it had.
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Same pattern as the service-user close handler, applied to the visitor list's visibility
        /// flag.
        /// </summary>
        private async void CloseWitnessVisitorsPopUpCommandHandler(object commandParameter)
        {
            try
            {
                LoggingManager.Enter("CloseWitnessVisitorsPopUpCommandHandler", "PeopleInvolvedViewModel");
                WitnessVisitorsListVisibility = false;
                LoggingManager.Exit("CloseWitnessVisitorsPopUpCommandHandler", "PeopleInvolvedViewModel");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Same pattern for the employee list.
        /// </summary>
        private async void CloseWitnessEmployeesPopUpCommandHandler(object commandParameter)
        {
            try
            {
                LoggingManager.Enter("CloseWitnessEmployeesPopUpCommandHandler", "PeopleInvolvedViewModel");
                WitnessEmployeesListVisibility = false;
                LoggingManager.Exit("CloseWitnessEmployeesPopUpCommandHandler", "PeopleInvolvedViewModel");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Same pattern for the family and friends list.
        /// </summary>
        private async void CloseWitnessFamilyFriendsPopUpCommandHandler(object commandParameter)
        {
            try
            {
                LoggingManager.Enter("CloseWitnessFamilyFriendsPopUpCommandHandler", "PeopleInvolvedViewModel");
                WitnessFamilyFriendsListVisibility = false;
                LoggingManager.Exit("CloseWitnessFamilyFriendsPopUpCommandHandler", "PeopleInvolvedViewModel");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Unlike the close handlers, this resets selection: every item in WitnessServiceUsers gets
        /// IsSelected set to false. The list's visibility is not changed.
        /// </summary>
        private async void CancelSelectionWitnessServiceUsersCommandHandler(object commandParameter)
        {
            try
            {
                LoggingManager.Enter("CancelSelectionWitnessServiceUsersCommandHandler", "PeopleInvolvedViewModel");
                // The null check avoids a NullReferenceException when the list has not been set.
                // An empty list would change nothing even without the Count test.
                if (WitnessServiceUsers != null &&  WitnessServiceUsers.Count>0)
                {
                    // ForEach sets the flag on each existing item in place. No new collection is
                    // created and no items are added or removed.
                    WitnessServiceUsers.ForEach(x=>x.IsSelected=false);
                }
                LoggingManager.Exit("CancelSelectionWitnessServiceUsersCommandHandler", "PeopleInvolvedViewModel");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        #endregion
        #region witness selection and unselection methods
        /// <summary>
        /// Marks every visitor as selected. For example, with three visitors of which one is
        /// already ticked, all three end with IsSelected true. A second call changes nothing.
        /// </summary>
        private async void SelectAllWitnessVisitorsCommandHandler(object commandParameter)
        {
            try
            {
                LoggingManager.Enter("SelectAllWitnessVisitorsCommandHandler", "PeopleInvolvedViewModel");
                // A null or empty list leaves nothing to do, and no error is logged.
                if (WitnessVisitors != null && WitnessVisitors.Count>0)
                {
                    WitnessVisitors.ForEach(x=>x.IsSelected=true);
                }
                LoggingManager.Exit("SelectAllWitnessVisitorsCommandHandler", "PeopleInvolvedViewModel");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Inverse of select-all for visitors: every IsSelected becomes false, whatever it was
        /// before.
        /// </summary>
        private async void ClearAllWitnessVisitorsCommandHandler(object commandParameter)
        {
            try
            {
                LoggingManager.Enter("ClearAllWitnessVisitorsCommandHandler", "PeopleInvolvedViewModel");
                if (WitnessVisitors != null && WitnessVisitors.Count > 0)
                {
                    // If setting a flag throws partway, the items already visited keep the new
                    // value and the rest keep the old one, because the catch does not roll
                    // anything back.
                    WitnessVisitors.ForEach(x => x.IsSelected = false);
                }
                LoggingManager.Exit("ClearAllWitnessVisitorsCommandHandler", "PeopleInvolvedViewModel");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// The select-all and clear-all pairs for employees, family and friends, and other
        /// professionals follow the visitor pair exactly. Each pair works only on its own
        /// collection, so changing one list never touches another.
        /// </summary>
        private async void SelectAllWitnessEmployeesCommandHandler(object commandParameter)
        {
            try
            {
                LoggingManager.Enter("SelectAllWitnessEmployeesCommandHandler", "PeopleInvolvedViewModel");
                if (WitnessEmployees != null && WitnessEmployees.Count>0)
                {
                    WitnessEmployees.ForEach(x=>x.IsSelected=true);
                }
                LoggingManager.Exit("SelectAllWitnessEmployeesCommandHandler", "PeopleInvolvedViewModel");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }

        }
        /// <summary>
        /// Sets IsSelected to false on every employee, whatever its current value.
        /// </summary>
        private async void ClearAllWitnessEmployeesCommandHandler(object commandParameter)
        {
            try
            {
                LoggingManager.Enter("ClearAllWitnessEmployeesCommandHandler", "PeopleInvolvedViewModel");
                if (WitnessEmployees != null && WitnessEmployees.Count > 0)
                {
                    WitnessEmployees.ForEach(x => x.IsSelected = false);
                }
                LoggingManager.Exit("ClearAllWitnessEmployeesCommandHandler", "PeopleInvolvedViewModel");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Sets IsSelected to true on every entry in the family and friends collection.
        /// </summary>
        private async void SelectAllWitnessFamilyFriendsCommandHandler(object commandParameter)
        {
            try
            {
                LoggingManager.Enter("SelectAllWitnessFamilyFriendsCommandHandler", "PeopleInvolvedViewModel");
                // Checks WitnessFamilyfriends, the same collection cleared by the handler below.
                // Null or empty leaves it untouched.
                if (WitnessFamilyfriends != null && WitnessFamilyfriends.Count>0)
                {
                    WitnessFamilyfriends.ForEach(x=>x.IsSelected=true);
                }
                LoggingManager.Exit("SelectAllWitnessFamilyFriendsCommandHandler", "PeopleInvolvedViewModel");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Sets IsSelected to false on every family and friends entry.
        /// </summary>
        private async void ClearAllWitnessFamilyFriendsCommandHandler(object commandParameter)
        {
            try
            {
                LoggingManager.Enter("ClearAllWitnessFamilyFriendsCommandHandler", "PeopleInvolvedViewModel");
                if (WitnessFamilyfriends != null && WitnessFamilyfriends.Count > 0)
                {
                    WitnessFamilyfriends.ForEach(x => x.IsSelected = false);
                }
                LoggingManager.Exit("ClearAllWitnessFamilyFriendsCommandHandler", "PeopleInvolvedViewModel");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Sets IsSelected to true on every other-professional entry.
        /// </summary>
        private async void SelectAllWitnessOtherProfessionalsCommandHandler(object commandParameter)
        {
            try
            {
                LoggingManager.Enter("SelectAllWitnessOtherProfessionalsCommandHandler", "PeopleInvolvedViewModel");
                if (WitnessOtherProfessionals != null && WitnessOtherProfessionals.Count>0)
                {
                    WitnessOtherProfessionals.ForEach(x=>x.IsSelected=true);
                }
                LoggingManager.Exit("SelectAllWitnessOtherProfessionalsCommandHandler", "PeopleInvolvedViewModel");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Sets IsSelected to false on every other-professional entry.
        /// </summary>
        private async void ClearAllWitnessOtherProfessionalsCommandHandler(object commandParameter)
        {
            try
            {
                LoggingManager.Enter("ClearAllWitnessOtherProfessionalsCommandHandler", "PeopleInvolvedViewModel");
                if (WitnessOtherProfessionals != null && WitnessOtherProfessionals.Count > 0)
                {
                    // Items stay in the collection and only their flags change, so Count is the
                    // same after the call.
                    WitnessOtherProfessionals.ForEach(x => x.IsSelected = false);
                }
                LoggingManager.Exit("ClearAllWitnessOtherProfessionalsCommandHandler", "PeopleInvolvedViewModel");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        #endregion
    }
}
