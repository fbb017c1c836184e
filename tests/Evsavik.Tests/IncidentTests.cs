/*
 * Drives the incident screens of the signed-in app through the host from AppRun.SignIn. Each
 * host.Do command returns the screen text, which the tests check before reading back what
 * Program.Store or the device's local database now holds. The helpers in the Steps region are
 * chained in a fixed order, each expecting the page the one before it leaves: CreateForm ends on
 * the details page, FillDetailsAndType on the people involved page, and
 * ChooseAliceAndNinaAsVictims on the description page. Tests that go offline clear
 * ConnectivityManager.OfflineVariable in a finally block, so a failing step does not leave that
 * setting behind for later tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evsavik.StandInServer;
using Host = Launcher.Host;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Evsavik.Tests
{
    /// <summary>
    /// The incident board: a new incident form through its wizard (details, type, people involved,
    /// description, level, submit), and a saved draft opened again from the board.
    /// </summary>
    public class IncidentTests
    {
        [Fact]
        public void Create_SavesAFormForTheServiceUser_AndTheDetailsLeadToTheTypePage()
        {
            using (var host = AppRun.SignIn())
            {
                var form = CreateForm(host);
                Assert.Contains("[IncidentDetailsView]", host.Screen());
                // CreateForm picks Oak House and Alice Brown, and the stored form is expected to
                // carry id 1 for each.
                Assert.Equal(1, (int)form["HomeId"]);
                Assert.Equal(1, (int)form["ServiceUserId"]);

                host.Do("pick \"Select a location\" On site");
                host.Do("pick \"Select a type of location\" Lounge");
                // Next is pressed before a time is chosen, so the page must refuse to move on and
                // show this validation alert.
                Assert.Contains("Time of incident cannot be empty", host.Do("tap Next"));
                // OK dismisses the alert, which leaves the details page open for the time to be
                // picked.
                host.Do("OK");
                host.Do("pick \"Time of incident\" 09:30");
                string type = host.Do("tap Next");

                Assert.Contains("[IncidentTypeView]", type);
                // The "On site" location is expected to be stored as IncidentLocationId 2.
                Assert.Equal(2, (int)form["IncidentLocationId"]);
                // The picked time 09:30 is split and stored as hour 9 and minute 30 in two
                // separate fields.
                Assert.Equal(9, (int)form["HourWhenTimeOfIncident"]);
                Assert.Equal(30, (int)form["MinuteWhenTimeOfIncident"]);
                // A fall asks for its kind of fall.
                Assert.Contains("Select type of fall", host.Do("pick \"Select type of incident\" Fall"));
            }
        }

        [Fact]
        public void PeopleInvolved_ChosenVictimsReachTheForm_AndANewServiceUserCanBeChosen()
        {
            using (var host = AppRun.SignIn())
            {
                var form = CreateForm(host);
                FillDetailsAndType(host);
                host.Do("tap Victim");
                host.Do("tap Select");
                host.Do("tap Alice Brown");
                string people = host.Do("tap Done");
                Assert.Contains("Alice Brown", people);
                host.Do("tap Select");
                host.Do("tap Nina Nurse");
                host.Do("tap Done");

                // Alice is expected as PeopleDetails 1 and Nina as PeopleDetails 3, with
                // TypeOfPeople 1 and 2 respectively. The Victim tab is stored as
                // PeopleInvolvedType 2 for both.
                Assert.Contains(People(form), p => (int)p["PeopleDetails"] == 1 && (int)p["TypeOfPeople"] == 1 && (int)p["PeopleInvolvedType"] == 2);
                Assert.Contains(People(form), p => (int)p["PeopleDetails"] == 3 && (int)p["TypeOfPeople"] == 2 && (int)p["PeopleInvolvedType"] == 2);

                // A new service user made from this page is offered at once.
                host.Do("tap Add People");
                // "Add Resident" is the choice in the sheet opened by Add People, and it leads to
                // the service user creation page.
                Assert.Contains("[CreateServiceUserView]", host.Do("Add Resident"));
                host.Do("type \"First name\" Pia");
                host.Do("type \"Last name\" Parks");
                host.Do("type \"Unique identifier\" SU-PIA");
                host.Do("type \"Room number\" 12");
                // DateOfBeginForAndroid is the date picker's name as the host sees it, so it is
                // used unquoted.
                host.Do("pick DateOfBeginForAndroid 2024-05-01");
                host.Do("pick \"Select gender\" Female");
                host.Do("tap Save");
                // OK dismisses the alert shown after Save and returns to the people involved page
                // rather than to the board.
                Assert.Contains("[PeopleInvolvedView]", host.Do("OK"));
                host.Do("tap Witness");
                // The new person must already be in the Select list, without reopening the page.
                Assert.Contains("Pia Parks", host.Do("tap Select"));
            }
        }

        [Fact]
        public void PeopleInvolved_AnInstigatorUntickedAgainIsRemovedFromTheForm()
        {
            using (var host = AppRun.SignIn())
            {
                var form = CreateForm(host);
                FillDetailsAndType(host);
                host.Do("tap Instigator");
                host.Do("tap Select");
                host.Do("tap Bob Green");
                host.Do("tap Done");
                // The Instigator tab is stored as PeopleInvolvedType 1, in contrast to Victim's 2.
                Assert.Contains(People(form), p => (int)p["PeopleDetails"] == 2 && (int)p["TypeOfPeople"] == 1 && (int)p["PeopleInvolvedType"] == 1);

                // Open the list again (the summary shows his name), untick him, Done.
                host.Do("tap Bob Green");
                // The first tap on the name opens the list again, because the summary row now
                // shows the name instead of "Select". This second tap unticks him.
                host.Do("tap Bob Green");
                // With nobody ticked, the summary row falls back to "Select".
                Assert.Contains("> Select", host.Do("tap Done"));
                Assert.DoesNotContain(People(form), p => (int)p["TypeOfPeople"] == 1 && (int)p["PeopleInvolvedType"] == 1);
            }
        }

        [Fact]
        public void Submit_TheFilledFormIsSubmitted_AndShowsOnTheBoardPendingReview()
        {
            using (var host = AppRun.SignIn())
            {
                var form = CreateForm(host);
                FillDetailsAndType(host);
                // Next leaves the people involved page without choosing anyone and opens the
                // description page.
                host.Do("tap Next");
                host.Do("type Description Alice slipped on the wet lounge floor near the window and fell on her side.");
                // This first No answers the RPI question; the helper then answers questions 2 to
                // 6.
                host.Do("tap No");
                AnswerTheOtherDescriptionQuestionsNo(host);
                Assert.Contains("[LevelView]", host.Do("tap Next"));
                host.Do("tap High");
                Assert.Contains("[SubmitIncidentFormView]", host.Do("tap Next"));
                // The High level is stored as the string "3", not as a number.
                Assert.Equal("3", (string)form["LevelOfIncident"]);

                host.Do("tap N/A");
                Assert.Contains("Are you sure to submit?", host.Do("tap Submit"));
                // The page stays busy while the call pop-up waits for its confirmation.
                host.BusyWait = System.TimeSpan.FromSeconds(1);
                host.Do("Yes");
                // Both switches are toggled before Confirm; the test does not try Confirm with
                // either switch off.
                host.Do("toggle \"Before submitting\"");
                host.Do("toggle \"Please ring\"");
                string board = host.Do("tap Confirm");

                Assert.Contains("[IncidentBoardView]", board);
                Assert.True((bool)form["IsSubmitted"]);
                // The board row joins the type, today's date in dd.MM.yyyy, the home, the service
                // user, the review state and the level, separated by " | ".
                Assert.Contains("Fall | " + System.DateTime.Today.ToString("dd.MM.yyyy") + " | Home | Oak House | Service Users | Alice Brown | Pending review | High", board);
            }
        }

        [Fact]
        public void Description_ChoosingAnInjuredPersonOpensTheBodyMap_AndSavesAreasAndMedicalAttention()
        {
            using (var host = AppRun.SignIn())
            {
                var form = CreateForm(host);
                FillDetailsAndType(host);
                ChooseAliceAndNinaAsVictims(host);
                host.Do("tap Yes#3");
                host.Do("tap Select");
                host.Do("tap Alice Brown");
                // A person ticked before a search stays ticked after it.
                host.Do("type Search... Nin");
                host.Do("tap Nina Nurse");
                Assert.Contains("Alice Brown, Nina Nurse", host.Do("tap Done"));
                // Both people are marked as injured, not only the person picked after the search.
                Assert.Equal(2, People(form).Count(p => (bool)p["IsInjuriesSustained"]));

                // The injury picker opens its own dialog (the head's renderer), whose choice opens the body map.
                Assert.Contains("Left Legs/feet", host.Do("pick \"Select injured person\" Alice Brown"));
                // Left Legs/feet is expected to be stored as body map point 9.
                host.Do("tap Left Legs/feet");
                host.Do("tap Done");
                // "None Selected" is the empty medical attention summary, and tapping it opens the
                // list of choices.
                host.Do("tap None Selected");
                host.Do("tap First aid");
                Assert.Contains("First Aid", host.Do("tap Done"));

                var alice = People(form).Single(p => (int)p["PeopleDetails"] == 1);
                Assert.True((bool)alice["IsInjuriesSustained"]);
                // BodyMapPoints is a JSON array, and exactly one point, 9, is expected in it.
                Assert.Equal(new[] { 9 }, alice["BodyMapPoints"].Select(x => (int)x));
                // First aid is stored as the string "2".
                Assert.Equal("2", (string)alice["LevelOfMedicalAttentionGiven"]);
            }
        }

        [Fact]
        public void OpenDraft_TheWizardShowsWhatWasSaved()
        {
            using (var host = AppRun.SignIn())
            {
                CreateForm(host);
                FillDetailsAndType(host);
                host.Do("tap Victim");
                host.Do("tap Select");
                host.Do("tap Alice Brown");
                host.Do("tap Done");

                host.Do("menu");
                host.Do("tap Incident Board");
                // The newest form is the first row.
                string details = host.Do("tap In progress");
                Assert.Contains("[IncidentDetailsView]", details);
                Assert.Contains("picker \"Select a type of location\": Lounge", details);
                Assert.Contains("09:30", details);
                // The fall kind picked in FillDetailsAndType is shown again on the type page.
                Assert.Contains("picker \"Select type of fall\": Witnessed", host.Do("tap Next"));
                // This Next moves from the type page to the people involved page.
                host.Do("tap Next");
                Assert.Contains("> Alice Brown", host.Do("tap Victim"));
            }
        }

        [Fact]
        public void DescriptionAction_IsSavedOnTheServer_AndTheFormKeepsIt()
        {
            using (var host = AppRun.SignIn())
            {
                var form = CreateForm(host);
                FillDetailsAndType(host);
                // Next moves from the people involved page to the description page.
                host.Do("tap Next");

                // RPI used: the restraint and its action.
                host.Do("tap Yes");
                host.Do("pick \"Select restraint\" Capture wrap");
                Assert.Contains("[RequiredActionView]", host.Do("tap Add action"));
                host.Do("type \"Action title\" Review the capture wrap");
                host.Do("type \"Short description\" Check why RPI was needed in the lounge.");
                host.Do("pick \"Choose Priority\" High");
                host.Do("pick \"Choose Category\" Clinical");
                // Save stays disabled until a due date is picked; a date a week ahead is used.
                Assert.DoesNotContain("[ Save ]  (disabled)", host.Do("pick DueDate " + DateTime.Today.AddDays(7).ToString("yyyy-MM-dd")));
                // Save creates the action on the server right away, before the form itself is
                // saved.
                Assert.Contains("Action Created", host.Do("tap Save"));
                // OK dismisses the "Action Created" alert. The Add action button is then shown as
                // "Edit action".
                string description = host.Do("OK");

                Assert.Contains("[DescriptionView]", description);
                Assert.Contains("[ Edit action ]", description);
                // The action is looked up by its title and home, and Single fails if it was saved
                // twice or not at all.
                var action = Program.Store.Items("actions").Single(x => (string)x["ActionTitle"] == "Review the capture wrap" && (int?)x["HomeId"] == 1);

                // Next saves the form with its action, which a reopened draft edits.
                host.Do("type Description Alice struck out at a carer in the lounge and was held in a capture wrap.");
                AnswerTheOtherDescriptionQuestionsNo(host);
                Assert.Contains("[LevelView]", host.Do("tap Next"));
                // Only the Next from the description page saves the form, so ActionId is checked
                // after reaching the level page.
                Assert.Equal((int)action["ActionId"], (int)form["ActionId"]);
            }
        }

        #region Steps

        /// <summary>From the dashboard: a new form for Alice Brown of Oak House; its details page shows.</summary>
        static JObject CreateForm(Host host)
        {
            // Starts from the menu, so the helper works from any page the host is on.
            host.Do("menu");
            host.Do("tap Incident Board");
            host.Do("tap Add");
            host.Do("pick \"Select a home\" Oak House");
            host.Do("pick \"Select a service user\" Alice Brown");
            host.Do("tap Create Incident Form");
            // Returns the incident with the highest Id, taken to be the form just created. First
            // throws if no incident exists.
            return Program.Store.Items("incidents").OrderByDescending(x => (int)x["Id"]).First();
        }

        /// <summary>Details (on site, lounge, 09:30) and type (a witnessed fall): the people involved page shows.</summary>
        static void FillDetailsAndType(Host host)
        {
            // Leaves the people involved page open, which the callers expect.
            host.Do("pick \"Select a location\" On site");
            host.Do("pick \"Select a type of location\" Lounge");
            host.Do("pick \"Time of incident\" 09:30");
            host.Do("tap Next");
            host.Do("pick \"Select type of incident\" Fall");
            host.Do("pick \"Select type of fall\" Witnessed");
            host.Do("tap Next");
        }

        /// <summary>Victims Alice Brown and Nina Nurse, each chosen from the list: the description page shows.</summary>
        static void ChooseAliceAndNinaAsVictims(Host host)
        {
            // Only the first Select needs the Victim tab; the second Select stays on that tab.
            host.Do("tap Victim");
            host.Do("tap Select");
            host.Do("tap Alice Brown");
            host.Do("tap Done");
            host.Do("tap Select");
            host.Do("tap Nina Nurse");
            host.Do("tap Done");
            // This Next moves on to the description page, so the callers continue there.
            host.Do("tap Next");
        }

        /// <summary>A new form with victims Alice Brown and Nina Nurse; offline, both are marked injured on its description page.</summary>
        static void InjureAliceAndNinaOffline(Host host)
        {
            CreateForm(host);
            FillDetailsAndType(host);
            ChooseAliceAndNinaAsVictims(host);
            // Goes offline only after the victims are saved online, so only the injury choice is
            // made offline. The helper leaves offline mode on, and callers must clear it.
            host.Do("offline");
            host.Do("tap Yes#3");
            host.Do("tap Select");
            host.Do("tap Alice Brown");
            host.Do("tap Nina Nurse");
            host.Do("tap Done");
        }

        /// <summary>The description page's questions after the first (RPI): each answered No.</summary>
        static void AnswerTheOtherDescriptionQuestionsNo(Host host)
        {
            // Questions 2 to 6 take five No answers; the first question is left for the caller.
            for (int n = 2; n <= 6; n++)
            {
                host.Do("tap No#" + n);
            }
        }

        static List<JObject> People(JObject form)
        {
            // The int? cast lets rows without ValvodexIncidentFormId simply fail the match instead
            // of throwing.
            return Program.Store.Items("peopleInvolved").Where(p => (int?)p["ValvodexIncidentFormId"] == (int)form["Id"]).ToList();
        }
        #endregion

        [Fact]
        public void DescriptionOffline_AnInjuredPersonUntickedAgainIsRemovedFromTheDevice()
        {
            using (var host = AppRun.SignIn())
            {
                try
                {
                    CreateForm(host);
                    FillDetailsAndType(host);
                    ChooseAliceAndNinaAsVictims(host);
                    host.Do("offline");
                    host.Do("tap Yes#3");
                    host.Do("tap Select");
                    host.Do("tap Alice Brown");
                    host.Do("tap Nina Nurse");
                    host.Do("tap Done");
                    // Tapping the summary opens the injured list again, and tapping Nina unticks
                    // her.
                    host.Do("tap Alice Brown, Nina Nurse");
                    host.Do("tap Nina Nurse");
                    host.Do("tap Done");

                    // Reads the device's local table, blocking on the async call with Result.
                    var rows = Evsavik.Dal.LocalDatabaseService.Instance.ValvodexPeopleInvolvedInAccidentTable.ToListAsync().Result;
                    // The form is found through the newest local row, taken to be one of the two
                    // just injured.
                    string formGuid = rows.OrderBy(x => x.ValvodexPeopleInvolvedId).Last().ValvodexFormGuid;
                    // After Nina is unticked, only one row, with Id 1, must remain for that form.
                    Assert.Equal(new[] { 1 }, rows.Where(x => x.ValvodexFormGuid == formGuid).Select(x => x.Id));
                }
                finally
                {
                    // Runs even if an assertion fails, so offline mode does not carry over into
                    // later tests.
                    Environment.SetEnvironmentVariable(Android.Net.ConnectivityManager.OfflineVariable, null);
                }
            }
        }

        [Fact]
        public void DescriptionOffline_TheMedicalAttentionIsKeptOnItsOwnForm()
        {
            using (var host = AppRun.SignIn())
            {
                try
                {
                    // The first form leaves the same two people marked injured on another form on
                    // the device. The medical attention checked below must therefore be read for
                    // the current form, not only by person.
                    InjureAliceAndNinaOffline(host);
                    host.Do("online");
                    InjureAliceAndNinaOffline(host);
                    host.Do("pick \"Select injured person\" Alice Brown");
                    host.Do("tap Done");
                    host.Do("tap None Selected");
                    host.Do("tap First aid");
                    host.Do("tap Done");
                    host.Do("pick \"Select injured person\" Nina Nurse");
                    host.Do("tap Done");
                    host.Do("pick \"Select injured person\" Alice Brown");
                    // After switching to Nina and back, Alice's First Aid must still be shown.
                    Assert.Contains("> First Aid", host.Do("tap Done"));
                }
                finally
                {
                    Environment.SetEnvironmentVariable(Android.Net.ConnectivityManager.OfflineVariable, null);
                }
            }
        }

        [Fact]
        public void DescriptionOffline_TheBodyMapDescriptionIsKeptOnItsOwnForm()
        {
            using (var host = AppRun.SignIn())
            {
                try
                {
                    // The same two-form setup as the medical attention test, checked here for the
                    // body map description text.
                    InjureAliceAndNinaOffline(host);
                    host.Do("online");
                    InjureAliceAndNinaOffline(host);
                    host.Do("pick \"Select injured person\" Alice Brown");
                    host.Do("tap Done");
                    host.Do("type \"Body map description\" Bruised left knee");
                    host.Do("pick \"Select injured person\" Nina Nurse");
                    host.Do("tap Done");
                    host.Do("pick \"Select injured person\" Alice Brown");
                    Assert.Contains("editor \"Body map description\": Bruised left knee", host.Do("tap Done"));
                }
                finally
                {
                    Environment.SetEnvironmentVariable(Android.Net.ConnectivityManager.OfflineVariable, null);
                }
            }
        }

        [Fact]
        public void DescriptionOpenedOffline_OffersTheVictimsAsInjuredPeople()
        {
            using (var host = AppRun.SignIn())
            {
                try
                {
                    CreateForm(host);
                    FillDetailsAndType(host);
                    // Going offline before choosing victims means the description page must take
                    // the injured candidates from the device.
                    host.Do("offline");
                    ChooseAliceAndNinaAsVictims(host);
                    host.Do("tap Yes#3");
                    string injured = host.Do("tap Select");
                    Assert.Contains("- Alice Brown", injured);
                    Assert.Contains("- Nina Nurse", injured);
                }
                finally
                {
                    Environment.SetEnvironmentVariable(Android.Net.ConnectivityManager.OfflineVariable, null);
                }
            }
        }

        [Fact]
        public void DescriptionOffline_InjuredPeopleOpenedAgainStayTicked()
        {
            using (var host = AppRun.SignIn())
            {
                try
                {
                    InjureAliceAndNinaOffline(host);
                    // The summary shows both names, and tapping it reopens the list with both
                    // still ticked.
                    host.Do("tap Alice Brown, Nina Nurse");
                    Assert.Contains("> Alice Brown, Nina Nurse", host.Do("tap Done"));
                }
                finally
                {
                    Environment.SetEnvironmentVariable(Android.Net.ConnectivityManager.OfflineVariable, null);
                }
            }
        }

        [Fact]
        public void Submit_TheSupportPlanKeptOnTheDeviceKeepsItsCreator()
        {
            using (var host = AppRun.SignIn())
            {
                var form = CreateForm(host);
                FillDetailsAndType(host);
                host.Do("tap Next");
                host.Do("type Description Alice slipped on the wet lounge floor near the window and fell on her side.");
                host.Do("tap No");
                AnswerTheOtherDescriptionQuestionsNo(host);
                host.Do("tap Next");
                host.Do("tap High");
                host.Do("tap Next");
                host.Do("tap N/A");

                int formId = (int)form["Id"];
                // Reads the support plan that the device keeps for this form, blocking with
                // Result. FirstOrDefault returns null if no plan is stored.
                var plan = Evsavik.Dal.LocalDatabaseService.Instance.ValvodexSupportPlanTable.Where(x => x.ValvodexFormId == formId).FirstOrDefaultAsync().Result;
                // The plan's creator id is expected to be 1.
                Assert.Equal(1, plan.SupportPlanCreatedById);
            }
        }

        [Fact]
        public void BoardOffline_TheFiltersOfferTheStoredHomes_AndShowAllShowsTheFormsAgain()
        {
            using (var host = AppRun.SignIn())
            {
                try
                {
                    CreateForm(host);
                    // Opening the board once while online lets the homes for the offline filter be
                    // stored first.
                    host.Do("menu");
                    host.Do("tap Incident Board");
                    host.Do("offline");
                    host.Do("menu");
                    host.Do("tap Incident Board");
                    host.Do("tap Filter");
                    host.Do("pick Home Willow Lodge");
                    // The only form was made for Oak House, so filtering on Willow Lodge leaves
                    // the board empty.
                    Assert.Contains("No incident forms found", host.Do("tap Apply Filters"));
                    host.Do("tap Filter");
                    // Show All clears the filter, and the Oak House form shows again.
                    Assert.Contains("Alice Brown | In progress", host.Do("tap Show All"));
                }
                finally
                {
                    Environment.SetEnvironmentVariable(Android.Net.ConnectivityManager.OfflineVariable, null);
                }
            }
        }
    }
}
