/*
 * Signs in through the launcher host and drives the app by text commands, checking the screen text
 * that each command returns. The menu test opens each menu item in turn, then sets the server's
 * Mock Inspection config key to v2 to get the "not available" message instead of the page. The
 * logs test swaps the config-key route for one that drops the connection, triggers that call from
 * the menu, and expects more HttpRequestException entries on the Logs page than before. Every
 * change made to the server's data or routes is undone in a finally block.
 */
using System.Text.RegularExpressions;
using Evsavik.StandInServer;
using Xunit;

namespace Evsavik.Tests
{
    /// <summary>The dashboard menu and the logs page.</summary>
    public class DashboardTests
    {
        [Fact]
        public void Menu_ListsTheItemsBuiltFromTheServersData_AndEachOpensItsPage()
        {
            using (var host = AppRun.SignIn())
            {
                var menu = host.Do("menu");
                Assert.Contains("- AUDITS", menu);
                Assert.Contains("- Incident Board", menu);
                // The service-user item carries the server's soft label, not the app's "Resident".
                Assert.Contains("- Service Users", menu);
                Assert.Contains("- Mock Inspection - KLOE Wizard", menu);
                Assert.Contains("- Logout", menu);
                Assert.Contains("[ Logs ]", menu);

                Assert.Contains("[GenericAuditsHomesView]", host.Do("tap AUDITS"));
                host.Do("menu");
                Assert.Contains("[IncidentBoardView]", host.Do("tap Incident Board"));
                host.Do("menu");
                Assert.Contains("[ServiceUsersView]", host.Do("tap Service Users"));
                host.Do("menu");
                Assert.Contains("Willow Lodge", host.Do("tap Mock Inspection - KLOE Wizard"));
                Assert.Contains("[MockInspectionHomesView]", host.Screen());

                // The server's "Mock Inspection" key set to v2: the app's message instead of the page.
                var key = Program.Store.Find("configKeys", "Key", "Mock Inspection");
                // The record is the one the store holds, so this change alters what the server
                // answers from the next call on; the finally block puts v1 back even when the
                // assertion fails.
                key["Value"] = "v2";
                try
                {
                    host.Do("menu");
                    Assert.Contains("Mock Inspections is not currently available", host.Do("tap Mock Inspection - KLOE Wizard"));
                }
                finally
                {
                    key["Value"] = "v1";
                }
                // The message leaves the menu open.
                Assert.Contains("- Logout", host.Do("OK"));
                Assert.Contains("Are you sure to logout?", host.Do("tap Logout"));
                Assert.Contains("[CompanyNameSpaceView]", host.Do("Yes"));
            }
        }

        [Fact]
        public void LogsPage_ListsTheErrorOfACallTheServerRefuses()
        {
            using (var host = AppRun.SignIn())
            {
                host.Do("menu");
                // The count is taken first because the Logs page may already list errors from
                // earlier calls; the test only asks for more entries at the end, not for a given
                // number.
                int before = Regex.Matches(host.Do("tap Logs"), "HttpRequestException").Count;

                // The server drops the config key call without an answer.
                const string route = "api/ConfigureKeys/GetConfigKey";
                var answer = Program.Routes[route];
                // The wrapper aborts the HTTP connection and then still runs the original handler,
                // so the app gets no answer to its request.
                Program.Routes[route] = call =>
                {
                    call.Http.Abort();
                    return answer(call);
                };
                try
                {
                    host.Do("menu");
                    host.Do("tap Mock Inspection - KLOE Wizard");
                }
                finally
                {
                    // The original route is put back even if the taps throw, so later calls to the
                    // config key get answered again.
                    Program.Routes[route] = answer;
                }

                host.Do("menu");
                var logs = host.Do("tap Logs");
                Assert.Contains("[LogsView]", logs);
                Assert.True(Regex.Matches(logs, "HttpRequestException").Count > before, logs);
            }
        }
    }
}
