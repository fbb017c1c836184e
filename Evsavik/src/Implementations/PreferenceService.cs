/*
 * Stores typed preferences: every Get and Set overload goes through one generic helper that adds
 * the "Preference." prefix to the key. Values are kept boxed with their original type, so a read
 * finds a value only when it asks for that same type; for example, after Set(key, 5) the call
 * Get(key, 5L) returns 5L from its default, because a boxed int is not a long. Set changes the
 * in-memory dictionary at once and starts saving it without waiting.
 */
using System;
using Evsavik.Helpers;
using Evsavik.Interfaces;
using Xamarin.Forms;

namespace Evsavik.Implementations
{
    /// <summary>
    /// Keeps preferences in Application.Current.Properties (saved with the app's other state),
    /// under keys that start with "Preference.", so Clear touches only them. A Get whose stored
    /// value is missing or of another type answers the default.
    /// </summary>
    public class PreferenceService : ApplicationPropertiesStore, IPreferenceService
    {
        public PreferenceService()
            : base("Preference.")
        {
        }

        public bool ContainsKey(string key)
        {
            return Application.Current.Properties.ContainsKey(KeyPrefix + key);
        }

        public bool Clear()
        {
            return RemoveAllKeys();
        }

        #region Get

        public string Get(string key, string defaultValue) => GetValue(key, defaultValue);

        public bool Get(string key, bool defaultValue) => GetValue(key, defaultValue);

        public int Get(string key, int defaultValue) => GetValue(key, defaultValue);

        public double Get(string key, double defaultValue) => GetValue(key, defaultValue);

        public float Get(string key, float defaultValue) => GetValue(key, defaultValue);

        public long Get(string key, long defaultValue) => GetValue(key, defaultValue);

        public DateTime Get(string key, DateTime defaultValue) => GetValue(key, defaultValue);

        /// <summary>
        /// A Guid stored by Set is boxed as Guid, and the check for Guid? accepts it; the default
        /// may be null.
        /// </summary>
        public Guid? Get(string key, Guid? defaultValue) => GetValue(key, defaultValue);

        #endregion

        #region Set

        public bool Set(string key, string value) => SetValue(key, value);

        public bool Set(string key, bool value) => SetValue(key, value);

        public bool Set(string key, int value) => SetValue(key, value);

        public bool Set(string key, double value) => SetValue(key, value);

        public bool Set(string key, float value) => SetValue(key, value);

        public bool Set(string key, long value) => SetValue(key, value);

        public bool Set(string key, DateTime value) => SetValue(key, value);

        /// <summary>
        /// Set accepts only a non-nullable Guid, so a null cannot be stored; Remove is how a stored
        /// value is cleared.
        /// </summary>
        public bool Set(string key, Guid value) => SetValue(key, value);

        #endregion

        private T GetValue<T>(string key, T defaultValue)
        {
            try
            {
                // The type test also rejects a stored null, so a string key holding null still
                // answers the default.
                if (Application.Current.Properties.TryGetValue(KeyPrefix + key, out object value) && value is T typedValue)
                {
                    return typedValue;
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
            return defaultValue;
        }

        private bool SetValue(string key, object value)
        {
            try
            {
                // The indexer adds the key or overwrites any value stored there, whatever its
                // type.
                Application.Current.Properties[KeyPrefix + key] = value;
                // Not awaited: true means the value is in memory, not that it has been written to
                // disk.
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
