/*
 * Loads, for the incident's home, the people who can be picked as instigator, victim or witness in
 * five categories, and restores which of them were already recorded against the incident.
 * LoadEmployeesList first awaits five home-wide lists, then works through each non-empty category
 * in turn. For each one it sentence-cases and sorts the names, hands the same list to the three
 * role properties and their Copy counterparts, and asks the service for the saved people of each
 * role. Each saved person found by Id in a role list is flagged IsSelected and appended to that
 * role's comma-separated summary string, which is expected to hold "Select" beforehand. Any
 * failure is logged and swallowed.
 */
using Evsavik.Helpers;
using Evsavik.Models;
using Evsavik.Models.IncidentBoard;
using Evsavik.Services;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Evsavik.ViewModel.IncidentBoard
{
    public partial class PeopleInvolvedViewModel : ValvodexIncidentFormViewModelBase
    {

        /// <summary>
        /// Runs as one awaited sequence with no parallel calls: five fetches, then up to fifteen
        /// role lookups (three per non-empty category), so total time is the sum of all those
        /// service round trips. The method returns no value. Its results are the role list
        /// properties, their Copy properties and the role summary strings, which a caller can read
        /// once the returned Task completes. Calling it again without resetting the summary strings
        /// appends the same names a second time, because the builders below only replace the text
        /// when it equals "Select".
        /// </summary>
        private async Task LoadEmployeesList()
        {
            // Every awaited call and every list operation below sits inside this try. A failure
            // part way through leaves the categories already processed fully set and the rest
            // untouched, and the Task still completes normally.
            try
            {
                // Enter here and Exit at the end bracket a successful run; when an exception jumps
                // to the catch, only Enter and the error are logged.
                LoggingManager.Enter("LoadEmployeesList", _currentPage);



                // All five home lists are fetched before any of them is processed, each keyed only
                // by the model's HomeId; the per-role lookups later take the whole model instead.
                // A null or empty result for one category just skips that category's block.
                var employeesListForHome = await IncidentManagemenetBaseService.Instance.GetAllEmployeesForHome(ValvodexIncidentAccidentModel.HomeId);
                var serviceUsersForHome = await IncidentManagemenetBaseService.Instance.GetAllServiceUsersFromHome(ValvodexIncidentAccidentModel.HomeId);
                var otherProfessionalsForHome = await IncidentManagemenetBaseService.Instance.GetAllOtherPeopleListForHome(ValvodexIncidentAccidentModel.HomeId);
                var familyOrFriendsForHome = await IncidentManagemenetBaseService.Instance.GetFamilyOrFriendListForHome(ValvodexIncidentAccidentModel.HomeId);
                // Fetch order differs from processing order: the blocks below handle service users
                // first, then employees, other professionals, family or friends, and visitors.
                var visitorsForHome = await IncidentManagemenetBaseService.Instance.GetVisitorsListForHome(ValvodexIncidentAccidentModel.HomeId);


                // Null and empty are treated alike: the service-user role lists, copies and
                // summaries keep whatever values they had, and none of the three service-user role
                // lookups is made.
                if (serviceUsersForHome != null && serviceUsersForHome.Count > 0)
                {
                    // Names are normalised in place on the fetched objects before sorting, so both
                    // the order and the names shown use the sentence-cased form. The OrderBy that
                    // follows uses the default culture-sensitive string comparer and is stable, so
                    // equal names keep their fetched order.
                    serviceUsersForHome.ForEach(x => { 
                        x.FirstName = Helper.ConvertStringToSentanceCase(x.FirstName); 
                    });
                    //Added ordering by name
                    serviceUsersForHome = serviceUsersForHome.OrderBy(x => x.FirstName).ToList();

                    // The same sorted list object is passed to all three role setters and the
                    // three Copy setters below. Whether the six properties then share one list,
                    // and so share the IsSelected flags set further down, depends on how those
                    // setters store the value.
                    InstigatorServiceUsers = serviceUsersForHome;
                    VictimServiceUsers = serviceUsersForHome;
                    WitnessServiceUsers = serviceUsersForHome;

                    // The Copy properties receive the list at the same moment as the role lists,
                    // before any IsSelected flag is set in this method.
                    InstigatorServiceUsersCopy = serviceUsersForHome;
                    VictimServiceUsersCopy = serviceUsersForHome;
                    WitnessServiceUsersCopy = serviceUsersForHome;


                    // Asks for the service users saved against this incident in the instigator
                    // role; both enum values are cast to int because the service takes plain
                    // integers. This call runs only when the home has service users, since its
                    // results can only be matched against that list.
                    var instigatorServiceUserslist = await IncidentManagemenetBaseService.Instance.GetAllPeopleInvolvedDetails(ValvodexIncidentAccidentModel, (int)PeopleInvolvedInType.ServiceUser, (int)PeopleInvolvedSelectionType.Instigator);

                    // Both lists must be non-empty. The check on InstigatorServiceUsers reads the
                    // property back, so it reflects whatever the setter above stored.
                    if (instigatorServiceUserslist != null && instigatorServiceUserslist.Count > 0 && InstigatorServiceUsers != null && InstigatorServiceUsers.Count > 0)
                    {
                        // The saved entries are sentence-cased too, but the loop matches only on
                        // Id and takes the displayed name from the home list entry, not from these
                        // objects.
                        instigatorServiceUserslist.ForEach(x => { 
                            x.FirstName = Helper.ConvertStringToSentanceCase(x.FirstName); 
                        });

                        // Saved people whose Id is not in the home list are skipped silently, so
                        // they are neither flagged nor named. A saved Id that appears twice sets
                        // the same flag twice but is named twice in the summary.
                        foreach (var instigatorServiceUser in instigatorServiceUserslist)
                        {
                            // FirstOrDefault returns the first home entry with a matching Id; if
                            // the home list held two entries with one Id, only the first would
                            // ever be flagged or named.
                            if (InstigatorServiceUsers.FirstOrDefault(x => x.Id == instigatorServiceUser.Id) != null)
                            {
                                // Flags the home entry, not the saved entry, so the selection
                                // state is carried by the role list itself.
                                InstigatorServiceUsers.FirstOrDefault(x => x.Id == instigatorServiceUser.Id).IsSelected = true;

                                // "Select" marks a summary with no names yet. The first match
                                // replaces it, and later matches are appended after a comma with
                                // no space. For saved service users Ann and Bob, both in the home
                                // list, the text goes "Select" → "Ann" → "Ann,Bob". If the summary
                                // holds any other text on entry, the names are appended to that
                                // text.
                                if (InstigatorServiceUsersList == "Select")
                                    InstigatorServiceUsersList = InstigatorServiceUsers.FirstOrDefault(x => x.Id == instigatorServiceUser.Id).FirstName;
                                else
                                    InstigatorServiceUsersList = InstigatorServiceUsersList + ","
                                        + InstigatorServiceUsers.FirstOrDefault(x => x.Id == instigatorServiceUser.Id).FirstName;
                            }
                        }
                    }

                    // The victim lookup repeats the instigator steps against VictimServiceUsers
                    // and VictimServiceUsersList. It is made even when the instigator lookup
                    // returned nothing, since each role is checked on its own.
                    var victimServiceUserslist = await IncidentManagemenetBaseService.Instance.GetAllPeopleInvolvedDetails(ValvodexIncidentAccidentModel, (int)PeopleInvolvedInType.ServiceUser, (int)PeopleInvolvedSelectionType.Victim);

                    // Roles are independent, so one person saved in both roles ends up flagged in
                    // the instigator list and in the victim list.
                    if (victimServiceUserslist != null && victimServiceUserslist.Count > 0 && VictimServiceUsers != null && VictimServiceUsers.Count > 0)
                    {
                        victimServiceUserslist.ForEach(x => { 
                            x.FirstName = Helper.ConvertStringToSentanceCase(x.FirstName); 
                        });

                        foreach (var victimServiceUser in victimServiceUserslist)
                        {
                            if (VictimServiceUsers.FirstOrDefault(x => x.Id == victimServiceUser.Id) != null)
                            {
                                VictimServiceUsers.FirstOrDefault(x => x.Id == victimServiceUser.Id).IsSelected = true;

                                // The comparison with "Select" is ordinal and case-sensitive, so
                                // only that exact text counts as an empty summary.
                                if (VictimServiceUsersList == "Select")
                                    VictimServiceUsersList = VictimServiceUsers.FirstOrDefault(x => x.Id == victimServiceUser.Id).FirstName;
                                else
                                    VictimServiceUsersList = VictimServiceUsersList + ","
                                        + VictimServiceUsers.FirstOrDefault(x => x.Id == victimServiceUser.Id).FirstName;
                            }
                        }
                    }

                    // Witness is the last of the three service-user lookups, which are awaited one
                    // after another in the order instigator, victim, witness.
                    var witnessServiceUserslist = await IncidentManagemenetBaseService.Instance.GetAllPeopleInvolvedDetails(ValvodexIncidentAccidentModel, (int)PeopleInvolvedInType.ServiceUser, (int)PeopleInvolvedSelectionType.Witness);

                    if (witnessServiceUserslist != null && witnessServiceUserslist.Count > 0 && WitnessServiceUsers != null && WitnessServiceUsers.Count > 0)
                    {
                        witnessServiceUserslist.ForEach(x => { 
                            x.FirstName = Helper.ConvertStringToSentanceCase(x.FirstName); 
                        });

                        foreach (var witnessServiceUser in witnessServiceUserslist)
                        {
                            if (WitnessServiceUsers.FirstOrDefault(x => x.Id == witnessServiceUser.Id) != null)
                            {
                                WitnessServiceUsers.FirstOrDefault(x => x.Id == witnessServiceUser.Id).IsSelected = true;

                                if (WitnessServiceUsersList == "Select")
                                    WitnessServiceUsersList = WitnessServiceUsers.FirstOrDefault(x => x.Id == witnessServiceUser.Id).FirstName;
                                else
                                    WitnessServiceUsersList = WitnessServiceUsersList + ","
                                        + WitnessServiceUsers.FirstOrDefault(x => x.Id == witnessServiceUser.Id).FirstName;
                            }
                        }
                    }
                }

                // Employees follow the same pattern as service users, with
                // PeopleInvolvedInType.Employee passed to the role lookups. A null or empty
                // employee list leaves all employee properties as they were.
                if (employeesListForHome != null && employeesListForHome.Count > 0)
                {
                    employeesListForHome.ForEach(x => { 
                        x.FirstName = Helper.ConvertStringToSentanceCase(x.FirstName); 
                    });

                    //Added ordering by name
                    employeesListForHome = employeesListForHome.OrderBy(x => x.FirstName).ToList();

                    // The chained assignment runs right to left: InstigatorEmployees is set first,
                    // then WitnessEmployees, then VictimEmployees. In C# each setter receives
                    // employeesListForHome itself, not a value read back from the previous
                    // property.
                    VictimEmployees = WitnessEmployees = InstigatorEmployees = employeesListForHome;

                    // The Copy properties are chained the same way, in the order
                    // InstigatorEmployeesCopy, VictimEmployeesCopy, WitnessEmployeesCopy.
                    WitnessEmployeesCopy = VictimEmployeesCopy = InstigatorEmployeesCopy = employeesListForHome;

                    // Fetches the employee instigators saved for this incident; they are matched
                    // by Id against InstigatorEmployees, just as service users are matched above.
                    var instigatorEmployeeslist = await IncidentManagemenetBaseService.Instance.GetAllPeopleInvolvedDetails(ValvodexIncidentAccidentModel, (int)PeopleInvolvedInType.Employee, (int)PeopleInvolvedSelectionType.Instigator);

                    if (instigatorEmployeeslist != null && instigatorEmployeeslist.Count > 0 && InstigatorEmployees != null && InstigatorEmployees.Count > 0)
                    {
                        instigatorEmployeeslist.ForEach(x => { 
                            x.FirstName = Helper.ConvertStringToSentanceCase(x.FirstName); 
                        });

                        foreach (var instigatorEmployee in instigatorEmployeeslist)
                        {
                            if (InstigatorEmployees.FirstOrDefault(x => x.Id == instigatorEmployee.Id) != null)
                            {
                                InstigatorEmployees.FirstOrDefault(x => x.Id == instigatorEmployee.Id).IsSelected = true;
                                // This conditional expression applies the same rule as the if/else
                                // used for service users: exactly "Select" becomes the first name,
                                // and anything else gets ",Name" added. Two saved employees, Cara
                                // and Dev, give "Cara,Dev".
                                InstigatorEmployeesList = InstigatorEmployeesList == "Select" ? InstigatorEmployees.FirstOrDefault(x => x.Id == instigatorEmployee.Id).FirstName : InstigatorEmployeesList + "," + InstigatorEmployees.FirstOrDefault(x => x.Id == instigatorEmployee.Id).FirstName;
                            }
                        }
                    }

                    var victimEmployeeslist = await IncidentManagemenetBaseService.Instance.GetAllPeopleInvolvedDetails(ValvodexIncidentAccidentModel, (int)PeopleInvolvedInType.Employee, (int)PeopleInvolvedSelectionType.Victim);

                    if (victimEmployeeslist != null && victimEmployeeslist.Count > 0 && VictimEmployees != null && VictimEmployees.Count > 0)
                    {
                        victimEmployeeslist.ForEach(x => { 
                            x.FirstName = Helper.ConvertStringToSentanceCase(x.FirstName); 
                        });

                        foreach (var victimEmployee in victimEmployeeslist)
                        {
                            if (VictimEmployees.FirstOrDefault(x => x.Id == victimEmployee.Id) != null)
                            {
                                VictimEmployees.FirstOrDefault(x => x.Id == victimEmployee.Id).IsSelected = true;
                                VictimEmployeesList = VictimEmployeesList == "Select" ? VictimEmployees.FirstOrDefault(x => x.Id == victimEmployee.Id).FirstName : VictimEmployeesList + "," + VictimEmployees.FirstOrDefault(x => x.Id == victimEmployee.Id).FirstName;
                            }
                        }
                    }

                    var witnessEmployeeslist = await IncidentManagemenetBaseService.Instance.GetAllPeopleInvolvedDetails(ValvodexIncidentAccidentModel, (int)PeopleInvolvedInType.Employee, (int)PeopleInvolvedSelectionType.Witness);

                    if (witnessEmployeeslist != null && witnessEmployeeslist.Count > 0 && WitnessEmployees != null && WitnessEmployees.Count > 0)
                    {
                        witnessEmployeeslist.ForEach(x => { 
                            x.FirstName = Helper.ConvertStringToSentanceCase(x.FirstName); 
                        });

                        foreach (var witnessEmployee in witnessEmployeeslist)
                        {
                            if (WitnessEmployees.FirstOrDefault(x => x.Id == witnessEmployee.Id) != null)
                            {
                                WitnessEmployees.FirstOrDefault(x => x.Id == witnessEmployee.Id).IsSelected = true;
                                WitnessEmployeesList = WitnessEmployeesList == "Select" ? WitnessEmployees.FirstOrDefault(x => x.Id == witnessEmployee.Id).FirstName : WitnessEmployeesList + "," + WitnessEmployees.FirstOrDefault(x => x.Id == witnessEmployee.Id).FirstName;
                            }
                        }
                    }
                }
                // Other professionals use PeopleInvolvedInType.OtherProfessional for all three
                // role lookups and otherwise repeat the employee steps, including the
                // right-to-left chained assignments.
                if (otherProfessionalsForHome != null && otherProfessionalsForHome.Count > 0)
                {
                    otherProfessionalsForHome.ForEach(x => { 
                        x.FirstName = Helper.ConvertStringToSentanceCase(x.FirstName); 
                    });

                    // added ordering by name
                    otherProfessionalsForHome = otherProfessionalsForHome.OrderBy(x => x.FirstName).ToList();
                    VictimOtherProfessionals = WitnessOtherProfessionals = InstigatorOtherProfessionals = otherProfessionalsForHome;

                    WitnessOtherProfessionalsCopy = VictimOtherProfessionalsCopy = InstigatorOtherProfessionalsCopy = otherProfessionalsForHome;

                    var instigatorOtherProfessionalslist = await IncidentManagemenetBaseService.Instance.GetAllPeopleInvolvedDetails(ValvodexIncidentAccidentModel, (int)PeopleInvolvedInType.OtherProfessional, (int)PeopleInvolvedSelectionType.Instigator);

                    // When the home has other professionals but none were saved as instigator,
                    // this condition fails and InstigatorOtherProfessionalsList keeps its prior
                    // text.
                    if (instigatorOtherProfessionalslist != null && instigatorOtherProfessionalslist.Count > 0 && InstigatorOtherProfessionals != null && InstigatorOtherProfessionals.Count > 0)
                    {
                        instigatorOtherProfessionalslist.ForEach(x => { 
                            x.FirstName = Helper.ConvertStringToSentanceCase(x.FirstName); 
                        });

                        foreach (var instigatorOtherProfessional in instigatorOtherProfessionalslist)
                        {
                            if (InstigatorOtherProfessionals.FirstOrDefault(x => x.Id == instigatorOtherProfessional.Id) != null)
                            {
                                InstigatorOtherProfessionals.FirstOrDefault(x => x.Id == instigatorOtherProfessional.Id).IsSelected = true;
                                // Each match runs FirstOrDefault three times over the role list
                                // (for the check, the flag and the name), so the work per saved
                                // person grows with the length of the home list.
                                InstigatorOtherProfessionalsList = InstigatorOtherProfessionalsList == "Select" ? InstigatorOtherProfessionals.FirstOrDefault(x => x.Id == instigatorOtherProfessional.Id).FirstName : InstigatorOtherProfessionalsList + "," + InstigatorOtherProfessionals.FirstOrDefault(x => x.Id == instigatorOtherProfessional.Id).FirstName;
                            }
                        }
                    }

                    var victimOtherProfessionalslist = await IncidentManagemenetBaseService.Instance.GetAllPeopleInvolvedDetails(ValvodexIncidentAccidentModel, (int)PeopleInvolvedInType.OtherProfessional, (int)PeopleInvolvedSelectionType.Victim);

                    if (victimOtherProfessionalslist != null && victimOtherProfessionalslist.Count > 0 && VictimOtherProfessionals != null && VictimOtherProfessionals.Count > 0)
                    {
                        victimOtherProfessionalslist.ForEach(x => { 
                            x.FirstName = Helper.ConvertStringToSentanceCase(x.FirstName); 
                        });

                        foreach (var victimOtherProfessional in victimOtherProfessionalslist)
                        {
                            if (VictimOtherProfessionals.FirstOrDefault(x => x.Id == victimOtherProfessional.Id) != null)
                            {
                                VictimOtherProfessionals.FirstOrDefault(x => x.Id == victimOtherProfessional.Id).IsSelected = true;
                                VictimOtherProfessionalsList = VictimOtherProfessionalsList == "Select" ? VictimOtherProfessionals.FirstOrDefault(x => x.Id == victimOtherProfessional.Id).FirstName : VictimOtherProfessionalsList + "," + VictimOtherProfessionals.FirstOrDefault(x => x.Id == victimOtherProfessional.Id).FirstName;
                            }
                        }
                    }

                    var witnessOtherProfessionalslist = await IncidentManagemenetBaseService.Instance.GetAllPeopleInvolvedDetails(ValvodexIncidentAccidentModel, (int)PeopleInvolvedInType.OtherProfessional, (int)PeopleInvolvedSelectionType.Witness);

                    if (witnessOtherProfessionalslist != null && witnessOtherProfessionalslist.Count > 0 && WitnessOtherProfessionals != null && WitnessOtherProfessionals.Count > 0)
                    {
                        witnessOtherProfessionalslist.ForEach(x => { 
                            x.FirstName = Helper.ConvertStringToSentanceCase(x.FirstName); 
                        });

                        foreach (var witnessOtherProfessional in witnessOtherProfessionalslist)
                        {
                            if (WitnessOtherProfessionals.FirstOrDefault(x => x.Id == witnessOtherProfessional.Id) != null)
                            {
                                WitnessOtherProfessionals.FirstOrDefault(x => x.Id == witnessOtherProfessional.Id).IsSelected = true;
                                WitnessOtherProfessionalsList = WitnessOtherProfessionalsList == "Select" ? WitnessOtherProfessionals.FirstOrDefault(x => x.Id == witnessOtherProfessional.Id).FirstName : WitnessOtherProfessionalsList + "," + WitnessOtherProfessionals.FirstOrDefault(x => x.Id == witnessOtherProfessional.Id).FirstName;
                            }
                        }
                    }
                }
                // Family or friends use PeopleInvolvedInType.FamilyOrFriend, and their properties
                // are spelled Familyfriends; the steps are the same as in the blocks above.
                if (familyOrFriendsForHome != null && familyOrFriendsForHome.Count > 0)
                {
                    familyOrFriendsForHome.ForEach(x => { 
                        x.FirstName = Helper.ConvertStringToSentanceCase(x.FirstName); 
                    });

                    //added ordering by name
                    familyOrFriendsForHome = familyOrFriendsForHome.OrderBy(x => x.FirstName).ToList();
                    VictimFamilyfriends = WitnessFamilyfriends = InstigatorFamilyfriends = familyOrFriendsForHome;

                    WitnessFamilyfriendsCopy = VictimFamilyfriendsCopy = InstigatorFamilyfriendsCopy = familyOrFriendsForHome;

                    // Each role lookup passes the whole ValvodexIncidentAccidentModel, so the
                    // saved people come from the incident, while the candidate list came from the
                    // home alone.
                    var instigatorFamilyOrFriendslist = await IncidentManagemenetBaseService.Instance.GetAllPeopleInvolvedDetails(ValvodexIncidentAccidentModel, (int)PeopleInvolvedInType.FamilyOrFriend, (int)PeopleInvolvedSelectionType.Instigator);

                    if (instigatorFamilyOrFriendslist != null && instigatorFamilyOrFriendslist.Count > 0 && InstigatorFamilyfriends != null && InstigatorFamilyfriends.Count > 0)
                    {
                        instigatorFamilyOrFriendslist.ForEach(x => { 
                            x.FirstName = Helper.ConvertStringToSentanceCase(x.FirstName); 
                        });

                        foreach (var instigatorFamilyOrFriend in instigatorFamilyOrFriendslist)
                        {
                            if (InstigatorFamilyfriends.FirstOrDefault(x => x.Id == instigatorFamilyOrFriend.Id) != null)
                            {
                                InstigatorFamilyfriends.FirstOrDefault(x => x.Id == instigatorFamilyOrFriend.Id).IsSelected = true;
                                InstigatorFamilyfriendsList = InstigatorFamilyfriendsList == "Select" ? InstigatorFamilyfriends.FirstOrDefault(x => x.Id == instigatorFamilyOrFriend.Id).FirstName : InstigatorFamilyfriendsList + "," + InstigatorFamilyfriends.FirstOrDefault(x => x.Id == instigatorFamilyOrFriend.Id).FirstName;
                            }
                        }
                    }

                    var victimFamilyOrFriendslist = await IncidentManagemenetBaseService.Instance.GetAllPeopleInvolvedDetails(ValvodexIncidentAccidentModel, (int)PeopleInvolvedInType.FamilyOrFriend, (int)PeopleInvolvedSelectionType.Victim);

                    if (victimFamilyOrFriendslist != null && victimFamilyOrFriendslist.Count > 0 && VictimFamilyfriends != null && VictimFamilyfriends.Count > 0)
                    {
                        victimFamilyOrFriendslist.ForEach(x => { 
                            x.FirstName = Helper.ConvertStringToSentanceCase(x.FirstName); 
                        });

                        foreach (var victimFamilyOrFriend in victimFamilyOrFriendslist)
                        {
                            if (VictimFamilyfriends.FirstOrDefault(x => x.Id == victimFamilyOrFriend.Id) != null)
                            {
                                VictimFamilyfriends.FirstOrDefault(x => x.Id == victimFamilyOrFriend.Id).IsSelected = true;
                                VictimFamilyfriendsList = VictimFamilyfriendsList == "Select" ? VictimFamilyfriends.FirstOrDefault(x => x.Id == victimFamilyOrFriend.Id).FirstName : VictimFamilyfriendsList + "," + VictimFamilyfriends.FirstOrDefault(x => x.Id == victimFamilyOrFriend.Id).FirstName;
                            }
                        }
                    }

                    var witnessFamilyOrFriendslist = await IncidentManagemenetBaseService.Instance.GetAllPeopleInvolvedDetails(ValvodexIncidentAccidentModel, (int)PeopleInvolvedInType.FamilyOrFriend, (int)PeopleInvolvedSelectionType.Witness);

                    if (witnessFamilyOrFriendslist != null && witnessFamilyOrFriendslist.Count > 0 && WitnessFamilyfriends != null && WitnessFamilyfriends.Count > 0)
                    {
                        witnessFamilyOrFriendslist.ForEach(x => { 
                            x.FirstName = Helper.ConvertStringToSentanceCase(x.FirstName); 
                        });

                        foreach (var witnessFamilyOrFriend in witnessFamilyOrFriendslist)
                        {
                            if (WitnessFamilyfriends.FirstOrDefault(x => x.Id == witnessFamilyOrFriend.Id) != null)
                            {
                                WitnessFamilyfriends.FirstOrDefault(x => x.Id == witnessFamilyOrFriend.Id).IsSelected = true;
                                WitnessFamilyfriendsList = WitnessFamilyfriendsList == "Select" ? WitnessFamilyfriends.FirstOrDefault(x => x.Id == witnessFamilyOrFriend.Id).FirstName : WitnessFamilyfriendsList + "," + WitnessFamilyfriends.FirstOrDefault(x => x.Id == witnessFamilyOrFriend.Id).FirstName;
                            }
                        }
                    }
                }
                // Visitors are processed last, with PeopleInvolvedInType.Visitors; if this block
                // throws, every earlier non-empty category has already been fully loaded.
                if (visitorsForHome != null && visitorsForHome.Count > 0)
                {
                    visitorsForHome.ForEach(x => { 
                        x.FirstName = Helper.ConvertStringToSentanceCase(x.FirstName); 
                    });
                    // added ordering by name
                    visitorsForHome = visitorsForHome.OrderBy(x => x.FirstName).ToList();
                    VictimVisitors = WitnessVisitors = InstigatorVisitors = visitorsForHome;

                    WitnessVisitorsCopy = VictimVisitorsCopy = InstigatorVisitorsCopy = visitorsForHome;

                    var instigatorVisitorslist = await IncidentManagemenetBaseService.Instance.GetAllPeopleInvolvedDetails(ValvodexIncidentAccidentModel, (int)PeopleInvolvedInType.Visitors, (int)PeopleInvolvedSelectionType.Instigator);

                    if (instigatorVisitorslist != null && instigatorVisitorslist.Count > 0 && InstigatorVisitors != null && InstigatorVisitors.Count > 0)
                    {
                        instigatorVisitorslist.ForEach(x => { 
                            x.FirstName = Helper.ConvertStringToSentanceCase(x.FirstName); 
                        });

                        foreach (var instigatorVisitor in instigatorVisitorslist)
                        {
                            if (InstigatorVisitors.FirstOrDefault(x => x.Id == instigatorVisitor.Id) != null)
                            {
                                InstigatorVisitors.FirstOrDefault(x => x.Id == instigatorVisitor.Id).IsSelected = true;
                                // Here as in every category, the summary lists names in the order
                                // the saved entries come back from the service, not in the
                                // alphabetical order of the home list.
                                InstigatorVisitorsList = InstigatorVisitorsList == "Select" ? InstigatorVisitors.FirstOrDefault(x => x.Id == instigatorVisitor.Id).FirstName : InstigatorVisitorsList + "," + InstigatorVisitors.FirstOrDefault(x => x.Id == instigatorVisitor.Id).FirstName;
                            }
                        }
                    }

                    var victimVisitorslist = await IncidentManagemenetBaseService.Instance.GetAllPeopleInvolvedDetails(ValvodexIncidentAccidentModel, (int)PeopleInvolvedInType.Visitors, (int)PeopleInvolvedSelectionType.Victim);

                    if (victimVisitorslist != null && victimVisitorslist.Count > 0 && VictimVisitors != null && VictimVisitors.Count > 0)
                    {
                        victimVisitorslist.ForEach(x => { 
                            x.FirstName = Helper.ConvertStringToSentanceCase(x.FirstName); 
                        });

                        foreach (var victimVisitor in victimVisitorslist)
                        {
                            if (VictimVisitors.FirstOrDefault(x => x.Id == victimVisitor.Id) != null)
                            {
                                VictimVisitors.FirstOrDefault(x => x.Id == victimVisitor.Id).IsSelected = true;
                                VictimVisitorsList = VictimVisitorsList == "Select" ? VictimVisitors.FirstOrDefault(x => x.Id == victimVisitor.Id).FirstName : VictimVisitorsList + "," + VictimVisitors.FirstOrDefault(x => x.Id == victimVisitor.Id).FirstName;
                            }
                        }
                    }

                    // This is the last of the possible role lookups, and it is reached only when
                    // the home's visitor list is non-empty.
                    var witnessVisitorslist = await IncidentManagemenetBaseService.Instance.GetAllPeopleInvolvedDetails(ValvodexIncidentAccidentModel, (int)PeopleInvolvedInType.Visitors, (int)PeopleInvolvedSelectionType.Witness);

                    if (witnessVisitorslist != null && witnessVisitorslist.Count > 0 && WitnessVisitors != null && WitnessVisitors.Count > 0)
                    {
                        witnessVisitorslist.ForEach(x => { 
                            x.FirstName = Helper.ConvertStringToSentanceCase(x.FirstName); 
                        });

                        foreach (var witnessVisitor in witnessVisitorslist)
                        {
                            if (WitnessVisitors.FirstOrDefault(x => x.Id == witnessVisitor.Id) != null)
                            {
                                WitnessVisitors.FirstOrDefault(x => x.Id == witnessVisitor.Id).IsSelected = true;
                                WitnessVisitorsList = WitnessVisitorsList == "Select" ? WitnessVisitors.FirstOrDefault(x => x.Id == witnessVisitor.Id).FirstName : WitnessVisitorsList + "," + WitnessVisitors.FirstOrDefault(x => x.Id == witnessVisitor.Id).FirstName;
                            }
                        }
                    }
                }

                // Reached only when every fetch and lookup above completed without throwing.
                LoggingManager.Exit("LoadEmployeesList", _currentPage);
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so an awaiting caller sees the Task
                // complete normally. Any category not yet reached keeps its earlier lists and
                // summary text.
                LoggingManager.Error(ex);
            }
        }

    }
}
