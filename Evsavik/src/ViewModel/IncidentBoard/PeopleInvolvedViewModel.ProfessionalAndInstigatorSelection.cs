/*
 * Handles the commands of the people-involved screen's popups for one incident form. One pair of
 * handlers either sends a named person of a chosen type to the server for this incident or
 * abandons the entry, reading the typed values from properties that the popup fills. The remaining
 * handlers come in sets of select all, clear all and close, one set per instigator list (service
 * users, employees, other professionals, family and friends). They set the IsSelected flag on the
 * list's items or hide that list's popup through its visibility property. Each handler wraps its
 * work in LoggingManager enter and exit calls and logs any exception instead of rethrowing it.
 */
using Evsavik.Dtos;
using Evsavik.Dtos.IncidentManagement;
using Evsavik.Helpers;
using Evsavik.Models.IncidentBoard;
using Evsavik.Services;
using Plugin.Media;
using Plugin.Media.Abstractions;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Evsavik.ViewModel.IncidentBoard
{
    public partial class PeopleInvolvedViewModel : ValvodexIncidentFormViewModelBase
    {
        /// <summary>
        /// Checks the popup's inputs, builds a record tied to the current form and home, and sends
        /// it to the server. When a check fails, the handler returns before the popup is closed, so
        /// the user can correct the entry in place.
        /// </summary>
        private async void SaveOtherProfessionalCommandHandler(object obj)
        {
            try
            {
                LoggingManager.Enter(nameof(SaveOtherProfessionalCommandHandler), nameof(PeopleInvolvedViewModel));
                // The type is checked before the name, so with both missing the user sees only the
                // type message and must fix them one at a time.
                if (SleectedPeopleType == null)
                {
                    await Helpers.Helper.InformUser("Select type of people");
                    return;
                }
                // IsNullOrWhiteSpace rejects null, empty and blank names alike, so a name made
                // only of spaces counts as missing.
                if (string.IsNullOrWhiteSpace(PeopleName))
                {
                    await Helpers.Helper.InformUser("People name cannot be empty");
                    return;
                }
                // The busy state is set only after validation passes, so a rejected entry never
                // shows it. The failure and exception paths below set it back to 0, while a
                // successful save leaves it as set here.
                BusyCounter = 1;
                // Convert.ToInt32 throws when the form id is outside the int range or cannot be
                // converted. That exception lands in the catch below before any server call is
                // made.
                ValvodexOtherPeopleInvolvedInIncidentDto otherPeopleInvolved =
                    new ValvodexOtherPeopleInvolvedInIncidentDto()
                    {
                        CreatedById = ApplicationContext.CurrentLoggedInUsedId,
                        HomeId = ValvodexIncidentAccidentModel.HomeId,
                        PeopleName = PeopleName,
                        ValvodexIncidentFormId = Convert.ToInt32(ValvodexIncidentAccidentModel.Id),
                        TypeOfPeople = SleectedPeopleType.PeopleType
                    };
                // The save reports its outcome as a boolean, so a false result gets the same retry
                // message the catch block gives for an exception.
                bool res = await IncidentBoardService.Instance.SaveOtherPeopleInvolvedInServer(otherPeopleInvolved);
                if (res)
                {
                    // The reload is started on a thread-pool thread and its task is discarded. The
                    // handler does not wait for it, and an exception inside it never reaches this
                    // catch block.
                    _ = Task.Run(InitializeData);
                }
                else
                {
                    // The busy state is cleared before the message is awaited, so it is already
                    // off while the user reads the failure notice.
                    BusyCounter = 0;
                    await Helpers.Helper.InformUser("Something went wrong.Please try again later");
                }
                // This line runs after both branches, so the popup closes after a failed save as
                // well as a successful one. An exception skips this line and leaves the visibility
                // as it was.
                AddOtherProfessionalsPopUpVisibility = false;
                LoggingManager.Exit(nameof(SaveOtherProfessionalCommandHandler), nameof(PeopleInvolvedViewModel));
            }
            catch (Exception ex)
            {
                // Exceptions are logged, the busy state is cleared and the user is told to retry.
                LoggingManager.Error(ex);
                BusyCounter = 0;
                await Helpers.Helper.InformUser("Something went wrong.Please try again later");
            }
        }
        /// <summary>
        /// Resets both popup inputs before hiding the popup, so the next opening starts with no
        /// type chosen and an empty name.
        /// </summary>
        private async void CancelOtherProfessionalCommandHandler(object obj)
        {
            try
            {
                LoggingManager.Enter(nameof(CancelOtherProfessionalCommandHandler), nameof(PeopleInvolvedViewModel));
                SleectedPeopleType = null;
                PeopleName = string.Empty;
                AddOtherProfessionalsPopUpVisibility = false;
                LoggingManager.Exit(nameof(CancelOtherProfessionalCommandHandler), nameof(PeopleInvolvedViewModel));
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Sets IsSelected to true on each item of InstigatorServiceUsers. The handler below sets
        /// the same flags back to false, and neither handler changes the popup's visibility.
        /// </summary>
        private async void SelectAllInstigatorServiceUsersCommandHandler(object obj)
        {
            try
            {
                LoggingManager.Enter(nameof(SelectAllInstigatorServiceUsersCommandHandler), nameof(PeopleInvolvedViewModel));
                InstigatorServiceUsers.ForEach(x =>
                {
                    x.IsSelected = true;
                });
                LoggingManager.Exit(nameof(SelectAllInstigatorServiceUsersCommandHandler), nameof(PeopleInvolvedViewModel));
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Undoes a select-all by clearing IsSelected on each service user while leaving the list
        /// open for a new choice.
        /// </summary>
        private async void CancelSelectionInstigatorServiceUsersCommandHandler(object obj)
        {
            try
            {
                LoggingManager.Enter(nameof(CancelSelectionInstigatorServiceUsersCommandHandler), nameof(PeopleInvolvedViewModel));
                InstigatorServiceUsers.ForEach(x =>
                {
                    x.IsSelected = false;
                });
                LoggingManager.Exit(nameof(CancelSelectionInstigatorServiceUsersCommandHandler), nameof(PeopleInvolvedViewModel));
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Only hides the service-user popup. The items' IsSelected flags are left untouched, so
        /// choices made there remain after closing.
        /// </summary>
        private async void CloseInstigatorServiceUsersPopUpCommandHandler(object obj)
        {
            try
            {
                LoggingManager.Enter(nameof(CloseInstigatorServiceUsersPopUpCommandHandler), nameof(PeopleInvolvedViewModel));
                ServiceUsersListVisibility = false;
                LoggingManager.Exit(nameof(CloseInstigatorServiceUsersPopUpCommandHandler), nameof(PeopleInvolvedViewModel));
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// The guard skips the loop when the list is null or has no items, so the command then does
        /// nothing instead of raising an exception.
        /// </summary>
        private async void SelectAllInstigatorEmployeesCommandHandler(object obj)
        {
            try
            {
                LoggingManager.Enter(nameof(SelectAllInstigatorEmployeesCommandHandler), nameof(PeopleInvolvedViewModel));
                if (InstigatorEmployees != null && InstigatorEmployees.Count > 0)
                {
                    InstigatorEmployees.ForEach(x =>
                    {
                        x.IsSelected = true;
                    });
                }
                LoggingManager.Exit(nameof(SelectAllInstigatorEmployeesCommandHandler), nameof(PeopleInvolvedViewModel));
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Uses the same null-or-empty guard as select-all and sets every employee's IsSelected to
        /// false. The employee popup stays visible.
        /// </summary>
        private async void ClearAllInstigatorEmployeesCommandHandler(object obj)
        {
            try
            {
                LoggingManager.Enter(nameof(ClearAllInstigatorEmployeesCommandHandler), nameof(PeopleInvolvedViewModel));
                if (InstigatorEmployees != null && InstigatorEmployees.Count > 0)
                {
                    InstigatorEmployees.ForEach(x =>
                    {
                        x.IsSelected = false;
                    });
                }
                LoggingManager.Exit(nameof(ClearAllInstigatorEmployeesCommandHandler), nameof(PeopleInvolvedViewModel));
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Hides the employee popup without touching any selection flags, so reopening it shows the
        /// choices already made.
        /// </summary>
        private async void CloseInstigatorEmployeesPopUpCommandHandler(object obj)
        {
            try
            {
                LoggingManager.Enter(nameof(CloseInstigatorEmployeesPopUpCommandHandler), nameof(PeopleInvolvedViewModel));
                InstigatorEmployeesListVisibility = false;
                LoggingManager.Exit(nameof(CloseInstigatorEmployeesPopUpCommandHandler), nameof(PeopleInvolvedViewModel));
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Follows the guarded employee pattern for the other-professionals list. A null or empty
        /// list leaves the command with nothing to do.
        /// </summary>
        private async void SelectAllInstigatorOtherProfessionalsCommandHandler(object obj)
        {
            try
            {
                LoggingManager.Enter(nameof(SelectAllInstigatorOtherProfessionalsCommandHandler), nameof(PeopleInvolvedViewModel));
                if (InstigatorOtherProfessionals != null && InstigatorOtherProfessionals.Count > 0)
                {
                    InstigatorOtherProfessionals.ForEach(x =>
                    {
                        x.IsSelected = true;
                    });
                }
                LoggingManager.Exit(nameof(SelectAllInstigatorOtherProfessionalsCommandHandler), nameof(PeopleInvolvedViewModel));
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Clears IsSelected on each other professional, skipping the loop when the list is null or
        /// empty.
        /// </summary>
        private async void ClearAllInstigatorOtherProfessionalsCommandHandler(object obj)
        {
            try
            {
                LoggingManager.Enter(nameof(ClearAllInstigatorOtherProfessionalsCommandHandler), nameof(PeopleInvolvedViewModel));
                if (InstigatorOtherProfessionals != null && InstigatorOtherProfessionals.Count > 0)
                {
                    InstigatorOtherProfessionals.ForEach(x =>
                    {
                        x.IsSelected = false;
                    });
                }
                LoggingManager.Exit(nameof(ClearAllInstigatorOtherProfessionalsCommandHandler), nameof(PeopleInvolvedViewModel));
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Closing this popup changes only InstiagtorOtherProfessionalsVisibility, so the
        /// professionals' selections are kept for later use.
        /// </summary>
        private async void CloseInstigatorOtherProfessionalsPopUpCommandHandler(object obj)
        {
            try
            {
                LoggingManager.Enter(nameof(CloseInstigatorOtherProfessionalsPopUpCommandHandler), nameof(PeopleInvolvedViewModel));
                InstiagtorOtherProfessionalsVisibility = false;
                LoggingManager.Exit(nameof(CloseInstigatorOtherProfessionalsPopUpCommandHandler), nameof(PeopleInvolvedViewModel));
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Applies the same guarded select-all to the family and friends list, marking every entry
        /// as chosen.
        /// </summary>
        private async void SelectAllInstigatorFamilyFriendsCommandHandler(object obj)
        {
            try
            {
                LoggingManager.Enter(nameof(SelectAllInstigatorFamilyFriendsCommandHandler), nameof(PeopleInvolvedViewModel));
                if (InstigatorFamilyfriends != null && InstigatorFamilyfriends.Count > 0)
                {
                    InstigatorFamilyfriends.ForEach(x =>
                    {
                        x.IsSelected = true;
                    });
                }
                LoggingManager.Exit(nameof(SelectAllInstigatorFamilyFriendsCommandHandler), nameof(PeopleInvolvedViewModel));
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Clears every family or friend selection when the list has items and otherwise does
        /// nothing.
        /// </summary>
        private async void ClearAllInstigatorFamilyFriendsCommandHandler(object obj)
        {
            try
            {
                LoggingManager.Enter(nameof(ClearAllInstigatorFamilyFriendsCommandHandler), nameof(PeopleInvolvedViewModel));
                if (InstigatorFamilyfriends != null && InstigatorFamilyfriends.Count > 0)
                {
                    InstigatorFamilyfriends.ForEach(x =>
                    {
                        x.IsSelected = false;
                    });
                }
                LoggingManager.Exit(nameof(ClearAllInstigatorFamilyFriendsCommandHandler), nameof(PeopleInvolvedViewModel));
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Hides the family and friends popup and leaves the selection flags as they are.
        /// </summary>
        private async void CloseInstigatorFamilyFriendsPopUpCommandHandler(object obj)
        {
            try
            {
                LoggingManager.Enter(nameof(CloseInstigatorFamilyFriendsPopUpCommandHandler), nameof(PeopleInvolvedViewModel));
                InstigatorFamilyFriendsListVisibility = false;
                LoggingManager.Exit(nameof(CloseInstigatorFamilyFriendsPopUpCommandHandler), nameof(PeopleInvolvedViewModel));
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
    }
}
