/*
 * These tests cover the service-user list and its add form, checking the screen text, the server
 * store and a direct service call. The first test adds a user under unique names and follows it
 * into the audit residents list and the incident form. The second test puts a user of another home
 * into the server store, loads the list online, and then reloads it offline. That injected record
 * is removed in finally.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Evsavik.Services;
using Evsavik.StandInServer;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Evsavik.Tests
{
    public class ServiceUserTests
    {
        [Fact]
        public async Task ListAndAdd_TheNewServiceUserShowsInTheList_AndIsOfferedToAuditsAndIncidents()
        {
            // Six hex characters of a new GUID make the name and identifier unique per run, so
            // Single() and Contains() cannot match a user left by an earlier run.
            string token = Guid.NewGuid().ToString("N").Substring(0, 6);
            string unique = "SU" + token;
            string last = "Black" + token;
            using (var host = AppRun.SignIn())
            {
                host.Do("menu");
                host.Do("tap Service Users");
                // The list is filtered by home: Willow Lodge shows Cara White but not Alice Brown.
                Assert.Contains("Cara White", host.Do("pick HomesPicker Willow Lodge"));
                Assert.DoesNotContain("Alice Brown", host.Screen());

                host.Do("tap Add Service Users");
                host.Do("type \"First name\" Eve");
                host.Do("type \"Last name\" " + last);
                host.Do("type \"Unique identifier\" " + unique);
                // The server makes the room number mandatory for the service user form.
                Assert.Contains("Room number cannot be empty", host.Do("tap Save"));
                host.Do("OK");
                host.Do("type \"Room number\" 14");
                host.Do("pick DateOfBeginForAndroid 2023-05-01");
                host.Do("pick \"Select gender\" Female");
                Assert.Contains("Service Users created successfully", host.Do("tap Save"));
                string list = host.Do("OK");
                Assert.Contains("[ServiceUsersView]", list);
                // A list row reads "first last | identifier | Room n".
                Assert.Contains("Eve " + last + " | " + unique + " | Room 14", list);

                var stored = Program.Store.Items("serviceUsers").Single(x => (string)x["UniqueIdentifier"] == unique);
                // HomeId 2 is the same id passed to GetResidentsList below.
                Assert.Equal(2, (int)stored["HomeId"]);

                // The audit's residents page reads the home's service users this way.
                var residents = await GenericAuditService.Instance.GetResidentsList(2);
                Assert.Contains(residents, x => x.Name != null && x.Name.Contains(last));

                // The incident form offers the home's service users, each once.
                host.Do("menu");
                host.Do("tap Incident Board");
                host.Do("tap Add");
                string incident = host.Do("pick \"Select a home\" Willow Lodge");
                Assert.Contains("Eve " + last, incident);
                // The text "Cara White | Cara White" would appear if a service user were offered
                // twice.
                Assert.DoesNotContain("Cara White | Cara White", incident);
            }
        }

        [Fact]
        public void ListOffline_ShowsTheStoredServiceUsers_WhenOneIsOfAHomeNotOnTheDevice()
        {
            using (var host = AppRun.SignIn())
            {
                JObject other;
                lock (Program.Store.Sync)
                {
                    // A copy of user 1 serves as the template, given Id 0, a new guid and HomeId 3
                    // before it is saved.
                    other = (JObject)Program.Store.Find("serviceUsers", "Id", 1).DeepClone();
                    other["Id"] = 0;
                    other["FirstName"] = "Hugo";
                    other["LastName"] = "Hale";
                    other["FullName"] = "Hugo Hale";
                    other["UniqueIdentifier"] = "SU-ELM";
                    other["HomeId"] = 3;
                    other["HomeName"] = "Elm Court";
                    other["ServiceUserGuid"] = Guid.NewGuid().ToString();
                    // The object that Save returns is kept, because finally removes exactly that
                    // object.
                    other = Program.Store.Save("serviceUsers", other);
                }
                try
                {
                    // The list is loaded once online so that the offline reload can show what the
                    // device stored, even though one record belongs to a home not on the device.
                    host.Do("menu");
                    host.Do("tap Service Users");
                    host.Do("offline");
                    host.Do("menu");
                    Assert.Contains("Alice Brown | SU0001", host.Do("tap Service Users"));
                }
                finally
                {
                    Environment.SetEnvironmentVariable(Android.Net.ConnectivityManager.OfflineVariable, null);
                    lock (Program.Store.Sync)
                    {
                        Program.Store.Coll("serviceUsers").Remove(other);
                    }
                }
            }
        }
    }
}
