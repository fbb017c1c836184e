using System.IO;
using Launcher;

namespace Evsavik.Tests
{
    /// <summary>
    /// Starts the app from its own start (the head's MainLauncher activity) through the launcher,
    /// on the stand-in device, against the stand-in server.
    /// </summary>
    public static class AppRun
    {
        public const string ClientId = "1001";
        public const string UserEmail = "manager@example.com";
        public const string Password = "Passw0rd!";

        /// <summary>
        /// Starts the app; without <paramref name="keepSession"/> the saved session
        /// (Application.Properties) is cleared first, as on a newly installed app.
        /// </summary>
        public static Host Start(bool keepSession = false)
        {
            StandInServer.Start();
            Device.Start();
            if (!keepSession)
            {
                File.Delete(Path.Combine(Device.DataFolder, "PropertyStore.forms"));
            }
            return Host.Start(Device.DataFolder, StandInServer.Url);
        }

        /// <summary>Starts the app and signs in the password user: the dashboard shows.</summary>
        public static Host SignIn()
        {
            var host = Start();
            host.Do("type ClientIdEntry " + ClientId);
            host.Do("tap SUBMIT");
            host.Do("type LoginIdentry " + UserEmail);
            host.Do("tap GO");
            host.Do("type Passwordentry " + Password);
            host.Do("tap GO");
            return host;
        }
    }
}
