// Stands in for the company web service's serializer: small helpers over Json.NET records, with property names matched in any case as the app's Json.NET reads them.
using Newtonsoft.Json.Linq;

namespace Evsavik.StandInServer
{
    public static class Json
    {
        public static JToken Get(JToken item, string name)
        {
            return (item as JObject)?.GetValue(name, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Sets a property, replacing one of the same name in any case.</summary>
        public static void Set(JObject item, string name, object value)
        {
            var existing = item.Properties().FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
            JToken token = value as JToken ?? (value == null ? JValue.CreateNull() : JToken.FromObject(value));
            if (existing != null)
            {
                existing.Value = token;
            }
            else
            {
                item[name] = token;
            }
        }

        public static string Text(object value)
        {
            switch (value)
            {
                case null:
                    return null;
                case JValue v when v.Type == JTokenType.Null:
                    return null;
                case JValue v when v.Type == JTokenType.Boolean:
                    return (bool)v ? "true" : "false";
                case JValue v:
                    return Convert.ToString(v.Value, System.Globalization.CultureInfo.InvariantCulture);
                case bool b:
                    return b ? "true" : "false";
                case JToken t:
                    return t.ToString(Newtonsoft.Json.Formatting.None);
                default:
                    return Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        public static int? Int(object value)
        {
            return int.TryParse(Text(value), out int result) ? result : (int?)null;
        }

        public static bool Bool(object value)
        {
            return bool.TryParse(Text(value), out bool result) && result;
        }

        /// <summary>Deep copy of a record with only the named properties (any case).</summary>
        public static JObject Pick(JObject item, params string[] names)
        {
            var copy = new JObject();
            foreach (var name in names)
            {
                var value = Get(item, name);
                if (value != null)
                {
                    copy[name] = value.DeepClone();
                }
            }
            return copy;
        }

        public static JArray Array(IEnumerable<JToken> items)
        {
            return new JArray(items.Select(x => x.DeepClone()));
        }
    }
}
