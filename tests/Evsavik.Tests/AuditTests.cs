/*
 * Walks generic audits through the app's pages with a scripted host and checks the screens
 * alongside the records the app leaves in the server's store. Most tests begin an Infection
 * Control Audit at Oak House through a helper that returns the new instance's record from the
 * store. Later assertions read that same object, so state the server writes into it, such as
 * StateKey after a submit, shows without another lookup. Several tests edit store records
 * directly, then reopen the instance from its history to check that the app still loads it. Every
 * test ends with a wait so background loads finish before the host is disposed.
 */
using System;
using System.IO;
using System.Linq;
using Launcher;
using Newtonsoft.Json.Linq;
using Xunit;
using Store = Evsavik.StandInServer.Program;

namespace Evsavik.Tests
{
    /// <summary>
    /// A generic audit from the dashboard's AUDITS item to its submission, through the app's
    /// pages against the stand-in server (audit type 1, "Infection Control Audit", has one question of
    /// each answer type).
    /// </summary>
    public class AuditTests : IDisposable
    {
        /// <summary>
        /// The app remembers the section last opened in a static; the next test's app in this
        /// process starts without it, as a newly started app does.
        /// </summary>
        public void Dispose()
        {
            // xUnit builds and disposes a new class instance for each test, so this runs after
            // every test.
            Evsavik.Helpers.ApplicationContext.selectedSection = null;
        }

        #region Helpers

        /// <summary>Signs in and begins a new Infection Control Audit at Oak House; returns the new instance's server record.</summary>
        private static JObject BeginInfectionControlAudit(Host host)
        {
            host.Do("menu");
            host.Do("tap AUDITS");
            host.Do("tap Oak House");
            host.Do("tap Infection Control Audit");
            // Begin audit creates the instance on the server before the question tabs open.
            host.Do("tap Begin audit");
            // The app remembers the last section opened; the questions start from the first one.
            host.Do("tap Hand hygiene");
            // The last matching record is taken as the instance this call just began.
            return Instances().Last();
        }

        /// <summary>
        /// Begins a Staff Supervision Audit at Oak House, goes offline and saves the new employee
        /// Olga Owen (with the first grade row, Care Assistant, grade 3) under the given
        /// identifier, then goes online and resumes, which syncs her.
        /// </summary>
        internal static void AddOlgaOwenOfflineToANewStaffSupervisionAudit(Host host, string identifier)
        {
            host.Do("menu");
            host.Do("tap AUDITS");
            host.Do("tap Oak House");
            host.Do("tap Staff Supervision Audit");
            host.Do("tap Begin audit");
            // Going offline only after Begin audit keeps the instance on the server, so only the
            // employee save happens offline.
            host.Do("offline");
            host.Do("tap newaddicon.png");
            host.Do("type Forename Olga");
            host.Do("type Surname Owen");
            host.Do("type \"Employee identifier\" " + identifier);
            host.Do("pick JoiningDate 2025-01-06");
            host.Do("tap No grade selected");
            // The grade row shows as its model's type name; tapping it picks the first row.
            host.Do("tap Evsavik.Models.EmployeeGradeModel");
            host.Do("tap Done");
            host.Do("tap Save");
            host.Do("online");
            // The sync runs in the background after resume, so the offline test polls the store
            // for the employee.
            host.Do("resume");
        }

        /// <summary>From the audit's tabs back to its history, opening the newest of today's rows.</summary>
        private static void OpenNewestAgain(Host host)
        {
            host.Do("back");
            host.Do("tap Infection Control Audit");
            // History rows show the creation day as dd.MM.yyyy. When n of today's rows are on
            // screen, the command adds '#n' to tap the nth row, e.g. three rows end the command in
            // '#3', while a single row gives the bare date.
            string row = DateTime.Today.ToString("dd.MM.yyyy");
            int rows = host.Screen().Split('\n').Count(x => x.Contains(row));
            host.Do("tap " + row + (rows > 1 ? "#" + rows : string.Empty));
        }

