/*
 * Wraps the Glue project and user REST endpoints, and activation, as methods on the shared
 * GlueRESTAPI instance. Each method runs the same sequence: check the configuration with
 * ValidRESTConfig, reject missing required arguments, build a URL-encoded query string, call
 * MakeAPICall, then read mHttpStatusCode and mHttpResponseBody from the instance and deserialize
 * the JSON body into the endpoint's response type. The leading parameters are always api_key,
 * timestamp, sig, pretty and company_id; auth_token is inserted after pretty on every POST except
 * activation. Reads use GET and writes use POST. Every failure returns null and leaves the outcome
 * in mAPISuccess and mLastError, which the caller must inspect after each call.
 */
using Autodesk.Bim360.Glue.Entities;
using GlueRESTAPIClient.Properties;
using System;
using System.Net;
using System.Web;
using System.Web.Script.Serialization;

namespace Autodesk.Glue
{
    /// <summary>
    /// Handles all requests to Autodesk Glue REST API.
    /// </summary>
    public partial class GlueRESTAPI
    {
        /// <summary>
        /// Getting info about particular project, including all project tree structure.
        /// </summary>
        /// <param name="project_id">Project ID.</param>
        /// <param name="depth">How deep information will be fetched.</param>
        /// <param name="lightweight">Lightweight version of the response (true or false).</param>
        /// <returns></returns>
        public project_info_response_v1 project_info(string project_id, int depth = -1, bool lightweight = false)
        {
            string lArguments = "";
            // lRetVal stays null until deserialization succeeds, so every early return below hands
            // the caller null rather than a partly filled response.
            project_info_response_v1 lRetVal = null;

            // If the configuration check fails, the method returns null without writing mLastError
            // or mAPISuccess itself, so those fields hold whatever they held after ValidRESTConfig
            // ran.
            if (!ValidRESTConfig())
            {
                return lRetVal;
            }

            // project_id is the only required argument here; null or empty sets the
            // invalid-parameters message and returns before any request is built or sent.
            if (string.IsNullOrEmpty(project_id))
            {
                mLastError = Resources.ERROR_INVALID_CALL_PARAMETERS;
                return lRetVal;
            }

            // The timestamp is read once and the same string is used twice, as the timestamp
            // parameter and as the input to GenerateAPISignature, so the sig value always matches
            // the timestamp that is sent.
            string lTimestamp = GetUNIXEpochTimestamp().ToString();

            // Add all the get parameters
            lArguments += "api_key=" + HttpUtility.UrlEncode(mAPIKey);
            lArguments += "&timestamp=" + HttpUtility.UrlEncode(lTimestamp);
            lArguments += "&sig=" + HttpUtility.UrlEncode(GenerateAPISignature(lTimestamp));
            // Convert.ToInt32 turns the bool into 0 or 1, so mPrettyResponse set to true appends
            // "&pretty=1" and false appends "&pretty=0".
            lArguments += "&pretty=" + Convert.ToInt32(mPrettyResponse).ToString();
            lArguments += "&company_id=" + HttpUtility.UrlEncode(mCompanyID).ToString();
            lArguments += "&project_id=" + HttpUtility.UrlEncode(project_id);
            // depth is sent even at its default, so project_info("p1") produces
            // "&project_id=p1&depth=-1"; UrlEncode leaves the minus sign and digits unchanged.
            lArguments += "&depth=" + HttpUtility.UrlEncode(depth.ToString());
            // lightweight works as a flag: true appends "&lightweight=1", and false leaves the key
            // out entirely rather than sending 0.
            lArguments += (lightweight == true) ? "&lightweight=1" : "";

            //We don't need to authorize call here, because only API key will be used for authorization. 
            MakeAPICall("project/v1/info", lArguments, GlueHTTPConstants.HTTP_GET, GlueHTTPConstants.JSON);

            // Any status other than 200 marks the call as failed and returns null. This method
            // writes no error text in this branch, so mLastError is not updated here.
            if (mHttpStatusCode != HttpStatusCode.OK)
            {
                mAPISuccess = false;
                return lRetVal;
            }

            // A 200 reply with an empty or null body is still treated as an error: mLastError gets
            // the empty-response message and null is returned.
            if (string.IsNullOrEmpty(mHttpResponseBody))
            {
                mLastError = Resources.ERROR_EMPTY_RESPONSE;
                return lRetVal;
            }

            try
            {
                // Setup JavaScriptSerializer with MaxValue
                JavaScriptSerializer ser = new JavaScriptSerializer() { MaxJsonLength = Int32.MaxValue };
                // With MaxJsonLength raised to Int32.MaxValue, a body longer than the serializer's
                // default length limit is still parsed instead of making Deserialize throw.
                lRetVal = ser.Deserialize<project_info_response_v1>(mHttpResponseBody);
                // mAPISuccess becomes true only here, after the body has parsed into the response
                // type.
                mAPISuccess = true;
            }
            catch (Exception ex)
            {
                // Any exception from deserialization, such as malformed JSON or a length-limit
                // overflow, is caught. The method then returns null, and mLastError holds the
                // parse-error prefix followed by the exception text.
                mAPISuccess = false;
                mLastError = Resources.ERROR_PARSE + ex.Message;
            }

            return lRetVal;
        }

