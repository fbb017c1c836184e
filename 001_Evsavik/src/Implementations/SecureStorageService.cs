using System;
using System.Linq;
using System.Threading.Tasks;
using Evsavik.Helpers;
using Evsavik.Interfaces;
using Xamarin.Forms;

namespace Evsavik.Implementations
{
    /// <summary>
    /// Keeps the sign-in secrets (tokens) in Application.Current.Properties, where the app keeps
    /// its session, under keys that start with "SecureStorage.", so RemoveAll touches only them.
    /// A missing key reads as null.
    /// </summary>
    public class SecureStorageService : ISecureStorageService
    {
        private const string KeyPrefix = "SecureStorage.";

        public Task<string> GetAsync(string key)
        {
            try
            {
                if (Application.Current.Properties.TryGetValue(KeyPrefix + key, out object value))
                {
                    return Task.FromResult(value as string);
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
            return Task.FromResult<string>(null);
        }

        public async Task<bool> SetAsync(string key, string value)
        {
            try
            {
                Application.Current.Properties[KeyPrefix + key] = value;
                await Application.Current.SavePropertiesAsync();
                return true;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return false;
            }
        }

        public bool Remove(string key)
        {
            try
            {
                bool removed = Application.Current.Properties.Remove(KeyPrefix + key);
                Application.Current.SavePropertiesAsync();
                return removed;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return false;
            }
        }

        public bool RemoveAll()
        {
            try
            {
                var keys = Application.Current.Properties.Keys.Where(x => x.StartsWith(KeyPrefix)).ToList();
                foreach (var key in keys)
                {
                    Application.Current.Properties.Remove(key);
                }
                Application.Current.SavePropertiesAsync();
                return true;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return false;
            }
        }
    }
}
