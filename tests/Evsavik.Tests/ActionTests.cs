/*
 * Drives the app's actions tab through a scripted host and checks two things: the screen text that
 * each host command returns, and the action records left in the server's store. A shared helper
 * signs in and runs an optional set-up that seeds an action straight into the store. It then taps
 * through to the home's actions tab, so the tab's first load already includes the seeded action.
 * Every read or write of the store holds its Sync lock, because the server handles the app's
 * requests against that same store while a test runs.
 */
using System;
using System.Linq;
using Android.Net;
using Evsavik.StandInServer;
using Host = Launcher.Host;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Evsavik.Tests
{
    /// <summary>
    /// The actions tab of a home's tasks. Create an action that belongs to no
    /// audit, edit/comment/archive an action, filter the folders.
    /// </summary>
    public class ActionTests
    {
        /// <summary>Signs in, runs the set-up on the (then running) server and opens Oak House's actions tab (folders by audit type).</summary>
        private static Host OpenActionsTab(Action setUp = null)
        {
            var host = AppRun.SignIn();
            setUp?.Invoke();
            host.Do("menu");
            host.Do("tap AUDITS");
            host.Do("tap Oak House");
            host.Do("tap Actions");
            return host;
        }

        /// <summary>Puts an open action of Oak House on the server, under the given audit type.</summary>
        private static JObject AddAction(string title, int auditTypeId, DateTime due)
        {
            lock (Program.Store.Sync)
            {
                // Save is given the key field's name and returns the stored object, which carries
                // an ActionId the caller never set, so tests read the new id from it. StatusFk 1
                // is Pending. The DateDue format writes the date with a literal T and a midnight
                // time.
                return Program.Store.Save("actions", new JObject
                {
                    ["ActionTitle"] = title,
                    ["ActionDescription"] = "Set up by the test.",
                    ["HomeId"] = 1,
                    ["HomeName"] = "Oak House",
                    ["AuditTypeId"] = auditTypeId,
                    ["CategoryFk"] = 2,
                    ["CategoryDesc"] = "Clinical",
                    ["PriorityFK"] = 2,
                    ["PriorityDesc"] = "Medium",
                    ["PriorityShort"] = "M",
                    ["StatusFk"] = 1,
                    ["StatusDescription"] = "Pending",
                    ["StartDate"] = "2025-01-06T00:00:00",
                    ["DateDue"] = due.ToString("yyyy-MM-ddT00:00:00"),
                    ["OwnerFk"] = 1,
                    ["OwnerString"] = "Mary Manager",
                    ["ActionOwnerFullName"] = "Mary Manager",
                    ["CreatedByFk"] = 1,
                    ["CreatedByFullName"] = "Mary Manager",
                    ["IsArchived"] = false,
                    ["LevelId"] = 1
                }, "ActionId");
            }
        }

        [Fact]
        public void CreateAction_WithNoAudit_ReachesTheServer_WithThePickedLookups()
        {
            // A six-character slice of a new GUID makes the title unique, so finding by title
            // later picks this run's action and not one left by an earlier run.
            string title = "Gate latch " + Guid.NewGuid().ToString("N").Substring(0, 6);
            using (var host = OpenActionsTab())
            {
                var form = host.Do("tap Create Action");
                // Each host command returns the screen's text: a bracketed name identifies the
                // page shown, and braces list a picker's options separated by bars.
                Assert.Contains("[RequiredActionView]", form);
                // The pickers offer the server's lookups (the action filters).
                Assert.Contains("{High | Medium | Low}", form);
                Assert.Contains("{Clinical | Environment | Staffing}", form);
                Assert.Contains("{Pending | In Progress | On Hold | Completed}", form);
                Assert.Contains("Nina Nurse", form);

                host.Do("pick Choose Level Home");
                host.Do("type Action title " + title);
                host.Do("type Short description The latch is broken");
                host.Do("pick Choose Priority High");
                host.Do("pick DueDate 2030-06-30");
                host.Do("pick Choose Category Environment");
                host.Do("pick Choose Status Pending");
                // Please select opens the multi-select list; Done closes it and reports how many
                // of its four entries are picked.
                Assert.Contains("S2 Risk", host.Do("tap Please select"));
                host.Do("tap S2 Risk");
                Assert.Contains("1 of 4 selected", host.Do("tap Done"));
                host.Do("pick Owner Mary Manager");
                // Save raises an alert; OK dismisses it and brings back the folders page.
                Assert.Contains("Action Created", host.Do("tap Save"));
                Assert.Contains("[ActionFoldersView]", host.Do("OK"));
            }

            JObject created;
            lock (Program.Store.Sync)
            {
                created = Program.Store.Find("actions", "ActionTitle", title);
            }
            Assert.NotNull(created);
            // No audit was chosen, so the stored AuditTypeId must read as null.
            Assert.Null(Json.Text(Json.Get(created, "AuditTypeId")));
            Assert.Equal("1", Json.Text(Json.Get(created, "HomeId")));
            Assert.Equal("High", Json.Text(Json.Get(created, "PriorityDesc")));
            Assert.Equal("Environment", Json.Text(Json.Get(created, "CategoryDesc")));
            Assert.Equal("Pending", Json.Text(Json.Get(created, "StatusDescription")));
            // The picked list entry is stored by its name in RelatedKloes.
            Assert.Equal("S2 Risk", Json.Text(Json.Get(created, "RelatedKloes")));
            Assert.Equal("1", Json.Text(Json.Get(created, "OwnerFk")));
            // StartsWith lets the stored due date carry a time part after the day.
            Assert.StartsWith("2030-06-30", Json.Text(Json.Get(created, "DateDue")));
        }

        [Fact]
        public void EditCommentAndArchive_ReachTheServer_AndShowOnTheNextLoad()
        {
            string title = "Check the fridge log " + Guid.NewGuid().ToString("N").Substring(0, 6);
            string comment = "Log checked " + Guid.NewGuid().ToString("N").Substring(0, 6);
            int id = 0;
            // The set-up assigns id through the closure, so the seeded action's ActionId is known
            // after the using block. Audit type 4 files the action under the Monthly Medication
            // Audit folder, and a due date 30 days ahead is not in the past.
            using (var host = OpenActionsTab(() => id = Json.Int(Json.Get(AddAction(title, 4, DateTime.Today.AddDays(30)), "ActionId")).Value))
            {
                Assert.Contains(title, host.Do("tap Monthly Medication Audit"));
                var details = host.Do("tap " + title);
                Assert.Contains("[ActionDetailsView]", details);
                Assert.Contains("Pending", details);

                Assert.Contains("[EditActionView]", host.Do("tap Edit"));
                host.Do("type Add a comment " + comment);
                // The comment list shows the text and its author joined by a bar.
                Assert.Contains(comment + " | Mary Manager", host.Do("tap Add comment"));
                host.Do("pick ActionStatusPicker On Hold");
                Assert.Contains("Action Updated", host.Do("tap Save"));
                // A list row reads title, short priority and status, e.g. M for Medium and On Hold
                // after the edit.
                Assert.Contains(title + " | M | On Hold", host.Do("OK"));

                // The next load: the details, the timeline and the edit page show the changes.
                Assert.Contains("On Hold", host.Do("tap " + title));
                var timeline = host.Do("tap Action timeline");
                // Status ids run Pending 1 and On Hold 3, matching the StatusFk check at the end.
                Assert.Contains("changed Status of action from 1 to 3", timeline);
                Assert.Contains("posted comment on action: <b>" + comment, timeline);
                Assert.Contains(comment, host.Do("tap Edit"));

                // Archive here opens a page that takes a comment; the second tap confirms, and the
                // archived action drops out of the list.
                host.Do("tap Archive");
                host.Do("type Comment No longer needed");
                Assert.Contains("Action Archived", host.Do("tap Archive"));
                Assert.DoesNotContain(title, host.Do("OK"));
            }

            lock (Program.Store.Sync)
            {
                var action = Program.Store.Find("actions", "ActionId", id);
                Assert.Equal("3", Json.Text(Json.Get(action, "StatusFk")));
                Assert.True(Json.Bool(Json.Get(action, "IsArchived")));
                Assert.Contains(Program.Store.Items("actionComments"), c => Json.Text(Json.Get(c, "Content")) == comment && Json.Text(Json.Get(c, "ActionFK")) == id.ToString());
                // The comment's timeline entry is posted once; the save after it posts only its own changes.
                Assert.Single(Program.Store.Items("actionTimeline"), t => Json.Text(Json.Get(t, "ActionFk")) == id.ToString() && Json.Text(Json.Get(t, "Field")) == "Comment");
            }
        }

        [Fact]
        public void Filter_KeepsTheFoldersWithActionsInTheChosenState_AndAllBringsThemBack()
        {
            JObject action = null;
            try
            {
                // Audit type 3 files the action under the Staff Supervision Audit folder, and a
                // due date three days back makes it that folder's one overdue action.
                using (var host = OpenActionsTab(() => action = AddAction("Supervision overdue " + Guid.NewGuid().ToString("N").Substring(0, 6), 3, DateTime.Today.AddDays(-3))))
                {
                    Assert.Contains("Care Plan Audit", host.Screen());
                    // Filter opens a choice list; the next command names the option, and each kept
                    // folder row shows its count of actions in that state.
                    Assert.Contains("[Overdue]", host.Do("tap Filter"));
                    var overdue = host.Do("Overdue");
                    Assert.Contains("Staff Supervision Audit | Overdue 1", overdue);
                    Assert.DoesNotContain("Care Plan Audit", overdue);

                    host.Do("tap Filter");
                    Assert.Contains("Care Plan Audit", host.Do("All"));
                }
            }
            finally
            {
                lock (Program.Store.Sync)
                {
                    // The null check covers a failure before the set-up ran. Archiving the seeded
                    // action keeps it out of later loads, since archived actions leave the list.
                    if (action != null)
                    {
                        action["IsArchived"] = true;
                    }
                }
            }
        }

        [Fact]
        public void ArchiveCompleted_ArchivesTheActionOnTheServer()
        {
            string title = "Replace the door seal " + Guid.NewGuid().ToString("N").Substring(0, 6);
            int id = 0;
            using (var host = OpenActionsTab(() => id = Json.Int(Json.Get(AddAction(title, 4, DateTime.Today.AddDays(30)), "ActionId")).Value))
            {
                host.Do("tap Monthly Medication Audit");
                host.Do("tap " + title);
                host.Do("tap Edit");
                // With the status set to Completed, one tap on Archive archives the action,
                // without the comment page that the other archive path opens.
                host.Do("pick ActionStatusPicker Completed");
                Assert.Contains("Action Archived", host.Do("tap Archive"));
            }

            lock (Program.Store.Sync)
            {
                Assert.True(Json.Bool(Json.Get(Program.Store.Find("actions", "ActionId", id), "IsArchived")));
            }
        }

        [Fact]
        public void CreateAction_Offline_OffersTheKloesStoredOnline_UnderTheirSections()
        {
            using (var host = OpenActionsTab())
            {
                try
                {
                    // The offline command sets the connectivity environment variable; the finally
                    // clears it so the next test's app starts online.
                    host.Do("offline");
                    host.Do("tap Create Action");
                    var kloes = host.Do("tap Please select");
                    // In the list's screen text, a leading dash marks an entry and a leading hash
                    // a section heading.
                    Assert.Contains("- S2 Risk", kloes);
                    Assert.Contains("# Safe", kloes);
                }
                finally
                {
                    Environment.SetEnvironmentVariable(Android.Net.ConnectivityManager.OfflineVariable, null);
                }
            }
        }
    }
}
