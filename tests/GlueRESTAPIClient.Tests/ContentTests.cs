/*
 * Checks file content that belongs to a model: attachments and point clouds. Each test first
 * uploads a tiny model into the seeded project, then uploads a file in chunks while recording the
 * percentages the progress callback receives, reads the data back in several ways, edits it and
 * deletes it. Each ends by showing that an empty file is refused, with
 * ERROR_INVALID_CALL_PARAMETERS in LastError. WriteText puts every file in the fixture's temporary
 * folder, which the fixture deletes when disposed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Autodesk.Bim360.Glue.Entities;
using Autodesk.Glue;
using Xunit;

namespace GlueRESTAPIClient.Tests
{
    [Collection("Glue")]
    public class ContentTests
    {
        private readonly GlueStandInFixture mGlue;

        public ContentTests(GlueStandInFixture glue)
        {
            mGlue = glue;
        }

        [Fact]
        public async Task Attachment_round_trip()
        {
            GlueRESTAPI client = mGlue.SignedInClient();
            // A tiny text file is enough to get a model_id to hang the attachment on.
            string model_id = (await client.model_upload(GlueStandInFixture.PROJECT_ID, "", WriteText("Attached.nwd", "model"))).model_id;
            string file = mGlue.TempFile("report.pdf");
            // 1,572,864 bytes, 1.5 MiB of a repeating 0 to 250 pattern, so at 1 MiB per chunk the
            // first chunk ends at 66 percent (1 / 1.5, truncated).
            byte[] bytes = Enumerable.Range(0, 1536 * 1024).Select(i => (byte)(i % 251)).ToArray();
            File.WriteAllBytes(file, bytes);

            List<int> progress = new List<int>();
            model_attachment_upload_response_v1 uploaded = await client.attachment_upload(model_id, file, "[\"1/2\"]", aCallback: (type, percent) => progress.Add(percent));
            Assert.True(client.APISuccess, client.LastError);
            // The expected steps are 0 at the start, 66 after the first MiB, 100 after the rest,
            // and 100 once more at the end.
            Assert.Equal(new[] { 0, 66, 100, 100 }, progress);
            Assert.Equal("report.pdf", uploaded.file_name);
            Assert.Equal(uploaded.attachment_id, Assert.Single(client.model_attachments(model_id).attachment_list).attachment_id);

            string downloaded = mGlue.TempFile("report-download.pdf");
            Assert.True(client.model_attachment_download(model_id, downloaded, uploaded.attachment_id), client.LastError);
            Assert.Equal(bytes, File.ReadAllBytes(downloaded));
            using (WebClient web = new WebClient())
                Assert.Equal(bytes, web.DownloadData(client.model_attachment_url(model_id, uploaded.attachment_id)));

            // Passing the earlier attachment_version_id uploads a new version of the same
            // attachment: attachment_id stays, the version id changes.
            model_attachment_upload_response_v1 version = await client.attachment_upload(model_id, file, "[\"1/3\"]", uploaded.attachment_version_id);
            Assert.True(client.APISuccess, client.LastError);
            Assert.Equal(uploaded.attachment_id, version.attachment_id);
            Assert.NotEqual(uploaded.attachment_version_id, version.attachment_version_id);

            Assert.Equal(uploaded.attachment_id, client.attachment_delete(model_id, uploaded.attachment_id).attachment_id);
            Assert.Empty(client.model_attachments(model_id).attachment_list);

            // An empty file answers null, and the reason is left in LastError.
            Assert.Null(await client.attachment_upload(model_id, WriteText("empty.pdf", ""), "[\"1/2\"]"));
            Assert.Equal(GlueRESTAPIClient.Properties.Resources.ERROR_INVALID_CALL_PARAMETERS, client.LastError);
        }

        [Fact]
        public async Task Point_cloud_round_trip()
        {
            GlueRESTAPI client = mGlue.SignedInClient();
            string model_id = (await client.model_upload(GlueStandInFixture.PROJECT_ID, "", WriteText("Scan.nwd", "scan"))).model_id;
            StringBuilder text = new StringBuilder();
            // Each line is x y z intensity with x = i % 100, y = i / 100 % 100, z = i % 7 and
            // intensity = i % 256, so z spans 0 to 6 and intensity 0 to 255, as the filter value
            // asserts expect.
            for (int i = 0; i < 100000; i++)
                text.Append(i % 100).Append(' ').Append(i / 100 % 100).Append(' ').Append(i % 7).Append(' ').Append(i % 256).Append('\n');
            string file = WriteText("scan.xyz", text.ToString());
            // Over 1 MiB means a second chunk, and the expected progress computes the middle step
            // from the real size: 100 * 1 MiB / length, truncated.
            Assert.True(new FileInfo(file).Length > 1024 * 1024);

            List<int> progress = new List<int>();
            points_upload_response_v1 uploaded = await client.points_upload(model_id, file, "replace", (type, percent) => progress.Add(percent));
            Assert.True(client.APISuccess, client.LastError);
            Assert.Equal(new[] { 0, (int)(100.0 * 1024 * 1024 / new FileInfo(file).Length), 100, 100 }, progress);
            Assert.Equal(100000, uploaded.point_count);

            points_filter_values_response_v1 values = client.points_filter_values(model_id);
            Assert.Equal(100000, values.total);
            points_field z = values.field_list.Single(f => f.name == "z");
            Assert.Equal(0, z.min);
            Assert.Equal(6, z.max);
            Assert.Equal(255, values.field_list.Single(f => f.name == "intensity").max);

            Assert.Equal(100000, client.points_points(model_id).point_list.Count);
            // This filter keeps z 0 and x 0 to 9, so it matches the i with i % 7 == 0 and i % 100
            // < 10, the count the assert computes.
            string filter = "{\"z\":[0,0],\"x\":[0,9]}";
            Assert.Equal(Enumerable.Range(0, 100000).Count(i => i % 7 == 0 && i % 100 < 10), client.points_points(model_id, filter: filter).point_list.Count);

            // The saved filter keeps its text unchanged; it is then renamed and narrowed by
            // update, read back by filter_id and deleted.
            points_filter_create_response_v1 saved = client.points_filter_create(model_id, "Floor", "Points at z 0", filter);
            Assert.Equal(filter, Assert.Single(client.points_filter_list(model_id).filter_list).filter);
            Assert.Equal("Ground", client.points_filter_update(model_id, saved.filter_id, "Ground", "z 0 only", "{\"z\":[0,0]}").filter_name);
            Assert.Equal("Ground", client.points_filter_list(model_id, saved.filter_id).filter_list[0].filter_name);
            Assert.NotNull(client.points_filter_delete(model_id, saved.filter_id));
            Assert.Empty(client.points_filter_list(model_id).filter_list);

            // 20 MiB less a byte, padded with blank lines: counted in float, its 20 chunks would be taken for 21
            string large = WriteText("large.xyz", "1 2 3\n".PadRight(20 * 1024 * 1024 - 1, '\n'));
            // Only the first line holds a point, so the whole file yields a point_count of 1.
            Assert.Equal(1, (await client.points_upload(model_id, large, "replace")).point_count);
            Assert.True(client.APISuccess, client.LastError);

            Assert.Null(await client.points_upload(model_id, WriteText("empty.xyz", ""), "replace"));
            Assert.Equal(GlueRESTAPIClient.Properties.Resources.ERROR_INVALID_CALL_PARAMETERS, client.LastError);
        }

        /// <summary>
        /// Writes the text to the named file in the fixture folder and returns its path; an empty
        /// string gives a zero-byte file.
        /// </summary>
        private string WriteText(string name, string text)
        {
            string file = mGlue.TempFile(name);
            File.WriteAllText(file, text);
            return file;
        }
    }
}