        /// <summary>Oak House's instances of the audit type (1, Infection Control, by default) on the server.</summary>
        private static JObject[] Instances(int auditTypeId = 1)
        {
            lock (Store.Store.Sync)
            {
                // The int? casts give null for a missing field, so records without these fields
                // are skipped instead of throwing. ToArray copies the matches while the lock is
                // still held.
                return Store.Store.Items("auditInstances").Where(x => (int?)x["GenericAuditTypeId"] == auditTypeId && (int?)x["HomeId"] == 1).ToArray();
            }
        }

        /// <summary>The instance's question of the template question (e.g. 101), as the server holds it.</summary>
        private static JObject Question(JObject instance, int templateId)
        {
            lock (Store.Store.Sync)
            {
                // Question records are keyed by instance id and template id joined by a dash, e.g.
                // instance 7 with template 101 gives 7-101.
                return Store.Store.Find("questionInstances", "QuestionInstanceCustomId", $"{instance["Id"]}-{templateId}");
            }
        }

        private static string Answer(JObject instance, int templateId)
        {
            // Only the first selected answer counts; a missing question or answer list gives null.
            var answer = Question(instance, templateId)?["SelectedAnswers"]?.FirstOrDefault();
            // TextValue wins when present, else AnswerDescription. The conditional binds more
            // loosely than ??, so the null guard covers the whole fallback.
            return answer == null ? null : (string)answer["TextValue"] ?? (string)answer["AnswerDescription"];
        }

        private static void AnswerEveryQuestion(Host host)
        {
            // The taps follow screen order, first section then second: 101 Compliant, 102 Fully
            // met, 103 Amber and 112 Compliant, then 105 to 111 in Equipment and records, as the
            // answers test's checks map them.
            host.Do("tap COMPLIANT");
            host.Do("tap FULLY MET");
            host.Do("tap AMBER");
            // '#2' names the second COMPLIANT button on screen, since the first is the one already
            // tapped.
            host.Do("tap COMPLIANT#2");
            host.Do("tap Equipment and records");
            host.Do("type NumericEntry 4");
            host.Do("type TextEditor Bins are full");
            // Leaving an editor saves the question as it stands (OnDoneClicked); that save ends before the text's.
            host.Do("done TextEditor");
            host.Do("tap Save");
            // The pickers take year-month-day and hour:minute text. The server holds the date as
            // day-month-year with dashes and the time with seconds, e.g. 09:30 becomes 09:30:00.
            host.Do("pick Datepicker 2026-12-01");
            host.Do("pick ClockPicker 09:30");
            host.Do("pick Select Option Neglect");
            host.Do("tap COMPLIANT");
            host.Do("tap FULLY MET");
        }

        private static void RaiseActionForFirstQuestion(Host host)
        {
            // The ACTIONS tab lists questions whose answer asks for an action; after AMBER, the
            // first Action required belongs to question 103, as the action test checks.
            host.Do("tap ACTIONS");
            host.Do("tap Action required");
            host.Do("pick Choose Level Home");
            host.Do("type Action title Replace sink taps");
            host.Do("type Short description Two taps leak");
            host.Do("pick Choose Priority High");
            // A due date a week ahead keeps the action in the future.
            host.Do("pick DueDate " + DateTime.Today.AddDays(7).ToString("yyyy-MM-dd"));
            host.Do("pick Choose Category Environment");
            host.Do("pick Select Employee Mary Manager");
            // '#2' picks the second employee picker.
            host.Do("pick Select Employee#2 Nina Nurse");
            host.Do("tap Save");
            host.Do("OK");
        }

        #endregion