        /// <summary>
        /// Gets project list with paging.
        /// </summary>
        /// <param name="page">Page number if paging (page_size parameter) is used.</param>
        /// <param name="page_size">By using page_size and page you can or should do paging.</param>
        /// <param name="get_recent">Get recent projects only.</param>
        /// <param name="detailed">Get more project information.</param>
        /// <returns></returns>
        public project_list_response_v1 project_list(int page = -1,
                                                  int page_size = -1,
                                                  string sort = "",
                                                  string sterm = "",
                                                  string user_id = "",
                                                  string login_name = "",
                                                  bool show_all = false,
                                                  bool get_recent = false,
                                                  bool detailed = false)
        {
            string lArguments = "";
            project_list_response_v1 lRetVal = null;

            // No argument is required here because every parameter has a default. The request is
            // sent right after the configuration check, with no argument validation.
            if (!ValidRESTConfig())
            {
                return lRetVal;
            }

            string lTimestamp = GetUNIXEpochTimestamp().ToString();

            // Add all the get parameters
            lArguments += "api_key=" + HttpUtility.UrlEncode(mAPIKey);
            lArguments += "&timestamp=" + HttpUtility.UrlEncode(lTimestamp);
            lArguments += "&sig=" + HttpUtility.UrlEncode(GenerateAPISignature(lTimestamp));
            lArguments += "&pretty=" + Convert.ToInt32(mPrettyResponse).ToString();
            lArguments += "&company_id=" + HttpUtility.UrlEncode(mCompanyID).ToString();
            // sterm, user_id and login_name are always sent, so the empty defaults produce
            // "&sterm=&user_id=&login_name=" with blank values rather than absent keys.
            lArguments += "&sterm=" + HttpUtility.UrlEncode(sterm);
            lArguments += "&user_id=" + HttpUtility.UrlEncode(user_id);
            lArguments += "&login_name=" + HttpUtility.UrlEncode(login_name);
            // page and page_size are sent only when positive. The default of -1, or 0, leaves them
            // out, while page=3 with page_size=50 adds "&page=3&page_size=50".
            lArguments += (page > 0) ? "&page=" + HttpUtility.UrlEncode(page.ToString()) : "";
            lArguments += (page_size > 0) ? "&page_size=" + HttpUtility.UrlEncode(page_size.ToString()) : "";
            lArguments += (show_all == true) ? "&show_all=1" : "";
            // The get_recent argument maps to a query key with a different name, get_recent_data,
            // which is sent as 1 only when get_recent is true.
            lArguments += (get_recent == true) ? "&get_recent_data=1" : "";
            // detailed follows the same flag rule as show_all. The sort value appended after it is
            // always sent, so an empty sort produces a trailing "&sort=".
            lArguments += (detailed == true) ? "&detailed=1" : "";

            //2016-09-23 - sorting support via API
            lArguments += "&sort=" + HttpUtility.UrlEncode(sort);

            //We don't need to authorize call here, because API key authorization will be used. 
            MakeAPICall("project/v1/list",
                        lArguments,
                        GlueHTTPConstants.HTTP_GET,
                        GlueHTTPConstants.JSON);

            // The result handling matches project_info: a non-200 status returns null with
            // mAPISuccess false, and a 200 with no body sets the empty-response error.
            if (mHttpStatusCode != HttpStatusCode.OK)
            {
                mAPISuccess = false;
                return lRetVal;
            }

            if (string.IsNullOrEmpty(mHttpResponseBody))
            {
                mLastError = Resources.ERROR_EMPTY_RESPONSE;
                return lRetVal;
            }

            try
            {
                // Setup JavaScriptSerializer with MaxValue
                JavaScriptSerializer ser = new JavaScriptSerializer() { MaxJsonLength = Int32.MaxValue };
                // This also uses the raised MaxJsonLength, so a long list, for example from a
                // large page_size, is not cut off by the serializer's default limit.
                lRetVal = ser.Deserialize<project_list_response_v1>(mHttpResponseBody);
                mAPISuccess = true;
            }
            catch (Exception ex)
            {
                mAPISuccess = false;
                mLastError = Resources.ERROR_PARSE + ex.Message;
            }

            return lRetVal;
        }

