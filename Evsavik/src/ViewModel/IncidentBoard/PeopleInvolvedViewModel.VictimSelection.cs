/*
 * Provides the bulk-selection and pop-up closing command handlers for the people lists of
 * PeopleInvolvedViewModel. Each Select All handler sets IsSelected to true on every item of one
 * people collection, and each Clear All handler sets it to false. Each Close handler sets that
 * collection's list visibility property to false. The handlers share no state beyond those
 * collections and flags, so they can run in any order and be repeated without harm. Every handler
 * has the same shape: it logs entry, acts, then logs exit, and any exception is passed to
 * LoggingManager.Error instead of being rethrown.
 */
using Evsavik.Models.IncidentBoard;
using Evsavik.Services;
using System;
using Xamarin.Forms;
using Evsavik.Helpers;

namespace Evsavik.ViewModel.IncidentBoard
{
    public partial class PeopleInvolvedViewModel : ValvodexIncidentFormViewModelBase
    {
        /// <summary>
        /// Marks every instigator visitor as selected, so the whole list can be picked with one
        /// command instead of item by item.
        /// </summary>
        private async void SelectAllInstigatorVisitorsCommandHandler()
        {
            try
            {
                LoggingManager.Enter("SelectAllInstigatorVisitorsCommandHandler", "PeopleInvolvedViewModel");
                // The null check keeps ForEach from being called on a collection that has not been
                // built yet; an empty list is skipped because there is nothing to mark.
                if (InstigatorVisitors != null && InstigatorVisitors.Count > 0)
                {
                    // Only the IsSelected flag changes; no item is added to or removed from
                    // InstigatorVisitors.
                    InstigatorVisitors.ForEach(x => x.IsSelected = true);
                }
                // Exit is logged only when the body finishes, so a log with Enter but no Exit
                // points to a failure in between.
                LoggingManager.Exit("SelectAllInstigatorVisitorsCommandHandler", "PeopleInvolvedViewModel");
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so the command ends quietly and the Exit
                // line for this call is never written.
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Undoes SelectAll for instigator visitors by setting IsSelected to false on each item.
        /// Running it twice leaves the same result.
        /// </summary>
        private async void ClearAllInstigatorVisitorsCommandHandler()
        {
            try
            {
                LoggingManager.Enter("ClearAllInstigatorVisitorsCommandHandler", "PeopleInvolvedViewModel");
                // Same guard as the select handler: a null or empty collection leaves nothing to
                // clear and the body is skipped.
                if (InstigatorVisitors != null && InstigatorVisitors.Count > 0)
                {
                    InstigatorVisitors.ForEach(x => x.IsSelected = false);
                }
                LoggingManager.Exit("ClearAllInstigatorVisitorsCommandHandler", "PeopleInvolvedViewModel");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Hides the instigator visitors pop-up without touching any IsSelected flag, so reopening
        /// the list shows the same picks as before.
        /// </summary>
        private async void CloseInstigatorVisitorsPopUpCommandHandler()
        {
            try
            {
                LoggingManager.Enter("CloseInstigatorVisitorsPopUpCommandHandler", "PeopleInvolvedViewModel");
                // Only the visibility flag is reset here; the collection and its selections are
                // kept as they are.
                InstigatorVisitorsListVisibility = false;
                LoggingManager.Exit("CloseInstigatorVisitorsPopUpCommandHandler", "PeopleInvolvedViewModel");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Selects every victim service user in one step, in the same way as the instigator
        /// visitors handler.
        /// </summary>
        private async void SelectAllVictimServiceUsersCommandHandler()
        {
            try
            {
                LoggingManager.Enter("SelectAllVictimServiceUsersCommandHandler", "PeopleInvolvedViewModel");
                // Guards against a null or empty VictimServiceUsers collection before iterating
                // it.
                if (VictimServiceUsers != null && VictimServiceUsers.Count > 0)
                {
                    VictimServiceUsers.ForEach(x => x.IsSelected = true);
                }
                LoggingManager.Exit("SelectAllVictimServiceUsersCommandHandler", "PeopleInvolvedViewModel");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Clears the selection on every victim service user. A null or empty list is a no-op.
        /// </summary>
        private async void ClearAllVictimServiceUsersCommandHandler()
        {
            try
            {
                LoggingManager.Enter("ClearAllVictimServiceUsersCommandHandler", "PeopleInvolvedViewModel");
                if (VictimServiceUsers != null && VictimServiceUsers.Count > 0)
                {
                    VictimServiceUsers.ForEach(x => x.IsSelected = false);
                }
                LoggingManager.Exit("ClearAllVictimServiceUsersCommandHandler", "PeopleInvolvedViewModel");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Closes the victim service users pop-up and leaves the current selections in place.
        /// </summary>
        private async void CloseVictimServiceUsersPopUpCommandHandler()
        {
            try
            {
                LoggingManager.Enter("CloseVictimServiceUsersPopUpCommandHandler", "PeopleInvolvedViewModel");
                VictimServiceUsersListVisibility = false;
                LoggingManager.Exit("CloseVictimServiceUsersPopUpCommandHandler", "PeopleInvolvedViewModel");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Selects every entry in VictimFamilyfriends. The property name uses a lower-case "f",
        /// unlike the handler name.
        /// </summary>
        private async void SelectAllVictimFamilyFriendsCommandHandler()
        {
            try
            {
                LoggingManager.Enter("SelectAllVictimFamilyFriendsCommandHandler", "PeopleInvolvedViewModel");
                // The null check matters because ForEach would throw on a missing collection, and
                // that exception would only be logged.
                if (VictimFamilyfriends != null && VictimFamilyfriends.Count > 0)
                {
                    VictimFamilyfriends.ForEach(x => x.IsSelected = true);
                }
                LoggingManager.Exit("SelectAllVictimFamilyFriendsCommandHandler", "PeopleInvolvedViewModel");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Deselects every entry in VictimFamilyfriends, which reverses the select-all handler
        /// above.
        /// </summary>
        private async void ClearAllVictimFamilyFriendsCommandHandler()
        {
            try
            {
                LoggingManager.Enter("ClearAllVictimFamilyFriendsCommandHandler", "PeopleInvolvedViewModel");
                if (VictimFamilyfriends != null && VictimFamilyfriends.Count > 0)
                {
                    VictimFamilyfriends.ForEach(x => x.IsSelected = false);
                }
                LoggingManager.Exit("ClearAllVictimFamilyFriendsCommandHandler", "PeopleInvolvedViewModel");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Hides the victim family and friends pop-up by clearing
        /// VictimFamilyFriendsListVisibility. Selections are untouched.
        /// </summary>
        private async void CloseVictimFamilyFriendsPopUpCommandHandler()
        {
            try
            {
                LoggingManager.Enter("CloseVictimFamilyFriendsPopUpCommandHandler", "PeopleInvolvedViewModel");
                VictimFamilyFriendsListVisibility = false;
                LoggingManager.Exit("CloseVictimFamilyFriendsPopUpCommandHandler", "PeopleInvolvedViewModel");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Selects every victim other professional in the list.
        /// </summary>
        private async void SelectAllVictimOtherProfessionalsCommandHandler()
        {
            try
            {
                LoggingManager.Enter("SelectAllVictimOtherProfessionalsCommandHandler", "PeopleInvolvedViewModel");
                // Skips the loop when the collection is null or empty, so nothing is logged as an
                // error in that case.
                if (VictimOtherProfessionals != null && VictimOtherProfessionals.Count > 0)
                {
                    VictimOtherProfessionals.ForEach(x => x.IsSelected = true);
                }
                LoggingManager.Exit("SelectAllVictimOtherProfessionalsCommandHandler", "PeopleInvolvedViewModel");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Sets IsSelected to false on every victim other professional. Items already cleared stay
        /// cleared.
        /// </summary>
        private async void ClearAllVictimOtherProfessionalsCommandHandler()
        {
            try
            {
                LoggingManager.Enter("ClearAllVictimOtherProfessionalsCommandHandler", "PeopleInvolvedViewModel");
                if (VictimOtherProfessionals != null && VictimOtherProfessionals.Count > 0)
                {
                    VictimOtherProfessionals.ForEach(x => x.IsSelected = false);
                }
                LoggingManager.Exit("ClearAllVictimOtherProfessionalsCommandHandler", "PeopleInvolvedViewModel");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Closes the victim other professionals pop-up by resetting its visibility flag only.
        /// </summary>
        private async void CloseVictimOtherProfessionalsPopUpCommandHandler()
        {
            try
            {
                LoggingManager.Enter("CloseVictimOtherProfessionalsPopUpCommandHandler", "PeopleInvolvedViewModel");
                VictimOtherProfessionalsListVisibility = false;
                LoggingManager.Exit("CloseVictimOtherProfessionalsPopUpCommandHandler", "PeopleInvolvedViewModel");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Selects every victim visitor. Items already selected stay selected, so the result does
        /// not depend on the previous state.
        /// </summary>
        private async void SelectAllVictimVisitorsCommandHandler()
        {
            try
            {
                LoggingManager.Enter("SelectAllVictimVisitorsCommandHandler", "PeopleInvolvedViewModel");
                // A null or empty VictimVisitors collection makes this handler do nothing except
                // write its Enter and Exit log lines.
                if (VictimVisitors != null && VictimVisitors.Count > 0)
                {
                    VictimVisitors.ForEach(x => x.IsSelected = true);
                }
                LoggingManager.Exit("SelectAllVictimVisitorsCommandHandler", "PeopleInvolvedViewModel");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Clears the selection on every victim visitor.
        /// </summary>
        private async void ClearAllVictimVisitorsCommandHandler()
        {
            try
            {
                LoggingManager.Enter("ClearAllVictimVisitorsCommandHandler", "PeopleInvolvedViewModel");
                if (VictimVisitors != null && VictimVisitors.Count > 0)
                {
                    VictimVisitors.ForEach(x => x.IsSelected = false);
                }
                LoggingManager.Exit("ClearAllVictimVisitorsCommandHandler", "PeopleInvolvedViewModel");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Hides the victim visitors pop-up and keeps the visitors' IsSelected values for later
        /// use.
        /// </summary>
        private async void CloseVictimVisitorsPopUpCommandHandler()
        {
            try
            {
                LoggingManager.Enter("CloseVictimVisitorsPopUpCommandHandler", "PeopleInvolvedViewModel");
                VictimVisitorsListVisibility = false;
                LoggingManager.Exit("CloseVictimVisitorsPopUpCommandHandler", "PeopleInvolvedViewModel");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Selects every victim employee in one step.
        /// </summary>
        private async void SelectAllVictimEmployeesCommandHandler()
        {
            try
            {
                LoggingManager.Enter("SelectAllVictimEmployeesCommandHandler", "PeopleInvolvedViewModel");
                // Guards the loop against a null or empty VictimEmployees collection.
                if (VictimEmployees != null && VictimEmployees.Count > 0)
                {
                    VictimEmployees.ForEach(x => x.IsSelected = true);
                }
                LoggingManager.Exit("SelectAllVictimEmployeesCommandHandler", "PeopleInvolvedViewModel");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Deselects every victim employee. For example, with three employees of whom two are
        /// selected, all three end with IsSelected false.
        /// </summary>
        private async void ClearAllVictimEmployeesCommandHandler()
        {
            try
            {
                LoggingManager.Enter("ClearAllVictimEmployeesCommandHandler", "PeopleInvolvedViewModel");
                if (VictimEmployees != null && VictimEmployees.Count > 0)
                {
                    VictimEmployees.ForEach(x => x.IsSelected = false);
                }
                LoggingManager.Exit("ClearAllVictimEmployeesCommandHandler", "PeopleInvolvedViewModel");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Closes the victim employees pop-up by setting VictimEmployeesListVisibility to false,
        /// without changing the list.
        /// </summary>
        private async void CloseVictimEmployeesPopUpCommandHandler()
        {
            try
            {
                LoggingManager.Enter("CloseVictimEmployeesPopUpCommandHandler", "PeopleInvolvedViewModel");
                // Resetting only the visibility flag means a later reopen shows the same employees
                // with the same selections.
                VictimEmployeesListVisibility = false;
                LoggingManager.Exit("CloseVictimEmployeesPopUpCommandHandler", "PeopleInvolvedViewModel");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Selects every witness service user, following the same pattern as the victim handlers.
        /// </summary>
        private async void SelectAllWitnessServiceUsersCommandHandler()
        {
            try
            {
                LoggingManager.Enter("SelectAllWitnessServiceUsersCommandHandler", "PeopleInvolvedViewModel");
                // Skips the loop when WitnessServiceUsers is null or has no items.
                if (WitnessServiceUsers != null && WitnessServiceUsers.Count > 0)
                {
                    WitnessServiceUsers.ForEach(x => x.IsSelected = true);
                }
                LoggingManager.Exit("SelectAllWitnessServiceUsersCommandHandler", "PeopleInvolvedViewModel");
            }
            catch (Exception ex)
            {
                // Any failure while selecting witness service users is logged here and not passed
                // on to the caller.
                LoggingManager.Error(ex);
            }
        }
    }
}
