// A stand-in for the BIM 360 Glue service: its in-memory store, starting from a seed file
// (the same field names as this file's classes).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GlueStandIn
{
    public class GlueStore
    {
        public Company company = new Company();
        public string api_key = "";
        public string api_secret = "";
        public List<User> users = new List<User>();
        public List<Project> projects = new List<Project>();

        public Dictionary<string, User> sessions = new Dictionary<string, User>();
        public List<GlueAction> actions = new List<GlueAction>();
        public List<Notice> notices = new List<Notice>();
        public List<string> error_ids = new List<string>();

        public static GlueStore Load(string seedFile)
        {
            GlueStore store = JsonConvert.DeserializeObject<GlueStore>(File.ReadAllText(seedFile));
            foreach (Project project in store.projects)
            {
                project.folders.Insert(0, new Folder { folder_id = project.root_folder_id, folder_name = project.project_name, parent_folder_id = "" });
                foreach (Model model in project.models)
                {
                    if (string.IsNullOrEmpty(model.folder_id))
                        model.folder_id = project.root_folder_id;
                    if (model.content != null)
                        model.versions.Add(ModelVersion.Of(System.Text.Encoding.UTF8.GetBytes(model.content), ""));
                }
            }
            return store;
        }

        public static string NewId()
        {
            return Guid.NewGuid().ToString();
        }

        public User FindUser(string user_id, string login_name)
        {
            return users.FirstOrDefault(u => !u.deleted && ((user_id != "" && u.user_id == user_id) || (login_name != "" && u.login_name == login_name)));
        }

        public IEnumerable<Project> LiveProjects
        {
            get { return projects.Where(p => !p.deleted); }
        }

        public IEnumerable<Model> LiveModels
        {
            get { return LiveProjects.SelectMany(p => p.models).Where(m => !m.deleted); }
        }
    }

    public class Company
    {
        public string company_id = "";
        public string company_name = "";
    }

    public class User
    {
        public string user_id = GlueStore.NewId();
        public string login_name = "";
        public string password;
        public string email = "";
        public string access_key;
        public string access_secret;
        public string bearer_token;
        public string user_type = "full";
        public string color = "";
        public string other_data = "";
        public string invitation_id;
        public bool activated = true;
        public bool disabled;
        public bool deleted;
        public DateTime created = DateTime.UtcNow;
    }

    public class Project
    {
        public string project_id = GlueStore.NewId();
        public string project_name = "";
        public string cmic_company_code = "";
        public string cmic_project_code = "";
        public string cw_project_code = "";
        public long value_number;
        public string value_currency = "";
        public string navisworks_version = "";
        public string root_folder_id = GlueStore.NewId();
        public List<string> user_ids = new List<string>();
        public List<Folder> folders = new List<Folder>();
        public List<Model> models = new List<Model>();
        public Dictionary<string, string> nsettings = new Dictionary<string, string>();
        public byte[] thumbnail;
        public bool deleted;
        public DateTime created = DateTime.UtcNow;
    }

    public class Folder
    {
        public string folder_id = GlueStore.NewId();
        public string folder_name = "";
        public string parent_folder_id = "";
    }

    public class Model
    {
        public string model_id = GlueStore.NewId();
        public string model_name = "";
        public string folder_id;
        public string content;
        public string published_version_id;
        public bool deleted;
        public DateTime created = DateTime.UtcNow;
        public List<ModelVersion> versions = new List<ModelVersion>();
        public List<Markup> markups = new List<Markup>();
        public List<ModelSet> sets = new List<ModelSet>();
        public List<ClashTest> clash_tests = new List<ClashTest>();
        public List<Dependency> dependencies = new List<Dependency>();
        public List<View> views = new List<View>();
        public List<Attachment> attachments = new List<Attachment>();
        public List<GluePoint> points = new List<GluePoint>();
        public List<PointFilter> filters = new List<PointFilter>();

        public ModelVersion Latest
        {
            get { return versions.LastOrDefault(); }
        }
    }

    public class ModelVersion
    {
        public string version_id = GlueStore.NewId();
        public byte[] bytes;
        public string md5_checksum;
        public string user_id;
        public string parse_status = "";

        public static ModelVersion Of(byte[] bytes, string user_id)
        {
            return new ModelVersion { bytes = bytes, md5_checksum = GlueStandInServer.Md5Hex(bytes), user_id = user_id };
        }
    }

    public class Markup
    {
        public string markup_id = GlueStore.NewId();
        public string name = "";
        public string text = "";
    }

    public class ModelSet
    {
        public string set_id = GlueStore.NewId();
        public string name = "";
        public JArray objects = new JArray();
    }

    public class ClashTest
    {
        public string clash_test_version_id = GlueStore.NewId();
        public List<ClashResult> results = new List<ClashResult>();
    }

    public class ClashResult
    {
        public string clash_test_result_id = GlueStore.NewId();
        public string name = "";
        public string status = "new";
        public List<ClashComment> comment_list = new List<ClashComment>();
    }

    public class ClashComment
    {
        public string clash_test_result_id;
        public string comment_id = GlueStore.NewId();
        public string comment;
    }

    public class Dependency
    {
        public string dependency_id = GlueStore.NewId();
        public string file_name = "";
    }

    public class View
    {
        public string view_id = GlueStore.NewId();
        public string view_name = "";
        public string parent_id = "";
        public bool is_folder;
        public Dictionary<string, JToken> parts = new Dictionary<string, JToken>();
    }

    public class Attachment
    {
        public string attachment_id = GlueStore.NewId();
        public string attachment_version_id = GlueStore.NewId();
        public string file_name;
        public string md5_checksum;
        public string selected_objects;
        public byte[] bytes;
    }

    public class GluePoint
    {
        public double x, y, z, intensity;
    }

    public class PointFilter
    {
        public string filter_id = GlueStore.NewId();
        public string filter_name;
        public string description;
        public string filter;
    }

    public class GlueAction
    {
        public string action_id = GlueStore.NewId();
        public string subject, project_id, model_id, model_version_id, object_id, user_id, created;
    }

    public class Notice
    {
        public string notice_id = GlueStore.NewId();
        public string project_id, user_id, message, context_model_id;
        public List<string> action_ids;
        public bool read;
    }
}