        /// <summary>
        /// Send notice to users.
        /// </summary>
        /// <param name="project_id">Project ID.</param>
        /// <param name="user_id_list">Comma delimited list of Autodesk User IDs.</param>
        /// <param name="action_id_list">Comma separated list of actions.</param>
        /// <param name="message">Message to display to the intended recipient.</param>
        /// <param name="context_model_id">If comma separated model_id list is empty, then message is globally related to whole project.</param>
        /// <returns></returns>
        public project_notice_send_response_v1 project_notice_send(string project_id,
                                                               string user_id_list,
                                                               string action_id_list,
                                                               string message,
                                                               string context_model_id = "")
        {
            string lArguments = "";
            project_notice_send_response_v1 lRetVal = null;

            if (!ValidRESTConfig())
            {
                return lRetVal;
            }

            // Validate required parameters
            if (string.IsNullOrEmpty(project_id) || string.IsNullOrEmpty(user_id_list) || string.IsNullOrEmpty(action_id_list))
            {
                // Three arguments are required. message and context_model_id are not checked, so
                // an empty message still goes out as "&message=".
                mLastError = Resources.ERROR_INVALID_CALL_PARAMETERS;
                return lRetVal;
            }

            string lTimestamp = GetUNIXEpochTimestamp().ToString();

            // Add all the get parameters
            lArguments += "api_key=" + HttpUtility.UrlEncode(mAPIKey);
            lArguments += "&timestamp=" + HttpUtility.UrlEncode(lTimestamp);
            lArguments += "&sig=" + HttpUtility.UrlEncode(GenerateAPISignature(lTimestamp));
            lArguments += "&pretty=" + Convert.ToInt32(mPrettyResponse).ToString();
            // This endpoint adds auth_token, taken from mAuthToken and placed between pretty and
            // company_id; the GET methods in this file never send it.
            lArguments += "&auth_token=" + HttpUtility.UrlEncode(mAuthToken).ToString();
            lArguments += "&company_id=" + HttpUtility.UrlEncode(mCompanyID).ToString();
            lArguments += "&project_id=" + HttpUtility.UrlEncode(project_id);
            // Each list is URL-encoded as one whole string, so the commas in a value such as
            // "u1,u2" travel as %2c inside a single parameter, and the server receives one value
            // to split.
            lArguments += "&user_id_list=" + HttpUtility.UrlEncode(user_id_list);
            lArguments += "&action_id_list=" + HttpUtility.UrlEncode(action_id_list);
            lArguments += "&message=" + HttpUtility.UrlEncode(message);
            // A null context_model_id is mapped to an empty string before encoding, so the key is
            // always present and a null argument sends "&context_model_id=".
            lArguments += "&context_model_id=" + HttpUtility.UrlEncode((context_model_id == null) ? "" : context_model_id);

            //We need to post lig keys because mAuthToken isn't empty.
            MakeAPICall("project/v1/notice_send",
                        lArguments,
                        GlueHTTPConstants.HTTP_POST,
                        GlueHTTPConstants.JSON);

            // A non-200 reply from this POST returns null with mAPISuccess false; as in the GET
            // methods, no error text is written in this branch.
            if (mHttpStatusCode != HttpStatusCode.OK)
            {
                mAPISuccess = false;
                return lRetVal;
            }

            if (string.IsNullOrEmpty(mHttpResponseBody))
            {
                mLastError = Resources.ERROR_EMPTY_RESPONSE;
                return lRetVal;
            }

            try
            {
                // This serializer keeps the default MaxJsonLength. A body over that limit throws,
                // and the catch below reports it as a parse error with a null result.
                JavaScriptSerializer ser = new JavaScriptSerializer();

                lRetVal = ser.Deserialize<project_notice_send_response_v1>(mHttpResponseBody);
                mAPISuccess = true;
            }
            catch (Exception ex)
            {
                mAPISuccess = false;
                mLastError = Resources.ERROR_PARSE + ex.Message;
            }

            return lRetVal;
        }

        /// <summary>
        /// Get specific folder structure.
        /// </summary>
        /// <param name="project_id">Project id</param>
        /// <param name="get_folder_structure">This parameter will allow you to get list of folders only with get_folder_structure = 1 and depth = 10 or 20.</param>
        /// <param name="folder_id">Folder ID.</param>
        /// <param name="depth">Depth of the model files.</param>
        /// <param name="lightweight">Lightweight version response format.</param>
        /// <param name="get_basic_info_only">If present then only basic info about model is returned (no model list)</param>
        /// <returns></returns>
        public project_tree_response_v1 project_tree(string project_id,
                                                   string folder_id = "",
                                                   int depth = -1,
                                                   bool lightweight = false,
                                                   bool get_folder_structure = false,
                                                   bool get_basic_info_only = false)
        {
            string lArguments = "";
            project_tree_response_v1 lRetVal = null;

            if (!ValidRESTConfig())
            {
                return lRetVal;
            }

            // Only project_id is required. An empty folder_id is still sent as "&folder_id="
            // rather than being left out.
            if (string.IsNullOrEmpty(project_id))
            {
                mLastError = Resources.ERROR_INVALID_CALL_PARAMETERS;
                return lRetVal;
            }

            string lTimestamp = GetUNIXEpochTimestamp().ToString();

            // Add all the get parameters
            lArguments += "api_key=" + HttpUtility.UrlEncode(mAPIKey);
            lArguments += "&timestamp=" + HttpUtility.UrlEncode(lTimestamp);
            lArguments += "&sig=" + HttpUtility.UrlEncode(GenerateAPISignature(lTimestamp));
            lArguments += "&pretty=" + Convert.ToInt32(mPrettyResponse).ToString();
            // company_id is appended without the trailing ToString used elsewhere; UrlEncode
            // already returns a string, so the query text is the same.
            lArguments += "&company_id=" + HttpUtility.UrlEncode(mCompanyID);
            lArguments += "&project_id=" + HttpUtility.UrlEncode(project_id);
            lArguments += "&folder_id=" + HttpUtility.UrlEncode(folder_id);
            // depth is always sent. For example, project_tree("p1", "", 10, false, true) produces
            // "&project_id=p1&folder_id=&depth=10&get_folder_structure=1".
            lArguments += "&depth=" + HttpUtility.UrlEncode(depth.ToString());
            lArguments += (lightweight == true) ? "&lightweight=1" : "";
            lArguments += (get_folder_structure == true) ? "&get_folder_structure=1" : "";
            // The three flags are independent. Each one is appended as =1 only when true, in the
            // fixed order lightweight, get_folder_structure, get_basic_info_only, and is otherwise
            // absent.
            lArguments += (get_basic_info_only == true) ? "&get_basic_info_only=1" : "";

            //We don't need to authorize call here, because only API key will be used for authorization. 
            MakeAPICall("project/v1/tree",
                        lArguments,
                        GlueHTTPConstants.HTTP_GET,
                        GlueHTTPConstants.JSON);

            if (mHttpStatusCode != HttpStatusCode.OK)
            {
                mAPISuccess = false;
                return lRetVal;
            }

            if (string.IsNullOrEmpty(mHttpResponseBody))
            {
                mLastError = Resources.ERROR_EMPTY_RESPONSE;
                return lRetVal;
            }

            try
            {
                // Setup JavaScriptSerializer with MaxValue
                JavaScriptSerializer ser =  new JavaScriptSerializer() { MaxJsonLength = Int32.MaxValue };
                // Tree responses are parsed with the raised MaxJsonLength, as in project_info, so
                // deep trees are not rejected by the serializer's default length limit.
                lRetVal = ser.Deserialize<project_tree_response_v1>(mHttpResponseBody);
                mAPISuccess = true;
            }
            catch (Exception ex)
            {
                mAPISuccess = false;
                mLastError = Resources.ERROR_PARSE + ex.Message;
            }

            return lRetVal;
        }