        [Fact]
        public void BeginAudit_FromTheHomesTasks_CreatesAnInstanceOnTheServer_AndOpensItsQuestions()
        {
            using (var host = AppRun.SignIn())
            {
                // Counting first lets the check tolerate instances that earlier tests left in the
                // store.
                int before = Instances().Length;
                host.Do("menu");
                host.Do("tap AUDITS");
                Assert.Contains("Willow Lodge", host.Screen());
                host.Do("tap Oak House");
                Assert.Contains("[GenericAuditsDashboardView]", host.Screen());
                Assert.Contains("Infection Control Audit", host.Screen());
                host.Do("tap Infection Control Audit");
                Assert.Contains("[ViewInstancesView]", host.Screen());
                host.Do("tap Begin audit");

                // Exactly one new instance confirms that Begin audit stored it once.
                Assert.Equal(before + 1, Instances().Length);
                Assert.Contains("[CustomTabbedPageView]", host.Screen());
                Assert.Contains("Staff wash their hands before and after care.", host.Screen());
                // The tasks page's reference data loads in the background; it ends before the app closes.
                host.Do("wait 3");
            }
        }

        [Fact]
        public void Answers_OfEveryType_ReachTheServer_AndShowAgainWhenTheInstanceIsOpenedAnew()
        {
            using (var host = AppRun.SignIn())
            {
                var instance = BeginInfectionControlAudit(host);
                // The note on the first question is stored as its QuestionComment once the editor
                // is left.
                host.Do("type NotesEditor Seen at lunch");
                host.Do("done NotesEditor");
                AnswerEveryQuestion(host);
                // The sub-question (1-111) shows once its parent is answered compliant.
                Assert.Contains("Are the records signed by the shift lead?", host.Screen());

                Assert.Equal("Compliant", Answer(instance, 101));
                Assert.Equal("Seen at lunch", (string)Question(instance, 101)["QuestionComment"]);
                Assert.Equal("Fully met", Answer(instance, 102));
                Assert.Equal("Amber", Answer(instance, 103));
                Assert.Equal("Compliant", Answer(instance, 112));
                Assert.Equal("4", Answer(instance, 105));
                Assert.Equal("Bins are full", Answer(instance, 106));
                Assert.Equal("01-12-2026", Answer(instance, 107));
                Assert.Equal("09:30:00", Answer(instance, 108));
                Assert.Equal("Neglect", Answer(instance, 109));
                Assert.Equal("Compliant", Answer(instance, 110));
                Assert.Equal("Fully met", Answer(instance, 111));

                // Reopening from the history loads the instance again, so the checks below read
                // back the answers that were saved.
                OpenNewestAgain(host);
                host.Do("tap Equipment and records");
                Assert.Contains("entry (NumericEntry): 4", host.Screen());
                Assert.Contains("editor (TextEditor): Bins are full", host.Screen());
                // The time shows without the seconds the server holds.
                Assert.Contains("time (ClockPicker): 09:30", host.Screen());
                Assert.Contains("picker \"Select Option\": Neglect", host.Screen());
                host.Do("wait 3");
            }
        }

        [Fact]
        public void ActionRaisedFromAnAmberAnswer_ReachesTheServer_AndIsListedInTheActionsTab()
        {
            using (var host = AppRun.SignIn())
            {
                var instance = BeginInfectionControlAudit(host);
                // An AMBER answer on 103 makes that question ask for an action.
                host.Do("tap AMBER");
                RaiseActionForFirstQuestion(host);

                Assert.Contains("[CustomTabbedPageView]", host.Screen());
                Assert.Contains("ID: " + instance["Id"] + "-103 | Rate the condition of the hand-wash sinks. | Replace sink taps", host.Screen());
                // The first selected answer's ActionId links the question to the new action
                // record.
                var actionId = (int?)Question(instance, 103)["SelectedAnswers"][0]["ActionId"];
                Assert.NotNull(actionId);
                lock (Store.Store.Sync)
                {
                    Assert.Equal("Replace sink taps", (string)Store.Store.Find("actions", "ActionId", actionId)?["ActionTitle"]);
                }
                host.Do("wait 3");
            }
        }

