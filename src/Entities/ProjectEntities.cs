using System;
using System.Collections.Generic;

namespace Autodesk.Bim360.Glue.Entities
{
    /// <summary>
    /// Answer of project/v1/create and project/v1/info: a project, and with info its folder tree.
    /// </summary>
    [Serializable]
    public class project_info_response_v1
    {
        public string project_id { get; set; }
        public string project_name { get; set; }
        public string company_id { get; set; }
        public string cmic_company_code { get; set; }
        public string cmic_project_code { get; set; }
        public string cw_project_code { get; set; }
        public long value_number { get; set; }
        public string value_currency { get; set; }
        public string navisworks_version { get; set; }
        public project_folder folder_tree { get; set; }
    }

    /// <summary>
    /// Answer of project/v1/update: the updated project.
    /// </summary>
    [Serializable]
    public class project_update_response_v1 : project_info_response_v1
    {
    }

    /// <summary>
    /// A folder of a project with its models and sub folders.
    /// </summary>
    [Serializable]
    public class project_folder
    {
        public string folder_id { get; set; }
        public string folder_name { get; set; }
        public string parent_folder_id { get; set; }
        public List<model_info_response_v2> model_list { get; set; }
        public List<project_folder> children { get; set; }
    }

    /// <summary>
    /// Answer of project/v1/list.
    /// </summary>
    [Serializable]
    public class project_list_response_v1 : paged_response_v1
    {
        public List<project_info_response_v1> project_list { get; set; }
    }

    /// <summary>
    /// Answer of project/v1/tree.
    /// </summary>
    [Serializable]
    public class project_tree_response_v1
    {
        public string project_id { get; set; }
        public project_folder folder_tree { get; set; }
    }

    /// <summary>
    /// Answer of project/v1/rename.
    /// </summary>
    [Serializable]
    public class project_rename_response_v1
    {
        public string project_id { get; set; }
        public string project_name { get; set; }
    }

    /// <summary>
    /// Answer of project/v1/delete.
    /// </summary>
    [Serializable]
    public class project_delete_response_v1 : project_rename_response_v1
    {
    }

    /// <summary>
    /// Answer of project/v1/folder/create.
    /// </summary>
    [Serializable]
    public class project_folder_create_response_v1
    {
        public string project_id { get; set; }
        public string folder_id { get; set; }
        public string folder_name { get; set; }
        public string parent_folder_id { get; set; }
    }

    /// <summary>
    /// Answer of project/v1/folder/rename.
    /// </summary>
    [Serializable]
    public class project_folder_rename_response_v1 : project_folder_create_response_v1
    {
    }

    /// <summary>
    /// Answer of project/v1/folder/delete.
    /// </summary>
    [Serializable]
    public class project_folder_delete_response_v1 : project_folder_create_response_v1
    {
    }

    /// <summary>
    /// A user of a project.
    /// </summary>
    [Serializable]
    public class project_user
    {
        public string user_id { get; set; }
        public string login_name { get; set; }
        public string user_type { get; set; }
    }

    /// <summary>
    /// Answer of project/v1/users.
    /// </summary>
    [Serializable]
    public class project_users_response_v1
    {
        public string project_id { get; set; }
        public List<project_user> user_list { get; set; }
    }

    /// <summary>
    /// Answer of project/v1/user/add.
    /// </summary>
    [Serializable]
    public class project_user_add_response_v1
    {
        public string project_id { get; set; }
        public string user_id { get; set; }
        public string login_name { get; set; }
    }

    /// <summary>
    /// Answer of project/v1/user/delete.
    /// </summary>
    [Serializable]
    public class project_user_delete_response_v1 : project_user_add_response_v1
    {
    }

    /// <summary>
    /// Answer of project/v1/user/notification/get_settings and set_settings.
    /// </summary>
    [Serializable]
    public class project_user_notification_get_settings_response_v1
    {
        public string project_id { get; set; }
        public string user_id { get; set; }
        public string nsettings { get; set; }
    }

    /// <summary>
    /// Answer of project/v1/user/notification/list: the project's actions.
    /// </summary>
    [Serializable]
    public class project_user_notification_list_response_v1 : paged_response_v1
    {
        public List<action_info> notification_list { get; set; }
    }

    /// <summary>
    /// Answer of project/v1/notice_send.
    /// </summary>
    [Serializable]
    public class project_notice_send_response_v1
    {
        public List<string> notice_ids { get; set; }
    }

    /// <summary>
    /// Answer of project/v1/thumbnail_upload.
    /// </summary>
    [Serializable]
    public class project_thumbnail_upload_response_v1
    {
        public string project_id { get; set; }
        public long file_size { get; set; }
    }

    /// <summary>
    /// Answer of action/v1/add.
    /// </summary>
    [Serializable]
    public class action_add_response_v1
    {
        public string action_id { get; set; }
    }

    /// <summary>
    /// Answer of action/v1/info: an action of the audit trail.
    /// </summary>
    [Serializable]
    public class action_info : action_add_response_v1
    {
        public string subject { get; set; }
        public string project_id { get; set; }
        public string model_id { get; set; }
        public string model_version_id { get; set; }
        public string object_id { get; set; }
        public string user_id { get; set; }
        public string created { get; set; }
    }

    /// <summary>
    /// Answer of action/v1/search.
    /// </summary>
    [Serializable]
    public class action_search_response_v1 : paged_response_v1
    {
        public List<action_info> action_list { get; set; }
    }

    /// <summary>
    /// Answer of analytics/v1/metric.
    /// </summary>
    [Serializable]
    public class analytics_metric_response_v1
    {
        public string metric { get; set; }
        public long value { get; set; }
    }

    /// <summary>
    /// The counts of one project (analytics/v1/project).
    /// </summary>
    [Serializable]
    public class analytics_project
    {
        public string project_id { get; set; }
        public string project_name { get; set; }
        public int model_count { get; set; }
        public int user_count { get; set; }
    }

    /// <summary>
    /// Answer of analytics/v1/project.
    /// </summary>
    [Serializable]
    public class analytics_project_response_v1
    {
        public List<analytics_project> project_list { get; set; }
    }

    /// <summary>
    /// Answer of analytics/v1/tenant.
    /// </summary>
    [Serializable]
    public class analytics_tenant_response_v1
    {
        public string company_id { get; set; }
        public int project_count { get; set; }
        public int model_count { get; set; }
        public int user_count { get; set; }
    }
}
