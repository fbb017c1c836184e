/*
 * Tests the mock inspection pages: creating an inspection for a home, marking question tags up,
 * down or not applicable, keeping an offline tag until it reaches the server, and sorting the
 * inspection list. Seeding and reading Program.Store is done under Program.Store.Sync, because the
 * store is shared with the running app. TagStatus reads a question's StatusId for audit 1, and
 * CreatedDatesShown reads the list rows from the host.
 */
using System.Linq;
using Evsavik.StandInServer;
using Xunit;

namespace Evsavik.Tests
{
    public class MockInspectionTests
    {
        [Fact]
        public void Create_FromTheHomesList_OpensTheNewInspectionInTheWizard()
        {
            using (var host = AppRun.SignIn())
            {
                // A new inspection can only be created for a home without an active one.
                lock (Program.Store.Sync)
                {
                    // Deactivates every audit of home 2, Willow Lodge, under the lock so the app
                    // sees the change all at once.
                    foreach (var audit in Program.Store.Items("mockAudits").Where(x => (int)x["HomeId"] == 2))
                    {
                        audit["IsActive"] = false;
                    }
                }
                host.Do("menu");
                Assert.Contains("[MockInspectionHomesView]", host.Do("tap Mock Inspection - KLOE Wizard"));
                Assert.Contains("[MockInspectionsListView]", host.Do("tap Willow Lodge"));
                // The add icon first asks which scoring type to use.
                Assert.Contains("Select mock inspection type", host.Do("tap newaddicon.png"));

                // "Simple" is stored as AuditScoringType 1, which the check below relies on.
                string wizard = host.Do("Simple");
                Assert.Contains("[KLOEWizardView]", wizard);
                Assert.Contains("Are people treated with kindness and respect?", wizard);
                Assert.Single(Program.Store.Items("mockAudits"), x => (int)x["HomeId"] == 2 && (bool)x["IsActive"] && (int?)x["AuditScoringType"] == 1);

                // Going back shows the new inspection in the home's list as In progress.
                Assert.Contains("Willow Lodge | Publication Date | Overall Rating | Status | In progress", host.Do("back"));
            }
        }

        [Fact]
        public void Tags_MarkedUpDownAndNeutral_ReachTheServer_AndShowAgainWhenReopened()
        {
            using (var host = AppRun.SignIn())
            {
                host.Do("menu");
                host.Do("tap Mock Inspection - KLOE Wizard");
                host.Do("tap Oak House");
                // The first tap picks the home, and the second opens its inspection row of the
                // same name.
                Assert.Contains("[KLOEWizardView]", host.Do("tap Oak House"));

                // The first section (by name) is open: Caring.
                host.Do("tap thumbsDown1.png");
                // Tapping the open section closes it before the next section is opened.
                host.Do("tap Caring");
                host.Do("tap Effective");
                host.Do("tap thumbsUp1.png");
                host.Do("tap Effective");
                host.Do("tap Safe");
                host.Do("tap notApplicableUnAnswered.png");

                Assert.Equal(4, TagStatus("Are people treated with kindness and respect?"));
                Assert.Equal(3, TagStatus("Are needs assessed and care delivered in line with standards?"));
                Assert.Equal(2, TagStatus("How are people protected from abuse?"));

                host.Do("back");
                string caring = host.Do("tap Oak House");
                // A marked tag swaps its icon for the "2" variant (thumbsDown2 here), while the
                // unmarked one keeps the "1" icon.
                Assert.Contains("kindness and respect? | No evidence | (icon thumbsUp1.png) | (icon thumbsDown2.png)", caring);
                host.Do("tap Caring");
                Assert.Contains("standards? | Evidence seen | (icon thumbsUp2.png)", host.Do("tap Effective"));
                host.Do("tap Effective");
                Assert.Contains("from abuse? | Not Applicable | (icon thumbsUp1.png) | (icon thumbsDown1.png) | (icon notApplicableAnswered.png)", host.Do("tap Safe"));
            }
        }

