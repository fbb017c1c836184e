// Stands in for the company web service's controllers in general: handlers built from a table of path -> seeded collection (list, one record, a fixed value, or store what is posted).
using Newtonsoft.Json.Linq;

namespace Evsavik.StandInServer
{
    public static class RouteKit
    {
        private static Store Store => Program.Store;

        /// <summary>
        /// The records of a collection, filtered by query parameters: each filter is "param" (the
        /// field has the same name) or "param=Field". A parameter that is absent, empty, 0 or
        /// "null" does not filter; "1,2" matches either value.
        /// </summary>
        public static Func<Call, object> List(string coll, params string[] filters)
        {
            return call => Json.Array(Filter(Store.Items(coll), call, filters));
        }

        public static IEnumerable<JObject> Filter(IEnumerable<JObject> items, Call call, params string[] filters)
        {
            foreach (var filter in filters)
            {
                string[] parts = filter.Split('=');
                string param = parts[0];
                string field = parts.Length > 1 ? parts[1] : parts[0];
                string value = call.Q(param);
                if (string.IsNullOrWhiteSpace(value) || value == "0" || value.Equals("null", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                var wanted = value.Split(',').Select(x => x.Trim()).ToList();
                items = items.Where(x => wanted.Contains(Json.Text(Json.Get(x, field)), StringComparer.OrdinalIgnoreCase)).ToList();
            }
            return items;
        }

        /// <summary>The record whose field equals the query parameter; null when there is none.</summary>
        public static Func<Call, object> One(string coll, string param, string field = "Id")
        {
            return call => (object)Store.Find(coll, field, call.Q(param))?.DeepClone() ?? JValue.CreateNull();
        }

        /// <summary>A top-level section of the seed file as it stands (object, array or value).</summary>
        public static Func<Call, object> Section(string name)
        {
            return call => Store.Section(name)?.DeepClone() ?? JValue.CreateNull();
        }

        public static Func<Call, object> Value(object value)
        {
            JToken token = value as JToken ?? (value == null ? JValue.CreateNull() : JToken.FromObject(value));
            return call => token.DeepClone();
        }

        /// <summary>
        /// Stores the posted record (or each record of a posted list) in the collection and
        /// answers: "true" (JSON true), "id" (the new id as a number), "idText" (the id as a
        /// JSON string), "item" (the stored record) or "success" (the text "Success").
        /// </summary>
        public static Func<Call, object> Save(string coll, string reply = "true", string idField = "Id")
        {
            return call =>
            {
                var records = call.Body is JArray array ? array.OfType<JObject>().ToList()
                    : call.Body is JObject one ? new List<JObject> { one }
                    : new List<JObject>();
                JObject stored = null;
                foreach (var record in records)
                {
                    Stamp(call, record);
                    stored = Store.Save(coll, record, idField);
                }
                return Answer(reply, stored, idField);
            };
        }

        public static object Answer(string reply, JObject stored, string idField = "Id")
        {
            switch (reply)
            {
                case "id":
                    return Json.Int(Json.Get(stored, idField)) ?? 0;
                case "idText":
                    return Json.Text(Json.Get(stored, idField)) ?? "0";
                case "item":
                    return (object)stored?.DeepClone() ?? JValue.CreateNull();
                case "success":
                    return "Success";
                default:
                    return true;
            }
        }

        /// <summary>Fills the created-by and created-at fields that the service would set, when the record has none.</summary>
        public static void Stamp(Call call, JObject record)
        {
            int userId = Json.Int(Json.Get(call.User, "UserId")) ?? 1;
            foreach (var field in new[] { "CreatedById", "CreatedByEmployeeId", "CreatedBy" })
            {
                var value = Json.Get(record, field);
                if (value != null && (value.Type == JTokenType.Null || Json.Text(value) == "0"))
                {
                    Json.Set(record, field, userId);
                }
            }
            var createdAt = Json.Get(record, "CreatedAt");
            if (createdAt != null && (createdAt.Type == JTokenType.Null || Json.Text(createdAt).StartsWith("0001-01-01")))
            {
                Json.Set(record, "CreatedAt", DateTimeOffset.Now.ToString("o"));
            }
        }

        /// <summary>Now, as the service writes dates.</summary>
        public static string Now()
        {
            return DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
        }

        public static string FullName(JObject person)
        {
            string full = Json.Text(Json.Get(person, "FullName"));
            if (!string.IsNullOrWhiteSpace(full))
            {
                return full;
            }
            return $"{Json.Text(Json.Get(person, "FirstName"))} {Json.Text(Json.Get(person, "LastName"))}".Trim();
        }
    }
}