        [Fact]
        public void Summary_OutcomeCommentAuditorAndRisk_ReachTheServer()
        {
            using (var host = AppRun.SignIn())
            {
                var instance = BeginInfectionControlAudit(host);
                host.Do("tap SUMMARY");
                // Picking Requires Improvement leaves the outcome name Some concerns on the
                // record. The auditor picker's label carries an identifier that the stored full
                // name drops.
                host.Do("pick OutcomePicker Requires Improvement");
                host.Do("pick AuditorPicker Nina Nurse - Qq123403c");
                host.Do("type OverallCommentsEditor All fine overall");
                host.Do("tap Save comment");
                host.Do("tap YES");
                host.Do("pick RiskCategoryPicker Infection risk");
                host.Do("pick RiskLikelihoodPicker Possible");
                // Impacts is a multi-select list closed with Done.
                host.Do("tap Impacts");
                host.Do("tap Staff");
                host.Do("tap Done");
                host.Do("pick RiskHazardPicker Medium");
                host.Do("type RiskTitleEntry Sink leak");
                host.Do("type RiskCommentEditor Water on floor");
                host.Do("tap Save risk");

                lock (Store.Store.Sync)
                {
                    Assert.Equal("Some concerns", (string)instance["AuditOutcomeStatusName"]);
                    Assert.Equal("Nina Nurse", (string)instance["AuditedByFullName"]);
                    // The overall comment lands as a timeline entry of this instance.
                    var timeline = Store.Store.Items("auditTimeline").Where(x => (int?)x["AuditInstanceId"] == (int)instance["Id"]).ToList();
                    Assert.Contains(timeline, x => (string)x["TimeLineComment"] == "All fine overall");
                    Assert.Contains(Store.Store.Items("risks"), x => (int?)x["AuditInstanceId"] == (int)instance["Id"] && (string)x["Title"] == "Sink leak");
                }
                host.Do("wait 3");
            }
        }

        [Fact]
        public void Submit_RefusesAnIncompleteAudit_ThenSubmitsTheCompleteOne_SendsTheEmail_AndItCanBeReopened()
        {
            using (var host = AppRun.SignIn())
            {
                var instance = BeginInfectionControlAudit(host);
                host.Do("tap SUMMARY");
                host.Do("tap Submit Audit");
                // Submitting with questions unanswered shows this alert and leaves the server's
                // StateKey at InProgress.
                Assert.Contains("Please fill all the mandatory fields to submit the audit", host.Screen());
                host.Do("OK");
                Assert.Equal("InProgress", (string)instance["StateKey"]);

                host.Do("tap QUESTIONS");
                AnswerEveryQuestion(host);
                RaiseActionForFirstQuestion(host);
                // The number and the abuse type also ask for an action: none is needed, with a reason.
                host.Do("tap Action not required#2");
                host.Do("type Comment Count is fine");
                host.Do("tap OK");
                host.Do("tap Action not required#2");
                host.Do("type Comment Reported already");
                host.Do("tap OK");
                host.Do("tap SUMMARY");
                host.Do("pick OutcomePicker Good");
                // With the outcome set and the remaining actions either raised or declined with a
                // reason, the submit goes through.
                host.Do("tap Submit Audit");

                Assert.Equal("Submitted", (string)instance["StateKey"]);
                Assert.Contains("[ Reopen audit ]", host.Screen());
                lock (Store.Store.Sync)
                {
                    // A submit records an email for the instance in sentEmails.
                    Assert.Contains(Store.Store.Items("sentEmails"), x => (int?)x["InstanceId"] == (int)instance["Id"]);
                }

                // The report tab shows the server's report of this instance, saved on the device.
                string pdf = host.Do("tap REPORT").Split('\n').Select(x => x.Trim()).Single(x => x.StartsWith("pdf: ")).Substring(5);
                // Substring(5) strips the 'pdf: ' prefix, leaving the local file's path.
                Assert.Contains("Audit report " + instance["Id"], File.ReadAllText(pdf));
                host.Do("tap SUMMARY");

                // Reopen sets StateKey back to InProgress and turns the button back into Submit
                // Audit.
                host.Do("tap Reopen audit");
                Assert.Equal("InProgress", (string)instance["StateKey"]);
                Assert.Contains("[ Submit Audit ]", host.Screen());
                // The reopened instance keeps its audit type and home, so it stays in the audit's history.
                Assert.Equal(1, (int)instance["GenericAuditTypeId"]);
                Assert.Equal(1, (int)instance["HomeId"]);
                host.Do("wait 3");
            }
        }