        /// <summary>
        /// Update project CMiC ID
        /// </summary>
        /// <param name="project_id">Project ID.</param>
        /// <param name="cmic_company_code">CMIC integration company code.</param>
        /// <param name="cmic_project_code">CMIC integration project code.</param>
        /// <param name="cw_project_code">CW project code.</param>
        /// <param name="value_number">CMIC project value in 1/10 of cents.</param>
        /// <param name="value_currency">Currency for value i.e CAD, USD, GBP.</param>
        /// <param name="nwVersion">Navisworks version to fetch project with.</param>
        /// <returns></returns>
        public project_update_response_v1 project_update(string project_id,
                                                       string cmic_company_code = "",
                                                       string cmic_project_code = "",
                                                       string cw_project_code = "",
                                                       long value_number = 0,
                                                       string value_currency = "",
                                                       string nwVersion = "Nwd2015")
        {
            string lArguments = "";
            project_update_response_v1 lRetVal = null;

            if (!ValidRESTConfig())
            {
                return lRetVal;
            }

            // project_id is the only argument checked; every code, value and currency argument may
            // be left at its default.
            if (string.IsNullOrEmpty(project_id))
            {
                mLastError = Resources.ERROR_INVALID_CALL_PARAMETERS;
                return lRetVal;
            }

            // Here the timestamp and pretty values are formatted with the invariant culture, so
            // their text does not depend on the thread's current culture. The other methods call
            // the parameterless ToString.
            string lTimestamp = GetUNIXEpochTimestamp().ToString(System.Globalization.CultureInfo.InvariantCulture);

            // Add all the get parameters
            lArguments += "api_key=" + HttpUtility.UrlEncode(mAPIKey);
            lArguments += "&timestamp=" + HttpUtility.UrlEncode(lTimestamp);
            lArguments += "&sig=" + HttpUtility.UrlEncode(GenerateAPISignature(lTimestamp));
            lArguments += "&pretty=" + Convert.ToInt32(mPrettyResponse).ToString(System.Globalization.CultureInfo.InvariantCulture);

            // auth_token is included because this is a POST that changes the project, like the
            // other write methods in this file.
            lArguments += "&auth_token=" + HttpUtility.UrlEncode(mAuthToken);
            lArguments += "&company_id=" + HttpUtility.UrlEncode(mCompanyID);
            lArguments += "&project_id=" + HttpUtility.UrlEncode(project_id);
            // All three codes are always sent under keys with a new_ prefix, and the empty
            // defaults send blank values rather than omitting the keys.
            lArguments += "&new_cmic_company_code=" + HttpUtility.UrlEncode(cmic_company_code);
            lArguments += "&new_cmic_project_code=" + HttpUtility.UrlEncode(cmic_project_code);
            lArguments += "&new_cw_project_code=" + HttpUtility.UrlEncode(cw_project_code);
            // value_number is sent only when above zero, so the default 0 and negative amounts are
            // dropped, while 150000 adds "&value_number=150000". value_currency is likewise
            // omitted when null or empty.
            lArguments += (value_number > 0) ? "&value_number=" + HttpUtility.UrlEncode(value_number.ToString()) : "";
            lArguments += (!string.IsNullOrEmpty(value_currency)) ? "&value_currency=" + HttpUtility.UrlEncode(value_currency) : "";
            // navisworks_version is always sent. When the caller passes nothing, it takes the
            // default declared for nwVersion in the signature.
            lArguments += "&navisworks_version=" + HttpUtility.UrlEncode(nwVersion);

            //We need to post lig keys because mAuthToken isn't empty.
            MakeAPICall("project/v1/update",
                        lArguments,
                        GlueHTTPConstants.HTTP_POST,
                        GlueHTTPConstants.JSON);

            if (mHttpStatusCode != HttpStatusCode.OK)
            {
                mAPISuccess = false;
                return lRetVal;
            }

            if (string.IsNullOrEmpty(mHttpResponseBody))
            {
                mLastError = Resources.ERROR_EMPTY_RESPONSE;
                return lRetVal;
            }

            try
            {
                // This uses the serializer's default MaxJsonLength; an oversized body ends in the
                // catch below as a parse error.
                JavaScriptSerializer ser = new JavaScriptSerializer();

                lRetVal = ser.Deserialize<project_update_response_v1>(mHttpResponseBody);
                mAPISuccess = true;
            }
            catch (Exception ex)
            {
                mAPISuccess = false;
                mLastError = Resources.ERROR_PARSE + ex.Message;
            }

            return lRetVal;
        }

