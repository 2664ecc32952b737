using System;
using System.Globalization;
using System.Net;
using System.Web;
using System.Web.Script.Serialization;

// Additional references
using Newtonsoft.Json;
using Properties = GlueRESTAPIClient.Properties;

namespace Autodesk.Glue
{
    public partial class GlueRESTAPI
    {
        // Report a software defect through the RESTful interface
        public Autodesk.Bim360.Glue.Entities.system_error_send_response_v1 system_error_send(
            string subject,
            string message,
            string assembly_version="",
            string project_name = "",
            string login_name = "",
            bool   disable_email = false)
        {
            string url_string = "";
            // j_return stays null on every failure path, so callers must check for null or
            // mAPISuccess before using the result.
            Autodesk.Bim360.Glue.Entities.system_error_send_response_v1 j_return = null;

            // Basic error check
            if (!ValidRESTConfig(false, false))
            {
                return j_return;
            }

            // Only subject and message must be non-empty; on failure mLastError is set and null is
            // returned before any request. The other string parameters may be empty and are then
            // sent as empty values.
            if ((String.IsNullOrEmpty(message)) ||
                (String.IsNullOrEmpty(subject)))
            {
                mLastError = Properties.Resources.ERROR_INVALID_CALL_PARAMETERS;
                return j_return;
            }

            // This single reading feeds both the timestamp parameter and the signature. Reading
            // the clock twice could make the two disagree.
            Int64 unix_timestamp = GetUNIXEpochTimestamp();

            // Build the full API url, need to encode the validation string, message [and user input params]
            url_string += "api_key=" + HttpUtility.UrlEncode(mAPIKey);
            url_string += "&timestamp=" + HttpUtility.UrlEncode(unix_timestamp.ToString());
            url_string += "&sig=" + HttpUtility.UrlEncode(GenerateAPISignature(unix_timestamp.ToString()));
            // Convert.ToInt32 turns the bool into 0 or 1, so pretty is always "0" or "1".
            url_string += "&pretty=" + Convert.ToInt32(mPrettyResponse).ToString(CultureInfo.InvariantCulture);
            url_string += "&company_id=" + HttpUtility.UrlEncode(mCompanyID);
            url_string += "&assembly_version=" + HttpUtility.UrlEncode(assembly_version);
            url_string += "&project_name=" + HttpUtility.UrlEncode(project_name);
            url_string += "&login_name=" + HttpUtility.UrlEncode(login_name);
            url_string += "&subject=" + HttpUtility.UrlEncode(subject);
            url_string += "&message=" + HttpUtility.UrlEncode(message);
            // disable_email is added only when true; otherwise the parameter is absent rather than
            // "0".
            if (disable_email)
            {
                url_string += "&disable_email=1";
            }

            // Setup complete, make the API call
            MakeAPICall("system/v1/error_send", url_string, GlueHTTPConstants.HTTP_POST, GlueHTTPConstants.JSON);

            // Was the call successful?
            if (mHttpStatusCode != HttpStatusCode.OK)
            {
                // A non-OK status returns null without reading the body; the status stays in
                // mHttpStatusCode.
                mAPISuccess = false;
                return j_return;
            }

            // Here, you should have a valiable JSON string that can be deserialized
            if (String.IsNullOrEmpty(mHttpResponseBody))
            {
                // An OK status with no body also returns null, with ERROR_EMPTY_RESPONSE in
                // mLastError.
                mLastError = Properties.Resources.ERROR_EMPTY_RESPONSE;
                return j_return;
            }

            // Any exception from deserialization is caught, not only malformed JSON; mAPISuccess
            // becomes false and the exception message is appended to ERROR_PARSE.
            try
            {
                // Deserialize using the .NET built-in serializer
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                // Fields absent from the JSON keep their default values in the returned object.
                j_return = serializer.Deserialize<Autodesk.Bim360.Glue.Entities.system_error_send_response_v1>(mHttpResponseBody);

                // If you get here, then your call was a success
                mAPISuccess = true;
            }
            catch (Exception e)
            {
                mAPISuccess = false;
                mLastError = Properties.Resources.ERROR_PARSE + e.Message;
            }

            // After a parse failure j_return is still null, because the assignment never
            // completed.
            return j_return;
        }

