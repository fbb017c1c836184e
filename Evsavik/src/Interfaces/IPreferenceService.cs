/*
 * Declares a typed key-value preference store with a key existence check, a full clear and
 * single-key removal. It also has Get and Set overloads for string, bool, int, double, float,
 * long, DateTime and Guid. Every Get takes a default value of the same type, and every Set, like
 * Clear and Remove, returns a bool.
 */
using System;

namespace Evsavik.Interfaces
{
    public interface IPreferenceService
    {
        bool ContainsKey(string key);

        bool Clear();

        bool Remove(string key);

        // Get method overloads ---------------------------------------------------
        string Get(string key, string defaultValue);

        bool Get(string key, bool defaultValue);

        int Get(string key, int defaultValue);

        double Get(string key, double defaultValue);

        float Get(string key, float defaultValue);

        long Get(string key, long defaultValue);

        DateTime Get(string key, DateTime defaultValue);

        /// <summary>
        /// The Guid read is nullable, so a null default can be passed, while the matching Set takes
        /// a non-nullable Guid.
        /// </summary>
        Guid? Get(string key, Guid? defaultValue);


        // Set method overloads ---------------------------------------------------

        bool Set(string key, string value);

        bool Set(string key, bool value);

        bool Set(string key, int value);

        bool Set(string key, double value);

        bool Set(string key, float value);

        bool Set(string key, long value);

        bool Set(string key, DateTime value);

        bool Set(string key, Guid value);
    }
}