        /// <summary>
        /// Get users associated with project 
        /// /project/v1/users?api_key=API_KEY&timestamp=TIMESTAMP&sig=SIG&pretty=PRETTY&company_id=COMPANY_ID&project_id=PROJECT_ID&user_type=USER_TYPE
        /// </summary>
        /// <param name="project_id">Project ID.</param>
        /// <param name="user_type">User type can be (proot, powner, pcontributor, etc.)</param>
        /// <returns></returns>
        public project_users_response_v1 project_users(string project_id, string user_type = "")
        {
            string lArguments = "";
            project_users_response_v1 lRetVal = null;

            if (!ValidRESTConfig())
            {
                return lRetVal;
            }

            // Validate required parameters
            if (string.IsNullOrEmpty(project_id))
            {
                // Only project_id is required. An empty user_type is still sent, giving
                // "&user_type=" with no value.
                mLastError = Resources.ERROR_INVALID_CALL_PARAMETERS;
                return lRetVal;
            }

            string lTimestamp = GetUNIXEpochTimestamp().ToString();

            // Add all the get parameters
            lArguments += "api_key=" + HttpUtility.UrlEncode(mAPIKey);
            lArguments += "&timestamp=" + HttpUtility.UrlEncode(lTimestamp);
            lArguments += "&sig=" + HttpUtility.UrlEncode(GenerateAPISignature(lTimestamp));
            lArguments += "&pretty=" + Convert.ToInt32(mPrettyResponse).ToString();
            lArguments += "&company_id=" + HttpUtility.UrlEncode(mCompanyID).ToString();
            lArguments += "&project_id=" + HttpUtility.UrlEncode(project_id);
            lArguments += "&user_type=" + HttpUtility.UrlEncode(user_type);

            // This is a GET with no auth_token, like every other GET in this file; only the API
            // key, timestamp and signature authorize it.
            MakeAPICall("project/v1/users",
                        lArguments,
                        GlueHTTPConstants.HTTP_GET,
                        GlueHTTPConstants.JSON);

            // A non-200 status returns null with mAPISuccess false, and no error text is written
            // here.
            if (mHttpStatusCode != HttpStatusCode.OK)
            {
                mAPISuccess = false;
                return lRetVal;
            }

            if (string.IsNullOrEmpty(mHttpResponseBody))
            {
                mLastError = Resources.ERROR_EMPTY_RESPONSE;
                return lRetVal;
            }

            try
            {
                JavaScriptSerializer ser = new JavaScriptSerializer();
                // The body is parsed with the default serializer limit; on success mAPISuccess
                // becomes true and the users response is returned.
                lRetVal = ser.Deserialize<project_users_response_v1>(mHttpResponseBody);
                mAPISuccess = true;
            }
            catch (Exception ex)
            {
                mAPISuccess = false;
                mLastError = Resources.ERROR_PARSE + ex.Message;
            }

            return lRetVal;
        }

        /// <summary>
        /// Add new user to project. Associate project with user.
        /// </summary>
        /// <param name="project_id">Project id.</param>
        /// <param name="user_id">User id to be added.</param>
        /// <param name="login_name">Login name of the user to be added.</param>
        /// <returns></returns>
        public project_user_add_response_v1 project_user_add(string project_id,
                                                             string user_id = "",
                                                             string login_name = "")
        {
            string lArguments = "";
            project_user_add_response_v1 lRetVal = null;

            if (!ValidRESTConfig())
            {
                return lRetVal;
            }

            // Validate required parameters
            if (string.IsNullOrEmpty(project_id))
            {
                // Only project_id is checked locally; user_id and login_name pass through
                // unchecked, and both may be empty.
                mLastError = Resources.ERROR_INVALID_CALL_PARAMETERS;
                return lRetVal;
            }

            string lTimestamp = GetUNIXEpochTimestamp().ToString();

            // Add all the get parameters
            lArguments += "api_key=" + HttpUtility.UrlEncode(mAPIKey);
            lArguments += "&timestamp=" + HttpUtility.UrlEncode(lTimestamp);
            lArguments += "&sig=" + HttpUtility.UrlEncode(GenerateAPISignature(lTimestamp));
            lArguments += "&pretty=" + Convert.ToInt32(mPrettyResponse).ToString();
            lArguments += "&auth_token=" + HttpUtility.UrlEncode(mAuthToken).ToString();
            lArguments += "&company_id=" + HttpUtility.UrlEncode(mCompanyID).ToString();
            lArguments += "&project_id=" + HttpUtility.UrlEncode(project_id);
            // Both identifiers are always sent even when one is empty, so user_id "u1" with no
            // login_name gives "&user_id=u1&login_name=".
            lArguments += "&user_id=" + HttpUtility.UrlEncode(user_id);
            lArguments += "&login_name=" + HttpUtility.UrlEncode(login_name);

            //We need to post lig keys because mAuthToken isn't empty.
            MakeAPICall("project/v1/user/add",
                        lArguments,
                        GlueHTTPConstants.HTTP_POST,
                        GlueHTTPConstants.JSON);

            // A non-200 reply returns null with mAPISuccess false; the caller cannot tell from the
            // return value alone whether the user was added.
            if (mHttpStatusCode != HttpStatusCode.OK)
            {
                mAPISuccess = false;
                return lRetVal;
            }

            if (string.IsNullOrEmpty(mHttpResponseBody))
            {
                mLastError = Resources.ERROR_EMPTY_RESPONSE;
                return lRetVal;
            }

            try
            {
                JavaScriptSerializer ser = new JavaScriptSerializer();
                // The add response is parsed with the default serializer limit, and any parse
                // exception is caught below and reported through mLastError.
                lRetVal = ser.Deserialize<project_user_add_response_v1>(mHttpResponseBody);
                mAPISuccess = true;
            }
            catch (Exception ex)
            {
                mAPISuccess = false;
                mLastError = Resources.ERROR_PARSE + ex.Message;
            }

            return lRetVal;
        }

