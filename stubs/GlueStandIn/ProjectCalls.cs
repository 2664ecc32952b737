// A stand-in for the BIM 360 Glue service: the project, folder, project user and project thumbnail calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GlueStandIn
{
    public partial class GlueStandInServer
    {
        private Project FindProject(string project_id)
        {
            return Found(mStore.LiveProjects.FirstOrDefault(p => p.project_id == project_id), "Project " + project_id);
        }

        private static Folder FindFolder(Project project, string folder_id)
        {
            return Found(project.folders.FirstOrDefault(f => f.folder_id == folder_id), "Folder " + folder_id);
        }

        private object ProjectInfo(Project project, bool withTree)
        {
            return new
            {
                project_id = project.project_id,
                project_name = project.project_name,
                company_id = mStore.company.company_id,
                cmic_company_code = project.cmic_company_code,
                cmic_project_code = project.cmic_project_code,
                cw_project_code = project.cw_project_code,
                value_number = project.value_number,
                value_currency = project.value_currency,
                navisworks_version = project.navisworks_version,
                folder_tree = withTree ? FolderTree(project, project.root_folder_id) : null
            };
        }

        private object FolderTree(Project project, string folder_id)
        {
            Folder folder = FindFolder(project, folder_id);
            return new
            {
                folder_id = folder.folder_id,
                folder_name = folder.folder_name,
                parent_folder_id = folder.parent_folder_id,
                model_list = project.models.Where(m => !m.deleted && m.folder_id == folder.folder_id).Select(m => ModelInfo(project, m, m.Latest)).ToList(),
                children = project.folders.Where(f => f.parent_folder_id == folder.folder_id).Select(f => FolderTree(project, f.folder_id)).ToList()
            };
        }

        private static object FolderAnswer(Project project, Folder folder)
        {
            return new { project_id = project.project_id, folder_id = folder.folder_id, folder_name = folder.folder_name, parent_folder_id = folder.parent_folder_id };
        }

        private void DeleteFolder(Project project, Folder folder)
        {
            foreach (Folder child in project.folders.Where(f => f.parent_folder_id == folder.folder_id).ToList())
                DeleteFolder(project, child);
            foreach (Model model in project.models.Where(m => m.folder_id == folder.folder_id))
                model.deleted = true;
            project.folders.Remove(folder);
        }

        private object ProjectUser(Project project, GlueRequest request, bool add)
        {
            Me(request);
            User user = Found(mStore.FindUser(request["user_id"], request["login_name"]), "User");
            if (add && !project.user_ids.Contains(user.user_id))
                project.user_ids.Add(user.user_id);
            if (!add)
                project.user_ids.Remove(user.user_id);
            return new { project_id = project.project_id, user_id = user.user_id, login_name = user.login_name };
        }

        private object NotificationSettings(Project project, User user)
        {
            string nsettings;
            project.nsettings.TryGetValue(user.user_id, out nsettings);
            return new { project_id = project.project_id, user_id = user.user_id, nsettings = nsettings ?? "" };
        }

        private void RegisterProjectCalls()
        {
            mCalls["project/v1/create"] = r =>
            {
                User user = Me(r);
                Project project = new Project
                {
                    project_name = Required(r, "project_name"),
                    cmic_company_code = r["cmic_company_code"],
                    cmic_project_code = r["cmic_project_code"],
                    cw_project_code = r["cw_project_code"],
                    value_number = r.Int("value_number", 0),
                    value_currency = r["value_currency"],
                    navisworks_version = r["navisworks_version"]
                };
                project.folders.Add(new Folder { folder_id = project.root_folder_id, folder_name = project.project_name });
                project.user_ids.Add(user.user_id);
                mStore.projects.Add(project);
                return ProjectInfo(project, false);
            };
            mCalls["project/v1/info"] = r => ProjectInfo(FindProject(Required(r, "project_id")), true);
            mCalls["project/v1/list"] = r =>
            {
                User user = r["user_id"] != "" || r["login_name"] != "" ? Found(mStore.FindUser(r["user_id"], r["login_name"]), "User") : null;
                string term = r["sterm"].ToLowerInvariant();
                IEnumerable<Project> projects = mStore.LiveProjects.Where(p =>
                    (user == null || p.user_ids.Contains(user.user_id)) &&
                    (term == "" || p.project_name.ToLowerInvariant().Contains(term)));
                if (r["sort"].TrimStart('-') == "project_name")
                    projects = r["sort"].StartsWith("-") ? projects.OrderByDescending(p => p.project_name) : projects.OrderBy(p => p.project_name);
                return Page(r, "project_list", projects.Select(p => ProjectInfo(p, false)));
            };
            mCalls["project/v1/tree"] = r =>
            {
                Project project = FindProject(Required(r, "project_id"));
                return new { project_id = project.project_id, folder_tree = FolderTree(project, r["folder_id"] != "" ? r["folder_id"] : project.root_folder_id) };
            };
            mCalls["project/v1/update"] = r =>
            {
                Me(r);
                Project project = FindProject(Required(r, "project_id"));
                project.cmic_company_code = r["new_cmic_company_code"];
                project.cmic_project_code = r["new_cmic_project_code"];
                project.cw_project_code = r["new_cw_project_code"];
                project.value_number = r.Int("value_number", (int)project.value_number);
                project.value_currency = r["value_currency"] != "" ? r["value_currency"] : project.value_currency;
                project.navisworks_version = r["navisworks_version"];
                return ProjectInfo(project, false);
            };
            mCalls["project/v1/rename"] = r =>
            {
                Me(r);
                Project project = FindProject(Required(r, "project_id"));
                project.project_name = Required(r, "new_project_name");
                return new { project_id = project.project_id, project_name = project.project_name };
            };
            mCalls["project/v1/delete"] = r =>
            {
                Me(r);
                Project project = FindProject(Required(r, "project_id"));
                project.deleted = true;
                return new { project_id = project.project_id, project_name = project.project_name };
            };

            mCalls["project/v1/folder/create"] = r =>
            {
                Me(r);
                Project project = FindProject(Required(r, "project_id"));
                Folder parent = FindFolder(project, r["parent_folder_id"] != "" ? r["parent_folder_id"] : project.root_folder_id);
                Folder folder = new Folder { folder_name = Required(r, "folder_name"), parent_folder_id = parent.folder_id };
                project.folders.Add(folder);
                return FolderAnswer(project, folder);
            };
            mCalls["project/v1/folder/rename"] = r =>
            {
                Me(r);
                Project project = FindProject(Required(r, "project_id"));
                Folder folder = FindFolder(project, Required(r, "folder_id"));
                folder.folder_name = Required(r, "new_folder_name");
                return FolderAnswer(project, folder);
            };
            mCalls["project/v1/folder/delete"] = r =>
            {
                Me(r);
                Project project = FindProject(Required(r, "project_id"));
                Folder folder = FindFolder(project, Required(r, "folder_id"));
                if (folder.folder_id == project.root_folder_id)
                    throw new GlueException(400, "The root folder of a project cannot be deleted");
                DeleteFolder(project, folder);
                return FolderAnswer(project, folder);
            };

            mCalls["project/v1/users"] = r =>
            {
                Project project = FindProject(Required(r, "project_id"));
                IEnumerable<User> users = project.user_ids.Select(id => mStore.FindUser(id, "")).Where(u => u != null && (r["user_type"] == "" || u.user_type == r["user_type"]));
                return new { project_id = project.project_id, user_list = users.Select(u => new { user_id = u.user_id, login_name = u.login_name, user_type = u.user_type }).ToList() };
            };
            mCalls["project/v1/user/add"] = r => ProjectUser(FindProject(Required(r, "project_id")), r, true);
            mCalls["project/v1/user/delete"] = r => ProjectUser(FindProject(Required(r, "project_id")), r, false);
            mCalls["project/v1/user/notification/get_settings"] = r =>
            {
                if (r["proxy_user_id"] == "" && r["proxy_login_name"] == "")
                    throw new GlueException(400, "proxy_user_id or proxy_login_name is required");
                return NotificationSettings(FindProject(Required(r, "project_id")), ProxyOrMe(r));
            };
            mCalls["project/v1/user/notification/set_settings"] = r =>
            {
                Project project = FindProject(Required(r, "project_id"));
                User user = ProxyOrMe(r);
                project.nsettings[user.user_id] = r["nsettings"];
                return NotificationSettings(project, user);
            };
            mCalls["project/v1/user/notification/list"] = r =>
            {
                Project project = FindProject(Required(r, "project_id"));
                return Page(r, "notification_list", mStore.actions.Where(a => a.project_id == project.project_id && (r["model_id"] == "" || a.model_id == r["model_id"])));
            };
            mCalls["project/v1/notice_send"] = r =>
            {
                Me(r);
                Project project = FindProject(Required(r, "project_id"));
                List<string> actions = Required(r, "action_id_list").Split(',').ToList();
                List<string> ids = new List<string>();
                foreach (string user_id in Required(r, "user_id_list").Split(','))
                {
                    Notice notice = new Notice
                    {
                        project_id = project.project_id,
                        user_id = Found(mStore.FindUser(user_id.Trim(), ""), "User " + user_id).user_id,
                        message = r["message"],
                        context_model_id = r["context_model_id"],
                        action_ids = actions
                    };
                    mStore.notices.Add(notice);
                    ids.Add(notice.notice_id);
                }
                return new { notice_ids = ids };
            };

            mCalls["project/v1/thumbnail_upload"] = r =>
            {
                Me(r);
                Project project = FindProject(Required(r, "project_id"));
                if (r.Flag("delete"))
                {
                    project.thumbnail = null;
                    return new { project_id = project.project_id, file_size = 0L };
                }
                byte[] image = JoinChunks(r, "thumbnail/" + project.project_id);
                if (image == null)
                    return new { project_id = project.project_id, file_size = 0L };
                project.thumbnail = image;
                return new { project_id = project.project_id, file_size = (long)image.Length };
            };
            mCalls["project/v1/thumbnail"] = r =>
            {
                Me(r);
                Project project = FindProject(Required(r, "project_id"));
                return new FileAnswer { Bytes = Found(project.thumbnail, "Thumbnail"), ContentType = "image/jpeg" };
            };
        }
    }
}