        // Low level HTTP health of the RESTful interface
        public Autodesk.Bim360.Glue.Entities.system_health_response_v1 system_health(bool detailed = false)
        {
            string url_string = "";
            Autodesk.Bim360.Glue.Entities.system_health_response_v1 j_return = null;

            // Basic error check
            if (!ValidRESTConfig(false, false))
            {
                return j_return;
            }

            Int64 unix_timestamp = GetUNIXEpochTimestamp();

            // Build the full API url, need to encode the validation string, message [and user input params]
            url_string += "api_key=" + HttpUtility.UrlEncode(mAPIKey);
            url_string += "&timestamp=" + HttpUtility.UrlEncode(unix_timestamp.ToString());
            url_string += "&sig=" + HttpUtility.UrlEncode(GenerateAPISignature(unix_timestamp.ToString()));
            url_string += "&pretty=" + Convert.ToInt32(mPrettyResponse).ToString();
            url_string += "&company_id=" + HttpUtility.UrlEncode(mCompanyID).ToString();
            if (detailed)
            {
                // detailed is added only when requested; otherwise the parameter is absent.
                url_string += "&detailed=1";
            }

            // Setup complete, make the API call
            MakeAPICall("system/v1/health", url_string, GlueHTTPConstants.HTTP_GET, GlueHTTPConstants.JSON);

            // Was the call successful?
            if (mHttpStatusCode != HttpStatusCode.OK)
            {
                mAPISuccess = false;
                return j_return;
            }

            // Here, you should have a valiable JSON string that can be deserialized
            if (String.IsNullOrEmpty(mHttpResponseBody))
            {
                mLastError = Properties.Resources.ERROR_EMPTY_RESPONSE;
                return j_return;
            }

            try
            {
                // Deserialize using the .NET built-in serializer
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                j_return = serializer.Deserialize<Autodesk.Bim360.Glue.Entities.system_health_response_v1>(mHttpResponseBody);

                // If you get here, then your call was a success
                mAPISuccess = true;
            }
            catch (Exception e)
            {
                mAPISuccess = false;
                mLastError = Properties.Resources.ERROR_PARSE + e.Message;
            }

            return j_return;
        }

        // Get the status of the Hub service - also CPU and runtime statistics
        public Autodesk.Bim360.Glue.Entities.system_status_response_v1 system_status()
        {
            string url_string = "";
            Autodesk.Bim360.Glue.Entities.system_status_response_v1 j_return = null;

            // Basic error check
            if (!ValidRESTConfig(false, true))
            {
                return j_return;
            }

            Int64 unix_timestamp = GetUNIXEpochTimestamp();

            // Build the full API url, need to encode the validation string, message [and user input params]
            url_string += "api_key=" + HttpUtility.UrlEncode(mAPIKey);
            url_string += "&timestamp=" + HttpUtility.UrlEncode(unix_timestamp.ToString());
            url_string += "&sig=" + HttpUtility.UrlEncode(GenerateAPISignature(unix_timestamp.ToString()));
            // No company_id is sent for this endpoint.
            url_string += "&pretty=" + Convert.ToInt32(mPrettyResponse).ToString();

            // Setup complete, make the API call
            MakeAPICall("system/v1/status", url_string, GlueHTTPConstants.HTTP_GET, GlueHTTPConstants.JSON);

            // Was the call successful?
            if (mHttpStatusCode != HttpStatusCode.OK)
            {
                mAPISuccess = false;
                return j_return;
            }

            // Here, you should have a valiable JSON string that can be deserialized
            if (String.IsNullOrEmpty(mHttpResponseBody))
            {
                mLastError = Properties.Resources.ERROR_EMPTY_RESPONSE;
                return j_return;
            }

            try
            {
                // Deserialize using the .NET built-in serializer
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                j_return = serializer.Deserialize<Autodesk.Bim360.Glue.Entities.system_status_response_v1>(mHttpResponseBody);

                // If you get here, then your call was a success
                mAPISuccess = true;
            }
            catch (Exception e)
            {
                mAPISuccess = false;
                mLastError = Properties.Resources.ERROR_PARSE + e.Message;
            }

            return j_return;
        }

        // Simple check to see if the configured company_id is a valid glue company
        public Autodesk.Bim360.Glue.Entities.system_valid_company_response_v1 system_valid_company()
        {
            string url_string = "";
            Autodesk.Bim360.Glue.Entities.system_valid_company_response_v1 j_return = null;

            // Basic error check
            if (!ValidRESTConfig(false, true))
            {
                return j_return;
            }

            Int64 unix_timestamp = GetUNIXEpochTimestamp();

            // Build the full API url, need to encode the validation string, message [and user input params]
            url_string += "api_key=" + HttpUtility.UrlEncode(mAPIKey);
            url_string += "&timestamp=" + HttpUtility.UrlEncode(unix_timestamp.ToString());
            url_string += "&sig=" + HttpUtility.UrlEncode(GenerateAPISignature(unix_timestamp.ToString()));
            url_string += "&pretty=" + Convert.ToInt32(mPrettyResponse).ToString();
            // The company checked is always the configured mCompanyID; no parameter selects
            // another one.
            url_string += "&company_id=" + HttpUtility.UrlEncode(mCompanyID).ToString();

            // Setup complete, make the API call
            MakeAPICall("system/v1/valid_company", url_string, GlueHTTPConstants.HTTP_GET, GlueHTTPConstants.JSON);

            // Was the call successful?
            if (mHttpStatusCode != HttpStatusCode.OK)
            {
                mAPISuccess = false;
                return j_return;
            }

            // Here, you should have a valiable JSON string that can be deserialized
            if (String.IsNullOrEmpty(mHttpResponseBody))
            {
                mLastError = Properties.Resources.ERROR_EMPTY_RESPONSE;
                return j_return;
            }

            try
            {
                // Deserialize using the .NET built-in serializer
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                j_return = serializer.Deserialize<Autodesk.Bim360.Glue.Entities.system_valid_company_response_v1>(mHttpResponseBody);

                // If you get here, then your call was a success
                mAPISuccess = true;
            }
            catch (Exception e)
            {
                mAPISuccess = false;
                mLastError = Properties.Resources.ERROR_PARSE + e.Message;
            }

            return j_return;
        }

