using System.Threading.Tasks;
using Evsavik.Services.Account;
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
            StandInServer.Start();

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
    }
}
