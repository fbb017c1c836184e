/*
 * Handles the "done" actions of the people-involved pickers on an incident form, plus the move on
 * to the description page. Each done handler takes the ticked entries from one collection and
 * shows their first names, comma-joined, in a label property. When nothing is ticked, the label
 * shows "Select" instead. The handler then hides the picker and starts a background
 * SavePeopleInvolvedInDetailsToForm call with a people-type code and a role code: 1 in every
 * instigator handler, 2 in every victim handler. Those saves land on the
 * ValvodexIncidentAccidentModel that GoToDescriptionCommandHandler later hands to the next page.
 * Every method logs Enter and Exit around its work, and logs any exception instead of rethrowing
 * it.
 */
using Evsavik.Helpers;
using Evsavik.Models.IncidentBoard;
using Evsavik.Views.IncidentBoard;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Evsavik.ViewModel.IncidentBoard
{
    public partial class PeopleInvolvedViewModel : ValvodexIncidentFormViewModelBase
    {
        /// <summary>
        /// Builds the fixed choices for the people-type picker with codes 3, 4 and 5. These are the
        /// same numbers the other-professionals, family/friends and visitor handlers pass as the
        /// first save argument. Codes 1 and 2, used for service users and employees, are not
        /// offered in this list.
        /// </summary>
        private void LoadPeopleTypesList()
        {
            try
            {
                LoggingManager.Enter(nameof(LoadPeopleTypesList), nameof(PeopleInvolvedViewModel));
                // The new list is assigned only after it is fully built, so a failure while
                // building it leaves TypeOfPeopleList as it was.
                TypeOfPeopleList = new List<PeopleInvolvedTypeModel>()
                {
                    new PeopleInvolvedTypeModel() { PeopleType = 3, PeopleTypeName = "Other Professional(s)" },
                    new PeopleInvolvedTypeModel() { PeopleType = 4, PeopleTypeName = "Family/Friends" },
                    new PeopleInvolvedTypeModel() { PeopleType = 5, PeopleTypeName = "Visitors" }
                };
                LoggingManager.Exit(nameof(LoadPeopleTypesList), nameof(PeopleInvolvedViewModel));
            }
            catch (Exception e)
            {
                // Errors are logged and swallowed, so callers carry on whether or not the list was
                // replaced.
                LoggingManager.Error(e);
            }
        }

        /// <summary>
        /// Passes the current incident model on to the description page, so details gathered here
        /// are carried forward.
        /// </summary>
        private async void GoToDescriptionCommandHandler()
        {
            try
            {
                // BusyCounter is set to 1 for the span of the awaited navigation and set back to 0
                // once navigation returns.
                BusyCounter = 1;
                LoggingManager.Enter(nameof(GoToDescriptionCommandHandler), nameof(PeopleInvolvedViewModel));
                // The same ValvodexIncidentAccidentModel instance is handed to the description
                // page, so the people saved on it by the background saves travel forward with it.
                // A save still running when this runs may not have finished yet.
                await Helper.NavigateToAsync(new DescriptionView(ValvodexIncidentAccidentModel), _navigation);
                LoggingManager.Exit(nameof(GoToDescriptionCommandHandler), nameof(PeopleInvolvedViewModel));
                BusyCounter = 0;
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
            }
        }

        /// <summary>
        /// Instigator service users use codes (1, 1). This is the only handler here that reads its
        /// collection without a null or empty guard, and the only one that also saves when nothing
        /// is ticked.
        /// </summary>
        private async void InstigatorServiceUsersDoneCommandHandler()
        {
            try
            {
                LoggingManager.Enter(nameof(InstigatorServiceUsersDoneCommandHandler), nameof(PeopleInvolvedViewModel));

                // ToList takes a separate list of the ticked items, so the save below works on the
                // selection as it was at this moment, even if ticks on the source change later.
                List<PeopleInvolvedInModel> selectedDetails = InstigatorServiceUsers.Where(x => x.IsSelected).ToList();
                if (selectedDetails.Count > 0)
                {
                    // Builds the label text. For example, ticked names "Ann" and "Bo" give
                    // "Ann,Bo".
                    string lstString = string.Empty;

                    foreach (var item in selectedDetails)
                    {
                        // A comma is added only when the text so far is not blank, so a leading
                        // empty or null first name adds no separator.
                        if (string.IsNullOrWhiteSpace(lstString)) { lstString += item.FirstName; } else { lstString += "," + item.FirstName; }
                    }
                    // The label is updated before the save starts, so the shown names change at
                    // once whether or not the save completes.
                    InstigatorServiceUsersList = lstString;
                    // The task is started and not awaited. The handler finishes straight away, and
                    // an exception thrown inside the save is not caught by this try block. Two
                    // quick taps can start two saves that run side by side.
                    Task.Run(() => {
                        SavePeopleInvolvedInDetailsToForm(1, 1, selectedDetails);
                    });
                }
                else
                {
                    // "Select" is the placeholder shown when nothing is ticked. In this branch the
                    // empty selection is saved, so earlier people of this type and role are cleared.
                    InstigatorServiceUsersList = "Select";
                    Task.Run(() => {
                        SavePeopleInvolvedInDetailsToForm(1, 1, selectedDetails);
                    });
                }
                // Runs in both branches, so the picker closes whether or not anything was ticked.
                ServiceUsersListVisibility = false;
                LoggingManager.Exit(nameof(InstigatorServiceUsersDoneCommandHandler), nameof(PeopleInvolvedViewModel));
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
            }
        }

        /// <summary>
        /// Instigator employees use codes (2, 1). This is the first of the guarded handlers that
        /// share one pattern.
        /// </summary>
        private async void InstigatorEmployeesDoneCommandHandler()
        {
            try
            {
                LoggingManager.Enter(nameof(InstigatorEmployeesDoneCommandHandler), nameof(PeopleInvolvedViewModel));

                // When the collection is null or empty, the label is left as it was and no save is
                // made. Only the picker is hidden.
                if (InstigatorEmployees != null && InstigatorEmployees.Count > 0)
                {
                    List<PeopleInvolvedInModel> selectedDetails = InstigatorEmployees.Where(x => x.IsSelected).ToList();
                    if (selectedDetails.Count > 0)
                    {
                        string lstString = string.Empty;

                        foreach (var item in selectedDetails)
                        {
                            if (string.IsNullOrWhiteSpace(lstString)) { lstString += item.FirstName; } else { lstString += "," + item.FirstName; }
                        }
                        InstigatorEmployeesList = lstString;
                        Task.Run(() => {
                            // Same shape as the service-user save: the captured list is passed to
                            // a background task that is not awaited.
                            SavePeopleInvolvedInDetailsToForm(2, 1, selectedDetails);
                        });
                    }
                    else
                    {
                        // With nothing ticked, only the label is reset. No save call is made, so
                        // this handler does not change what was last saved for employees as
                        // instigators.
                        InstigatorEmployeesList = "Select";
                    }
                }

                // Hides the employee picker in every path that does not throw.
                InstigatorEmployeesListVisibility = false;

                LoggingManager.Exit(nameof(InstigatorEmployeesDoneCommandHandler), nameof(PeopleInvolvedViewModel));
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
            }
        }

        /// <summary>
        /// Instigator other professionals use codes (3, 1). The 3 matches "Other Professional(s)"
        /// in TypeOfPeopleList.
        /// </summary>
        private async void InstigatorOtherProfessionalsDoneCommandHandler()
        {
            try
            {
                LoggingManager.Enter(nameof(InstigatorOtherProfessionalsDoneCommandHandler), nameof(PeopleInvolvedViewModel));

                if (InstigatorOtherProfessionals != null && InstigatorOtherProfessionals.Count > 0)
                {
                    List<PeopleInvolvedInModel> selectedDetails = InstigatorOtherProfessionals.Where(x => x.IsSelected).ToList();
                    if (selectedDetails.Count > 0)
                    {
                        string lstString = string.Empty;

                        foreach (var item in selectedDetails)
                        {
                            if (string.IsNullOrWhiteSpace(lstString)) { lstString += item.FirstName; } else { lstString += "," + item.FirstName; }
                        }
                        InstigatorOtherProfessionalsList = lstString;
                        Task.Run(() => {
                            // Saves with people type 3 and role 1.
                            SavePeopleInvolvedInDetailsToForm(3, 1, selectedDetails);
                        });
                    }
                    else
                    {
                        // An empty selection only resets the label; nothing is saved.
                        InstigatorOtherProfessionalsList = "Select";
                    }
                }

                // The visibility property is spelled InstiagtorOtherProfessionalsVisibility,
                // unlike the List property names.
                InstiagtorOtherProfessionalsVisibility = false;
                LoggingManager.Exit(nameof(InstigatorOtherProfessionalsDoneCommandHandler), nameof(PeopleInvolvedViewModel));
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
            }
        }

        /// <summary>
        /// Instigator family/friends use codes (4, 1). The 4 matches "Family/Friends" in
        /// TypeOfPeopleList.
        /// </summary>
        private async void InstigatorFamilyFriendsDoneCommandHandler()
        {
            try
            {
                LoggingManager.Enter(nameof(InstigatorFamilyFriendsDoneCommandHandler), nameof(PeopleInvolvedViewModel));

                if (InstigatorFamilyfriends != null && InstigatorFamilyfriends.Count > 0)
                {
                    List<PeopleInvolvedInModel> selectedDetails = InstigatorFamilyfriends.Where(x => x.IsSelected).ToList();
                    if (selectedDetails.Count > 0)
                    {
                        string lstString = string.Empty;

                        foreach (var item in selectedDetails)
                        {
                            if (string.IsNullOrWhiteSpace(lstString)) { lstString += item.FirstName; } else { lstString += "," + item.FirstName; }
                        }
                        InstigatorFamilyfriendsList = lstString;
                        Task.Run(() => {
                            // Saves with people type 4 and role 1.
                            SavePeopleInvolvedInDetailsToForm(4, 1, selectedDetails);
                        });
                    }
                    else
                    {
                        // An empty selection only resets the label; nothing is saved.
                        InstigatorFamilyfriendsList = "Select";
                    }
                }

                InstigatorFamilyFriendsListVisibility = false;
                LoggingManager.Exit(nameof(InstigatorFamilyFriendsDoneCommandHandler), nameof(PeopleInvolvedViewModel));
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
            }
        }

        /// <summary>
        /// Instigator visitors use codes (5, 1). The 5 matches "Visitors" in TypeOfPeopleList.
        /// </summary>
        private async void InstigatorVisitorsDoneCommandHandler()
        {
            try
            {
                LoggingManager.Enter(nameof(InstigatorVisitorsDoneCommandHandler), nameof(PeopleInvolvedViewModel));

                if (InstigatorVisitors != null && InstigatorVisitors.Count > 0)
                {
                    List<PeopleInvolvedInModel> selectedDetails = InstigatorVisitors.Where(x => x.IsSelected).ToList();
                    if (selectedDetails.Count > 0)
                    {
                        string lstString = string.Empty;

                        foreach (var item in selectedDetails)
                        {
                            if (string.IsNullOrWhiteSpace(lstString)) { lstString += item.FirstName; } else { lstString += "," + item.FirstName; }
                        }
                        InstigatorVisitorsList = lstString;
                        Task.Run(() => {
                            // Saves with people type 5 and role 1.
                            SavePeopleInvolvedInDetailsToForm(5, 1, selectedDetails);
                        });
                    }
                    else
                    {
                        // An empty selection only resets the label; nothing is saved.
                        InstigatorVisitorsList = "Select";
                    }
                }

                InstigatorVisitorsListVisibility = false;
                LoggingManager.Exit(nameof(InstigatorVisitorsDoneCommandHandler), nameof(PeopleInvolvedViewModel));
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
            }
        }

        /// <summary>
        /// Victim service users use codes (1, 2): the same people type as the instigator service
        /// users, with role 2.
        /// </summary>
        private async void VictimServiceUsersDoneCommandHandler()
        {
            try
            {
                LoggingManager.Enter(nameof(VictimServiceUsersDoneCommandHandler), nameof(PeopleInvolvedViewModel));
                // Unlike the instigator service-user handler, this one checks for a null or empty
                // collection. In that case nothing is saved and the label is left untouched.
                if (VictimServiceUsers != null && VictimServiceUsers.Count > 0)
                {
                    List<PeopleInvolvedInModel> selectedDetails = VictimServiceUsers.Where(x => x.IsSelected).ToList();
                    if (selectedDetails.Count > 0)
                    {
                        string lstString = string.Empty;

                        foreach (var item in selectedDetails)
                        {
                            if (string.IsNullOrWhiteSpace(lstString)) { lstString += item.FirstName; } else { lstString += "," + item.FirstName; }
                        }
                        VictimServiceUsersList = lstString;
                        Task.Run(() => {
                            // Saves with people type 1 and role 2.
                            SavePeopleInvolvedInDetailsToForm(1, 2, selectedDetails);
                        });
                    }
                    else
                    {
                        // An empty selection only resets the label; nothing is saved.
                        VictimServiceUsersList = "Select";
                    }
                }

                VictimServiceUsersListVisibility = false;
                LoggingManager.Exit(nameof(VictimServiceUsersDoneCommandHandler), nameof(PeopleInvolvedViewModel));
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
            }
        }

        /// <summary>
        /// Victim family/friends use codes (4, 2).
        /// </summary>
        private async void VictimFamilyFriendsDoneCommandHandler()
        {
            try
            {
                LoggingManager.Enter(nameof(VictimFamilyFriendsDoneCommandHandler), nameof(PeopleInvolvedViewModel));

                if (VictimFamilyfriends != null && VictimFamilyfriends.Count > 0)
                {
                    List<PeopleInvolvedInModel> selectedDetails = VictimFamilyfriends.Where(x => x.IsSelected).ToList();
                    if (selectedDetails.Count > 0)
                    {
                        string lstString = string.Empty;

                        foreach (var item in selectedDetails)
                        {
                            if (string.IsNullOrWhiteSpace(lstString)) { lstString += item.FirstName; } else { lstString += "," + item.FirstName; }
                        }
                        VictimFamilyfriendsList = lstString;
                        Task.Run(() => {
                            // Saves with people type 4 and role 2.
                            SavePeopleInvolvedInDetailsToForm(4, 2, selectedDetails);
                        });
                    }
                    else
                    {
                        // An empty selection only resets the label; nothing is saved.
                        VictimFamilyfriendsList = "Select";
                    }
                }

                VictimFamilyFriendsListVisibility = false;
                LoggingManager.Exit(nameof(VictimFamilyFriendsDoneCommandHandler), nameof(PeopleInvolvedViewModel));
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
            }
        }

        /// <summary>
        /// Victim other professionals use codes (3, 2).
        /// </summary>
        private async void VictimOtherProfessionalsDoneCommandHandler()
        {
            try
            {
                LoggingManager.Enter(nameof(VictimOtherProfessionalsDoneCommandHandler), nameof(PeopleInvolvedViewModel));

                if (VictimOtherProfessionals != null && VictimOtherProfessionals.Count > 0)
                {
                    List<PeopleInvolvedInModel> selectedDetails = VictimOtherProfessionals.Where(x => x.IsSelected).ToList();
                    if (selectedDetails.Count > 0)
                    {
                        string lstString = string.Empty;

                        foreach (var item in selectedDetails)
                        {
                            if (string.IsNullOrWhiteSpace(lstString)) { lstString += item.FirstName; } else { lstString += "," + item.FirstName; }
                        }
                        VictimOtherProfessionalsList = lstString;
                        Task.Run(() => {
                            // Saves with people type 3 and role 2.
                            SavePeopleInvolvedInDetailsToForm(3, 2, selectedDetails);
                        });
                    }
                    else
                    {
                        // An empty selection only resets the label; nothing is saved.
                        VictimOtherProfessionalsList = "Select";
                    }
                }

                // Hides the victim other-professionals picker once the selection has been handled.
                VictimOtherProfessionalsListVisibility = false;
                LoggingManager.Exit(nameof(VictimOtherProfessionalsDoneCommandHandler), nameof(PeopleInvolvedViewModel));
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
            }
        }
    }
}