        private static int TagStatus(string question)
        {
            lock (Program.Store.Sync)
            {
                // Single fails if the question has no tag or more than one tag in audit 1.
                return (int)Program.Store.Items("mockTags").Single(x => (int)x["AuditId"] == 1 && (string)x["TagQuestion"] == question)["StatusId"];
            }
        }

        [Fact]
        public void ATagMarkedOffline_StillReachesTheServer_AfterAnotherTagOfItsSectionIsMarkedOnline()
        {
            using (var host = AppRun.SignIn())
            {
                try
                {
                    host.Do("menu");
                    host.Do("tap Mock Inspection - KLOE Wizard");
                    host.Do("tap Oak House");
                    host.Do("tap Oak House");
                    host.Do("tap Caring");
                    host.Do("tap Safe");

                    // Only the thumbs down on the abuse question is made offline. The thumbs up on
                    // the second question (#2) is made online right after.
                    host.Do("offline");
                    host.Do("tap thumbsDown1.png");
                    host.Do("online");
                    host.Do("tap thumbsUp1.png#2");
                    Assert.Equal(3, TagStatus("How are risks to people assessed?"));

                    host.Do("back");
                    // After going back, resume lets the offline tag be sent.
                    host.Do("resume");
                    // Polls every 100 ms, for up to 50 tries (about 5 seconds), for the offline
                    // tag to reach StatusId 4.
                    for (int i = 0; i < 50 && TagStatus("How are people protected from abuse?") != 4; i++)
                    {
                        System.Threading.Thread.Sleep(100);
                    }
                    Assert.Equal(4, TagStatus("How are people protected from abuse?"));
                }
                finally
                {
                    // Cleared in finally so offline mode does not carry over into later tests.
                    System.Environment.SetEnvironmentVariable(Android.Net.ConnectivityManager.OfflineVariable, null);
                }
            }
        }

        [Fact]
        public void SortByDate_OrdersTheInspectionsByTheirDates_NotByTheDisplayedText()
        {
            using (var host = AppRun.SignIn())
            {
                lock (Program.Store.Sync)
                {
                    // Created: 5 Feb, 10 Mar, 20 Jan; published: 2 May, 28 Apr, 15 Jun (2025).
                    foreach (var dates in new[] { "2025-02-05 2025-05-02", "2025-03-10 2025-04-28", "2025-01-20 2025-06-15" })
                    {
                        // Adds three inactive Willow Lodge audits whose created and publication
                        // dates sort in different orders.
                        Program.Store.Save("mockAudits", new Newtonsoft.Json.Linq.JObject
                        {
                            ["HomeId"] = 2,
                            ["AuditScoringType"] = 1,
                            ["IsActive"] = false,
                            ["CreatedDateTime"] = dates.Split(' ')[0],
                            ["PublicationDate"] = dates.Split(' ')[1],
                            ["Home"] = new Newtonsoft.Json.Linq.JObject { ["Id"] = 2, ["Name"] = "Willow Lodge" }
                        });
                    }
                }
                host.Do("menu");
                host.Do("tap Mock Inspection - KLOE Wizard");
                host.Do("tap Willow Lodge");

                host.Do("tap filterIcon.png");
                host.Do("Date Created");
                // Sorted by created date: 20 Jan, 5 Feb, 10 Mar. A text sort would give "05
                // February", "10 March", "20 January" instead.
                Assert.Equal(new[] { "20 January 2025", "05 February 2025", "10 March 2025" }, CreatedDatesShown(host));

                host.Do("tap filterIcon.png");
                host.Do("Publication Date");
                // Sorted by publication date (28 Apr, 2 May, 15 Jun), the created dates show as 10
                // March, 05 February, 20 January.
                Assert.Equal(new[] { "10 March 2025", "05 February 2025", "20 January 2025" }, CreatedDatesShown(host));
            }
        }

        private static string[] CreatedDatesShown(Launcher.Host host)
        {
            // Takes the last text of each row and keeps only the three seeded dates, so other
            // inspections in the list do not affect the order check.
            return host.Items().Where(x => x.Kind == Launcher.ScreenItemKind.Row).Select(x => x.Texts.Last()).Where(x => x == "20 January 2025" || x == "05 February 2025" || x == "10 March 2025").ToArray();
        }
    }
}