        // Get the assoicated companies for the current user - returns the companies names
        // login_name or autodesk_id is required to be passed in as parameters
        public Autodesk.Bim360.Glue.Entities.user_company_list user_companies(string login_name = "", string autodesk_id = "")
        {
            string url_string = "";
            Autodesk.Bim360.Glue.Entities.user_company_list j_return = null;

            // Basic error check
            if (!ValidRESTConfig(false, false))
            {
                return j_return;
            }

            Int64 unix_timestamp = GetUNIXEpochTimestamp();

            // Build the full API url, need to encode the validation string, message [and user input params]
            url_string += "api_key=" + HttpUtility.UrlEncode(mAPIKey);
            url_string += "&timestamp=" + HttpUtility.UrlEncode(unix_timestamp.ToString());
            url_string += "&sig=" + HttpUtility.UrlEncode(GenerateAPISignature(unix_timestamp.ToString()));
            url_string += "&pretty=" + Convert.ToInt32(mPrettyResponse).ToString();
            // Both identifiers are sent even when empty.
            url_string += "&login_name=" + HttpUtility.UrlEncode(login_name);
            url_string += "&autodesk_id=" + HttpUtility.UrlEncode(autodesk_id);

            // Setup complete, make the API call
            MakeAPICall("user/v1/companies", url_string, GlueHTTPConstants.HTTP_GET, GlueHTTPConstants.JSON);

            // Was the call successful?
            if (mHttpStatusCode != HttpStatusCode.OK)
            {
                mAPISuccess = false;
                return j_return;
            }

            // Here, you should have a valiable JSON string that can be deserialized
            if (String.IsNullOrEmpty(mHttpResponseBody))
            {
                mLastError = Properties.Resources.ERROR_EMPTY_RESPONSE;
                return j_return;
            }

            try
            {
                // Deserialize using the .NET built-in serializer
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                j_return = serializer.Deserialize<Autodesk.Bim360.Glue.Entities.user_company_list>(mHttpResponseBody);

                // If you get here, then your call was a success
                mAPISuccess = true;
            }
            catch (Exception e)
            {
                mAPISuccess = false;
                mLastError = Properties.Resources.ERROR_PARSE + e.Message;
            }

            return j_return;
        }

        // Return a company user roster - requires company_id
        public Autodesk.Bim360.Glue.Entities.user_company_roster_response_v1 user_company_roster(int page = -1, int page_size = -1, string user_type = "", string sterm = "", bool include_deleted_users = false)
        {
            string url_string = "";
            Autodesk.Bim360.Glue.Entities.user_company_roster_response_v1 j_return = null;

            if (!ValidRESTConfig(true, true))
            {
                return j_return;
            }

            Int64 unix_timestamp = GetUNIXEpochTimestamp();

            // Build the full API url, need to encode the validation string, message [and user input params]
            url_string += "api_key=" + HttpUtility.UrlEncode(mAPIKey);
            url_string += "&timestamp=" + HttpUtility.UrlEncode(unix_timestamp.ToString());
            url_string += "&sig=" + HttpUtility.UrlEncode(GenerateAPISignature(unix_timestamp.ToString()));
            url_string += "&pretty=" + Convert.ToInt32(mPrettyResponse).ToString();
            url_string += "&company_id=" + HttpUtility.UrlEncode(mCompanyID).ToString();
            // sterm and user_type are always sent, empty when not given.
            url_string += "&sterm=" + HttpUtility.UrlEncode(sterm);
            url_string += "&user_type=" + HttpUtility.UrlEncode(user_type);
            // page and page_size are sent only when positive, so the default -1, and also 0, leave
            // them out of the query. For page 3 and page_size 50 the query gains
            // "&page=3&page_size=50".
            if (page > 0)
            {
                url_string += "&page=" + HttpUtility.UrlEncode(page.ToString());
            }
            if (page_size > 0)
            {
                url_string += "&page_size=" + HttpUtility.UrlEncode(page_size.ToString());
            }
            // include_deleted_users is added only when true.
            if (include_deleted_users)
            {
                url_string += "&include_deleted_users=1";
            } 

            // Setup complete, make the API call
            MakeAPICall("user/v1/company_roster", url_string, GlueHTTPConstants.HTTP_GET, GlueHTTPConstants.JSON);

            // Was the call successful?
            if (mHttpStatusCode != HttpStatusCode.OK)
            {
                mAPISuccess = false;
                return j_return;
            }

            // Here, you should have a valiable JSON string that can be deserialized
            if (String.IsNullOrEmpty(mHttpResponseBody))
            {
                mLastError = Properties.Resources.ERROR_EMPTY_RESPONSE;
                return j_return;
            }

            try
            {
                // Deserialize using the .NET built-in serializer
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                j_return = serializer.Deserialize<Autodesk.Bim360.Glue.Entities.user_company_roster_response_v1>(mHttpResponseBody);

                // If you get here, then your call was a success
                mAPISuccess = true;
            }
            catch (Exception e)
            {
                mAPISuccess = false;
                mLastError = Properties.Resources.ERROR_PARSE + e.Message;
            }

            return j_return;
        }