        /// <summary>
        /// Delete from project user.
        /// </summary>
        /// <param name="project_id">Project ID.</param>
        /// <param name="user_id">User ID (if not set then login_name param must be set).</param>
        /// <param name="login_name">Login name (if not set then user_id must be set).</param>
        /// <returns></returns>
        public project_user_delete_response_v1 project_user_delete(string project_id,
                                                                   string user_id = "",
                                                                   string login_name = "")
        {
            string lArguments = "";
            project_user_delete_response_v1 lRetVal = null;

            if (!ValidRESTConfig())
            {
                return lRetVal;
            }

            // Validate required parameters
            if (string.IsNullOrEmpty(project_id))
            {
                // Only project_id is checked locally; user_id and login_name pass through
                // unchecked and are both always sent, blank when not given.
                mLastError = Resources.ERROR_INVALID_CALL_PARAMETERS;
                return lRetVal;
            }

            string lTimestamp = GetUNIXEpochTimestamp().ToString();

            // Add all the get parameters
            lArguments += "api_key=" + HttpUtility.UrlEncode(mAPIKey);
            lArguments += "&timestamp=" + HttpUtility.UrlEncode(lTimestamp);
            lArguments += "&sig=" + HttpUtility.UrlEncode(GenerateAPISignature(lTimestamp));
            lArguments += "&pretty=" + Convert.ToInt32(mPrettyResponse).ToString();
            // This is a POST with auth_token, laid out the same way as project_user_add; only the
            // endpoint path and the response type differ.
            lArguments += "&auth_token=" + HttpUtility.UrlEncode(mAuthToken).ToString();
            lArguments += "&company_id=" + HttpUtility.UrlEncode(mCompanyID).ToString();
            lArguments += "&project_id=" + HttpUtility.UrlEncode(project_id);
            lArguments += "&user_id=" + HttpUtility.UrlEncode(user_id);
            lArguments += "&login_name=" + HttpUtility.UrlEncode(login_name);

            //We need to post lig keys because mAuthToken isn't empty.
            MakeAPICall("project/v1/user/delete",
                        lArguments,
                        GlueHTTPConstants.HTTP_POST,
                        GlueHTTPConstants.JSON);

            if (mHttpStatusCode != HttpStatusCode.OK)
            {
                mAPISuccess = false;
                return lRetVal;
            }

            if (string.IsNullOrEmpty(mHttpResponseBody))
            {
                mLastError = Resources.ERROR_EMPTY_RESPONSE;
                return lRetVal;
            }

            try
            {
                JavaScriptSerializer ser = new JavaScriptSerializer();
                // mAPISuccess becomes true only when the delete response parses; a 200 status
                // alone is not enough.
                lRetVal = ser.Deserialize<project_user_delete_response_v1>(mHttpResponseBody);
                mAPISuccess = true;
            }
            catch (Exception ex)
            {
                mAPISuccess = false;
                mLastError = Resources.ERROR_PARSE + ex.Message;
            }

            return lRetVal;
        }

        /// <summary>
        /// Get user notification settings for a given project.
        /// </summary>
        /// <param name="project_id">Project Id</param>
        /// <param name="proxy_user_id">Project User Id. This can be used by admins to fetch notifications settings for other project users.</param>
        /// <param name="proxy_login_name">Project User login name.</param>
        /// <returns></returns>
        public project_user_notification_get_settings_response_v1 project_user_notification_get_settings(string project_id,
                                                                                                          string proxy_user_id = "",
                                                                                                          string proxy_login_name = "")
        {
            string lArguments = "";
            project_user_notification_get_settings_response_v1 lRetVal = null;

            if (!ValidRESTConfig())
            {
                return lRetVal;
            }

            // Validate required parameters
            if (string.IsNullOrEmpty(project_id))
            {
                // project_id is required. The proxy fields are optional and are sent blank when
                // not given, as "&proxy_user_id=&proxy_login_name=".
                mLastError = Resources.ERROR_INVALID_CALL_PARAMETERS;
                return lRetVal;
            }

            string lTimestamp = GetUNIXEpochTimestamp().ToString();

            // Add all the get parameters
            lArguments += "api_key=" + HttpUtility.UrlEncode(mAPIKey);
            lArguments += "&timestamp=" + HttpUtility.UrlEncode(lTimestamp);
            lArguments += "&sig=" + HttpUtility.UrlEncode(GenerateAPISignature(lTimestamp));
            lArguments += "&pretty=" + Convert.ToInt32(mPrettyResponse).ToString();
            lArguments += "&company_id=" + HttpUtility.UrlEncode(mCompanyID).ToString();
            lArguments += "&project_id=" + HttpUtility.UrlEncode(project_id);
            lArguments += "&proxy_user_id=" + HttpUtility.UrlEncode(proxy_user_id);
            lArguments += "&proxy_login_name=" + HttpUtility.UrlEncode(proxy_login_name);

            // This read is a GET with no auth_token, even though set_settings below posts with
            // one.
            MakeAPICall("project/v1/user/notification/get_settings",
                        lArguments,
                        GlueHTTPConstants.HTTP_GET,
                        GlueHTTPConstants.JSON);

            if (mHttpStatusCode != HttpStatusCode.OK)
            {
                mAPISuccess = false;
                return lRetVal;
            }

            if (string.IsNullOrEmpty(mHttpResponseBody))
            {
                mLastError = Resources.ERROR_EMPTY_RESPONSE;
                return lRetVal;
            }

            try
            {
                JavaScriptSerializer ser = new JavaScriptSerializer();
                // The settings response is parsed with the default serializer limit; a parse
                // failure returns null and sets mLastError.
                lRetVal = ser.Deserialize<project_user_notification_get_settings_response_v1>(mHttpResponseBody);
                mAPISuccess = true;
            }
            catch (Exception ex)
            {
                mAPISuccess = false;
                mLastError = Resources.ERROR_PARSE + ex.Message;
            }

            return lRetVal;
        }

