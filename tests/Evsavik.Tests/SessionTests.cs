/*
 * Drives the app through AppRun hosts with scripted steps: typing into named entries, tapping
 * buttons and answering dialogs. Each step's returned screen text is checked for page markers in
 * square brackets, entries in parentheses and dialog messages. The tests share process-wide state:
 * ApplicationContext, the app's Properties and LocalDatabaseService.Instance. That is why a later
 * host started with keepSession set can show what an earlier host saved or cleared. The order of
 * hosts inside each test is therefore part of what is tested.
 */
using System;
using System.Threading.Tasks;
using Evsavik.Dal;
using Evsavik.Dal.Entities;
using Evsavik.Helpers;
using Xunit;
using XApplication = Xamarin.Forms.Application;

namespace Evsavik.Tests
{
    /// <summary>
    /// The client-id and sign-in pages' checks, the kept session and logout, through the launcher.
    /// (The identity-service sign-in is checked by hand.)
    /// </summary>
    public class SessionTests
    {
        /// <summary>
        /// An empty id and an id that is not known (4242) each raise a dialog, and the user is left
        /// on the client-id page.
        /// </summary>
        [Fact]
        public void ClientIdPage_TellsOfAnEmptyOrUnknownId_AndStays()
        {
            using (var host = AppRun.Start())
            {
                Assert.Contains("Please enter Client Id", host.Do("tap SUBMIT"));
                // The dialog must be dismissed before the entry can take input.
                host.Do("OK");

                host.Do("type ClientIdEntry 4242");
                Assert.Contains("Invalid Client Id", host.Do("tap SUBMIT"));
                Assert.Contains("[CompanyNameSpaceView]", host.Do("OK"));
            }
        }

        [Fact]
        public void SignInPage_TellsOfAWrongPassword_AndBackReturnsToTheClientIdPage()
        {
            using (var host = AppRun.Start())
            {
                // A known client id, then the email, leads to the password step.
                host.Do("type ClientIdEntry " + AppRun.ClientId);
                host.Do("tap SUBMIT");
                host.Do("type LoginIdentry " + AppRun.UserEmail);
                host.Do("tap GO");
                host.Do("type Passwordentry wrong");
                Assert.Contains("Invalid user name or password", host.Do("tap GO"));
                host.Do("OK");

                // Back leaves the password step first, then the page.
                Assert.DoesNotContain("(Passwordentry)", host.Do("tap BACK"));
                // The second BACK returns to the client-id page.
                Assert.Contains("[CompanyNameSpaceView]", host.Do("tap BACK"));
            }
        }

        [Fact]
        public void Restart_OpensTheDashboardWithTheSameUser_UntilExpireTime()
        {
            // The empty block signs in and then disposes the host, so only the saved session is
            // left for the next start.
            using (AppRun.SignIn())
            {
            }

            // The name must come back from the saved session, not from what this process still holds.
            ApplicationContext.CurrentLoggedUserName = null;
            using (var host = AppRun.Start(keepSession: true))
            {
                Assert.Contains("[HomeView]", host.Screen());
                Assert.Contains("Mary Manager", host.Screen());

                // Moving ExpireTime one minute into the past makes the next start treat the
                // session as expired.
                host.Invoke(() => XApplication.Current.Properties["ExpireTime"] = DateTime.Now.AddMinutes(-1));
            }

            using (var host = AppRun.Start(keepSession: true))
            {
                Assert.Contains("[CompanyNameSpaceView]", host.Screen());
            }
        }

        [Fact]
        public async Task Logout_AsksFirst_ThenClearsTheSessionAndLocalData_AndShowsTheClientIdPage()
        {
            using (var host = AppRun.SignIn())
            {
                // The unique HomeGuid lets the count ignore any other rows in the table, so it
                // goes from 1 to 0 only through logout.
                await LocalDatabaseService.Instance.InsertAsync(new HomeListItemEntity { HomeGuid = "logout-test", Id = 9901, Name = "Kept home", UserId = 1 });
                Assert.Equal(1, await LocalDatabaseService.Instance.VillageTable.Where(x => x.HomeGuid == "logout-test").CountAsync());

                host.Do("menu");
                Assert.Contains("Are you sure to logout?", host.Do("tap Logout"));
                // Answering No leaves the dashboard and its greeting in place.
                Assert.Contains("Mary Manager", host.Do("No"));

                host.Do("tap Logout");
                Assert.Contains("[CompanyNameSpaceView]", host.Do("Yes"));
                // Logout also sets isLogged to false in the app's Properties.
                Assert.False(host.Invoke(() => (bool)XApplication.Current.Properties["isLogged"]));
                Assert.Equal(0, await LocalDatabaseService.Instance.VillageTable.Where(x => x.HomeGuid == "logout-test").CountAsync());
            }

            // A restart with keepSession finds no session after logout.
            using (var host = AppRun.Start(keepSession: true))
            {
                Assert.Contains("[CompanyNameSpaceView]", host.Screen());
            }
        }
    }
}
