using System;
using System.Linq;
using Evsavik.Helpers;
using Xamarin.Forms;

namespace Evsavik.Implementations
{
    /// <summary>
    /// Keeps values in Application.Current.Properties (saved with the app's other state) under
    /// keys that start with one prefix, so removing them all touches only this store's keys.
    /// </summary>
    public abstract class ApplicationPropertiesStore
    {
        protected string KeyPrefix { get; }

        protected ApplicationPropertiesStore(string keyPrefix)
        {
            KeyPrefix = keyPrefix;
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

        /// <summary>
        /// Removes every key of this store (those that start with KeyPrefix).
        /// </summary>
        protected bool RemoveAllKeys()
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
