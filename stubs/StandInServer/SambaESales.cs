// Stand-in server: the e-sales service (samba-esales). Bulk loads insert, update or delete the records
// of one kind (measurements, products, customers ...) for the session's company, each record keyed by
// its code (or id); company settings are one record per company. Sale orders come from seed.json
// ("saleOrders") and are marked processed here. Records are kept in State.Items("esales").
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace StandInServer
{
    public class SambaESales : IService
    {
        private const string Root = "/api/samba-esales/v1";
        private const string Kind = "(?<kind>measurements|discounts|sale-conditions|products|price-lists|price-lists/items|products/images|customers|customer-product-discounts|shipping-address)/bulk-load";

        public void Register(Server server)
        {
            server.Map("POST", Root + "/" + Kind, request => Load(request, "insert"));
            server.Map("PUT", Root + "/" + Kind, request => Load(request, "update"));
            server.Map("POST", Root + "/" + Kind + "/delete", request => Load(request, "delete"));
            server.Map("DELETE", Root + "/(?<kind>shipping-address)/bulk-load", request => Load(request, "delete"));
            server.Map("POST", Root + "/(?<kind>company-settings)", request => Load(request, "insert"));
            server.Map("PUT", Root + "/(?<kind>company-settings)", request => Load(request, "update"));
            server.Map("POST", Root + "/(?<kind>company-settings)/delete", request => Load(request, "delete"));
            server.Map("GET", Root + "/sale-orders/pending", request => Orders(request, "Pending"));
            server.Map("GET", Root + "/sale-orders/draft/all", request => Orders(request, "Draft"));
            server.Map("PUT", Root + "/sale-orders/(?<order>[^/]+)/processed", Processed);
        }

        /// <summary>
        /// Applies the records sent (an array, or one object) and answers the counts and, per record
        /// refused, its key and why: an insert of a key already there, an update or delete of an
        /// unknown key, or a record without a key.
        /// </summary>
        private static Response Load(Request request, string method)
        {
            var kind = request["kind"];
            var companyId = request.Session.CompanyId;
            var body = request.Json;
            var records = body is JArray array ? array : new JArray(body);
            var sendMail = kind == "customers" && method != "delete" && request.Query("sendRegistrationMail") != "false";
            var items = request.State.Items("esales");
            var errors = new JArray();
            int done = 0, mails = 0;
            lock (items)
            {
                foreach (var record in records)
                {
                    var key = kind == "company-settings" ? companyId : State.Str(record, "code") ?? State.Str(record, "id");
                    if (string.IsNullOrWhiteSpace(key))
                    {
                        errors.Add(new JObject { ["Key"] = null, ["Message"] = "The record has no code." });
                        continue;
                    }
                    var stored = items.OfType<JObject>().FirstOrDefault(i => State.Str(i, "companyId") == companyId && State.Str(i, "kind") == kind && State.Str(i, "key") == key);
                    if ((method == "insert") == (stored != null))
                    {
                        errors.Add(new JObject { ["Key"] = key, ["Message"] = stored != null ? "The code already exists." : "The code does not exist." });
                        continue;
                    }
                    if (method == "delete")
                        items.Remove(stored);
                    else if (stored == null)
                        items.Add(new JObject { ["companyId"] = companyId, ["kind"] = kind, ["key"] = key, ["data"] = record.DeepClone() });
                    else
                        stored["data"] = record.DeepClone();
                    done++;
                    if (sendMail && !string.IsNullOrWhiteSpace(State.Str(record, "email")))
                        mails++;
                }
            }
            return Response.Json(new JObject
            {
                ["Kind"] = kind,
                ["Operation"] = method,
                ["Processed"] = done,
                ["RegistrationMailsSent"] = mails,
                ["Errors"] = errors,
            });
        }

        private static Response Orders(Request request, string status)
        {
            var orders = request.State.Items("saleOrders");
            lock (orders)
                return Response.Json(new JArray(orders.OfType<JObject>()
                    .Where(o => State.Str(o, "companyId") == request.Session.CompanyId && State.Str(o, "status") == status)
                    .Select(o => o.DeepClone())));
        }

        /// <summary>Marks a pending order processed, keeping what was sent and the local time of the caller's offset.</summary>
        private static Response Processed(Request request)
        {
            var orders = request.State.Items("saleOrders");
            lock (orders)
            {
                var order = orders.OfType<JObject>().FirstOrDefault(o => State.Str(o, "id") == request["order"] && State.Str(o, "companyId") == request.Session.CompanyId);
                if (order == null)
                    return Response.Empty(404, "Not Found");
                if (State.Str(order, "status") != "Pending")
                    return Response.Text("The sale order is " + State.Str(order, "status") + ".", status: 409);
                int.TryParse(request.Header("user-time-zone-offset-minutes"), out var offset);
                order["status"] = "Processed";
                order["processedAt"] = DateTime.UtcNow.AddMinutes(-offset).ToString("yyyy-MM-ddTHH:mm:ss");
                order["processing"] = request.Json.DeepClone();
                return Response.Json(order);
            }
        }
    }
}