        // Return a company user roster (extended) - requires company_id
        public Autodesk.Bim360.Glue.Entities.user_company_roster_ex_response_v1 user_company_roster_ex(int page = -1, int page_size = -1, string user_type = "", string sterm = "", bool include_deleted_users = false)
        {
            string url_string = "";
            Autodesk.Bim360.Glue.Entities.user_company_roster_ex_response_v1 j_return = null;

            if (!ValidRESTConfig(true, true))
            {
                return j_return;
            }

            Int64 unix_timestamp = GetUNIXEpochTimestamp();

            // Build the full API url, need to encode the validation string, message [and user input params]
            url_string += "api_key=" + HttpUtility.UrlEncode(mAPIKey);
            url_string += "&timestamp=" + HttpUtility.UrlEncode(unix_timestamp.ToString());
            url_string += "&sig=" + HttpUtility.UrlEncode(GenerateAPISignature(unix_timestamp.ToString()));
            url_string += "&pretty=" + Convert.ToInt32(mPrettyResponse).ToString();
            url_string += "&company_id=" + HttpUtility.UrlEncode(mCompanyID).ToString();
            url_string += "&sterm=" + HttpUtility.UrlEncode(sterm);
            url_string += "&user_type=" + HttpUtility.UrlEncode(user_type);
            if (page > 0)
            {
                url_string += "&page=" + HttpUtility.UrlEncode(page.ToString());
            }
            if (page_size > 0)
            {
                url_string += "&page_size=" + HttpUtility.UrlEncode(page_size.ToString());
            }
            if (include_deleted_users)
            {
                url_string += "&include_deleted_users=1";
            }

            // Setup complete, make the API call
            MakeAPICall("user/v1/company_roster_ex", url_string, GlueHTTPConstants.HTTP_GET, GlueHTTPConstants.JSON);

            // Was the call successful?
            if (mHttpStatusCode != HttpStatusCode.OK)
            {
                mAPISuccess = false;
                return j_return;
            }

            // Here, you should have a valiable JSON string that can be deserialized
            if (String.IsNullOrEmpty(mHttpResponseBody))
            {
                mLastError = Properties.Resources.ERROR_EMPTY_RESPONSE;
                return j_return;
            }

            try
            {
                // Deserialize using the .NET built-in serializer
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                j_return = serializer.Deserialize<Autodesk.Bim360.Glue.Entities.user_company_roster_ex_response_v1>(mHttpResponseBody);

                // If you get here, then your call was a success
                mAPISuccess = true;
            }
            catch (Exception e)
            {
                mAPISuccess = false;
                mLastError = Properties.Resources.ERROR_PARSE + e.Message;
            }

            return j_return;
        }

