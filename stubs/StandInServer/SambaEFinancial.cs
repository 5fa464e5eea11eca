// Stand-in server: the e-financial service (samba-efinancial): a financial analysis header and its
// detail rows for the session's company, kept in State.Items("financialAnalyses") and
// State.Items("financialAnalysisDetails"). Ids travel in paths as 32 hex digits.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace StandInServer
{
    public class SambaEFinancial : IService
    {
        private const string Root = "/api/samba-efinancial/v1/efinancial/financial-analysis";

        public void Register(Server server)
        {
            server.Map("POST", Root, Header);
            server.Map("POST", Root + "/detail", Details);
            server.Map("DELETE", Root + "/(?<analysis>[0-9A-Fa-f]{32})/detail", request => Delete(request, false));
            server.Map("DELETE", Root + "/(?<analysis>[0-9A-Fa-f]{32})", request => Delete(request, true));
        }

        private static JObject Analysis(Request request, Guid id) =>
            request.State.Items("financialAnalyses").OfType<JObject>().FirstOrDefault(a =>
                State.Str(a, "companyId") == request.Session.CompanyId && Guid.TryParse(State.Str(a, "id"), out var g) && g == id);

        /// <summary>Stores a header (a new id unless one is sent) or replaces the one with the id sent.</summary>
        private static Response Header(Request request)
        {
            if (!(request.Json is JObject header))
                return Response.Text("A financial analysis header is a JSON object.", status: 400);
            var items = request.State.Items("financialAnalyses");
            lock (items)
            {
                if (!Guid.TryParse(State.Str(header, "id"), out var id))
                    id = Guid.NewGuid();
                var stored = Analysis(request, id);
                if (stored != null)
                    items.Remove(stored);
                var analysis = (JObject)header.DeepClone();
                foreach (var name in new[] { "id", "companyId" })
                    analysis.Properties().Where(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase)).ToList().ForEach(p => p.Remove());
                analysis["id"] = id.ToString();
                analysis["companyId"] = request.Session.CompanyId;
                items.Add(analysis);
                return Response.Json(analysis);
            }
        }

        /// <summary>Adds detail rows (an array, or one object); each names the analysis it belongs to, which must exist.</summary>
        private static Response Details(Request request)
        {
            var rows = request.Json is JArray array ? array : new JArray(request.Json);
            var analyses = request.State.Items("financialAnalyses");
            var details = request.State.Items("financialAnalysisDetails");
            lock (analyses)
            lock (details)
            {
                foreach (var row in rows)
                    if (!Guid.TryParse(State.Str(row, "financialAnalysisId"), out var id) || Analysis(request, id) == null)
                        return Response.Text("Unknown financial analysis: " + State.Str(row, "financialAnalysisId"), status: 400);
                foreach (var row in rows)
                    details.Add(new JObject
                    {
                        ["id"] = State.NewId(),
                        ["analysisId"] = Guid.Parse(State.Str(row, "financialAnalysisId")).ToString(),
                        ["data"] = row.DeepClone(),
                    });
                return Response.Json(new JObject { ["Added"] = rows.Count });
            }
        }

        /// <summary>Deletes the detail rows of an analysis, and with whole the analysis itself.</summary>
        private static Response Delete(Request request, bool whole)
        {
            var id = Guid.ParseExact(request["analysis"], "N");
            var analyses = request.State.Items("financialAnalyses");
            var details = request.State.Items("financialAnalysisDetails");
            lock (analyses)
            lock (details)
            {
                var analysis = Analysis(request, id);
                if (analysis == null)
                    return Response.Empty(404, "Not Found");
                foreach (var row in details.OfType<JObject>().Where(d => State.Str(d, "analysisId") == id.ToString()).ToList())
                    details.Remove(row);
                if (whole)
                    analyses.Remove(analysis);
                return Response.Empty(200);
            }
        }
    }
}
