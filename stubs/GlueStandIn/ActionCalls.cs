// A stand-in for the BIM 360 Glue service: the audit trail, analytics and direct operation calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace GlueStandIn
{
    public partial class GlueStandInServer
    {
        private static readonly string[] SIGNING_ARGUMENTS = { "api_key", "timestamp", "sig", "company_id", "auth_token", "pretty", "project_id" };

        private static DateTime Date(string value, DateTime fallback)
        {
            DateTime date;
            return DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out date) ? date : fallback;
        }

        private void CheckMetricCompany(GlueRequest request)
        {
            if (request["metric_company"] != "" && request["metric_company"] != mStore.company.company_id)
                throw new GlueException(404, "Company " + request["metric_company"] + " not found");
        }

        private void RegisterActionCalls()
        {
            mCalls["action/v1/add"] = r =>
            {
                GlueAction action = new GlueAction
                {
                    subject = Required(r, "subject"),
                    project_id = FindProject(Required(r, "project_id")).project_id,
                    model_id = r["model_id"],
                    model_version_id = r["model_version_id"],
                    object_id = r["object_id"],
                    user_id = Me(r).user_id,
                    created = DateTime.UtcNow.ToString("o")
                };
                mStore.actions.Add(action);
                return new { action_id = action.action_id };
            };
            mCalls["action/v1/info"] = r => Found(mStore.actions.FirstOrDefault(a => a.action_id == Required(r, "action_id")), "Action");
            mCalls["action/v1/search"] = r =>
            {
                User user = r["user_id"] != "" || r["login_name"] != "" ? Found(mStore.FindUser(r["user_id"], r["login_name"]), "User") : null;
                string[] subjects = r["subject"].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                DateTime after = Date(r["created_after"], DateTime.MinValue);
                return Page(r, "action_list", mStore.actions.Where(a =>
                    (r["project_id"] == "" || a.project_id == r["project_id"]) &&
                    (r["model_id"] == "" || a.model_id == r["model_id"]) &&
                    (user == null || a.user_id == user.user_id) &&
                    (subjects.Length == 0 || subjects.Contains(a.subject)) &&
                    Date(a.created, DateTime.MinValue) > after));
            };

            mCalls["analytics/v1/metric"] = r =>
            {
                CheckMetricCompany(r);
                DateTime start = Date(r["start_date"], DateTime.MinValue);
                DateTime end = Date(r["end_date"], DateTime.MaxValue);
                Func<DateTime, bool> inRange = date => date >= start && date <= end;
                Dictionary<string, Func<long>> metrics = new Dictionary<string, Func<long>>
                {
                    { "projects", () => mStore.LiveProjects.Count(p => inRange(p.created)) },
                    { "models", () => mStore.LiveModels.Count(m => inRange(m.created)) },
                    { "users", () => mStore.users.Count(u => !u.deleted && inRange(u.created)) },
                    { "actions", () => mStore.actions.Count(a => inRange(Date(a.created, DateTime.MinValue))) }
                };
                string metric = Required(r, "metric");
                if (!metrics.ContainsKey(metric))
                    throw new GlueException(400, "Unknown metric: " + metric + " (known: " + string.Join(", ", metrics.Keys) + ")");
                return new { metric = metric, value = metrics[metric]() };
            };
            mCalls["analytics/v1/project"] = r =>
            {
                CheckMetricCompany(r);
                DateTime start = Date(r["start_date"], DateTime.MinValue);
                DateTime end = Date(r["end_date"], DateTime.MaxValue);
                var projects = mStore.LiveProjects.Where(p => p.created >= start && p.created <= end).Select(p => new
                {
                    project_id = p.project_id,
                    project_name = p.project_name,
                    model_count = p.models.Count(m => !m.deleted),
                    user_count = p.user_ids.Count
                });
                return new { project_list = projects.ToList() };
            };
            mCalls["analytics/v1/tenant"] = r =>
            {
                CheckMetricCompany(r);
                return new
                {
                    company_id = mStore.company.company_id,
                    project_count = mStore.LiveProjects.Count(),
                    model_count = mStore.LiveModels.Count(),
                    user_count = mStore.users.Count(u => !u.deleted)
                };
            };

            mCalls["abusrest/v1/dod_op"] = r =>
            {
                Project project = FindProject(Required(r, "project_id"));
                Dictionary<string, string> attributes = r.Args.AllKeys.Where(k => k != null && !SIGNING_ARGUMENTS.Contains(k)).ToDictionary(k => k, k => r[k]);
                return new { project_id = project.project_id, project_name = project.project_name, attributes = attributes, body = Encoding.UTF8.GetString(r.Body ?? new byte[0]) };
            };
        }
    }
}
