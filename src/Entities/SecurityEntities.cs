using System;
using System.Collections.Generic;

namespace Autodesk.Bim360.Glue.Entities
{
    /// <summary>
    /// Answer of security/v1/login: the session's token and its user.
    /// </summary>
    [Serializable]
    public class security_login_response_v1
    {
        public string auth_token { get; set; }
        public string user_id { get; set; }
        public string login_name { get; set; }
    }

    /// <summary>
    /// Answer of security/v1/authenticate and authenticate2.
    /// </summary>
    [Serializable]
    public class security_authenticate_response_v1 : security_login_response_v1
    {
    }

    /// <summary>
    /// Answer of security/v1/logout.
    /// </summary>
    [Serializable]
    public class security_logout_response_v1
    {
        public string user_id { get; set; }
    }

    /// <summary>
    /// Answer of security/v1/generate_offline_token.
    /// </summary>
    [Serializable]
    public class security_generate_offline_token_response_v1
    {
        public string offline_token { get; set; }
        public string request_id { get; set; }
    }

    /// <summary>
    /// Answer of security/v1/activate: the activated user.
    /// </summary>
    [Serializable]
    public class security_activate_response_v1
    {
        public string user_id { get; set; }
        public string login_name { get; set; }
    }

    /// <summary>
    /// Answer of security/v1/invite: the invited user.
    /// </summary>
    [Serializable]
    public class security_invite_response_v1
    {
        public string user_id { get; set; }
        public string email { get; set; }
        public string invitation_id { get; set; }
        public string user_type { get; set; }
    }

    /// <summary>
    /// Answer of security/v1/invite_repeat.
    /// </summary>
    [Serializable]
    public class security_invite_repeat_response_v1 : security_invite_response_v1
    {
    }

    /// <summary>
    /// Answer of security/v1/disable.
    /// </summary>
    [Serializable]
    public class security_disable_response_v1
    {
        public string user_id { get; set; }
        public bool disabled { get; set; }
    }

    /// <summary>
    /// Answer of security/v1/enable.
    /// </summary>
    [Serializable]
    public class security_enable_response_v1 : security_disable_response_v1
    {
    }

    /// <summary>
    /// Answer of security/v1/company_update.
    /// </summary>
    [Serializable]
    public class company_update_response_v1
    {
        public string company_id { get; set; }
        public string company_name { get; set; }
    }

    /// <summary>
    /// A user and the companies the user belongs to (security/v1/validate, user/v1/companies).
    /// </summary>
    [Serializable]
    public class user_company_list
    {
        public string user_id { get; set; }
        public string login_name { get; set; }
        public List<company_update_response_v1> company_list { get; set; }
    }

    /// <summary>
    /// Answer of system/v1/apikey.
    /// </summary>
    [Serializable]
    public class system_apikey_response_v1
    {
        public string api_key { get; set; }
        public string company_id { get; set; }
    }
}
