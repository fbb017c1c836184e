using System;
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
    public class SecureStorageService : ApplicationPropertiesStore, ISecureStorageService
    {
        public SecureStorageService()
            : base("SecureStorage.")
        {
        }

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

        public bool RemoveAll()
        {
            return RemoveAllKeys();
        }
    }
}
