using System;

namespace Evsavik.Controls
{
    /// <summary>
    /// Writes a past time as the time elapsed since then ("just now", "5 minutes ago",
    /// "2 days ago"), for the comment lines of an action.
    /// </summary>
    public class Formatter
    {
        public string Format(DateTime dateTime)
        {
            TimeSpan elapsed = DateTime.Now - dateTime;
            if (elapsed.TotalMinutes < 1)
            {
                return "just now";
            }

            if (elapsed.TotalHours < 1)
            {
                return Plural((int)elapsed.TotalMinutes, "minute") + " ago";
            }

            if (elapsed.TotalDays < 1)
            {
                return Plural((int)elapsed.TotalHours, "hour") + " ago";
            }

            if (elapsed.TotalDays < 30)
            {
                return Plural((int)elapsed.TotalDays, "day") + " ago";
            }

            if (elapsed.TotalDays < 365)
            {
                return Plural((int)(elapsed.TotalDays / 30), "month") + " ago";
            }

            return Plural((int)(elapsed.TotalDays / 365), "year") + " ago";
        }

        private static string Plural(int count, string unit)
        {
            return count + " " + unit + (count == 1 ? string.Empty : "s");
        }
    }
}
