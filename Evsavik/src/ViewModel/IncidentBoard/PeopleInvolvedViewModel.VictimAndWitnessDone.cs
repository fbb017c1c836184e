/*
 * Completes the multi-select popups for the victim and witness groups of an incident form. Each
 * Done handler reads the checked people from its collection, shows their first names comma-joined
 * in a display property, closes the popup and passes a copy of the selection to
 * SavePeopleInvolvedInDetailsToForm on a thread-pool task. The save method packs the people's ids
 * into a ValvodexPeopleInvolvedInAccidentDto tagged with the form id and two integer codes. It
 * sends that DTO to the server through IncidentBoardService and then stores the same selection
 * locally through IncidentManagementLocalService. The handlers never wait for the save, so the
 * screen updates first and save failures reach only the log.
 */
using Evsavik.Helpers;
using Evsavik.Models.IncidentBoard;
using Evsavik.Services.Local;
using Evsavik.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Evsavik.Dtos.IncidentManagement;

namespace Evsavik.ViewModel.IncidentBoard
{
    public partial class PeopleInvolvedViewModel : ValvodexIncidentFormViewModelBase
    {
        /// <summary>
        /// Handler for the victim visitors popup. It contains no await, so despite being async void
        /// it runs to the end on the caller's thread; only the save it starts runs later.
        /// </summary>
        private async void VictimVisitorsDoneCommandHandler()
        {
            try
            {
                LoggingManager.Enter("VictimVisitorsDoneCommandHandler", "PeopleInvolvedViewModel");

                // When the collection is null or empty, the display string keeps its previous text
                // and nothing is saved, but the popup below is still closed.
                if (VictimVisitors != null && VictimVisitors.Count > 0)
                {
                    // ToList copies the checked items into a new list, so the background save
                    // works on this selection even if items are later added to or removed from the
                    // collection.
                    List<PeopleInvolvedInModel> selectedDetails = VictimVisitors.Where(x => x.IsSelected).ToList();
                    if (selectedDetails.Count > 0)
                    {
                        string selectedValues = string.Empty;

                        // Builds the display text: checked people Ann and Ben give "Ann,Ben", and
                        // a single person gives just the name with no comma.
                        foreach (PeopleInvolvedInModel item in selectedDetails)
                        {
                            if (string.IsNullOrWhiteSpace(selectedValues))
                            {
                                selectedValues = selectedValues + item.FirstName;
                            }
                            else
                            {
                                selectedValues = selectedValues + "," + item.FirstName;
                            }
                        }

                        VictimVisitorsList = selectedValues;

                        // The returned task is neither awaited nor stored, so the handler goes
                        // straight on to close the popup. Because the save method is async void,
                        // this task ends at the save's first await and never reports the save's
                        // outcome; the save logs its own errors.
                        Task.Run(() =>
                        {
                            // The first argument is the typeOfPeople code and the second the
                            // peopleInvolvedType code. Victim handlers pass 2 as the second code
                            // and witness handlers pass 3, while a first code recurs across roles:
                            // 5 for both visitors handlers and 2 for both employees handlers.
                            SavePeopleInvolvedInDetailsToForm(5, 2, selectedDetails);
                        });
                    }

                    else
                    {
                        // When items are present but none is checked, the placeholder text comes
                        // back and no save is started, so nothing stored for this group is changed
                        // here.
                        VictimVisitorsList = "Select";
                    }
                }

                // Runs whether or not anything was selected or saved; only an exception thrown
                // earlier leaves the popup open.
                VictimVisitorsListVisibility = false;

                LoggingManager.Exit("VictimVisitorsDoneCommandHandler", "PeopleInvolvedViewModel");
            }
            catch (Exception ex)
            {
                // An exception skips the Exit log entry and the popup close. It is logged and not
                // rethrown, which matters because an exception escaping an async void method is
                // raised on the synchronization context.
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Same flow as the victim visitors handler, for the VictimEmployees collection, saving
        /// with codes 2 and 2 and closing the victim employees popup.
        /// </summary>
        private async void VictimEmployeesDoneCommandHandler()
        {
            try
            {
                LoggingManager.Enter("VictimEmployeesDoneCommandHandler", "PeopleInvolvedViewModel");

                if (VictimEmployees != null && VictimEmployees.Count > 0)
                {
                    List<PeopleInvolvedInModel> selectedDetails = VictimEmployees.Where(x => x.IsSelected).ToList();
                    if (selectedDetails.Count > 0)
                    {
                        string selectedValues = string.Empty;

                        foreach (PeopleInvolvedInModel item in selectedDetails)
                        {
                            if (string.IsNullOrWhiteSpace(selectedValues))
                            {
                                selectedValues = selectedValues + item.FirstName;
                            }
                            else
                            {
                                selectedValues = selectedValues + "," + item.FirstName;
                            }
                        }

                        VictimEmployeesList = selectedValues;

                        Task.Run(() =>
                        {
                            SavePeopleInvolvedInDetailsToForm(2, 2, selectedDetails);
                        });
                    }

                    else
                    {
                        VictimEmployeesList = "Select";
                    }
                }

                VictimEmployeesListVisibility = false;

                LoggingManager.Exit("VictimEmployeesDoneCommandHandler", "PeopleInvolvedViewModel");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Same flow for witness service users, saving with codes 1 and 3; the popup is closed
        /// through WitnessServiceUsersListVisibiliy.
        /// </summary>
        private async void WitnessServiceUsersDoneCommandHandler()
        {
            try
            {
                LoggingManager.Enter("WitnessServiceUsersDoneCommandHandler", "PeopleInvolvedViewModel");

                if (WitnessServiceUsers != null && WitnessServiceUsers.Count > 0)
                {
                    List<PeopleInvolvedInModel> selectedDetails = WitnessServiceUsers.Where(x => x.IsSelected).ToList();
                    if (selectedDetails.Count > 0)
                    {
                        string selectedValues = string.Empty;

                        foreach (PeopleInvolvedInModel item in selectedDetails)
                        {
                            if (string.IsNullOrWhiteSpace(selectedValues))
                            {
                                selectedValues = selectedValues + item.FirstName;
                            }
                            else
                            {
                                selectedValues = selectedValues + "," + item.FirstName;
                            }
                        }

                        WitnessServiceUsersList = selectedValues;

                        Task.Run(() =>
                        {
                            SavePeopleInvolvedInDetailsToForm(1, 3, selectedDetails);
                        });
                    }

                    else
                    {
                        WitnessServiceUsersList = "Select";
                    }
                }

                WitnessServiceUsersListVisibiliy = false;

                LoggingManager.Exit("WitnessServiceUsersDoneCommandHandler", "PeopleInvolvedViewModel");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Same flow for the WitnessFamilyfriends collection, saving with codes 4 and 3 and writing
        /// the names to WitnessFamilyfriendsList.
        /// </summary>
        private async void WitnessFamilyFriendsDoneCommandHandler()
        {
            try
            {
                LoggingManager.Enter("WitnessFamilyFriendsDoneCommandHandler", "PeopleInvolvedViewModel");

                if (WitnessFamilyfriends != null && WitnessFamilyfriends.Count > 0)
                {
                    List<PeopleInvolvedInModel> selectedDetails = WitnessFamilyfriends.Where(x => x.IsSelected).ToList();
                    if (selectedDetails.Count > 0)
                    {
                        string selectedValues = string.Empty;

                        foreach (PeopleInvolvedInModel item in selectedDetails)
                        {
                            if (string.IsNullOrWhiteSpace(selectedValues))
                            {
                                selectedValues = selectedValues + item.FirstName;
                            }
                            else
                            {
                                selectedValues = selectedValues + "," + item.FirstName;
                            }
                        }

                        WitnessFamilyfriendsList = selectedValues;

                        Task.Run(() =>
                        {
                            SavePeopleInvolvedInDetailsToForm(4, 3, selectedDetails);
                        });
                    }

                    else
                    {
                        WitnessFamilyfriendsList = "Select";
                    }
                }

                WitnessFamilyFriendsListVisibility = false;

                LoggingManager.Exit("WitnessFamilyFriendsDoneCommandHandler", "PeopleInvolvedViewModel");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Same flow for witness other professionals, saving with codes 3 and 3. Its popup flag,
        /// WitnessOtherProfessionalListVisibility, is also the one the close handler below clears.
        /// </summary>
        private async void WitnessOtherProfessionalsDoneCommandHandler()
        {
            try
            {
                LoggingManager.Enter("WitnessOtherProfessionalsDoneCommandHandler", "PeopleInvolvedViewModel");

                if (WitnessOtherProfessionals != null && WitnessOtherProfessionals.Count > 0)
                {
                    List<PeopleInvolvedInModel> selectedDetails = WitnessOtherProfessionals.Where(x => x.IsSelected).ToList();
                    if (selectedDetails.Count > 0)
                    {
                        string selectedValues = string.Empty;

                        foreach (PeopleInvolvedInModel item in selectedDetails)
                        {
                            if (string.IsNullOrWhiteSpace(selectedValues))
                            {
                                selectedValues = selectedValues + item.FirstName;
                            }
                            else
                            {
                                selectedValues = selectedValues + "," + item.FirstName;
                            }
                        }

                        WitnessOtherProfessionalsList = selectedValues;

                        Task.Run(() =>
                        {
                            SavePeopleInvolvedInDetailsToForm(3, 3, selectedDetails);
                        });
                    }

                    else
                    {
                        WitnessOtherProfessionalsList = "Select";
                    }
                }

                WitnessOtherProfessionalListVisibility = false;

                LoggingManager.Exit("WitnessOtherProfessionalsDoneCommandHandler", "PeopleInvolvedViewModel");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Closes the other professionals popup without touching the selection. The IsSelected
        /// flags stay as they were checked and WitnessOtherProfessionalsList keeps its previous
        /// text, so nothing is saved unless Done is used.
        /// </summary>
        private async void CloseWitnessOtherProfessionalsPopUpCommandHandler()
        {
            WitnessOtherProfessionalListVisibility = false;
        }

        /// <summary>
        /// Same flow for witness visitors, saving with codes 5 and 3, the witness counterpart of
        /// the victim visitors handler's 5 and 2.
        /// </summary>
        private async void WitnessVisitorsDoneCommandHandler()
        {
            try
            {
                LoggingManager.Enter("WitnessVisitorsDoneCommandHandler", "PeopleInvolvedViewModel");

                if (WitnessVisitors != null && WitnessVisitors.Count > 0)
                {
                    List<PeopleInvolvedInModel> selectedDetails = WitnessVisitors.Where(x => x.IsSelected).ToList();
                    if (selectedDetails.Count > 0)
                    {
                        string selectedValues = string.Empty;

                        foreach (PeopleInvolvedInModel item in selectedDetails)
                        {
                            if (string.IsNullOrWhiteSpace(selectedValues))
                            {
                                selectedValues = selectedValues + item.FirstName;
                            }
                            else
                            {
                                selectedValues = selectedValues + "," + item.FirstName;
                            }
                        }

                        WitnessVisitorsList = selectedValues;

                        Task.Run(() =>
                        {
                            SavePeopleInvolvedInDetailsToForm(5, 3, selectedDetails);
                        });
                    }

                    else
                    {
                        WitnessVisitorsList = "Select";
                    }
                }

                WitnessVisitorsListVisibility = false;

                LoggingManager.Exit("WitnessVisitorsDoneCommandHandler", "PeopleInvolvedViewModel");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Same flow for witness employees, saving with codes 2 and 3, which shares its first code
        /// with the victim employees handler.
        /// </summary>
        private async void WitnessEmployeesDoneCommandHandler()
        {
            try
            {
                LoggingManager.Enter("WitnessEmployeesDoneCommandHandler", "PeopleInvolvedViewModel");

                if (WitnessEmployees != null && WitnessEmployees.Count > 0)
                {
                    List<PeopleInvolvedInModel> selectedDetails = WitnessEmployees.Where(x => x.IsSelected).ToList();
                    if (selectedDetails.Count > 0)
                    {
                        string selectedValues = string.Empty;

                        foreach (PeopleInvolvedInModel item in selectedDetails)
                        {
                            if (string.IsNullOrWhiteSpace(selectedValues))
                            {
                                selectedValues = selectedValues + item.FirstName;
                            }
                            else
                            {
                                selectedValues = selectedValues + "," + item.FirstName;
                            }
                        }

                        WitnessEmployeesList = selectedValues;

                        Task.Run(() =>
                        {
                            SavePeopleInvolvedInDetailsToForm(2, 3, selectedDetails);
                        });
                    }

                    else
                    {
                        WitnessEmployeesList = "Select";
                    }
                }

                WitnessEmployeesListVisibility = false;

                LoggingManager.Exit("WitnessEmployeesDoneCommandHandler", "PeopleInvolvedViewModel");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Persists one group's selection for the current form, first on the server and then
        /// locally. The handlers call it from a thread-pool task, so it starts off the UI thread.
        /// Because it is async void, its caller cannot observe when it finishes or whether it
        /// failed.
        /// </summary>
        private async void SavePeopleInvolvedInDetailsToForm(int typeOfPeople, int peopleInvolvedType, List<PeopleInvolvedInModel> peopleList)
        {
            try
            {
                // Logs under _currentPage rather than the class name the handlers use.
                LoggingManager.Enter("SavePeopleInvolvedInDetailsToForm", _currentPage);

                ValvodexPeopleInvolvedInAccidentDto valvodexPeopleInvolvedInAccidentDto = new ValvodexPeopleInvolvedInAccidentDto();

                // With a null list nothing is sent or stored, and only the Enter and Exit log
                // entries are written. An empty list clears the people of this type and role.
                if (peopleList != null)
                {
                    foreach (PeopleInvolvedInModel item in peopleList)
                    {
                        // Ids becomes the people's ids comma-joined in list order, so ids 7 and 12
                        // give "7,12". An empty list leaves Ids as the DTO initialised it.
                        valvodexPeopleInvolvedInAccidentDto.Ids = string.IsNullOrWhiteSpace(valvodexPeopleInvolvedInAccidentDto.Ids) ? item.Id.ToString() : valvodexPeopleInvolvedInAccidentDto.Ids + "," + item.Id.ToString();
                    }

                    // Convert.ToInt32 throws if the model's Id cannot be converted or lies outside
                    // the int range. The catch below then logs the error, and nothing is sent.
                    valvodexPeopleInvolvedInAccidentDto.ValvodexIncidentFormId = Convert.ToInt32(ValvodexIncidentAccidentModel.Id);
                    valvodexPeopleInvolvedInAccidentDto.PeopleInvolvedType = peopleInvolvedType;
                    valvodexPeopleInvolvedInAccidentDto.TypeOfPeople = typeOfPeople;

                    // The local save runs only after the server call completes, so a server
                    // exception skips the local store as well as the Exit log entry.
                    await IncidentBoardService.Instance.SavePeopleInvolvedInFormToServer(valvodexPeopleInvolvedInAccidentDto);
                    await IncidentManagementLocalService.Instance.SavePeopleInvolvedInDetailsForForm(ValvodexIncidentAccidentModel, typeOfPeople, peopleInvolvedType, peopleList);
                }

                LoggingManager.Exit("SavePeopleInvolvedInDetailsToForm", _currentPage);
            }
            catch (Exception ex)
            {
                // Failures are only logged. Nothing retries the save or informs the handlers,
                // which have already updated the display text and closed the popup.
                LoggingManager.Error(ex);
            }
        }
    }
}
