/*
 * Drives a logged-in client through company-level calls against the shared server: inviting,
 * activating, disabling and deleting a user, paging and exporting the roster, notices, system and
 * company checks, the action log, analytics counts and a raw operation call. Every test starts
 * from mGlue.SignedInClient and leans on the seeded company, project and users. The server keeps
 * its state from test to test, so each test makes unique emails, tags or projects, or compares
 * against a count it reads first. Results are judged through the answers and through the client's
 * APISuccess, LastError and HttpStatusCode, read right after the call they describe.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Autodesk.Bim360.Glue.Entities;
using Autodesk.Glue;
using Newtonsoft.Json.Linq;
using Xunit;

namespace GlueRESTAPIClient.Tests
{
    /// <summary>
    /// Joining the Glue collection gives this class the one GlueStandInFixture shared with the
    /// other test classes, and xUnit runs the classes of one collection one after another, not in
    /// parallel.
    /// </summary>
    [Collection("Glue")]
    public class CompanyTests
    {
        private readonly GlueStandInFixture mGlue;

        public CompanyTests(GlueStandInFixture glue)
        {
            mGlue = glue;
        }

        [Fact]
        public void Invited_user_lifecycle()
        {
            GlueRESTAPI client = mGlue.SignedInClient();
            // A GUID in the address keeps the user new on every run, since users invited by
            // earlier tests stay on the server.
            string email = Guid.NewGuid().ToString("N") + "@example.com";

            security_invite_response_v1 invited = client.security_invite(email, projectIds: new[] { GlueStandInFixture.PROJECT_ID });
            Assert.True(client.APISuccess, client.LastError);
            Assert.Equal("full", invited.user_type);
            // Repeating the invite issues a second invitation id, and the steps below show that
            // only the newer one still activates: the first answers null with 404 Not Found.
            security_invite_repeat_response_v1 repeated = client.security_invite_repeat(invited.user_id);
            Assert.NotEqual(invited.invitation_id, repeated.invitation_id);

            Assert.Null(client.security_activate("new-key", "new-secret", invited.invitation_id));
            Assert.Equal(HttpStatusCode.NotFound, client.HttpStatusCode);
            Assert.Equal(invited.user_id, client.security_activate("new-key", "new-secret", repeated.invitation_id).user_id);
            // A fresh client that never logged in authenticates with the key pair given at
            // activation, which shows activation stored it for this user.
            Assert.Equal(invited.user_id, mGlue.NewClient().security_authenticate("new-key", "new-secret").user_id);

            user_company_roster_ex_response_v1 roster = client.user_company_roster_ex(sterm: email);
            // Searching the roster by the unique email finds exactly this user, listed with the
            // one project the invite named.
            Assert.Equal(new List<string> { GlueStandInFixture.PROJECT_ID }, Assert.Single(roster.user_list).project_ids);
            Assert.Equal(email, client.user_info(login_name: email).email);
            Assert.Equal(GlueStandInFixture.COMPANY_ID, Assert.Single(client.user_companies(email).company_list).company_id);

            Assert.Equal("#00FF00", client.user_update(invited.user_id, GlueUserTypes.Full, new_color: "#00FF00").color);
            // After disabling, authenticating with the same key pair answers null; enabling is
            // then done by login name rather than by user id.
            Assert.True(client.security_disable(invited.user_id).disabled);
            Assert.Null(mGlue.NewClient().security_authenticate("new-key", "new-secret"));
            Assert.False(client.security_enable(proxy_login_name: email).disabled);

            string icon = mGlue.TempFile("icon.bmp");
            Assert.True(client.user_icon_download("48", icon, invited.user_id), client.LastError);
            // The WebClient has no credentials or headers of its own, so the URL alone must fetch
            // the same bytes user_icon_download wrote to the file.
            using (WebClient web = new WebClient())
                Assert.Equal(File.ReadAllBytes(icon), web.DownloadData(client.user_icon_url("48", login_name: email)));

            // Once deleted, the user answers null from user_info and no longer shows in a roster
            // search.
            Assert.Equal(invited.user_id, client.user_delete(invited.user_id).user_id);
            Assert.Null(client.user_info(invited.user_id));
            Assert.Empty(client.user_company_roster(sterm: email).user_list);
        }

        [Fact]
        public void Roster_pages_and_export_lists_the_users()
        {
            GlueRESTAPI client = mGlue.SignedInClient();
            // Both addresses share this tag, so searching by it narrows the roster to these two
            // users, whatever else the server holds.
            string tag = Guid.NewGuid().ToString("N");
            string[] emails = { tag + "1@example.com", tag + "2@example.com" };
            foreach (string email in emails)
                client.security_invite(email, send_email: false, projectIds: new[] { GlueStandInFixture.PROJECT_ID });

            // With one user per page, page 2 holds the second address, while total_result_size
            // still counts both matches, 2.
            user_company_roster_response_v1 page = client.user_company_roster(page: 2, page_size: 1, sterm: tag);
            Assert.Equal(2, page.total_result_size);
            Assert.Equal(emails[1], Assert.Single(page.user_list).login_name);

            string export = mGlue.TempFile("roster.csv");
            Assert.True(client.project_roster_export(export), client.LastError);
            string[] lines = File.ReadAllLines(export);
            foreach (string email in emails)
                Assert.Contains(lines, line => line.Contains(email) && line.EndsWith("Seeded Project"));
            // The export URL, fetched without credentials, must give the same text as the file
            // written by project_roster_export.
            using (WebClient web = new WebClient())
                Assert.Equal(File.ReadAllText(export), web.DownloadString(client.project_roster_export_url()));
        }

        [Fact]
        public void Notices_sent_listed_and_read()
        {
            GlueRESTAPI client = mGlue.SignedInClient();
            // project_notice_send takes an action id, so an action is added to the seeded project
            // first.
            string action_id = client.action_add("Review", GlueStandInFixture.PROJECT_ID).action_id;

            project_notice_send_response_v1 sent = client.project_notice_send(GlueStandInFixture.PROJECT_ID, GlueStandInFixture.OTHER_USER_ID, action_id, "Please review");
            string notice_id = Assert.Single(sent.notice_ids);

            // The notice was sent to the other seeded user, so it is read back by passing that
            // user's id as proxy_user_id; it starts unread.
            user_notice notice = Assert.Single(client.user_notices(proxy_user_id: GlueStandInFixture.OTHER_USER_ID).notice_list);
            Assert.Equal("Please review", notice.message);
            Assert.False(notice.read);

            // Marking it read and then fetching it by notice_id checks the flag was kept, not just
            // echoed.
            Assert.True(client.user_notice_read(GlueStandInFixture.PROJECT_ID, notice_id, true).read);
            Assert.True(client.user_notices(notice_id: notice_id).notice_list[0].read);
        }

        [Fact]
        public void System_answers()
        {
            GlueRESTAPI client = mGlue.SignedInClient();

            Assert.Equal("ok", client.system_health().status);
            // With true the answer carries a project_count, at least 1 because of the seeded
            // project.
            Assert.True(client.system_health(true).project_count >= 1);
            Assert.True(client.system_status().uptime >= 0);
            Assert.True(client.system_valid_company().valid);
            // A client built for a company id the seed does not hold gets valid false, although
            // its key and secret are right.
            Assert.False(new GlueRESTAPI(mGlue.UrlBase, GlueStandInFixture.API_KEY, GlueStandInFixture.API_SECRET, "other-company").system_valid_company().valid);
            Assert.Equal("Crash", client.system_error_send("Crash", "It broke").subject);

            string name = "Company " + Guid.NewGuid().ToString("N");
            // The unique name makes the update visible through a separate call: security_validate
            // lists the company under its new name.
            Assert.Equal(name, client.security_company_update(name).company_name);
            Assert.Equal(name, client.security_validate(GlueStandInFixture.LOGIN_NAME, GlueStandInFixture.PASSWORD).company_list[0].company_name);
        }

        [Fact]
        public void Actions_added_read_and_searched()
        {
            GlueRESTAPI client = mGlue.SignedInClient();
            // A new project keeps the counts below to these three actions alone.
            string project_id = client.project_create("Audit Project").project_id;

            string first = client.action_add("Opened", project_id, GlueStandInFixture.MODEL_ID, object_id: "1/2").action_id;
            client.action_add("Closed", project_id);
            client.action_add("Opened", project_id);

            action_info info = client.action_info(first);
            Assert.Equal("Opened", info.subject);
            Assert.Equal("1/2", info.object_id);
            Assert.Equal(GlueStandInFixture.USER_ID, info.user_id);

            Assert.Equal(3, client.action_search(project_id).total_result_size);
            // Two of the three actions are Opened; page 1 with a page size of 1 holds the first
            // one added.
            action_search_response_v1 opened = client.action_search(project_id, subjects: "Opened", page: 1, page_size: 1);
            Assert.Equal(2, opened.total_result_size);
            Assert.Equal(first, Assert.Single(opened.action_list).action_id);
            // Only the first action named a model, so searching by MODEL_ID finds just it.
            Assert.Equal(first, Assert.Single(client.action_search(model_id: GlueStandInFixture.MODEL_ID).action_list).action_id);
        }

        [Fact]
        public void Analytics_counts_follow_the_store()
        {
            GlueRESTAPI client = mGlue.SignedInClient();
            // A start a minute back takes in projects made during the test, and the counts read
            // first keep the checks relative to what other tests already created.
            string start = DateTime.UtcNow.AddMinutes(-1).ToString("o");
            long before = client.analytics_metric("projects", start_date: start).value;
            int tenantProjects = client.analytics_tenant().project_count;

            string project_id = client.project_create("Analytics Project").project_id;

            Assert.Equal(before + 1, client.analytics_metric("projects", start_date: start).value);
            // A start date a day ahead matches no project, so the metric is 0.
            Assert.Equal(0, client.analytics_metric("projects", start_date: DateTime.UtcNow.AddDays(1).ToString("o")).value);
            Assert.Equal(tenantProjects + 1, client.analytics_tenant(GlueStandInFixture.COMPANY_ID).project_count);
            Assert.Equal(1, client.analytics_project(start_date: start).project_list.Single(p => p.project_id == project_id).user_count);

            // An unknown metric name answers null and leaves HttpStatusCode at 400 Bad Request.
            Assert.Null(client.analytics_metric("unknown"));
            Assert.Equal(HttpStatusCode.BadRequest, client.HttpStatusCode);
        }

        [Fact]
        public void Direct_operation_names_what_was_sent()
        {
            GlueRESTAPI client = mGlue.SignedInClient();
            // The query pairs come back under attributes in the JSON answer, next to project_id
            // and the request body, which the asserts read.
            var query = new[] { Tuple.Create("dod", "1"), Tuple.Create("operation", "count") };

            // The using blocks dispose the returned stream and its reader once the JSON has been
            // read.
            using (Stream answer = client.abusrest_dod_operation(GlueStandInFixture.PROJECT_ID, query, new MemoryStream(Encoding.UTF8.GetBytes("{\"objects\":3}"))))
            using (StreamReader reader = new StreamReader(answer))
            {
                JObject json = JObject.Parse(reader.ReadToEnd());
                Assert.Equal(GlueStandInFixture.PROJECT_ID, (string)json["project_id"]);
                Assert.Equal("count", (string)json["attributes"]["operation"]);
                Assert.Equal("{\"objects\":3}", (string)json["body"]);
            }
        }
    }
}