        [Fact]
        public void Photo_TakenOnAQuestion_ReachesTheServer_IsCounted_Downloads_AndIsRemoved()
        {
            string picture = Path.Combine(Device.DataFolder, "hand-wash-sink.jpg");
            // A few fixed bytes serve as the picture; the checks compare bytes, not image content.
            File.WriteAllBytes(picture, new byte[] { 0xFF, 0xD8, 0x42, 0xFF, 0xD9 });
            using (var host = AppRun.SignIn())
            {
                var instance = BeginInfectionControlAudit(host);
                host.Do("tap Attachments (0)");
                host.Do("tap Add");
                // Add Photo opens the camera page; the file command then hands it the picture's
                // path.
                Assert.Contains("== Camera ==", host.Do("Add Photo"));
                // The page keeps its busy indicator while it shows the upload's, the download's and the delete's message.
                host.BusyWait = TimeSpan.FromSeconds(1);
                Assert.Contains("Image Uploaded Successfully", host.Do("file " + picture));
                int questionId = (int)Question(instance, 101)["Id"];
                string name;
                lock (Store.Store.Sync)
                {
                    var stored = Store.Store.Items("questionFiles").Single(x => (int?)x["QuestionInstanceId"] == questionId);
                    // The server holds the upload as Base64, which must decode to exactly the
                    // bytes written.
                    Assert.Equal(File.ReadAllBytes(picture), Convert.FromBase64String((string)stored["Content"]));
                    name = (string)stored["Name"];
                }
                Assert.Contains("- " + name, host.Do("OK"));

                host.Do("back");
                // The attachment button's label carries the count, now 1.
                Assert.Contains("Attachments (1)", host.Screen());
                host.Do("tap Attachments (1)");
                Assert.Contains("File downloaded successfully", host.Do("tap " + name));
                host.Do("OK");
                // The download lands under its stored name in the folder that ISqLite's
                // GetLocalPath returns.
                var downloaded = Path.Combine(Xamarin.Forms.DependencyService.Get<Evsavik.Interfaces.ISqLite>().GetLocalPath(), name);
                Assert.Equal(File.ReadAllBytes(picture), File.ReadAllBytes(downloaded));

                // hold long-presses the row and picks its Delete action; yes confirms.
                Assert.Contains("Do you want to delete the selected file?", host.Do("hold " + name + " Delete"));
                Assert.Contains("No images", host.Do("yes"));
                lock (Store.Store.Sync)
                {
                    // The file may stay in the store as long as it is no longer active for this
                    // question.
                    Assert.DoesNotContain(Store.Store.Items("questionFiles"), x => (int?)x["QuestionInstanceId"] == questionId && (bool)x["IsActive"]);
                }
                host.Do("wait 3");
            }
        }

        [Fact]
        public void ReferToQuestion_SavesTheReferenceAsTheQuestionsComment_AndKeepsItWhenReopened()
        {
            using (var host = AppRun.SignIn())
            {
                var instance = BeginInfectionControlAudit(host);
                host.Do("tap Refer to Question");
                Assert.Contains("[AddReferenceView]", host.Screen());
                host.Do("tap Rate the condition of the hand-wash sinks.");
                // The reference text names the chosen question by instance id and template id, and
                // it becomes 101's comment.
                string reference = $"Refer to question: {instance["Id"]}-103";
                Assert.Contains("(NotesEditor): " + reference, host.Do("tap Done"));
                Assert.Equal(reference, (string)Question(instance, 101)["QuestionComment"]);

                OpenNewestAgain(host);
                host.Do("tap Hand hygiene");
                Assert.Contains("(NotesEditor): " + reference, host.Screen());
                // On reopening, the referred question shows checked in the list.
                Assert.Contains("(icon checkradio.png) | Rate the condition of the hand-wash sinks.", host.Do("tap Refer to Question"));
                host.Do("wait 3");
            }
        }

