// A stand-in for the BIM 360 Glue service: the model, view, markup, set and clash calls.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GlueStandIn
{
    public partial class GlueStandInServer
    {
        private static readonly string[] VIEW_PARTS = { "view_object", "hidden_set", "transparent_set", "color_object_set", "selection_set", "clip_plane_set" };

        private object ModelInfo(Project project, Model model, ModelVersion version)
        {
            return new
            {
                model_id = model.model_id,
                version_id = version.version_id,
                model_name = model.model_name,
                project_id = project.project_id,
                folder_id = model.folder_id,
                file_size = (long)version.bytes.Length,
                md5_checksum = version.md5_checksum,
                is_published = model.published_version_id == version.version_id,
                version_list = model.versions.Select(v => new { version_id = v.version_id, file_size = (long)v.bytes.Length, md5_checksum = v.md5_checksum }).ToList()
            };
        }

        private Tuple<Project, Model> FindModel(string model_id)
        {
            foreach (Project project in mStore.LiveProjects)
            {
                Model model = project.models.FirstOrDefault(m => !m.deleted && m.model_id == model_id);
                if (model != null)
                    return Tuple.Create(project, model);
            }
            throw new GlueException(404, "Model " + model_id + " not found");
        }

        private static ModelVersion FindVersion(Model model, string version_id)
        {
            return version_id == "" ? model.Latest : Found(model.versions.FirstOrDefault(v => v.version_id == version_id), "Version " + version_id);
        }

        private Model FindModelOnly(string model_id)
        {
            return FindModel(model_id).Item2;
        }

        private static View FindView(Model model, string view_id)
        {
            return Found(model.views.FirstOrDefault(v => v.view_id == view_id), "View " + view_id);
        }

        // The model that holds the view named by the call
        private Model ViewOwner(GlueRequest request)
        {
            return Found(mStore.LiveModels.FirstOrDefault(m => m.views.Any(v => v.view_id == Required(request, "view_id"))), "View " + request["view_id"]);
        }

        private static JObject ViewNode(Model model, View view, bool withChildren)
        {
            JObject node = new JObject { { "view_id", view.view_id }, { "view_name", view.view_name }, { "parent_id", view.parent_id }, { "is_folder", view.is_folder } };
            foreach (KeyValuePair<string, JToken> part in view.parts)
                node[part.Key] = part.Value;
            if (withChildren)
                node["children"] = new JArray(model.views.Where(v => v.parent_id == view.view_id).Select(v => ViewNode(model, v, true)));
            return node;
        }

        private void RegisterModelCalls()
        {
            mCalls["model/v1/upload"] = r =>
            {
                User user = Me(r);
                Project project = FindProject(Required(r, "project_id"));
                string folder_id = FindFolder(project, r["dest_folder_id"] != "" ? r["dest_folder_id"] : project.root_folder_id).folder_id;
                byte[] file = JoinChunks(r, "model/" + project.project_id + "/" + folder_id + "/" + r.FileName);
                if (file == null)
                    return new { chunk_number = r.Int("chunk_number", 1), chunk_total = r.Int("chunk_total", 1) };

                Model model = project.models.FirstOrDefault(m => !m.deleted && m.folder_id == folder_id && m.model_name == r.FileName);
                if (model == null)
                {
                    model = new Model { model_name = r.FileName, folder_id = folder_id };
                    project.models.Add(model);
                }
                model.versions.Add(ModelVersion.Of(file, user.user_id));
                return ModelInfo(project, model, model.Latest);
            };
            mCalls["model/v2/info"] = r =>
            {
                string model_id = r["model_id"] != "" ? r["model_id"]
                    : Found(mStore.LiveModels.FirstOrDefault(m => m.versions.Any(v => v.version_id == r["version_id"])), "Version " + r["version_id"]).model_id;
                Tuple<Project, Model> found = FindModel(model_id);
                return ModelInfo(found.Item1, found.Item2, FindVersion(found.Item2, r["version_id"]));
            };
            mCalls["model/v1/list"] = r =>
            {
                Project project = FindProject(Required(r, "project_id"));
                User user = r["user_id"] != "" || r["login_name"] != "" ? Found(mStore.FindUser(r["user_id"], r["login_name"]), "User") : null;
                IEnumerable<Model> models = project.models.Where(m =>
                    (!m.deleted || r["exclude_deleted"] == "0") &&
                    (r["model_name"] == "" || m.model_name == r["model_name"]) &&
                    (user == null || m.versions.Any(v => v.user_id == user.user_id)));
                if (r["sort"].TrimStart('-') == "file_name")
                    models = r["sort"].StartsWith("-") ? models.OrderByDescending(m => m.model_name) : models.OrderBy(m => m.model_name);
                IEnumerable<object> list = r["is_latest"] == "0"
                    ? models.SelectMany(m => m.versions.Select(v => ModelInfo(project, m, v)))
                    : models.Select(m => ModelInfo(project, m, m.Latest));
                return Page(r, "model_list", list);
            };
            mCalls["model/v1/move"] = r =>
            {
                Me(r);
                Tuple<Project, Model> found = FindModel(Required(r, "model_id"));
                found.Item2.folder_id = FindFolder(found.Item1, Required(r, "dest_folder_id")).folder_id;
                return new { model_id = found.Item2.model_id, folder_id = found.Item2.folder_id };
            };
            mCalls["model/v1/parse"] = r =>
            {
                Me(r);
                Model model = FindModelOnly(Required(r, "model_id"));
                ModelVersion version = FindVersion(model, r["version_id"]);
                if (version.parse_status == "" || r.Flag("force"))
                    version.parse_status = r.Flag("dod_only") ? "dod_parsed" : "parsed";
                return new { model_id = model.model_id, version_id = version.version_id, parse_status = version.parse_status };
            };
            mCalls["model/v1/delete"] = r =>
            {
                Me(r);
                Model model = FindModelOnly(Required(r, "model_id"));
                if (r["model_version_id"] == "")
                {
                    model.deleted = true;
                    return new { model_id = model.model_id, version_id = "" };
                }
                ModelVersion version = FindVersion(model, r["model_version_id"]);
                model.versions.Remove(version);
                model.deleted = model.versions.Count == 0;
                return new { model_id = model.model_id, version_id = version.version_id };
            };
            mCalls["model/v1/dependencies"] = r =>
            {
                Model model = FindModelOnly(Required(r, "model_id"));
                return new { model_id = model.model_id, dependency_list = model.dependencies };
            };
            mCalls["model/v1/publish"] = r =>
            {
                Me(r);
                Model model = FindModelOnly(Required(r, "model_id"));
                ModelVersion version = FindVersion(model, r["version_id"]);
                model.published_version_id = r.Flag("unpublish") ? null : version.version_id;
                return new { model_id = model.model_id, version_id = version.version_id, published = !r.Flag("unpublish") };
            };
            mCalls["model/v1/published"] = r =>
            {
                User user = r["login_name"] != "" || r["autodesk_id"] != "" ? Found(mStore.FindUser(r["autodesk_id"], r["login_name"]), "User") : null;
                var published = mStore.LiveProjects.SelectMany(p => p.models.Where(m => !m.deleted).Select(m => new { project = p, model = m, version = m.versions.FirstOrDefault(v => v.version_id == m.published_version_id) }))
                    .Where(x => x.version != null && (user == null || x.version.user_id == user.user_id));
                return new { model_list = published.Select(x => ModelInfo(x.project, x.model, x.version)).ToList() };
            };
            mCalls["model/v1/aggregate"] = r =>
            {
                Me(r);
                Model model = FindModelOnly(Required(r, "model_id"));
                return new { model_id = model.model_id, aggregate_id = GlueStore.NewId(), model_count = 1 + model.dependencies.Count };
            };
            mCalls["model/v1/download"] = r =>
            {
                Model model = FindModelOnly(Required(r, "model_id"));
                return new FileAnswer { Bytes = FindVersion(model, r["version_id"]).bytes, FileName = model.model_name };
            };
            mCalls["model/v1/thumbnail"] = r =>
            {
                Me(r);
                FindVersion(FindModelOnly(Required(r, "model_id")), r["version_id"]);
                // Any existing model and version gets the same plain white bitmap, sized only by
                // the size argument, unlike the Glue service, which returns a thumbnail picturing
                // the model.
                return Placeholder(r);
            };
            mCalls["model/v1/rendering"] = r =>
            {
                FindView(FindModelOnly(Required(r, "model_id")), Required(r, "view_id"));
                // The view is only checked to exist and the answer is the same plain white bitmap,
                // unlike the Glue service, which returns a rendering of that view of the model.
                return Placeholder(r);
            };

            mCalls["model/v1/view_create"] = r =>
            {
                Me(r);
                Model model = FindModelOnly(Required(r, "model_id"));
                View view = new View { view_name = r["view_name"], parent_id = r["parent_id"], is_folder = r.Flag("is_folder") };
                if (r["view_id"] != "")
                    view.view_id = r["view_id"];
                if (view.parent_id != "")
                    FindView(model, view.parent_id);
                foreach (string part in VIEW_PARTS.Where(p => r[p] != ""))
                    view.parts[part] = JToken.Parse(r[part]);
                model.views.Add(view);
                return new { view_id = view.view_id, view_name = view.view_name, model_id = model.model_id };
            };
            mCalls["model/v2/view_info"] = r =>
            {
                Model model = ViewOwner(r);
                return ViewNode(model, FindView(model, r["view_id"]), false).ToString(Formatting.None);
            };
            mCalls["model/v2/view_tree"] = r =>
            {
                Model model = FindModelOnly(Required(r, "model_id"));
                IEnumerable<JObject> roots = model.views.Where(v => v.parent_id == "").Select(v => ViewNode(model, v, true));
                return new JObject { { "model_id", model.model_id }, { "view_tree", new JArray(roots) } }.ToString(Formatting.None);
            };
            mCalls["model/v1/view_update"] = r =>
            {
                Me(r);
                Model model = ViewOwner(r);
                View view = FindView(model, r["view_id"]);
                if (r["new_view_name"] != "")
                    view.view_name = r["new_view_name"];
                if (r["new_parent_folder_id"] != "")
                {
                    if (!FindView(model, r["new_parent_folder_id"]).is_folder)
                        throw new GlueException(400, "The new parent is not a view folder");
                    view.parent_id = r["new_parent_folder_id"];
                }
                return new { view_id = view.view_id, view_name = view.view_name, parent_id = view.parent_id };
            };

            mCalls["model/v2/markups"] = r =>
            {
                Model model = FindModelOnly(Required(r, "model_id"));
                return new { model_id = model.model_id, markup_list = model.markups };
            };
            mCalls["model/v1/sets"] = r =>
            {
                Model model = FindModelOnly(Required(r, "model_id"));
                return new { model_id = model.model_id, set_list = model.sets.Select(s => new { set_id = s.set_id, name = s.name, object_count = s.objects.Count }).ToList() };
            };
            mCalls["model/v1/set_objects"] = r =>
            {
                Model model = FindModelOnly(Required(r, "model_id"));
                ModelSet set = Found(model.sets.FirstOrDefault(s => s.set_id == Required(r, "set_id")), "Set " + r["set_id"]);
                return set.objects.ToString(Formatting.None);
            };

            mCalls["model/v1/clash_test_results"] = r =>
            {
                ClashTest test = Found(mStore.LiveModels.SelectMany(m => m.clash_tests).FirstOrDefault(t => t.clash_test_version_id == Required(r, "clash_test_version_id")), "Clash test version");
                return new { clash_test_version_id = test.clash_test_version_id, result_list = test.results };
            };
            mCalls["model/v1/clash_result_comment"] = r =>
            {
                Me(r);
                ClashResult result = Found(mStore.LiveModels.SelectMany(m => m.clash_tests).SelectMany(t => t.results).FirstOrDefault(x => x.clash_test_result_id == Required(r, "clash_test_result_id")), "Clash test result");
                ClashComment comment = new ClashComment { clash_test_result_id = result.clash_test_result_id, comment = Required(r, "comment") };
                result.comment_list.Add(comment);
                return comment;
            };
        }
    }
}