        /// <summary>
        /// Gets project notification list.
        /// </summary>
        /// <param name="project_id">Project ID.</param>
        /// <param name="page">Page number.</param>
        /// <param name="page_size">Page size shows how many records does response have.</param>
        /// <param name="proxy_user_id">Project users admin can issue these calls for other users.</param>
        /// <param name="proxy_login_name">Project users admin can issue these calls for other users.</param>
        /// <returns></returns>
        public project_user_notification_list_response_v1 project_user_notification_list(string project_id,
                                                                           int page = 1,
                                                                           int page_size = 20,
                                                                           string proxy_user_id = "", 
                                                                           string proxy_login_name = "",
                                                                           string model_id = "")
        {
            string lArguments = "";
            project_user_notification_list_response_v1 lRetVal = null;

            if (!ValidRESTConfig())
            {
                return lRetVal;
            }

            // Validate required parameters
            if (string.IsNullOrEmpty(project_id))
            {
                // Only project_id is required. Paging and proxy values have defaults and are not
                // range-checked.
                mLastError = Resources.ERROR_INVALID_CALL_PARAMETERS;
                return lRetVal;
            }

            string lTimestamp = GetUNIXEpochTimestamp().ToString();

            // Add all the get parameters
            lArguments += "api_key=" + HttpUtility.UrlEncode(mAPIKey);
            lArguments += "&timestamp=" + HttpUtility.UrlEncode(lTimestamp);
            lArguments += "&sig=" + HttpUtility.UrlEncode(GenerateAPISignature(lTimestamp));
            lArguments += "&pretty=" + Convert.ToInt32(mPrettyResponse).ToString();
            lArguments += "&company_id=" + HttpUtility.UrlEncode(mCompanyID).ToString();
            lArguments += "&project_id=" + HttpUtility.UrlEncode(project_id);
            lArguments += "&proxy_user_id=" + HttpUtility.UrlEncode(proxy_user_id);
            lArguments += "&proxy_login_name=" + HttpUtility.UrlEncode(proxy_login_name);
            // Unlike project_list, paging values are always sent, so the defaults give
            // "&page_size=20&page=1", and 0 or a negative value is passed through as written.
            lArguments += "&page_size=" + HttpUtility.UrlEncode(page_size.ToString());
            lArguments += "&page=" + HttpUtility.UrlEncode(page.ToString());

            // model_id is the only optional parameter here that is omitted when null or empty
            // rather than sent blank.
            if (!string.IsNullOrEmpty(model_id))
            {
                lArguments += "&model_id=" + HttpUtility.UrlEncode(model_id);
            }

            MakeAPICall("project/v1/user/notification/list",
                        lArguments,
                        GlueHTTPConstants.HTTP_GET,
                        GlueHTTPConstants.JSON);

            // A non-200 status returns null with mAPISuccess false, and no error text is written
            // here.
            if (mHttpStatusCode != HttpStatusCode.OK)
            {
                mAPISuccess = false;
                return lRetVal;
            }

            if (string.IsNullOrEmpty(mHttpResponseBody))
            {
                mLastError = Resources.ERROR_EMPTY_RESPONSE;
                return lRetVal;
            }

            try
            {
                JavaScriptSerializer ser = new JavaScriptSerializer();
                // The notification list is parsed with the default serializer limit, so a very
                // long page ends in the catch as a parse error.
                lRetVal = ser.Deserialize<project_user_notification_list_response_v1>(mHttpResponseBody);
                mAPISuccess = true;
            }
            catch (Exception ex)
            {
                mAPISuccess = false;
                mLastError = Resources.ERROR_PARSE + ex.Message;
            }

            return lRetVal;
        }

