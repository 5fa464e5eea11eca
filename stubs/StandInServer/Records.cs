// Stand-in server: helpers for the services that keep records (clients, contacts, projects ...) as JSON
// objects in State.Items arrays. Property names are matched whatever their case, as the clients send them.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace StandInServer
{
    public static class Records
    {
        public static List<JObject> Where(JArray items, Func<JObject, bool> predicate)
        {
            lock (items)
                return items.OfType<JObject>().Where(predicate).ToList();
        }

        public static JObject Find(JArray items, string id, string companyId = null) =>
            Where(items, o => State.Str(o, "id") == id && (companyId == null || State.Str(o, "companyId") == companyId)).FirstOrDefault();

        /// <summary>Stores a record under a new id.</summary>
        public static JObject Add(JArray items, JObject record)
        {
            Set(record, "id", State.NewId());
            lock (items)
                items.Add(record);
            return record;
        }

        public static void Remove(JArray items, JObject record)
        {
            lock (items)
                items.Remove(record);
        }

        /// <summary>Sets a property, keeping the case of a name already there.</summary>
        public static void Set(JObject record, string name, JToken value)
        {
            var property = record.Properties().FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
            if (property != null)
                property.Value = value;
            else
                record[name] = value;
        }

        /// <summary>Copies the sent properties onto the record, all but its id.</summary>
        public static JObject Update(JObject record, JToken changes)
        {
            foreach (var property in (changes as JObject ?? new JObject()).Properties().Where(p => !string.Equals(p.Name, "id", StringComparison.OrdinalIgnoreCase)))
                Set(record, property.Name, property.Value.DeepClone());
            return record;
        }

        /// <summary>The id of a reference property ({"Id": ...}).</summary>
        public static string RefId(JToken record, string name) => State.Str(State.Get(record, name), "id");

        /// <summary>The value a search body's filter asks for (FilterSearchSortRequest.Filter, a JSON string of {Items:[{By,Op,Value}]}).</summary>
        public static string Filter(Request request, string by)
        {
            var filter = State.Str(State.Get(request.Json, "FilterSearchSortRequest"), "Filter");
            var items = string.IsNullOrEmpty(filter) ? null : State.Get(JObject.Parse(filter), "Items") as JArray;
            return (items ?? new JArray()).Where(i => string.Equals(State.Str(i, "By"), by, StringComparison.OrdinalIgnoreCase)).Select(i => State.Str(i, "Value")).FirstOrDefault();
        }

        public static Response Page(IEnumerable<JToken> items)
        {
            var array = new JArray(items);
            return Response.Json(new JObject { ["items"] = array, ["totalCount"] = array.Count });
        }

        /// <summary>Whether the company of the path is the session's own.</summary>
        public static bool OwnCompany(Request request) => string.Equals(request["company"], request.Session.CompanyId, StringComparison.OrdinalIgnoreCase);

        public static Response Forbidden() => Response.Empty(403, "Forbidden");
        public static Response NotFound() => Response.Empty(404, "Not Found");
        public static Response BadRequest(string why) => Response.Text(why, status: 400);
    }
}