        /// <summary>
        /// Deletes a user of the configured company by user_id, sending auth_token as well as the
        /// API signature and using POST. An empty or null user_id returns null before any request.
        /// </summary>
        public Autodesk.Bim360.Glue.Entities.user_delete_response_v1 user_delete(string user_id)
        {
            string url_string = "";
            Autodesk.Bim360.Glue.Entities.user_delete_response_v1 j_return = null;

            // Basic error check
            if (!ValidRESTConfig(true, true))
            {
                return j_return;
            }

            if (String.IsNullOrEmpty(user_id))
            {
                mLastError = Properties.Resources.ERROR_INVALID_CALL_PARAMETERS;
                return j_return;
            }

            Int64 unix_timestamp = GetUNIXEpochTimestamp();

            // Build the full API url, need to encode the validation string, message [and user input params]
            url_string += "api_key=" + HttpUtility.UrlEncode(mAPIKey);
            url_string += "&timestamp=" + HttpUtility.UrlEncode(unix_timestamp.ToString());
            url_string += "&sig=" + HttpUtility.UrlEncode(GenerateAPISignature(unix_timestamp.ToString()));
            url_string += "&pretty=" + Convert.ToInt32(mPrettyResponse).ToString();
            url_string += "&auth_token=" + HttpUtility.UrlEncode(mAuthToken).ToString();
            url_string += "&company_id=" + HttpUtility.UrlEncode(mCompanyID).ToString();
            url_string += "&user_id=" + HttpUtility.UrlEncode(user_id);

            // Setup complete, make the API call
            MakeAPICall("user/v1/delete", url_string, GlueHTTPConstants.HTTP_POST, GlueHTTPConstants.JSON);

            // Was the call successful?
            if (mHttpStatusCode != HttpStatusCode.OK)
            {
                mAPISuccess = false;
                return j_return;
            }

            // Here, you should have a valiable JSON string that can be deserialized
            if (String.IsNullOrEmpty(mHttpResponseBody))
            {
                mLastError = Properties.Resources.ERROR_EMPTY_RESPONSE;
                return j_return;
            }

            try
            {
                // Deserialize using the .NET built-in serializer
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                j_return = serializer.Deserialize<Autodesk.Bim360.Glue.Entities.user_delete_response_v1>(mHttpResponseBody);

                // If you get here, then your call was a success
                mAPISuccess = true;
            }
            catch (Exception e)
            {
                mAPISuccess = false;
                mLastError = Properties.Resources.ERROR_PARSE + e.Message;
            }

            return j_return;
        }

        // Download the user's icon to a file
        public bool user_icon_download(string size, string output_file, string user_id = "", string login_name = "")
        {
            string url_string = "";

            // Basic error check
            if (!ValidRESTConfig(true, true))
            {
                return false;
            }

            Int64 unix_timestamp = GetUNIXEpochTimestamp();

            // Build the full API url, need to encode the validation string, message [and user input params]
            url_string += "api_key=" + HttpUtility.UrlEncode(mAPIKey);
            url_string += "&timestamp=" + HttpUtility.UrlEncode(unix_timestamp.ToString());
            url_string += "&sig=" + HttpUtility.UrlEncode(GenerateAPISignature(unix_timestamp.ToString()));
            url_string += "&pretty=" + Convert.ToInt32(mPrettyResponse).ToString();
            url_string += "&auth_token=" + HttpUtility.UrlEncode(mAuthToken).ToString();
            url_string += "&company_id=" + HttpUtility.UrlEncode(mCompanyID).ToString();
            url_string += "&user_id=" + HttpUtility.UrlEncode(user_id);
            url_string += "&login_name=" + HttpUtility.UrlEncode(login_name);
            // size must be non-null, because calling ToString on it throws NullReferenceException.
            // The user is picked by user_id or login_name, and both are sent even when empty.
            url_string += "&size=" + HttpUtility.UrlEncode(size.ToString());

            // Setup complete, make the API call
            MakeAPICall("user/v1/icon", url_string, GlueHTTPConstants.HTTP_GET, GlueHTTPConstants.HTTP_BINARY);

            // Was the call successful?
            if (mHttpStatusCode != HttpStatusCode.OK)
            {
                mAPISuccess = false;
                return false;
            }

            // This path has no empty-body check; the binary buffer goes to WriteBufferToDisk as
            // received, and its return value becomes the result.
            try
            {
                mAPISuccess = WriteBufferToDisk(output_file, mHttpResponseBodyBinary, true);
            }
            catch ( Exception e)
            {
                // Write failures put " - " between the resource text and the exception message,
                // while parse failures append the message directly.
                mAPISuccess = false;
                mLastError = Properties.Resources.ERROR_UNABLE_TO_WRITE_FILE + " - " + e.Message;
            }

            return mAPISuccess;
        }

        // Return the user icon URL that can be used directly in a browser or browser control
        public string user_icon_url(string size, string user_id = "", string login_name = "")
        {
            // No request is made here; the method only assembles a URL whose query includes
            // api_key, sig and auth_token, so the returned string carries those values.
            string url_string = "";

            // Basic error check
            if (!ValidRESTConfig(true, true))
            {
                // A failed configuration check returns an empty string here, not null.
                return "";
            }

            // The timestamp and signature are fixed when the URL is built, so the returned string
            // keeps this moment's values however late it is opened.
            Int64 unix_timestamp = GetUNIXEpochTimestamp();

            // Build the full API url, need to encode the validation string, message [and user input params]
            url_string += "api_key=" + HttpUtility.UrlEncode(mAPIKey);
            url_string += "&timestamp=" + HttpUtility.UrlEncode(unix_timestamp.ToString());
            url_string += "&sig=" + HttpUtility.UrlEncode(GenerateAPISignature(unix_timestamp.ToString()));
            url_string += "&pretty=" + Convert.ToInt32(mPrettyResponse).ToString();
            url_string += "&auth_token=" + HttpUtility.UrlEncode(mAuthToken).ToString();
            url_string += "&company_id=" + HttpUtility.UrlEncode(mCompanyID).ToString();
            url_string += "&user_id=" + HttpUtility.UrlEncode(user_id);
            url_string += "&login_name=" + HttpUtility.UrlEncode(login_name);
            url_string += "&size=" + HttpUtility.UrlEncode(size.ToString());

            string full_url = mURLBase;
            // Substring(Length - 1) reads the last character and throws
            // ArgumentOutOfRangeException if mURLBase is empty. For a base of "X/api" the result
            // is "X/api/user/v1/icon?" followed by the query.
            if (mURLBase.Substring(mURLBase.Length - 1) != "/")
            {
                // Add back the '/' on the end of the URL
                full_url += "/";
            }
            // The trailing "?" starts the query, which is why url_string begins with "api_key="
            // and not with "&".
            full_url += "user/v1/icon?"; // Add in the API call

            return full_url + url_string;
        }