        /// <summary>
        /// Push user notification settings to server. 
        /// </summary>
        /// <param name="project_id">Project id.</param>
        /// <param name="proxy_user_id">Proxy user ID is for admins only.</param>
        /// <param name="proxy_login_name">Proxy user login name is for admins only.</param>
        /// <param name="nsettings">1.) ui_type - none/settings/change message, 2.) notification_type - none/all/history/own, 3.) autoclose - true/false</param>
        /// <returns></returns>
        public project_user_notification_get_settings_response_v1 project_user_notification_set_settings(string project_id,
                                                                                                          string nsettings = "",
                                                                                                          string proxy_user_id = "",
                                                                                                          string proxy_login_name = "")
        {
            string lArguments = "";
            // The result is declared with the same type project_user_notification_get_settings
            // returns, so both calls deserialize into
            // project_user_notification_get_settings_response_v1.
            project_user_notification_get_settings_response_v1 lRetVal = null;

            if (!ValidRESTConfig())
            {
                return lRetVal;
            }

            // Validate required parameters
            if (string.IsNullOrEmpty(project_id))
            {
                // Only project_id is checked; an empty nsettings is still posted as "&nsettings=".
                mLastError = Resources.ERROR_INVALID_CALL_PARAMETERS;
                return lRetVal;
            }

            string lTimestamp = GetUNIXEpochTimestamp().ToString();

            // Add all the get parameters
            lArguments += "api_key=" + HttpUtility.UrlEncode(mAPIKey);
            lArguments += "&timestamp=" + HttpUtility.UrlEncode(lTimestamp);
            lArguments += "&sig=" + HttpUtility.UrlEncode(GenerateAPISignature(lTimestamp));
            lArguments += "&pretty=" + Convert.ToInt32(mPrettyResponse).ToString();
            // auth_token is sent here but not in the matching get_settings GET above.
            lArguments += "&auth_token=" + HttpUtility.UrlEncode(mAuthToken).ToString();
            lArguments += "&company_id=" + HttpUtility.UrlEncode(mCompanyID).ToString();
            lArguments += "&project_id=" + HttpUtility.UrlEncode(project_id);
            lArguments += "&proxy_user_id=" + HttpUtility.UrlEncode(proxy_user_id);
            lArguments += "&proxy_login_name=" + HttpUtility.UrlEncode(proxy_login_name);
            // nsettings is URL-encoded as one string. The method neither builds nor checks its
            // parts, so the caller supplies it already formatted.
            lArguments += "&nsettings=" + HttpUtility.UrlEncode(nsettings);

            //We need to post lig keys because mAuthToken isn't empty.
            MakeAPICall("project/v1/user/notification/set_settings",
                        lArguments,
                        GlueHTTPConstants.HTTP_POST,
                        GlueHTTPConstants.JSON);

            if (mHttpStatusCode != HttpStatusCode.OK)
            {
                mAPISuccess = false;
                return lRetVal;
            }

            if (string.IsNullOrEmpty(mHttpResponseBody))
            {
                mLastError = Resources.ERROR_EMPTY_RESPONSE;
                return lRetVal;
            }

            try
            {
                JavaScriptSerializer ser = new JavaScriptSerializer();
                // A successful parse sets mAPISuccess true and returns the settings object.
                lRetVal = ser.Deserialize<project_user_notification_get_settings_response_v1>(mHttpResponseBody);
                mAPISuccess = true;
            }
            catch (Exception ex)
            {
                mAPISuccess = false;
                mLastError = Resources.ERROR_PARSE + ex.Message;
            }

            return lRetVal;
        }

        /// <summary>
        /// Activate user with invitation id from email.
        /// </summary>
        /// <param name="access_key">Access key.</param>
        /// <param name="access_secret">Access secret.</param>
        /// <param name="invitation_id">Invitation ID from email sent from Glue.</param>
        /// <returns></returns>
        public security_activate_response_v1 security_activate(string access_key,
                                                               string access_secret,
                                                               string invitation_id)
        {
            string lArguments = "";
            security_activate_response_v1 lRetVal = null;

            // ValidRESTConfig is called with false here; every other method in this file calls it
            // with no argument.
            if (!ValidRESTConfig(false))
            {
                return lRetVal;
            }

            // Validate required parameters
            if (string.IsNullOrEmpty(access_key)
                || string.IsNullOrEmpty(access_secret)
                || string.IsNullOrEmpty(invitation_id))
            {
                // All three credentials are required, and any null or empty one stops the call
                // before a request is sent.
                mLastError = Resources.ERROR_INVALID_CALL_PARAMETERS;
                return lRetVal;
            }

            string lTimestamp = GetUNIXEpochTimestamp().ToString();

            // Add all the get parameters
            lArguments += "api_key=" + HttpUtility.UrlEncode(mAPIKey);
            lArguments += "&timestamp=" + HttpUtility.UrlEncode(lTimestamp);
            lArguments += "&sig=" + HttpUtility.UrlEncode(GenerateAPISignature(lTimestamp));
            lArguments += "&pretty=" + Convert.ToInt32(mPrettyResponse).ToString();
            // company_id still comes from mCompanyID, while access_key, access_secret and
            // invitation_id come from the arguments and are each URL-encoded as query parameters
            // of the POST.
            lArguments += "&company_id=" + HttpUtility.UrlEncode(mCompanyID);
            lArguments += "&access_key=" + HttpUtility.UrlEncode(access_key);
            lArguments += "&access_secret=" + HttpUtility.UrlEncode(access_secret);
            lArguments += "&invitation_id=" + HttpUtility.UrlEncode(invitation_id);

            //Activate is authorized with api key only. If sig and api_key match nothing else will be send.
            MakeAPICall("security/v1/activate",
                        lArguments,
                        GlueHTTPConstants.HTTP_POST,
                        GlueHTTPConstants.JSON,
                        false); //this is because auth token shouldn't be send at all.

            // A non-200 reply returns null with mAPISuccess false, and no error text is written in
            // this branch.
            if (mHttpStatusCode != HttpStatusCode.OK)
            {
                mAPISuccess = false;
                return lRetVal;
            }

            if (string.IsNullOrEmpty(mHttpResponseBody))
            {
                mLastError = Resources.ERROR_EMPTY_RESPONSE;
                return lRetVal;
            }

            try
            {
                JavaScriptSerializer ser = new JavaScriptSerializer();

                // The activation response is parsed with the default serializer limit. On success
                // mAPISuccess becomes true; any exception is reported through mLastError with the
                // parse-error prefix.
                lRetVal = ser.Deserialize<security_activate_response_v1>(mHttpResponseBody);
                mAPISuccess = true;
            }
            catch (Exception ex)
            {
                mAPISuccess = false;
                mLastError = Resources.ERROR_PARSE + ex.Message;
            }

            return lRetVal;
        }
    }
}