        [Fact]
        public void SectionIsMarkedCompleted_WhenAnUnansweredMultiAnswerQuestionComesBeforeTheAnsweredOnes()
        {
            using (var host = AppRun.SignIn())
            {
                var instance = BeginInfectionControlAudit(host);
                // The optional multi-answer question (104) first in its section, before 101-103.
                lock (Store.Store.Sync)
                {
                    // Changing the found object changes the store's record, so OrderIndex 0 takes
                    // effect when the instance is opened again.
                    Store.Store.Find("questionInstances", "QuestionInstanceCustomId", instance["Id"] + "-104")["OrderIndex"] = 0;
                }
                OpenNewestAgain(host);
                host.Do("tap Hand hygiene");
                // \r is dropped so the check holds with either line ending; at first the section
                // row carries no status.
                Assert.Contains("- Hand hygiene\n", host.Screen().Replace("\r", string.Empty));
                // COMPLIANT#1 is the multi-answer question's sub-question, now shown first.
                host.Do("tap COMPLIANT#2");
                host.Do("tap FULLY MET");
                host.Do("tap GREEN");

                // Once 101 to 103 are answered the section reads Completed, even though the
                // optional 104 ahead of them stays unanswered.
                Assert.Contains("- Hand hygiene | Completed", host.Screen());
                host.Do("wait 3");
            }
        }

        [Fact]
        public void Summary_ShowsTheInstancesHomeAndCreationDate()
        {
            using (var host = AppRun.SignIn())
            {
                var instance = BeginInfectionControlAudit(host);
                host.Do("tap SUMMARY");

                Assert.Contains("Audit summary\n  Oak House\n", host.Screen().Replace("\r", string.Empty));
                // The expected text uses DateTime.ToString with the current culture.
                Assert.Contains("Created: " + ((DateTime)instance["CreatedDate"]).ToString(), host.Screen());
                host.Do("wait 3");
            }
        }

        [Fact]
        public void StaffSupervision_NewEmployeeReachesTheServer_ShowsOnTheEmployeesPage_AndAssigningItOpensTheQuestions()
        {
            using (var host = AppRun.SignIn())
            {
                host.Do("menu");
                host.Do("tap AUDITS");
                host.Do("tap Oak House");
                host.Do("tap Staff Supervision Audit");
                host.Do("tap Begin audit");
                Assert.Contains("[AuditEmployeesView]", host.Screen());
                host.Do("tap newaddicon.png");
                host.Do("type Forename Paul");
                host.Do("type Surname Porter");
                host.Do("type \"Employee identifier\" PP-77");
                host.Do("pick JoiningDate 2025-01-06");
                host.Do("tap No grade selected");
                // The grades list shows its rows as they are: the first (sorted) is Care Assistant.
                host.Do("tap Evsavik.Models.EmployeeGradeModel");
                host.Do("tap Done");
                // The grade list reports one of its three rows selected.
                Assert.Contains("[ 1 selected out of 3 ]", host.Screen());
                host.Do("tap Save");

                JObject employee;
                lock (Store.Store.Sync)
                {
                    employee = Store.Store.Find("employees", "EmployeeIdentifier", "PP-77");
                }
                Assert.NotNull(employee);
                // HomeId 1 is Oak House, the home where the audit began.
                Assert.Equal(1, (int)employee["HomeId"]);
                Assert.Contains("[AuditEmployeesView]", host.Screen());
                Assert.Contains("- Paul Porter", host.Screen());

                host.Do("tap Paul Porter");
                Assert.Contains("[CustomTabbedPageView]", host.Screen());
                Assert.Contains("Has a supervision meeting been held this quarter?", host.Screen());
                // Assigning the employee writes its id into the newest Staff Supervision instance,
                // audit type 3.
                Assert.Equal((int)employee["Id"], (int?)Instances(3).Last()["EmployeeId"]);
                host.Do("wait 3");
            }
        }

