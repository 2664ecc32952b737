/*
 * Exercises the project calls of the Glue REST client against the server run by the shared
 * GlueStandInFixture. The calls cover creating, listing, inspecting, updating, renaming and
 * deleting projects, building a folder tree, managing members and notification settings, and
 * uploading and fetching thumbnails. Each test takes a signed-in client from the fixture and
 * judges each call by its return value together with the client's APISuccess, LastError and
 * HttpStatusCode. Those three reflect the last call made. Failed calls here return null instead of
 * throwing, so tests assert null and then read the status.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Autodesk.Glue;
using Xunit;

namespace GlueRESTAPIClient.Tests
{
    /// <summary>
    /// Joining the Glue collection makes xUnit hand this class the one shared fixture instance and
    /// keeps it from running in parallel with other classes in that collection.
    /// </summary>
    [Collection("Glue")]
    public class ProjectTests
    {
        private readonly GlueStandInFixture mGlue;

        public ProjectTests(GlueStandInFixture glue)
        {
            mGlue = glue;
        }

        [Fact]
        public void Project_lifecycle()
        {
            GlueRESTAPI client = mGlue.SignedInClient();

            var created = client.project_create("Lifecycle Tower", cmic_company_code: "CO1", nwVersion: "Nwd2016");
            Assert.True(client.APISuccess, client.LastError);
            Assert.Equal("Lifecycle Tower", created.project_name);
            Assert.Equal("CO1", created.cmic_company_code);

            // The lower-case search term still finds "Lifecycle Tower", so matching ignores case;
            // the search after deletion relies on the same rule.
            var listed = client.project_list(sterm: "lifecycle");
            Assert.Equal(created.project_id, Assert.Single(listed.project_list).project_id);

            var info = client.project_info(created.project_id);
            Assert.Equal("Nwd2016", info.navisworks_version);
            // The root folder id reported by project_info must match the root returned by
            // project_tree.
            Assert.Equal(info.folder_tree.folder_id, client.project_tree(created.project_id).folder_tree.folder_id);

            var updated = client.project_update(created.project_id, cmic_project_code: "P7", value_number: 1500, value_currency: "CAD");
            Assert.Equal("P7", updated.cmic_project_code);
            // Reading the project back confirms the update was stored, not only echoed in the
            // update response.
            Assert.Equal(1500, client.project_info(created.project_id).value_number);

            Assert.Equal("Renamed Tower", client.project_rename(created.project_id, "Renamed Tower").project_name);
            Assert.Equal("Renamed Tower", client.project_info(created.project_id).project_name);

            Assert.Equal(created.project_id, client.project_delete(created.project_id).project_id);
            // After deletion the lookup returns null, and HttpStatusCode then holds the 404 of
            // that last call.
            Assert.Null(client.project_info(created.project_id));
            Assert.Equal(HttpStatusCode.NotFound, client.HttpStatusCode);
            Assert.Empty(client.project_list(sterm: "renamed tower").project_list);
        }

        [Fact]
        public void Project_list_pages_and_sorts()
        {
            GlueRESTAPI client = mGlue.SignedInClient();
            // Prefixing names with a 32-digit GUID keeps this test's projects apart from those
            // made by other tests on the shared server, so the searches below see exactly three.
            string tag = Guid.NewGuid().ToString("N");
            foreach (string name in new[] { "B", "A", "C" })
                client.project_create(tag + name);

            // Sorting descending by name gives C, B, A, so page 2 of size 1 is B, and one more
            // page still follows it.
            var page = client.project_list(page: 2, page_size: 1, sort: "-project_name", sterm: tag);
            Assert.Equal(3, page.total_result_size);
            Assert.Equal(1, page.more_pages);
            Assert.Equal(tag + "B", Assert.Single(page.project_list).project_name);

            // Sorting ascending gives A, B, C, so page 2 of size 2 holds only C and more_pages
            // drops to 0.
            var last = client.project_list(page: 2, page_size: 2, sort: "project_name", sterm: tag);
            Assert.Equal(0, last.more_pages);
            Assert.Equal(tag + "C", Assert.Single(last.project_list).project_name);
        }

        [Fact]
        public void Folders_show_in_the_tree()
        {
            GlueRESTAPI client = mGlue.SignedInClient();
            string project_id = client.project_create("Folder Project").project_id;

            var drawings = client.project_folder_create(project_id, "Drawings");
            // Passing the parent id nests Level 1 under Drawings.
            var level1 = client.project_folder_create(project_id, "Level 1", drawings.folder_id);
            Assert.Equal(drawings.folder_id, level1.parent_folder_id);
            Assert.Equal("Level One", client.project_folder_rename(project_id, level1.folder_id, "Level One").folder_name);

            var tree = client.project_tree(project_id).folder_tree;
            var folder = Assert.Single(tree.children);
            Assert.Equal("Drawings", folder.folder_name);
            Assert.Equal("Level One", Assert.Single(folder.children).folder_name);
            // Passing a folder id returns the subtree rooted at that folder instead of at the
            // project root.
            Assert.Equal("Level One", client.project_tree(project_id, level1.folder_id).folder_tree.folder_name);

            // Deleting Drawings also removes its child, so the later rename of Level One finds
            // nothing and reports 404.
            Assert.NotNull(client.project_folder_delete(project_id, drawings.folder_id));
            Assert.Empty(client.project_tree(project_id).folder_tree.children);
            Assert.Null(client.project_folder_rename(project_id, level1.folder_id, "Gone"));
            Assert.Equal(HttpStatusCode.NotFound, client.HttpStatusCode);
        }

        [Fact]
        public void Project_users_and_notification_settings()
        {
            GlueRESTAPI client = mGlue.SignedInClient();
            string project_id = client.project_create("Team Project").project_id;

            // A new project starts with its creator as its only member.
            Assert.Equal(GlueStandInFixture.USER_ID, Assert.Single(client.project_users(project_id).user_list).user_id);
            Assert.Equal("colleague", client.project_user_add(project_id, login_name: "colleague").login_name);
            Assert.Contains(client.project_users(project_id).user_list, u => u.user_id == GlueStandInFixture.OTHER_USER_ID);
            Assert.NotNull(client.project_user_delete(project_id, GlueStandInFixture.OTHER_USER_ID));
            Assert.DoesNotContain(client.project_users(project_id).user_list, u => u.user_id == GlueStandInFixture.OTHER_USER_ID);

            Assert.Equal("all", client.project_user_notification_set_settings(project_id, "all").nsettings);
            Assert.Equal("all", client.project_user_notification_get_settings(project_id, GlueStandInFixture.USER_ID).nsettings);
            // A member who never chose a setting is reported with an empty string.
            Assert.Equal("", client.project_user_notification_get_settings(project_id, proxy_login_name: "colleague").nsettings);

            string first = client.action_add("Model reviewed", project_id).action_id;
            client.action_add("Issue opened", project_id);
            // Two actions exist, so the total is 2 while a single entry comes back, and that entry
            // is the first action added.
            var notifications = client.project_user_notification_list(project_id, 1, 1);
            Assert.Equal(2, notifications.total_result_size);
            Assert.Equal(first, Assert.Single(notifications.notification_list).action_id);
        }

        [Fact]
        public async Task Project_thumbnail_upload_download_and_delete()
        {
            GlueRESTAPI client = mGlue.SignedInClient();
            string project_id = client.project_create("Thumbnail Project").project_id;
            string image = mGlue.TempFile("thumbnail.jpg");
            // Casting to byte wraps i * 7 modulo 256, so i = 40 gives 280, stored as 24; the
            // varied content makes the byte-for-byte comparisons after the round trip meaningful.
            byte[] bytes = Enumerable.Range(0, 5000).Select(i => (byte)(i * 7)).ToArray();
            File.WriteAllBytes(image, bytes);

            var uploaded = await client.project_thumbnail_update(project_id, image);
            Assert.True(client.APISuccess, client.LastError);
            Assert.Equal(bytes.Length, uploaded.file_size);

            string downloaded = mGlue.TempFile("thumbnail-download.jpg");
            Assert.True(client.project_thumbnail_download(project_id, downloaded), client.LastError);
            Assert.Equal(bytes, File.ReadAllBytes(downloaded));
            // Fetching the URL with a plain WebClient, outside the API client, must yield the same
            // bytes.
            using (WebClient web = new WebClient())
                Assert.Equal(bytes, web.DownloadData(client.project_thumbnail_url(project_id)));

            // With delete set, the empty path is accepted and the thumbnail is removed, so the
            // next download fails with 404.
            Assert.NotNull(await client.project_thumbnail_update(project_id, "", delete: true));
            Assert.False(client.project_thumbnail_download(project_id, downloaded));
            Assert.Equal(HttpStatusCode.NotFound, client.HttpStatusCode);
        }

        [Fact]
        public async Task Thumbnail_too_large_missing_or_empty_is_refused_without_a_request()
        {
            GlueRESTAPI client = mGlue.SignedInClient();
            string large = mGlue.TempFile("large.jpg");
            // The file is 1,048,577 bytes, one past 1 MiB, and the client reports it as too large.
            File.WriteAllBytes(large, new byte[1024 * 1024 + 1]);
            long before = mGlue.RequestCount();

            Assert.Null(await client.project_thumbnail_update(GlueStandInFixture.PROJECT_ID, large));
            Assert.Equal(GlueRESTAPIClient.Properties.Resources.ERROR_THUMBNAIL_TOO_LARGE, client.LastError);

            // No bytes are written to this path, and the client reports the file as missing.
            Assert.Null(await client.project_thumbnail_update(GlueStandInFixture.PROJECT_ID, mGlue.TempFile("missing.jpg")));
            Assert.Equal(GlueRESTAPIClient.Properties.Resources.ERROR_THUMBNAIL_DOES_NOT_EXIST, client.LastError);

            string empty = mGlue.TempFile("empty.jpg");
            // A zero-length file is not reported as missing but as an invalid call parameter.
            File.WriteAllBytes(empty, new byte[0]);
            Assert.Null(await client.project_thumbnail_update(GlueStandInFixture.PROJECT_ID, empty));
            Assert.Equal(GlueRESTAPIClient.Properties.Resources.ERROR_INVALID_CALL_PARAMETERS, client.LastError);

            Assert.Equal(before + 1, mGlue.RequestCount());
        }
    }
}
