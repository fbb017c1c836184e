/*
 * Resolves the environment lazily: the first read of CurrentEnvironment tries the JSON saved under
 * the CurrentEnvironment preference key and, when that gives nothing usable, builds a
 * platform-specific default from AppConstants. The result is cached in a field, so later reads and
 * the setter work only in memory until SwitchEnvironment writes the current value back to the
 * preferences. Failures while loading are logged and treated like having no saved value.
 */
using System;
using Evsavik.Common;
using Evsavik.Helpers;
using Evsavik.Interfaces;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace Evsavik.Implementations
{
    /// <summary>
    /// The environment (web service, workspace, identity service and the app's sign-in client)
    /// the app works against. Until one is saved it is the default one in AppConstants;
    /// SwitchEnvironment saves CurrentEnvironment in the preferences so it is used from then on.
    /// </summary>
    public class EnvironmentService : IEnvironmentService
    {
        private readonly IPreferenceService _preferenceService;
        /// <summary>
        /// Null until the first read of CurrentEnvironment; assigning null through the setter makes
        /// the next read load from the preferences again.
        /// </summary>
        private Models.Environment _currentEnvironment;

        public EnvironmentService(IPreferenceService preferenceService)
        {
            _preferenceService = preferenceService;
        }

        public Models.Environment CurrentEnvironment
        {
            get
            {
                if (_currentEnvironment == null)
                {
                    // A missing, blank or unparsable saved string yields null here, so the default
                    // is built instead.
                    _currentEnvironment = LoadSavedEnvironment() ?? GetDefaultEnvironment();
                }
                return _currentEnvironment;
            }
            set
            {
                // Changes only the cached value; the preferences keep the old one until
                // SwitchEnvironment runs, so without that call a restart reverts the choice.
                _currentEnvironment = value;
            }
        }

        public bool SwitchEnvironment()
        {
            try
            {
                // Reading through the getter means the default is saved if nothing was assigned
                // yet; the result is the preference store's own success flag.
                return _preferenceService.Set(AppConstants.PreferenceServiceKeys.CurrentEnvironment, JsonConvert.SerializeObject(CurrentEnvironment));
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return false;
            }
        }

        private Models.Environment LoadSavedEnvironment()
        {
            try
            {
                // The (string)null cast selects the string overload of Get, so a missing key comes
                // back as null.
                string savedEnvironment = _preferenceService.Get(AppConstants.PreferenceServiceKeys.CurrentEnvironment, (string)null);
                if (!string.IsNullOrWhiteSpace(savedEnvironment))
                {
                    // The JSON literal null also deserializes to null, which leads to the default.
                    return JsonConvert.DeserializeObject<Models.Environment>(savedEnvironment);
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
            return null;
        }

        private static Models.Environment GetDefaultEnvironment()
        {
            // Anything that is not iOS gets the Android client id, redirect URI and scope.
            bool isIos = Device.RuntimePlatform == Device.iOS;
            return new Models.Environment
            {
                Name = AppConstants.DefaultEnvironmentSettings.Name,
                WebService = AppConstants.DefaultEnvironmentSettings.WebService,
                Workspace = AppConstants.DefaultEnvironmentSettings.Workspace,
                WebAppUrl = AppConstants.DefaultEnvironmentSettings.WebAppUrl,
                Identity = AppConstants.DefaultIdentitySettings.Identity,
                ClientId = isIos ? AppConstants.DefaultIdentitySettings.iOSClientId : AppConstants.DefaultIdentitySettings.AndroidClientId,
                RedirectUri = isIos ? AppConstants.DefaultIdentitySettings.iOSRedirectUri : AppConstants.DefaultIdentitySettings.AndroidRedirectUri,
                Scope = isIos ? AppConstants.DefaultIdentitySettings.iOSScope : AppConstants.DefaultIdentitySettings.AndroidScope
            };
        }
    }
}
