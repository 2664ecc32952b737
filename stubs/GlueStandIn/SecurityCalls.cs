// A stand-in for the BIM 360 Glue service: the security, system and user calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace GlueStandIn
{
    public partial class GlueStandInServer
    {
        private object Session(User user)
        {
            if (user == null || user.deleted || user.disabled || !user.activated)
                throw new GlueException(401, "Invalid credentials");

            string token = GlueStore.NewId();
            mStore.sessions[token] = user;
            return new { auth_token = token, user_id = user.user_id, login_name = user.login_name };
        }

        private object CompanyList(User user)
        {
            var company = new { company_id = mStore.company.company_id, company_name = mStore.company.company_name };
            return new { user_id = user.user_id, login_name = user.login_name, company_list = new[] { company } };
        }

        private object Invitation(User user)
        {
            return new { user_id = user.user_id, email = user.email, invitation_id = user.invitation_id, user_type = user.user_type };
        }

        private static object UserInfo(User user)
        {
            return new { user_id = user.user_id, login_name = user.login_name, email = user.email, user_type = user.user_type, disabled = user.disabled, color = user.color, other_data = user.other_data };
        }

        // The proxy user named by the call, else the signed in user
        private User ProxyOrMe(GlueRequest request)
        {
            if (request["proxy_user_id"] == "" && request["proxy_login_name"] == "")
                return Me(request);
            return Found(mStore.FindUser(request["proxy_user_id"], request["proxy_login_name"]), "User");
        }

        private void AddToProjects(User user, string projectIds)
        {
            foreach (string id in projectIds.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                Project project = FindProject(id);
                if (!project.user_ids.Contains(user.user_id))
                    project.user_ids.Add(user.user_id);
            }
        }

        private void RegisterSecurityCalls()
        {
            mCalls["security/v1/login"] = r =>
            {
                User user = mStore.FindUser("", Required(r, "login_name"));
                return Session(user != null && user.password == r["password"] ? user : null);
            };
            mCalls["security/v1/authenticate"] = r =>
            {
                if (r["signed_header"] != "")
                {
                    // A signed header is "<access_key>:<md5 of access key + access secret>"
                    string[] parts = r["signed_header"].Split(':');
                    User signer = mStore.users.FirstOrDefault(u => u.access_key == parts[0]);
                    bool valid = signer != null && parts.Length == 2 && parts[1] == Md5Hex(Encoding.UTF8.GetBytes(signer.access_key + signer.access_secret));
                    return Session(valid ? signer : null);
                }
                User user = mStore.users.FirstOrDefault(u => u.access_key == Required(r, "access_key"));
                return Session(user != null && user.access_secret == r["access_secret"] ? user : null);
            };
            mCalls["security/v1/authenticate2"] = r =>
                Session(mStore.users.FirstOrDefault(u => u.bearer_token == Required(r, "bearer_token")));
            mCalls["security/v1/validate"] = r =>
            {
                User user = mStore.FindUser("", Required(r, "login_name"));
                if (user == null || user.password != r["password"])
                    throw new GlueException(401, "Invalid credentials");
                return CompanyList(user);
            };
            mCalls["security/v1/logout"] = r =>
            {
                mStore.sessions.Remove(r["auth_token"]);
                return new { user_id = Me(r).user_id };
            };
            mCalls["security/v1/generate_offline_token"] = r =>
            {
                Me(r);
                return new { offline_token = GlueStore.NewId(), request_id = r["request_id"] };
            };
            mCalls["system/v1/apikey"] = r => new { api_key = mStore.api_key, company_id = mStore.company.company_id };

            mCalls["security/v1/invite"] = r =>
            {
                Me(r);
                string email = Required(r, "email");
                if (mStore.FindUser("", email) != null)
                    throw new GlueException(409, "A user with this email exists: " + email);

                User user = new User { login_name = email, email = email, user_type = r["user_type"], activated = false, invitation_id = GlueStore.NewId() };
                mStore.users.Add(user);
                AddToProjects(user, r["project_ids"]);
                return Invitation(user);
            };
            mCalls["security/v1/invite_repeat"] = r =>
            {
                Me(r);
                User user = Found(mStore.FindUser(Required(r, "proxy_user_id"), ""), "User");
                if (user.activated)
                    throw new GlueException(409, "The user is already active");
                user.invitation_id = GlueStore.NewId();
                if (r["email"] != "")
                    user.email = r["email"];
                AddToProjects(user, r["project_ids"]);
                return Invitation(user);
            };
            mCalls["security/v1/activate"] = r =>
            {
                User user = Found(mStore.users.FirstOrDefault(u => !u.deleted && u.invitation_id == Required(r, "invitation_id")), "Invitation");
                user.access_key = Required(r, "access_key");
                user.access_secret = Required(r, "access_secret");
                user.activated = true;
                user.invitation_id = null;
                return new { user_id = user.user_id, login_name = user.login_name };
            };
            mCalls["security/v1/disable"] = r => SetDisabled(r, true);
            mCalls["security/v1/enable"] = r => SetDisabled(r, false);
            mCalls["security/v1/company_update"] = r =>
            {
                Me(r);
                mStore.company.company_name = Required(r, "new_company_name");
                return new { company_id = mStore.company.company_id, company_name = mStore.company.company_name };
            };

            mCalls["system/v1/health"] = r => r.Flag("detailed")
                ? (object)new { status = "ok", project_count = mStore.LiveProjects.Count(), model_count = mStore.LiveModels.Count(), user_count = mStore.users.Count(u => !u.deleted) }
                : new { status = "ok" };
            mCalls["system/v1/status"] = r => new { status = "ok", uptime = (long)(DateTime.UtcNow - mStarted).TotalSeconds, request_count = mRequestCount };
            mCalls["system/v1/valid_company"] = r => new { company_id = r["company_id"], valid = r["company_id"] == mStore.company.company_id };
            mCalls["system/v1/error_send"] = r =>
            {
                Required(r, "message");
                string id = GlueStore.NewId();
                mStore.error_ids.Add(id);
                return new { error_id = id, subject = Required(r, "subject") };
            };
        }

        private object SetDisabled(GlueRequest request, bool disabled)
        {
            User user = ProxyOrMe(request);
            user.disabled = disabled;
            if (disabled)
            {
                foreach (string token in mStore.sessions.Where(s => s.Value == user).Select(s => s.Key).ToList())
                    mStore.sessions.Remove(token);
            }
            return new { user_id = user.user_id, disabled = user.disabled };
        }

        private void RegisterUserCalls()
        {
            mCalls["user/v1/companies"] = r =>
            {
                if (r["login_name"] == "" && r["autodesk_id"] == "")
                    throw new GlueException(400, "login_name or autodesk_id is required");
                return CompanyList(Found(mStore.FindUser(r["autodesk_id"], r["login_name"]), "User"));
            };
            mCalls["user/v1/company_roster"] = r => Page(r, "user_list", Roster(r).Select(UserInfo));
            mCalls["user/v1/company_roster_ex"] = r => Page(r, "user_list", Roster(r).Select(u => new
            {
                user_id = u.user_id, login_name = u.login_name, email = u.email, user_type = u.user_type,
                disabled = u.disabled, color = u.color, other_data = u.other_data,
                project_ids = mStore.LiveProjects.Where(p => p.user_ids.Contains(u.user_id)).Select(p => p.project_id).ToList()
            }));
            mCalls["user/v1/info"] = r => UserInfo(Found(mStore.FindUser(r["user_id"], r["login_name"]), "User"));
            mCalls["user/v1/update"] = r =>
            {
                Me(r);
                User user = Found(mStore.FindUser(Required(r, "user_id"), ""), "User");
                user.user_type = r["new_user_type"] != "" ? r["new_user_type"] : user.user_type;
                user.disabled = r.Flag("new_disabled");
                user.color = r["new_color"];
                user.other_data = r["new_other_data"];
                return UserInfo(user);
            };
            mCalls["user/v1/delete"] = r =>
            {
                Me(r);
                User user = Found(mStore.FindUser(Required(r, "user_id"), ""), "User");
                user.deleted = true;
                return new { user_id = user.user_id };
            };
            mCalls["user/v1/icon"] = r =>
            {
                Me(r);
                Found(mStore.FindUser(r["user_id"], r["login_name"]), "User");
                return Placeholder(r);
            };
            mCalls["user/v1/notices"] = r =>
            {
                User user = r["proxy_user_id"] != "" || r["proxy_login_name"] != "" ? ProxyOrMe(r) : null;
                IEnumerable<Notice> notices = mStore.notices.Where(n =>
                    (user == null || n.user_id == user.user_id) &&
                    (r["project_id"] == "" || n.project_id == r["project_id"]) &&
                    (r["notice_id"] == "" || n.notice_id == r["notice_id"]));
                return Page(r, "notice_list", notices.Select(n => new { notice_id = n.notice_id, project_id = n.project_id, message = n.message, read = n.read }));
            };
            mCalls["user/v1/notice_read"] = r =>
            {
                Me(r);
                Notice notice = Found(mStore.notices.FirstOrDefault(n => n.notice_id == Required(r, "notice_id") && n.project_id == r["project_id"]), "Notice");
                notice.read = r.Flag("read");
                return new { notice_id = notice.notice_id, read = notice.read };
            };
            mCalls["project/v1/roster_export.csv"] = r =>
            {
                Me(r);
                StringBuilder csv = new StringBuilder("user_id,login_name,email,user_type,projects\n");
                foreach (User user in mStore.users.Where(u => !u.deleted))
                {
                    IEnumerable<string> projects = mStore.LiveProjects.Where(p => p.user_ids.Contains(user.user_id)).Select(p => p.project_name);
                    csv.AppendLine(string.Join(",", user.user_id, user.login_name, user.email, user.user_type, string.Join(";", projects)));
                }
                return new FileAnswer { Bytes = Encoding.UTF8.GetBytes(csv.ToString()), FileName = "roster_export.csv", ContentType = "text/csv" };
            };
        }

        private IEnumerable<User> Roster(GlueRequest request)
        {
            string term = request["sterm"].ToLowerInvariant();
            return mStore.users.Where(u =>
                (!u.deleted || request.Flag("include_deleted_users")) &&
                (request["user_type"] == "" || u.user_type == request["user_type"]) &&
                (term == "" || u.login_name.ToLowerInvariant().Contains(term) || u.email.ToLowerInvariant().Contains(term)));
        }
    }
}
