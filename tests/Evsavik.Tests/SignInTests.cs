/*
 * Checks the first screen, ClientService.ValidateClientDetails against StandInServer, and password
 * sign-in, including an email with a plus sign. The plus-sign test adds a user to the server's
 * shared store under its lock. It removes the user again in finally, so other tests using the same
 * store never see it.
 */
using System.Threading.Tasks;
using Evsavik.Services.Account;
using Evsavik.StandInServer;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Evsavik.Tests
{
    public class SignInTests
    {
        [Fact]
        public void Start_ShowsTheClientIdPage()
        {
            using (var host = AppRun.Start())
            {
                Assert.Contains("[CompanyNameSpaceView]", host.Screen());
                Assert.Contains("(ClientIdEntry)", host.Screen());
            }
        }

        [Fact]
        public async Task ValidateClientDetails_GivesTheCompanyBackendForAKnownId_AndNullForAnUnknownOne()
        {
            // Start is empty. Calling it runs StandInServer's static constructor, which starts the
            // server and points AppConstants.ServerOverride at it.
            StandInServer.Start();

            // The known id 1001 gives the server's backend URL, and the unknown id 4242 gives
            // null.
            Assert.Equal(StandInServer.Url + "backend/", await ClientService.Instance.ValidateClientDetails(1001));
            Assert.Null(await ClientService.Instance.ValidateClientDetails(4242));
        }

        [Fact]
        public void PasswordSignIn_OpensTheDashboard_AndGreetsTheUser()
        {
            using (var host = AppRun.SignIn())
            {
                Assert.Contains("[HomeView]", host.Screen());
                Assert.Contains("Mary Manager", host.Screen());
            }
        }

        [Fact]
        public void PasswordSignIn_WithAPlusSignInTheEmail_OpensTheDashboard()
        {
            StandInServer.Start();
            JObject user;
            lock (Program.Store.Sync)
            {
                // The object that Save returns is kept and later passed to Remove.
                user = Program.Store.Save("users", new JObject
                {
                    ["UserName"] = "mary.care",
                    ["Email"] = "mary+care@example.com",
                    ["Password"] = AppRun.Password,
                    ["FirstName"] = "Mary",
                    ["LastName"] = "Care",
                    ["IsAdmin"] = true,
                    ["roleId"] = 1,
                    ["MobileAppAccess"] = true,
                    ["IsUserMigrated"] = false
                }, "UserId");
            }
            try
            {
                using (var host = AppRun.Start())
                {
                    host.Do("type ClientIdEntry " + AppRun.ClientId);
                    host.Do("tap SUBMIT");
                    host.Do("type LoginIdentry mary+care@example.com");
                    // Reaching the password step shows the plus sign in the email was accepted.
                    Assert.Contains("(Passwordentry)", host.Do("tap GO"));
                    host.Do("type Passwordentry " + AppRun.Password);
                    Assert.Contains("[HomeView]", host.Do("tap GO"));
                    // The greeting is built from FirstName and LastName, not from UserName.
                    Assert.Contains("Mary Care", host.Screen());
                }
            }
            finally
            {
                lock (Program.Store.Sync)
                {
                    Program.Store.Coll("users").Remove(user);
                }
            }
        }
    }
}
