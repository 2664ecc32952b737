/*
 * Exercises model files and what belongs to them: chunked upload with progress and cancellation,
 * whole, ranged and URL downloads, versions, listing, moving, publishing and deletion, then views,
 * markups, sets and clash results. Upload tests make their own project with project_create and
 * fill it with repeatable random files from WriteModel, so other tests on the shared server do not
 * disturb their counts. Read-only tests use the model the fixture seeded, whose markup, set,
 * dependency and clash data come from the seed. Each call is followed by checks on its answer or
 * on the client's APISuccess, LastError and HttpStatusCode.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Autodesk.Bim360.Glue.Entities;
using Autodesk.Glue;
using Newtonsoft.Json.Linq;
using Xunit;

namespace GlueRESTAPIClient.Tests
{
    [Collection("Glue")]
    public class ModelTests
    {
        private readonly GlueStandInFixture mGlue;

        public ModelTests(GlueStandInFixture glue)
        {
            mGlue = glue;
        }

        /// <summary>
        /// Random is seeded with the size, so one size always gives the same bytes while different
        /// sizes differ; size 0 writes an empty file.
        /// </summary>
        private string WriteModel(string name, int size)
        {
            string file = mGlue.TempFile(name);
            Random random = new Random(size);
            byte[] bytes = new byte[size];
            random.NextBytes(bytes);
            File.WriteAllBytes(file, bytes);
            return file;
        }

        [Fact]
        public async Task Upload_in_chunks_then_download_whole_by_range_and_url()
        {
            GlueRESTAPI client = mGlue.SignedInClient();
            string project_id = client.project_create("Upload Project").project_id;
            // 2,621,440 bytes is 2.5 MiB, so the callback gets 40 after the first MiB, 80 after
            // the second and 100 after the last half chunk, as asserted below.
            string file = WriteModel("Tower.nwd", 2621440);
            byte[] bytes = File.ReadAllBytes(file);
            List<int> progress = new List<int>();

            model_upload_response_v1 uploaded = await client.model_upload(project_id, "", file, (type, percent) => progress.Add(percent));
            Assert.True(client.APISuccess, client.LastError);
            Assert.Equal(new[] { 0, 40, 80, 100 }, progress);
            // The checksum is compared as lowercase hex of the MD5 of the bytes written.
            Assert.Equal(string.Concat(MD5.Create().ComputeHash(bytes).Select(b => b.ToString("x2"))), uploaded.md5_checksum);
            Assert.Equal("Tower.nwd", uploaded.model_name);

            Assert.Equal(bytes, client.model_download(uploaded.model_id));
            // The range is inclusive at both ends: 1000 to 1500 is 501 bytes, answered with 206
            // Partial Content.
            Assert.Equal(bytes.Skip(1000).Take(501), client.model_download(uploaded.model_id, byte_range_start: 1000, byte_range_end: 1500));
            Assert.Equal(HttpStatusCode.PartialContent, client.HttpStatusCode);

            string copy = mGlue.TempFile("Tower-copy.nwd");
            // With output_file the bytes go to disk; the answer is only checked for null, and the
            // file is compared instead.
            Assert.NotNull(client.model_download(uploaded.model_id, uploaded.version_id, output_file: copy));
            Assert.Equal(bytes, File.ReadAllBytes(copy));
            // The WebClient sends no credentials, so model_download_url has to work on its own.
            using (WebClient web = new WebClient())
                Assert.Equal(bytes, web.DownloadData(client.model_download_url(uploaded.model_id)));

            // Only the headers are read: the length must equal the file size and the disposition
            // must name the file.
            WebHeaderCollection headers = client.model_download_header(uploaded.model_id);
            Assert.Equal(bytes.Length.ToString(), headers["Content-Length"]);
            Assert.Contains("Tower.nwd", headers["Content-Disposition"]);

            // 20 MiB less a byte: counted in float, its 20 chunks would be taken for 21
            Assert.NotNull(await client.model_upload(project_id, "", WriteModel("Large.nwd", 20 * 1024 * 1024 - 1)));
            Assert.True(client.APISuccess, client.LastError);

            // an empty file sends no chunk, so there is no answer of its own to read
            Assert.Null(await client.model_upload(project_id, "", WriteModel("Empty.nwd", 0)));
            Assert.Equal(GlueRESTAPIClient.Properties.Resources.ERROR_INVALID_CALL_PARAMETERS, client.LastError);
        }

        [Fact]
        public async Task Cancel_from_the_progress_callback_ends_the_upload()
        {
            GlueRESTAPI client = mGlue.SignedInClient();
            string project_id = client.project_create("Cancel Project").project_id;
            string file = WriteModel("Cancelled.nwd", 2621440);

            // CancelUpload runs at the first step above 0, after the first chunk; the upload then
            // answers null with APISuccess false and leaves no model in the project.
            Assert.Null(await client.model_upload(project_id, "", file, (type, percent) => { if (percent > 0) client.CancelUpload(); }));
            Assert.False(client.APISuccess);
            Assert.Empty(client.model_list(project_id).model_list);

            // A later upload on the same client still succeeds, so a cancel does not stay in
            // force.
            Assert.NotNull(await client.model_upload(project_id, "", WriteModel("Small.nwd", 100)));
        }

        [Fact]
        public async Task Model_management()
        {
            GlueRESTAPI client = mGlue.SignedInClient();
            string project_id = client.project_create("Management Project").project_id;
            string folder_id = client.project_folder_create(project_id, "Archive").folder_id;
            // Uploading A.nwd again into the same project adds a version to the same model rather
            // than making a new one; sizes 10 and 20 make the two versions differ.
            model_upload_response_v1 first = await client.model_upload(project_id, "", WriteModel("A.nwd", 10));
            model_upload_response_v1 second = await client.model_upload(project_id, "", WriteModel("A.nwd", 20));
            await client.model_upload(project_id, "", WriteModel("B.nwd", 30));
            Assert.Equal(first.model_id, second.model_id);

            model_info_response_v2 info = client.model_info(first.model_id);
            Assert.Equal(second.version_id, info.version_id);
            Assert.Equal(2, info.version_list.Count);
            // An empty model id with a version id looks up that version, which keeps its own size
            // of 10.
            Assert.Equal(10, client.model_info("", first.version_id).file_size);

            // The default list counts latest versions only, 2 models; is_latest false counts all 3
            // versions, and -file_name sorts descending so B.nwd comes first.
            Assert.Equal(2, client.model_list(project_id).total_result_size);
            model_list_response_v1 versions = client.model_list(project_id, is_latest: false, sort: "-file_name", page: 1, page_size: 2);
            Assert.Equal(3, versions.total_result_size);
            Assert.Equal("B.nwd", versions.model_list[0].model_name);

            Assert.Equal(folder_id, client.model_move(first.model_id, folder_id).folder_id);
            // The moved model is the only one in the tree's first child, the Archive folder.
            Assert.Equal("A.nwd", Assert.Single(client.project_tree(project_id).folder_tree.children[0].model_list).model_name);
            Assert.Equal("parsed", client.model_parse(first.model_id).parse_status);

            // Publishing is checked by version in the published list for the login name, and
            // unpublishing takes the model out of it.
            Assert.True(client.model_publish(first.model_id, first.version_id).published);
            Assert.Contains(client.model_published(GlueStandInFixture.LOGIN_NAME).model_list, m => m.version_id == first.version_id);
            Assert.False(client.model_publish(first.model_id, unpublish: true).published);
            Assert.DoesNotContain(client.model_published().model_list, m => m.model_id == first.model_id);

            // Deleting one version leaves the model with the other; deleting with no version
            // removes the model, after which model_info answers null with 404 Not Found.
            Assert.Equal(first.version_id, client.model_delete(first.model_id, first.version_id).version_id);
            Assert.Single(client.model_info(first.model_id).version_list);
            Assert.NotNull(client.model_delete(first.model_id));
            Assert.Null(client.model_info(first.model_id));
            Assert.Equal(HttpStatusCode.NotFound, client.HttpStatusCode);
        }

        [Fact]
        public void Seeded_dependencies_aggregate_and_images()
        {
            GlueRESTAPI client = mGlue.SignedInClient();

            Assert.Equal("Structure.nwc", Assert.Single(client.model_dependencies(GlueStandInFixture.MODEL_ID).dependency_list).file_name);
            Assert.Equal(2, client.model_aggregate(GlueStandInFixture.MODEL_ID).model_count);

            string thumbnail = mGlue.TempFile("model-thumbnail.bmp");
            // The thumbnail is fetched to a file and by URL, and both must give the same bytes.
            Assert.True(client.model_thumbnail_download(GlueStandInFixture.MODEL_ID, thumbnail, size: "200"), client.LastError);
            using (WebClient web = new WebClient())
                Assert.Equal(File.ReadAllBytes(thumbnail), web.DownloadData(client.model_thumbnail_url(GlueStandInFixture.MODEL_ID, size: "200")));
        }

        [Fact]
        public void View_round_trip()
        {
            GlueRESTAPI client = mGlue.SignedInClient();
            string model_id = GlueStandInFixture.MODEL_ID;
            // Camera at 1, 2, 3 aimed at the origin with z up; the position is read back unchanged
            // below.
            var camera = new model_view_info_navisworks { position = new List<double> { 1, 2, 3 }, target = new List<double> { 0, 0, 0 }, up_vector = new List<double> { 0, 0, 1 }, field_of_view = 45 };
            var hidden = new model_hidden_set { object_path_list = new List<string> { "1/2" } };
            var color = new model_color_object_set { object_path_list = new List<string> { "1/3" }, color = "#FF0000" };

            // Called with true as the third argument, this makes the Reviews node whose view_id
            // the next view takes as its parent_id.
            string folder_id = client.model_view_create(model_id, false, true, view_name: "Reviews").view_id;
            model_view_create_response_v1 created = client.model_view_create(model_id, false, false, view_object: camera, view_name: "North",
                parent_id: folder_id, hidden_set: hidden, color_object_set: color);
            Assert.True(client.APISuccess, client.LastError);

            // model_view_info takes a Guid, so the string id from the create answer is parsed
            // here.
            model_view_node_navisworks node = client.model_view_info(new Guid(created.view_id), null);
            Assert.Equal("North", node.view_name);
            Assert.Equal(new List<double> { 1, 2, 3 }, node.view_object.position);
            Assert.Equal("1/2", Assert.Single(node.hidden_set.object_path_list));
            Assert.Equal("#FF0000", node.color_object_set.color);

            // The tree has one root, the Reviews node, whose single child is the new view.
            Assert.Equal(created.view_id, Assert.Single(Assert.Single(client.model_view_tree(model_id).view_tree).children).view_id);

            // Renaming with the view type keeps the view under the same parent.
            model_view_update_response_v1 updated = client.model_view_update(created.view_id, "view", "North East");
            Assert.Equal("North East", updated.view_name);
            Assert.Equal(folder_id, updated.parent_id);

            using (WebClient web = new WebClient())
                Assert.NotEmpty(web.DownloadData(client.model_rendering_url(model_id, created.view_id)));
        }

        [Fact]
        public void Markups_sets_and_set_objects()
        {
            GlueRESTAPI client = mGlue.SignedInClient();

            Assert.Equal("Markup A", Assert.Single(client.model_markups(GlueStandInFixture.MODEL_ID).markup_list).name);
            model_equipment_set set = Assert.Single(client.model_sets(GlueStandInFixture.MODEL_ID).set_list);
            Assert.Equal("Pipes", set.name);
            Assert.Equal(2, set.object_count);

            // Plain and compressed fetches must give the same string, so the client hands back
            // decompressed text either way.
            string plain = client.model_set_objects(set.set_id, GlueStandInFixture.MODEL_ID);
            string zipped = client.model_set_objects(set.set_id, GlueStandInFixture.MODEL_ID, stream_compression: true);
            Assert.True(client.APISuccess, client.LastError);
            Assert.Equal(plain, zipped);
            // The objects come back as a JSON array in seed order, so index 1 is the 1/3 pipe.
            Assert.Equal("1/3", (string)JArray.Parse(plain)[1]["path_id"]);
        }

        [Fact]
        public void Clash_results_and_comments()
        {
            GlueRESTAPI client = mGlue.SignedInClient();
            // This id is the clash_test_version_id in the fixture's seed, and the two must stay
            // equal.
            string version_id = "b2c4d6e8-0a1b-4c3d-8e5f-7a9b1c3d5e7f";

            clash_test_result result = Assert.Single(client.model_clash_test_results(version_id).result_list);
            Assert.Equal("Pipe 1 x Beam", result.name);

            // The comment is keyed by result id and shows up in that result's comment_list when
            // the results are read again.
            model_clash_result_comment_response_v1 comment = client.model_clash_result_comment(result.clash_test_result_id, "Move the pipe");
            Assert.Equal(result.clash_test_result_id, comment.clash_test_result_id);
            Assert.Contains(client.model_clash_test_results(version_id).result_list[0].comment_list, c => c.comment_id == comment.comment_id && c.comment == "Move the pipe");
        }
    }
}