        /// <summary>
        /// Looks up one user by user_id or login_name within mCompanyID. Both are sent, empty when
        /// not given, and no auth_token is included.
        /// </summary>
        public Autodesk.Bim360.Glue.Entities.user_info_response_v1 user_info(string user_id = "", string login_name = "")
        {
            string url_string = "";
            Autodesk.Bim360.Glue.Entities.user_info_response_v1 j_return = null;

            // Basic error check
            if (!ValidRESTConfig(true, true))
            {
                return j_return;
            }

            Int64 unix_timestamp = GetUNIXEpochTimestamp();

            // Build the full API url, need to encode the validation string, message [and user input params]
            url_string += "api_key=" + HttpUtility.UrlEncode(mAPIKey);
            url_string += "&timestamp=" + HttpUtility.UrlEncode(unix_timestamp.ToString());
            url_string += "&sig=" + HttpUtility.UrlEncode(GenerateAPISignature(unix_timestamp.ToString()));
            url_string += "&pretty=" + Convert.ToInt32(mPrettyResponse).ToString();
            url_string += "&company_id=" + HttpUtility.UrlEncode(mCompanyID).ToString();
            url_string += "&user_id=" + HttpUtility.UrlEncode(user_id);
            url_string += "&login_name=" + HttpUtility.UrlEncode(login_name);

            // Setup complete, make the API call
            MakeAPICall("user/v1/info", url_string, GlueHTTPConstants.HTTP_GET, GlueHTTPConstants.JSON);

            // Was the call successful?
            if (mHttpStatusCode != HttpStatusCode.OK)
            {
                mAPISuccess = false;
                return j_return;
            }

            // Here, you should have a valiable JSON string that can be deserialized
            if (String.IsNullOrEmpty(mHttpResponseBody))
            {
                mLastError = Properties.Resources.ERROR_EMPTY_RESPONSE;
                return j_return;
            }

            try
            {
                // Deserialize using the .NET built-in serializer
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                j_return = serializer.Deserialize<Autodesk.Bim360.Glue.Entities.user_info_response_v1>(mHttpResponseBody);

                // If you get here, then your call was a success
                mAPISuccess = true;
            }
            catch (Exception e)
            {
                mAPISuccess = false;
                mLastError = Properties.Resources.ERROR_PARSE + e.Message;
            }

            return j_return;
        }

        /// <summary>
        /// project_id, notice_id, sort and the proxy fields are always sent, empty when not given;
        /// only page and page_size can be left out.
        /// </summary>
        public Autodesk.Bim360.Glue.Entities.user_notices_response_v1 user_notices(string project_id = "", string notice_id = "", int page = 1, int page_size = 20, string sort="", string proxy_user_id = "", string proxy_login_name = "")
        {
            string url_string = "";
            Autodesk.Bim360.Glue.Entities.user_notices_response_v1 j_return = null;

            // Basic error check
            if (!ValidRESTConfig(true, true))
            {
                return j_return;
            }

            Int64 unix_timestamp = GetUNIXEpochTimestamp();

            // Build the full API url, need to encode the validation string, message [and user input params]
            url_string += "api_key=" + HttpUtility.UrlEncode(mAPIKey);
            url_string += "&timestamp=" + HttpUtility.UrlEncode(unix_timestamp.ToString());
            url_string += "&sig=" + HttpUtility.UrlEncode(GenerateAPISignature(unix_timestamp.ToString()));
            url_string += "&pretty=" + Convert.ToInt32(mPrettyResponse).ToString();
            url_string += "&company_id=" + HttpUtility.UrlEncode(mCompanyID).ToString();
            url_string += "&proxy_user_id=" + HttpUtility.UrlEncode(proxy_user_id);
            url_string += "&proxy_login_name=" + HttpUtility.UrlEncode(proxy_login_name);
            url_string += "&project_id=" + HttpUtility.UrlEncode(project_id);
            url_string += "&notice_id=" + HttpUtility.UrlEncode(notice_id);
            url_string += "&sort=" + HttpUtility.UrlEncode(sort);

            // Same rule as the roster calls: zero or negative values omit the parameter, while the
            // defaults 1 and 20 are sent explicitly.
            if (page > 0)
            {
                url_string += "&page=" + HttpUtility.UrlEncode(page.ToString());
            }
            if (page_size > 0)
            {
                url_string += "&page_size=" + HttpUtility.UrlEncode(page_size.ToString());
            }

            // Setup complete, make the API call
            MakeAPICall("user/v1/notices", url_string, GlueHTTPConstants.HTTP_GET, GlueHTTPConstants.JSON);

            // Was the call successful?
            if (mHttpStatusCode != HttpStatusCode.OK)
            {
                mAPISuccess = false;
                return j_return;
            }

            // Here, you should have a valiable JSON string that can be deserialized
            if (String.IsNullOrEmpty(mHttpResponseBody))
            {
                mLastError = Properties.Resources.ERROR_EMPTY_RESPONSE;
                return j_return;
            }

            try
            {
                // Deserialize using the .NET built-in serializer
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                j_return = serializer.Deserialize<Autodesk.Bim360.Glue.Entities.user_notices_response_v1>(mHttpResponseBody);

                // If you get here, then your call was a success
                mAPISuccess = true;
            }
            catch (Exception e)
            {
                mAPISuccess = false;
                mLastError = Properties.Resources.ERROR_PARSE + e.Message;
            }

            return j_return;
        }

