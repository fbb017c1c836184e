// Stands in for the company web service's database: the seed collections of data.json, kept in memory; what the app posts is added here.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Evsavik.StandInServer
{
    /// <summary>
    /// The seed file's top-level sections, by name. An array section is a collection of records
    /// with an "Id" (or another key field); an object section is a single record. Every access
    /// goes through one lock, so the app's parallel calls see a consistent state.
    /// </summary>
    public sealed class Store
    {
        private readonly JObject _data;

        public object Sync { get; } = new object();

        private Store(JObject data)
        {
            _data = data;
        }

        public static Store Load(string path)
        {
            using (var reader = new JsonTextReader(new StreamReader(path)) { DateParseHandling = DateParseHandling.None })
            {
                return new Store(JObject.Load(reader));
            }
        }

        /// <summary>The section with that name (object or array), or null.</summary>
        public JToken Section(string name)
        {
            return _data.GetValue(name, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>The collection with that name; an absent one is created empty.</summary>
        public JArray Coll(string name)
        {
            if (Section(name) is JArray array)
            {
                return array;
            }
            array = new JArray();
            _data[name] = array;
            return array;
        }

        public IEnumerable<JObject> Items(string coll)
        {
            return Coll(coll).OfType<JObject>();
        }

        /// <summary>The first record whose field equals the value (compared as text, any case).</summary>
        public JObject Find(string coll, string field, object value)
        {
            if (value == null)
            {
                return null;
            }
            string text = Json.Text(value);
            return Items(coll).FirstOrDefault(x => string.Equals(Json.Text(Json.Get(x, field)), text, StringComparison.OrdinalIgnoreCase));
        }

        public int NextId(string coll, string idField = "Id")
        {
            int max = 0;
            foreach (var item in Items(coll))
            {
                max = Math.Max(max, Json.Int(Json.Get(item, idField)) ?? 0);
            }
            return max + 1;
        }

        /// <summary>
        /// Adds a record, or merges it into the one with the same key. A missing or zero key gets
        /// the next free id. Returns the stored record.
        /// </summary>
        public JObject Save(string coll, JObject item, string idField = "Id")
        {
            int id = Json.Int(Json.Get(item, idField)) ?? 0;
            JObject existing = id != 0 ? Find(coll, idField, id) : null;
            if (existing != null)
            {
                foreach (var property in item.Properties())
                {
                    Json.Set(existing, property.Name, property.Value.DeepClone());
                }
                return existing;
            }
            var stored = (JObject)item.DeepClone();
            Json.Set(stored, idField, id != 0 ? id : NextId(coll, idField));
            Coll(coll).Add(stored);
            return stored;
        }
    }
}