        [Fact]
        public void MattressAudit_AddRoom_AssignMattressType_BeginItsAudit_ReachTheServer_AndShowOnReopening()
        {
            using (var host = AppRun.SignIn())
            {
                host.Do("menu");
                host.Do("tap AUDITS");
                host.Do("tap Oak House");
                host.Do("tap Mattress Audit");
                Assert.Contains("[MattressAuditView]", host.Screen());
                host.Do("tap newaddicon.png");
                host.Do("type RoomNumberEntry 12");
                host.Do("pick MattressTypePicker Foam");
                host.Do("tap Save");
                Assert.Contains("| 12 | Mattress Type | : | Foam |", host.Screen());

                JObject room;
                lock (Store.Store.Sync)
                {
                    // Single requires exactly one room 12 at Oak House.
                    room = Store.Store.Items("rooms").Single(x => (int?)x["HomeId"] == 1 && (int?)x["RoomNumber"] == 12);
                }
                // The new room is the third of Oak House's rooms.
                host.Do("tap Edit#3");
                host.Do("pick MattressTypePicker Air flow");
                host.Do("tap Save");
                // Air flow is mattress type 2; the room object shows the server's update in place.
                Assert.Equal(2, (int?)room["MattressTypeId"]);

                host.Do("tap Start#3");
                Assert.Contains("[CustomTabbedPageView]", host.Screen());
                Assert.Contains("Is the mattress free from stains and damage?", host.Screen());
                // Starting the room's audit creates a Mattress Audit instance, type 5, tied to the
                // room.
                Assert.Equal((int)room["Id"], (int?)Instances(5).Last()["RoomId"]);

                host.Do("back");
                host.Do("tap Mattress Audit");
                // Reopening the list shows the new type and the in-progress audit on the room's
                // row.
                Assert.Contains("| 12 | Mattress Type | : | Air flow | Audit status | : | In progress |", host.Screen());
                host.Do("wait 3");
            }
        }

        [Fact]
        public void Reopen_OfASubmittedAuditWithNoLocalCopy_ReopensItOnTheServer()
        {
            using (var host = AppRun.SignIn())
            {
                var instance = BeginInfectionControlAudit(host);
                lock (Store.Store.Sync)
                {
                    // The instance is marked submitted straight in the store, so the app learns of
                    // it only on reload.
                    instance["StateKey"] = "Submitted";
                    instance["IsEditable"] = false;
                    instance["SubmittedDate"] = DateTime.Now;
                }
                OpenNewestAgain(host);
                host.Do("tap SUMMARY");
                // Clearing the app's local instance copies, and waiting for that to finish, leaves
                // the server as the only copy the reopen can act on.
                Evsavik.Dal.LocalDatabaseService.Instance.ClearAllContent<Evsavik.Dal.Entities.Audits.GenericAuditInstanceStringEntity>().Wait();
                host.Do("tap Reopen audit");

                Assert.Equal("InProgress", (string)instance["StateKey"]);
                host.Do("wait 3");
            }
        }

        [Fact]
        public void QuestionsShow_WhenAPickListAnswerSavedOnTheServerIsNotInItsAnswerList()
        {
            using (var host = AppRun.SignIn())
            {
                var instance = BeginInfectionControlAudit(host);
                lock (Store.Store.Sync)
                {
                    // The saved answer is one the pick list doesn't hold; the page must still show
                    // the question.
                    Question(instance, 109)["SelectedAnswers"] = new JArray(new JObject { ["AnswerId"] = 9999, ["AnswerDescription"] = "Other" });
                }
                OpenNewestAgain(host);
                host.Do("tap Equipment and records");

                Assert.Contains("What type of abuse was suspected, if any?", host.Screen());
                host.Do("wait 3");
            }
        }