        /// <summary>
        /// Sets the read state of one notice through POST with auth_token. project_id and notice_id
        /// must both be non-empty, otherwise null is returned before any request.
        /// </summary>
        public Autodesk.Bim360.Glue.Entities.user_notice_read_response_v1 user_notice_read(string project_id, string notice_id, bool read)
        {
            string url_string = "";
            Autodesk.Bim360.Glue.Entities.user_notice_read_response_v1 j_return = null;

            // Basic error check
            if (!ValidRESTConfig(true, true))
            {
                return j_return;
            }

            if ( (String.IsNullOrEmpty(project_id)) ||
                 (String.IsNullOrEmpty(notice_id)) )
            {
                mLastError = Properties.Resources.ERROR_INVALID_CALL_PARAMETERS;
                return j_return;
            }

            Int64 unix_timestamp = GetUNIXEpochTimestamp();

            // Build the full API url, need to encode the validation string, message [and user input params]
            url_string += "api_key=" + HttpUtility.UrlEncode(mAPIKey);
            url_string += "&timestamp=" + HttpUtility.UrlEncode(unix_timestamp.ToString());
            url_string += "&sig=" + HttpUtility.UrlEncode(GenerateAPISignature(unix_timestamp.ToString()));
            url_string += "&pretty=" + Convert.ToInt32(mPrettyResponse).ToString();
            url_string += "&auth_token=" + HttpUtility.UrlEncode(mAuthToken).ToString();
            url_string += "&company_id=" + HttpUtility.UrlEncode(mCompanyID).ToString();
            url_string += "&project_id=" + HttpUtility.UrlEncode(project_id);
            url_string += "&notice_id=" + HttpUtility.UrlEncode(notice_id);
            // read is always sent, so false marks the notice unread instead of leaving its state
            // alone.
            if (read)
		    {
                url_string += "&read=1";
		    }
		    else
		    {
                // Mark as unread
                url_string += "&read=0";
            }

            // Setup complete, make the API call
            MakeAPICall("user/v1/notice_read", url_string, GlueHTTPConstants.HTTP_POST, GlueHTTPConstants.JSON);

            // Was the call successful?
            if (mHttpStatusCode != HttpStatusCode.OK)
            {
                mAPISuccess = false;
                return j_return;
            }

            // Here, you should have a valiable JSON string that can be deserialized
            if (String.IsNullOrEmpty(mHttpResponseBody))
            {
                mLastError = Properties.Resources.ERROR_EMPTY_RESPONSE;
                return j_return;
            }

            try
            {
                // Deserialize using the .NET built-in serializer
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                j_return = serializer.Deserialize<Autodesk.Bim360.Glue.Entities.user_notice_read_response_v1>(mHttpResponseBody);

                // If you get here, then your call was a success
                mAPISuccess = true;
            }
            catch (Exception e)
            {
                mAPISuccess = false;
                mLastError = Properties.Resources.ERROR_PARSE + e.Message;
            }

            return j_return;
        }

