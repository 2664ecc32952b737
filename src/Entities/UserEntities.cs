using System;
using System.Collections.Generic;

namespace Autodesk.Bim360.Glue.Entities
{
    /// <summary>
    /// The paging fields of a listing answer.
    /// </summary>
    [Serializable]
    public class paged_response_v1
    {
        public int page { get; set; }
        public int page_size { get; set; }
        public int total_result_size { get; set; }
        public int more_pages { get; set; }
    }

    /// <summary>
    /// Answer of user/v1/info: a user of the company.
    /// </summary>
    [Serializable]
    public class user_info_response_v1
    {
        public string user_id { get; set; }
        public string login_name { get; set; }
        public string email { get; set; }
        public string user_type { get; set; }
        public bool disabled { get; set; }
        public string color { get; set; }
        public string other_data { get; set; }
    }

    /// <summary>
    /// Answer of user/v1/update: the updated user.
    /// </summary>
    [Serializable]
    public class user_update_response_v1 : user_info_response_v1
    {
    }

    /// <summary>
    /// A user of the extended company roster, with the projects the user belongs to.
    /// </summary>
    [Serializable]
    public class user_info_ex : user_info_response_v1
    {
        public List<string> project_ids { get; set; }
    }

    /// <summary>
    /// Answer of user/v1/company_roster.
    /// </summary>
    [Serializable]
    public class user_company_roster_response_v1 : paged_response_v1
    {
        public List<user_info_response_v1> user_list { get; set; }
    }

    /// <summary>
    /// Answer of user/v1/company_roster_ex.
    /// </summary>
    [Serializable]
    public class user_company_roster_ex_response_v1 : paged_response_v1
    {
        public List<user_info_ex> user_list { get; set; }
    }

    /// <summary>
    /// Answer of user/v1/delete.
    /// </summary>
    [Serializable]
    public class user_delete_response_v1
    {
        public string user_id { get; set; }
    }

    /// <summary>
    /// Answer of user/v1/notice_read, and a notice of user/v1/notices.
    /// </summary>
    [Serializable]
    public class user_notice_read_response_v1
    {
        public string notice_id { get; set; }
        public bool read { get; set; }
    }

    /// <summary>
    /// A notice sent to a user.
    /// </summary>
    [Serializable]
    public class user_notice : user_notice_read_response_v1
    {
        public string project_id { get; set; }
        public string message { get; set; }
    }

    /// <summary>
    /// Answer of user/v1/notices.
    /// </summary>
    [Serializable]
    public class user_notices_response_v1 : paged_response_v1
    {
        public List<user_notice> notice_list { get; set; }
    }

    /// <summary>
    /// Answer of system/v1/health.
    /// </summary>
    [Serializable]
    public class system_health_response_v1
    {
        public string status { get; set; }
        public int project_count { get; set; }
        public int model_count { get; set; }
        public int user_count { get; set; }
    }

    /// <summary>
    /// Answer of system/v1/status.
    /// </summary>
    [Serializable]
    public class system_status_response_v1
    {
        public string status { get; set; }
        public long uptime { get; set; }
        public long request_count { get; set; }
    }

    /// <summary>
    /// Answer of system/v1/valid_company.
    /// </summary>
    [Serializable]
    public class system_valid_company_response_v1
    {
        public string company_id { get; set; }
        public bool valid { get; set; }
    }

    /// <summary>
    /// Answer of system/v1/error_send.
    /// </summary>
    [Serializable]
    public class system_error_send_response_v1
    {
        public string error_id { get; set; }
        public string subject { get; set; }
    }
}
