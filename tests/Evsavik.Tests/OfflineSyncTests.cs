using System;
using System.Linq;
using System.Threading;
using Android.Net;
using Evsavik.StandInServer;
using ScreenItemKind = Launcher.ScreenItemKind;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Evsavik.Tests
{
    /// <summary>
    /// Work done with the network off is kept on the device and sent to the
    /// server when the app comes back to the front online (MainActivity.OnResume).
    /// </summary>
    public class OfflineSyncTests
    {
        [Fact]
        public void AnAnswerGivenOffline_ReachesTheServer_WhenTheAppResumesOnline()
        {
            using (var host = AppRun.SignIn())
            {
                try
                {
                    // The audit is begun online so the server already holds an instance whose id
                    // can be queried later.
                    int instanceId = BeginAnInfectionControlAuditOnline(host);

                    host.Do("offline");
                    host.Do("tap Infection Control Audit");
                    // The newest run is the last row, but its text may be shared by several rows.
                    // So the tap target appends how many rows carry that text, e.g. "#3" when
                    // three rows read alike.
                    var rows = host.Items().Where(x => x.Kind == ScreenItemKind.Row).ToList();
                    string newest = rows.Last().Texts[0];
                    Assert.Contains("[CustomTabbedPageView]", host.Do("tap " + newest + "#" + rows.Count(x => x.Texts[0] == newest)));
                    host.Do("tap COMPLIANT");
                    // While offline the answer must still be missing on the server, which shows it
                    // is held on the device.
                    Assert.Empty(SelectedAnswers(instanceId, "Hand washing"));

                    host.Do("online");
                    host.Do("resume");
                    // This waits until the answer appears or 5 s pass. If it never appears, the
                    // Single() below throws and the test fails.
                    for (int i = 0; i < 50 && SelectedAnswers(instanceId, "Hand washing").Count == 0; i++)
                    {
                        Thread.Sleep(100);
                    }

                    Assert.Equal("Compliant", SelectedAnswers(instanceId, "Hand washing").Single().Value<string>("AnswerDescription"));

                    // "Not Compliant" offers the home action plan; changed to it offline without
                    // that choice, the answer reaches the server without it.
                    host.Do("offline");
                    host.Do("tap NOT COMPLIANT");
                    host.Do("online");
                    host.Do("resume");
                    // Single() needs exactly one selected answer on each pass. A list that is
                    // briefly empty or holds two answers during the wait fails the test.
                    for (int i = 0; i < 50 && SelectedAnswers(instanceId, "Hand washing").Single().Value<string>("AnswerDescription") != "Not Compliant"; i++)
                    {
                        Thread.Sleep(100);
                    }

                    var answer = SelectedAnswers(instanceId, "Hand washing").Single();
                    Assert.Equal("Not Compliant", answer.Value<string>("AnswerDescription"));
                    // Assert.NotEqual(true, …) passes when the flag is false and also when it is
                    // null or absent.
                    Assert.NotEqual(true, answer.Value<bool?>("IncorporateIntoHomeActionPlan"));
                }
                finally
                {
                    // This runs even when an assertion throws, so the offline variable never leaks
                    // into another test.
                    Environment.SetEnvironmentVariable(ConnectivityManager.OfflineVariable, null);
                }
            }
        }

        /// <summary>
        /// An Infection Control audit begun online; its home's list of runs is loaded again online
        /// before the network goes off. Returns the new instance's id.
        /// </summary>
        private static int BeginAnInfectionControlAuditOnline(Launcher.Host host)
        {
            host.Do("menu");
            host.Do("tap AUDITS");
            host.Do("tap Oak House");
            host.Do("tap Infection Control Audit");
            host.Do("tap Begin audit");
            host.Do("back");
            host.Do("tap Infection Control Audit");
            host.Do("back");
            // The id comes from the server store rather than from the screen, because the device
            // list cannot show the server's id.
            return NewestInstanceOfOakHouse();
        }

        /// <summary>
        /// This takes the highest Id among the instances with HomeId 1 and GenericAuditTypeId 1.
        /// Max throws if there are none.
        /// </summary>
        private static int NewestInstanceOfOakHouse()
        {
            lock (Program.Store.Sync)
            {
                return Program.Store.Items("auditInstances")
                    .Where(x => (int?)x["HomeId"] == 1 && (int?)x["GenericAuditTypeId"] == 1)
                    .Max(x => (int)x["Id"]);
            }
        }

        /// <summary>
        /// Single() throws unless exactly one question of the instance has this heading. DeepClone
        /// hands back a copy that stays fixed while the server keeps writing, and it can be read
        /// outside the lock.
        /// </summary>
        private static JArray SelectedAnswers(int instanceId, string heading)
        {
            lock (Program.Store.Sync)
            {
                var question = Program.Store.Items("questionInstances")
                    .Single(x => (int?)x["AuditInstanceId"] == instanceId && (string)x["QuestionHeading"] == heading);
                return (JArray)question["SelectedAnswers"].DeepClone();
            }
        }

        [Fact]
        public void AnAuditBegunOffline_ReachesTheServer_AfterAFailedSync()
        {
            using (var host = AppRun.SignIn())
            {
                const string route = "api/GenericAudit/OfflineSyncAuditInstance";
                // The original handler is kept so it can be put back both mid-test and in finally.
                var answer = Program.Routes[route];
                try
                {
                    int before = BeginAnInfectionControlAuditOnline(host);

                    host.Do("offline");
                    host.Do("tap Infection Control Audit");
                    Assert.Contains("[CustomTabbedPageView]", host.Do("tap Begin audit"));
                    host.Do("back");

                    // The server refuses the first sync; the next one must still send the audit.
                    Program.Routes[route] = call => Reply.Json(500, new { message = "Unavailable" });
                    host.Do("online");
                    host.Do("resume");
                    Program.Routes[route] = answer;
                    host.Do("resume");
                    for (int i = 0; i < 50 && NewestInstanceOfOakHouse() == before; i++)
                    {
                        Thread.Sleep(100);
                    }

                    // before + 1 means exactly one new instance was created: a failed sync must
                    // neither lose the audit nor create it twice.
                    Assert.Equal(before + 1, NewestInstanceOfOakHouse());
                }
                finally
                {
                    // This restores the route even if the test failed before the mid-test restore
                    // ran.
                    Program.Routes[route] = answer;
                    Environment.SetEnvironmentVariable(ConnectivityManager.OfflineVariable, null);
                }
            }
        }

        [Fact]
        public void ATextAnswerSavedBlankOffline_IsClearedOnTheServer_WhenTheAppResumesOnline()
        {
            using (var host = AppRun.SignIn())
            {
                try
                {
                    int instanceId = BeginAnInfectionControlAuditOnline(host);
                    lock (Program.Store.Sync)
                    {
                        // The question is marked required on the server before the app opens the
                        // audit, so the device loads it as required.
                        Program.Store.Items("questionInstances").Single(x => (int?)x["AuditInstanceId"] == instanceId && (string)x["QuestionHeading"] == "Observations")["IsAnswerRequired"] = true;
                    }
                    host.Do("tap Infection Control Audit");
                    var rows = host.Items().Where(x => x.Kind == ScreenItemKind.Row).ToList();
                    string newest = rows.Last().Texts[0];
                    host.Do("tap " + newest + "#" + rows.Count(x => x.Texts[0] == newest));
                    host.Do("tap Equipment and records");
                    host.Do("type TextEditor Bins are full");
                    host.Do("tap Save");

                    // Saved blank, the required text question holds no selected answers; leaving its editor stores it so.
                    host.Do("offline");
                    host.Do("clear TextEditor");
                    host.Do("tap Save");
                    host.Do("done TextEditor");
                    host.Do("online");
                    host.Do("resume");
                    // This polls in the other direction, waiting for the stored answer to be
                    // emptied.
                    for (int i = 0; i < 50 && SelectedAnswers(instanceId, "Observations").Count > 0; i++)
                    {
                        Thread.Sleep(100);
                    }

                    Assert.Empty(SelectedAnswers(instanceId, "Observations"));
                }
                finally
                {
                    // ApplicationContext.selectedSection is static and so outlives this host.
                    // Resetting it keeps a section chosen here from carrying into another test.
                    Evsavik.Helpers.ApplicationContext.selectedSection = null;
                    Environment.SetEnvironmentVariable(ConnectivityManager.OfflineVariable, null);
                }
            }
        }

        [Fact]
        public void AnEmployeeAddedOfflineToAnAudit_IsCreatedOnce_WhenTheAuditIsSyncedAgain()
        {
            using (var host = AppRun.SignIn())
            {
                try
                {
                    AuditTests.AddOlgaOwenOfflineToANewStaffSupervisionAudit(host, "OO-12");
                    // This waits until the employee added offline has been created once on the
                    // server.
                    for (int i = 0; i < 50 && Employees("OO-12") == 0; i++)
                    {
                        Thread.Sleep(100);
                    }

                    // An answer given offline later sends the audit again.
                    host.Do("offline");
                    host.Do("tap OlgaOwen - OO-12");
                    host.Do("tap COMPLIANT");
                    host.Do("online");
                    host.Do("resume");
                    // A fixed wait is used rather than polling, because the count expected
                    // afterwards, 1, is the same as before. Polling could not tell "no duplicate
                    // yet" from "no duplicate".
                    host.Do("wait 3");

                    // A count of 2 would mean the re-sync created the employee again.
                    Assert.Equal(1, Employees("OO-12"));
                }
                finally
                {
                    Evsavik.Helpers.ApplicationContext.selectedSection = null;
                    Environment.SetEnvironmentVariable(ConnectivityManager.OfflineVariable, null);
                }
            }
        }

        /// <summary>
        /// This counts server employees with the given EmployeeIdentifier, so a duplicate shows as
        /// a number above 1.
        /// </summary>
        private static int Employees(string identifier)
        {
            lock (Program.Store.Sync)
            {
                return Program.Store.Items("employees").Count(x => (string)x["EmployeeIdentifier"] == identifier);
            }
        }
    }
}