        // Download the company project roster export (CSV) to a file
        public bool project_roster_export(string output_file)
        {
            string url_string = "";

            // Basic error check
            if (!ValidRESTConfig(true, true))
            {
                return false;
            }

            Int64 unix_timestamp = GetUNIXEpochTimestamp();

            // Build the full API url, need to encode the validation string, message [and user input params]
            url_string += "api_key=" + HttpUtility.UrlEncode(mAPIKey);
            url_string += "&timestamp=" + HttpUtility.UrlEncode(unix_timestamp.ToString());
            url_string += "&sig=" + HttpUtility.UrlEncode(GenerateAPISignature(unix_timestamp.ToString()));
            url_string += "&pretty=" + Convert.ToInt32(mPrettyResponse).ToString();
            url_string += "&auth_token=" + HttpUtility.UrlEncode(mAuthToken).ToString();
            url_string += "&company_id=" + HttpUtility.UrlEncode(mCompanyID).ToString();

            // Setup complete, make the API call
            MakeAPICall("project/v1/roster_export.csv", url_string, GlueHTTPConstants.HTTP_GET, GlueHTTPConstants.HTTP_BINARY);

            // Was the call successful?
            if (mHttpStatusCode != HttpStatusCode.OK)
            {
                mAPISuccess = false;
                return false;
            }

            // The CSV arrives as raw bytes and is written without decoding or an empty-body check;
            // the result is whatever WriteBufferToDisk returns.
            try
            {
                mAPISuccess = WriteBufferToDisk(output_file, mHttpResponseBodyBinary, true);
            }
            catch (Exception e)
            {
                mAPISuccess = false;
                mLastError = Properties.Resources.ERROR_UNABLE_TO_WRITE_FILE + " - " + e.Message;
            }

            return mAPISuccess;
        }

        /// <summary>
        /// Updates a user of the configured company through POST with auth_token. user_id must be
        /// non-empty, otherwise null is returned before any request.
        /// </summary>
        public Autodesk.Bim360.Glue.Entities.user_update_response_v1 user_update(
            string user_id,
            GlueUserTypes new_user_type,
            bool new_disabled = false,
            string new_color = "",
            string new_other_data = "",
            bool has_navisworks_2015_access = false)
        {
            string url_string = "";
            Autodesk.Bim360.Glue.Entities.user_update_response_v1 j_return = null;

            // Basic error check
            if (!ValidRESTConfig(true, true))
            {
                return j_return;
            }

            if (String.IsNullOrEmpty(user_id))
            {
                mLastError = Properties.Resources.ERROR_INVALID_CALL_PARAMETERS;
                return j_return;
            }

            Int64 unix_timestamp = GetUNIXEpochTimestamp();

            // Build the full API url, need to encode the validation string, message [and user input params]
            url_string += "api_key=" + HttpUtility.UrlEncode(mAPIKey);
            url_string += "&timestamp=" + HttpUtility.UrlEncode(unix_timestamp.ToString());
            url_string += "&sig=" + HttpUtility.UrlEncode(GenerateAPISignature(unix_timestamp.ToString()));
            url_string += "&pretty=" + Convert.ToInt32(mPrettyResponse).ToString();
            url_string += "&auth_token=" + HttpUtility.UrlEncode(mAuthToken);
            url_string += "&company_id=" + HttpUtility.UrlEncode(mCompanyID);
            url_string += "&user_id=" + HttpUtility.UrlEncode(user_id);
            // USER_TYPE_TAGS is indexed by the enum's integer value, so the enum order must match
            // the array order. A value outside the array's bounds throws IndexOutOfRangeException
            // before any request is made.
            url_string += "&new_user_type=" + HttpUtility.UrlEncode(USER_TYPE_TAGS[(Int32) new_user_type]);
            // Every new_* value is sent on each call, including empty strings and false flags,
            // with booleans encoded as "1" or "0".
            url_string += "&new_disabled=" + HttpUtility.UrlEncode(new_disabled ? "1" : "0");
            url_string += "&new_color=" + HttpUtility.UrlEncode(new_color);
            url_string += "&new_other_data=" + HttpUtility.UrlEncode(new_other_data);
            // On the wire the parameter is named new_has_navisworks_2015_access, not after the C#
            // argument.
            url_string += "&new_has_navisworks_2015_access=" + HttpUtility.UrlEncode(has_navisworks_2015_access ? "1" : "0");

            // Setup complete, make the API call
            MakeAPICall("user/v1/update", url_string, GlueHTTPConstants.HTTP_POST, GlueHTTPConstants.JSON);

            // Was the call successful?
            if (mHttpStatusCode != HttpStatusCode.OK)
            {
                mAPISuccess = false;
                return j_return;
            }

            // Here, you should have a valiable JSON string that can be deserialized
            if (String.IsNullOrEmpty(mHttpResponseBody))
            {
                mLastError = Properties.Resources.ERROR_EMPTY_RESPONSE;
                return j_return;
            }

            try
            {
                // Deserialize using the .NET built-in serializer
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                j_return = serializer.Deserialize<Autodesk.Bim360.Glue.Entities.user_update_response_v1>(mHttpResponseBody);

                // If you get here, then your call was a success
                mAPISuccess = true;
            }
            catch (Exception e)
            {
                mAPISuccess = false;
                mLastError = Properties.Resources.ERROR_PARSE + e.Message;
            }

            return j_return;
        }
    }
}