        [Fact]
        public void QuestionsShow_WhenATimeAnswerSavedOnTheServerIsEmpty()
        {
            using (var host = AppRun.SignIn())
            {
                var instance = BeginInfectionControlAudit(host);
                lock (Store.Store.Sync)
                {
                    // An empty TextValue on the time question must not stop the page from showing
                    // it.
                    Question(instance, 108)["SelectedAnswers"] = new JArray(new JObject { ["AnswerId"] = 801, ["AnswerDescription"] = "Time", ["TextValue"] = "" });
                }
                OpenNewestAgain(host);
                host.Do("tap Equipment and records");

                Assert.Contains("At what time does the daily cleaning round start?", host.Screen());
                host.Do("wait 3");
            }
        }

        [Fact]
        public void ActionsTab_ListsThePendingAction_WhenATextQuestionWasSavedBlank()
        {
            using (var host = AppRun.SignIn())
            {
                var instance = BeginInfectionControlAudit(host);
                host.Do("tap AMBER");
                lock (Store.Store.Sync)
                {
                    // Marking 106 as required makes its blank save matter for the actions tab.
                    Question(instance, 106)["IsAnswerRequired"] = true;
                }
                OpenNewestAgain(host);
                host.Do("tap Equipment and records");
                // Saved blank, the required text question holds no selected answers; leaving its editor stores it so.
                host.Do("tap Save");
                host.Do("done TextEditor");

                // The action that 103 asks for after AMBER must still be listed on the tab.
                Assert.Contains("ID: " + instance["Id"] + "-103 | Rate the condition of the hand-wash sinks.", host.Do("tap ACTIONS"));
                host.Do("wait 3");
            }
        }

        [Fact]
        public void ReferToQuestion_ASectionWithoutQuestions_ShowsNoneOfThePreviousSectionsQuestions()
        {
            using (var host = AppRun.SignIn())
            {
                var instance = BeginInfectionControlAudit(host);
                // Every question of the instance in Hand hygiene: Equipment and records has none.
                lock (Store.Store.Sync)
                {
                    // Editing the found records in place moves the questions for the app's next
                    // load.
                    foreach (var question in Store.Store.Items("questionInstances").Where(x => (int?)x["AuditInstanceId"] == (int)instance["Id"]))
                    {
                        question["SectionId"] = 11;
                    }
                }
                OpenNewestAgain(host);
                host.Do("tap Hand hygiene");
                Assert.Contains("| Hand gel is available at every entrance.", host.Do("tap Refer to Question"));

                // Picking the empty section must clear the list rather than keep the previous
                // section's questions.
                Assert.DoesNotContain("| Hand gel is available at every entrance.", host.Do("pick \"Select section\" Equipment and records"));
                host.Do("wait 3");
            }
        }

        [Fact]
        public void StaffSupervision_NewEmployeeSavedOffline_ReachesTheServerWithItsGrade_WhenTheAppResumesOnline()
        {
            using (var host = AppRun.SignIn())
            {
                try
                {
                    AddOlgaOwenOfflineToANewStaffSupervisionAudit(host, "OO-11");

                    JObject employee = null;
                    // The sync runs in the background after resume, so the store is polled up to
                    // 50 times at 100 ms, about five seconds in all.
                    for (int i = 0; i < 50 && employee == null; i++)
                    {
                        lock (Store.Store.Sync)
                        {
                            employee = Store.Store.Find("employees", "EmployeeIdentifier", "OO-11");
                        }
                        System.Threading.Thread.Sleep(100);
                    }
                    Assert.NotNull(employee);
                    // Values<int> lists the stored grade ids, and the first grade row has id 3. A
                    // missing array gives null, which fails the check.
                    Assert.Equal(new[] { 3 }, (employee["EmployeeGradeIds"] as JArray)?.Values<int>());
                    host.Do("wait 3");
                }
                finally
                {
                    // Clearing the variable in finally keeps a failed run from leaving the next
                    // test offline.
                    Environment.SetEnvironmentVariable(Android.Net.ConnectivityManager.OfflineVariable, null);
                }
            }
        }
    }
}
