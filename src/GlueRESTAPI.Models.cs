/*
 * Wraps the model endpoints of the Glue REST service as methods of the shared client class: info,
 * list, markups, move, parse, sets, set objects, a thumbnail URL builder and a chunked upload.
 * Each request method first checks the client configuration and its own required arguments, then
 * builds a form-encoded string that opens with api_key, a timestamp and a signature derived from
 * that same timestamp, and hands it to MakeAPICall with a path, verb and format. Results travel
 * through shared instance fields: the status code and body left by the call, then mAPISuccess and
 * mLastError set here, so a caller reads those fields after a null return. Most methods
 * deserialize the body with JavaScriptSerializer into a response entity, while model_set_objects
 * returns the raw body and model_thumbnail_url sends nothing. model_upload reads the file in
 * chunks, posts each as multipart data with retries, reports progress through a stored callback
 * and compares the server's MD5 with a local hash.
 */
using System;
using System.Web;
using System.Net;
using System.Web.Script.Serialization;
using System.Web.UI;
using System.Net.NetworkInformation;
using System.IO;
using System.Threading.Tasks;

#region Glue Response JSON Entities
using Autodesk.Bim360.Glue.Entities;
#endregion


namespace Autodesk.Glue
{
    public partial class GlueRESTAPI
    {
        //Model Operations (v2)

        /// <summary>
        /// Retrieve model info JSON structure for a specified model.
        /// </summary>
        /// <param name="model_id">The unique id of a single model.</param>
        /// <param name="version_id">[optional] The unique id of a model version.</param>
        /// <param name="lightweight">[optional] Request a lightweight result.</param>
        /// <returns>model_info_response_v2 JSON entity</returns>
        public model_info_response_v2 model_info(String model_id,
                                                                    String version_id = "",
                                                                    Boolean lightweight = false)
        {
            // postData collects name=value pairs joined by "&"; each id, key or text value goes
            // through HttpUtility.UrlEncode so reserved characters inside a value cannot split it
            // or add parameters.
            String postData = "";
            model_info_response_v2 retVal = null;


            // When ValidRESTConfig reports an unusable setup the method returns null before
            // building any request.
            if (!ValidRESTConfig())
            {
                return retVal;
            }

            // The call is rejected only when both model_id and version_id are empty, so a version
            // id alone passes this check; an empty id is still sent as an empty parameter.
            if (String.IsNullOrEmpty(model_id) && String.IsNullOrEmpty(version_id))
            {
                mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_INVALID_CALL_PARAMETERS;
                return retVal;
            }

            // The timestamp is made once and used both as the timestamp parameter and as the input
            // to GenerateAPISignature, so the two values sent belong together; calling
            // GetUNIXEpochTimestamp a second time could give a different value.
            String generatedTimestamp = GetUNIXEpochTimestamp().ToString();

            postData += ("api_key=" + HttpUtility.UrlEncode(mAPIKey));
            postData += ("&timestamp=" + HttpUtility.UrlEncode(generatedTimestamp));
            postData += ("&sig=" + HttpUtility.UrlEncode(GenerateAPISignature(generatedTimestamp)));
            // Convert.ToInt32 turns the mPrettyResponse flag into 1 or 0, so true sends pretty=1.
            postData += ("&pretty=" + Convert.ToInt32(mPrettyResponse).ToString());
            postData += ("&company_id=" + HttpUtility.UrlEncode(mCompanyID).ToString());
            postData += ("&model_id=" + HttpUtility.UrlEncode(model_id));
            postData += ("&version_id=" + HttpUtility.UrlEncode(version_id));

            // lightweight is only sent when true; when false the parameter is left out rather than
            // sent as 0.
            if (lightweight)
            {
                postData += ("&lightweight=1");
            }

            // MakeAPICall's outcome is read back from mHttpStatusCode and mHttpResponseBody by the
            // checks below.
            MakeAPICall("model/v2/info", postData, GlueHTTPConstants.HTTP_GET, GlueHTTPConstants.JSON, false);

            // Any status other than 200 OK ends the call with null and mAPISuccess false, and no
            // parse is attempted.
            if (this.mHttpStatusCode != System.Net.HttpStatusCode.OK)
            {
                this.mAPISuccess = false;
                return retVal;
            }
            else if (String.IsNullOrEmpty(mHttpResponseBody))
            {
                // A 200 response with an empty body sets the empty-response message and returns
                // null.
                mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_EMPTY_RESPONSE;
                return retVal;
            }
            else
            {
                try
                {
                    JavaScriptSerializer serializer = new JavaScriptSerializer();
                    // JavaScriptSerializer limits input length by default; raising the limit to
                    // Int32.MaxValue lets large model records deserialize instead of throwing.
                    serializer.MaxJsonLength = Int32.MaxValue;
                    retVal = serializer.Deserialize<model_info_response_v2>(this.mHttpResponseBody);
                    this.mAPISuccess = true;
                }
                catch (Exception ex)
                {
                    // A body that does not fit the entity lands here; the parser message is
                    // appended to the stock parse error and null is returned.
                    this.mAPISuccess = false;
                    this.mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_PARSE + ex.Message;
                }
            }


            return retVal;
        }

        /// <summary>
        /// Get a JSON list of all the models for a specific user in a BIM 360 Glue project
        /// </summary>
        /// <param name="project_id">BIM 360 Glue project id.</param>
        /// <param name="user_id">BIM 360 Glue user_id. Required if login_name parameter is not present.</param>
        /// <param name="login_name">BIM 360 Glue login name. Required if user_id parameter id not present.</param>
        /// <param name="sort">[optional] Sorts the output by file name, ascending(file_name) or descending(-file_name). Defaults to no sorting if not present.</param>
        /// <param name="page">[optional] page number to retrieve or 0 if entire result set is requested.</param>
        /// <param name="page_size">[optional] page size for result set.</param>
        /// <param name="exclude_folder">[optional] whether or not to exclude folders from the result set</param>
        /// <param name="exclude_deleted">[optional] whether or not to exclude deleted models from the result set</param>
        /// <param name="is_latest">[optional] whether or not to hide old model versions</param>
        /// <returns>model_list_response_v1 JSON entity</returns>
        public model_list_response_v1 model_list(
                                                    String project_id,
                                                    String user_id = "",
                                                    String login_name = "",
                                                    String sort = "",
                                                    Int32 page = -1,
                                                    Int32 page_size = -1,
                                                    Boolean exclude_folder = false,
                                                    Boolean exclude_deleted = true,
                                                    Boolean is_latest = true,
                                                    Boolean recent4 = false,
                                                    String model_type = "",
                                                    String model_name = "",
                                                    Boolean lightweight = false)
        {
            // Follows the same request pattern as model_info; project_id is the only argument
            // checked, while user_id and login_name are both always sent, even when empty.
            String postData = "";
            model_list_response_v1 retVal = null;


            if (!ValidRESTConfig())
            {
                return retVal;
            }

            if (String.IsNullOrEmpty(project_id))
            {
                mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_INVALID_CALL_PARAMETERS;
                return retVal;
            }

            String generatedTimestamp = GetUNIXEpochTimestamp().ToString();

            postData += ("api_key=" + HttpUtility.UrlEncode(mAPIKey));
            postData += ("&timestamp=" + HttpUtility.UrlEncode(generatedTimestamp));
            postData += ("&sig=" + HttpUtility.UrlEncode(GenerateAPISignature(generatedTimestamp)));
            postData += ("&pretty=" + Convert.ToInt32(mPrettyResponse).ToString());
            postData += ("&company_id=" + HttpUtility.UrlEncode(mCompanyID).ToString());
            postData += ("&user_id=" + HttpUtility.UrlEncode(user_id));
            postData += ("&login_name=" + HttpUtility.UrlEncode(login_name));
            postData += ("&project_id=" + HttpUtility.UrlEncode(project_id));
            // Booleans go out as 1 or 0 through Convert.ToInt16, so the default
            // exclude_deleted=true sends exclude_deleted=1 and exclude_folder=false sends 0.
            postData += ("&exclude_folder=" + HttpUtility.UrlEncode(Convert.ToInt16(exclude_folder).ToString()));
            postData += ("&exclude_deleted=" + HttpUtility.UrlEncode(Convert.ToInt16(exclude_deleted).ToString()));
            postData += ("&sort=" + HttpUtility.UrlEncode(sort));

            // page and page_size are added only for a page above 0; the default -1 and a page of 0
            // leave both out, so no particular page is asked for. page=2 with page_size=50 adds
            // "&page=2&page_size=50", and page=2 with the default page_size sends page_size=-1.
            if (page > 0)
            {
                postData += ("&page=" + HttpUtility.UrlEncode(page.ToString()));
                postData += ("&page_size=" + HttpUtility.UrlEncode(page_size.ToString()));
            }

            // is_latest defaults to true, so old versions are hidden unless the caller passes
            // false; recent4, model_type and model_name are always sent, empty strings included.
            postData += ("&is_latest=" + HttpUtility.UrlEncode(Convert.ToInt16(is_latest).ToString()));
            postData += ("&recent4=" + HttpUtility.UrlEncode(Convert.ToInt16(recent4).ToString()));
            postData += ("&model_type=" + HttpUtility.UrlEncode(model_type));
            postData += ("&model_name=" + HttpUtility.UrlEncode(model_name));

            if (lightweight)
            {
                postData += ("&lightweight=1");
            }

            MakeAPICall("model/v1/list", postData, GlueHTTPConstants.HTTP_GET, GlueHTTPConstants.JSON, false);

            if (this.mHttpStatusCode != System.Net.HttpStatusCode.OK)
            {
                this.mAPISuccess = false;
                return retVal;
            }
            else if (String.IsNullOrEmpty(mHttpResponseBody))
            {
                mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_EMPTY_RESPONSE;
                return retVal;
            }
            else
            {
                try
                {
                    JavaScriptSerializer serializer = new JavaScriptSerializer();
                    // The same raised length limit as model_info applies, since a project listing
                    // can be long.
                    serializer.MaxJsonLength = Int32.MaxValue;
                    retVal = serializer.Deserialize<model_list_response_v1>(this.mHttpResponseBody);
                    this.mAPISuccess = true;
                }
                catch (Exception ex)
                {
                    this.mAPISuccess = false;
                    this.mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_PARSE + ex.Message;
                }
            }


            return retVal;
        }

        /// <summary>
        /// Get a JSON list of all viewable markup objects
        /// </summary>
        /// <param name="model_id">The unique id of a single model.</param>
        /// <returns>model_markups_response_v2 JSON entity</returns>
        public model_markups_response_v2 model_markups(String model_id)
        {
            // Takes only model_id; no version_id or auth_token is sent, so markups are requested
            // by model alone.
            String postData = "";
            model_markups_response_v2 retVal = null;

            if (!ValidRESTConfig())
            {
                return retVal;
            }

            if (String.IsNullOrEmpty(model_id))
            {
                mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_INVALID_CALL_PARAMETERS;
                return retVal;
            }

            String generatedTimestamp = GetUNIXEpochTimestamp().ToString();

            postData += ("api_key=" + HttpUtility.UrlEncode(mAPIKey));
            postData += ("&timestamp=" + HttpUtility.UrlEncode(generatedTimestamp));
            postData += ("&sig=" + HttpUtility.UrlEncode(GenerateAPISignature(generatedTimestamp)));
            postData += ("&pretty=" + Convert.ToInt32(mPrettyResponse).ToString());
            postData += ("&company_id=" + HttpUtility.UrlEncode(mCompanyID).ToString());
            postData += ("&model_id=" + HttpUtility.UrlEncode(model_id));

            MakeAPICall("model/v2/markups", postData, GlueHTTPConstants.HTTP_GET, GlueHTTPConstants.JSON, false);

            if (this.mHttpStatusCode != System.Net.HttpStatusCode.OK)
            {
                this.mAPISuccess = false;
                return retVal;
            }
            else if (String.IsNullOrEmpty(mHttpResponseBody))
            {
                mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_EMPTY_RESPONSE;
                return retVal;
            }
            else
            {
                try
                {
                    JavaScriptSerializer serializer = new JavaScriptSerializer();
                    serializer.MaxJsonLength = Int32.MaxValue;
                    retVal = serializer.Deserialize<model_markups_response_v2>(this.mHttpResponseBody);
                    this.mAPISuccess = true;
                }
                catch (Exception ex)
                {
                    this.mAPISuccess = false;
                    this.mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_PARSE + ex.Message;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Move a model from one BIM 360 Glue folder to another.
        /// </summary>
        /// <param name="model_id">The GUID of a BIM 360 Glue model to move from one folder to another.</param>
        /// <param name="dest_folder_id">The GUID of a BIM 360 Glue folder the model should be moved into.</param>
        /// <returns>model_move_response_v1 JSON entity</returns>
        public model_move_response_v1 model_move(String model_id,
                                                                    String dest_folder_id)
        {
            // This call changes server state: it is sent as POST and, unlike the read calls above,
            // also carries mAuthToken.
            String postData = "";
            model_move_response_v1 retVal = null;

            if (!ValidRESTConfig())
            {
                return retVal;
            }

            // Both the model and the destination folder are required; either one empty rejects the
            // call before any request is made.
            if (String.IsNullOrEmpty(model_id) || String.IsNullOrEmpty(dest_folder_id))
            {
                mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_INVALID_CALL_PARAMETERS;
                return retVal;
            }

            String generatedTimestamp = GetUNIXEpochTimestamp().ToString();

            postData += ("api_key=" + HttpUtility.UrlEncode(mAPIKey));
            postData += ("&timestamp=" + HttpUtility.UrlEncode(generatedTimestamp));
            postData += ("&sig=" + HttpUtility.UrlEncode(GenerateAPISignature(generatedTimestamp)));
            postData += ("&pretty=" + Convert.ToInt32(mPrettyResponse).ToString());
            postData += ("&auth_token=" + HttpUtility.UrlEncode(mAuthToken).ToString());
            postData += ("&company_id=" + HttpUtility.UrlEncode(mCompanyID).ToString());
            postData += ("&model_id=" + HttpUtility.UrlEncode(model_id));
            postData += ("&dest_folder_id=" + HttpUtility.UrlEncode(dest_folder_id));

            MakeAPICall("model/v1/move", postData, GlueHTTPConstants.HTTP_POST, GlueHTTPConstants.JSON, false);

            if (this.mHttpStatusCode != System.Net.HttpStatusCode.OK)
            {
                this.mAPISuccess = false;
                return retVal;
            }
            else if (String.IsNullOrEmpty(mHttpResponseBody))
            {
                mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_EMPTY_RESPONSE;
                return retVal;
            }
            else
            {
                try
                {
                    // MaxJsonLength is not raised here, so the serializer's default length limit
                    // applies to the move response.
                    JavaScriptSerializer serializer = new JavaScriptSerializer();
                    retVal = serializer.Deserialize<model_move_response_v1>(this.mHttpResponseBody);
                    this.mAPISuccess = true;
                }
                catch (Exception ex)
                {
                    this.mAPISuccess = false;
                    this.mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_PARSE + ex.Message;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Request parsing of a model.
        /// </summary>
        /// <param name="model_id">The unique id of a single model.</param>
        /// <returns>model_parse_response_v1 JSON entity</returns>
        public model_parse_response_v1 model_parse(String model_id,
                                                                    String version_id = "",
                                                                    Boolean force = false,
                                                                    Boolean diags = false,
                                                                    Boolean dod_only = false)
        {
            // Also a POST carrying auth_token; model_id is required, while version_id may be empty
            // and is then sent empty.
            String postData = "";
            model_parse_response_v1 retVal = null;


            if (!this.ValidRESTConfig())
            {
                return retVal;
            }

            if (String.IsNullOrEmpty(model_id))
            {
                mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_INVALID_CALL_PARAMETERS;
                return retVal;
            }

            String generatedTimestamp = GetUNIXEpochTimestamp().ToString();

            postData += ("api_key=" + HttpUtility.UrlEncode(mAPIKey));
            postData += ("&timestamp=" + HttpUtility.UrlEncode(generatedTimestamp));
            postData += ("&sig=" + HttpUtility.UrlEncode(GenerateAPISignature(generatedTimestamp)));
            postData += ("&pretty=" + Convert.ToInt32(mPrettyResponse).ToString());
            postData += ("&auth_token=" + HttpUtility.UrlEncode(mAuthToken).ToString());
            postData += ("&company_id=" + HttpUtility.UrlEncode(mCompanyID).ToString());
            postData += ("&model_id=" + HttpUtility.UrlEncode(model_id));
            postData += ("&version_id=" + HttpUtility.UrlEncode(version_id));

            // force, diags and dod_only are each sent as =1 only when set and otherwise omitted,
            // so force=true with diags=false adds just "&force=1".
            if (force)
            {
                postData += ("&force=1");
            }

            if (diags)
            {
                postData += ("&diags=1");
            }

            if (dod_only)
            {
                postData += ("&dod_only=1");
            }

            MakeAPICall("model/v1/parse", postData, GlueHTTPConstants.HTTP_POST, GlueHTTPConstants.JSON, false);

            if (this.mHttpStatusCode != System.Net.HttpStatusCode.OK)
            {
                this.mAPISuccess = false;
                return retVal;
            }
            else if (String.IsNullOrEmpty(mHttpResponseBody))
            {
                mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_EMPTY_RESPONSE;
                return retVal;
            }
            else
            {
                try
                {
                    // The default length limit applies to the parse response as well.
                    JavaScriptSerializer serializer = new JavaScriptSerializer();
                    retVal = serializer.Deserialize<model_parse_response_v1>(this.mHttpResponseBody);
                    this.mAPISuccess = true;
                }
                catch (Exception ex)
                {
                    this.mAPISuccess = false;
                    this.mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_PARSE + ex.Message;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Get a list of all sets in a model
        /// </summary>
        /// <param name="model_id">The unique id of a single model.</param>
        /// <returns>equipment_set_response JSON entity</returns>
        public model_equipment_set_response model_sets(String model_id, String version_id = "")
        {
            // A GET keyed on model_id with an optional version_id, without auth_token, read back
            // into the set response entity.
            String postData = "";
            model_equipment_set_response retVal = null;


            if (!ValidRESTConfig())
            {
                return retVal;
            }

            if (String.IsNullOrEmpty(model_id))
            {
                mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_INVALID_CALL_PARAMETERS;
                return retVal;
            }

            String generatedTimestamp = GetUNIXEpochTimestamp().ToString();

            postData += ("api_key=" + HttpUtility.UrlEncode(mAPIKey));
            postData += ("&timestamp=" + HttpUtility.UrlEncode(generatedTimestamp));
            postData += ("&sig=" + HttpUtility.UrlEncode(GenerateAPISignature(generatedTimestamp)));
            postData += ("&pretty=" + Convert.ToInt32(mPrettyResponse).ToString());
            postData += ("&company_id=" + HttpUtility.UrlEncode(mCompanyID).ToString());
            postData += ("&model_id=" + HttpUtility.UrlEncode(model_id));
            postData += ("&version_id=" + HttpUtility.UrlEncode(version_id));

            MakeAPICall("model/v1/sets", postData, GlueHTTPConstants.HTTP_GET, GlueHTTPConstants.JSON, false);

            if (this.mHttpStatusCode != System.Net.HttpStatusCode.OK)
            {
                this.mAPISuccess = false;
                return retVal;
            }
            else if (String.IsNullOrEmpty(mHttpResponseBody))
            {
                mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_EMPTY_RESPONSE;
                return retVal;
            }
            else
            {
                try
                {
                    JavaScriptSerializer serializer = new JavaScriptSerializer();
                    retVal = serializer.Deserialize<model_equipment_set_response>(this.mHttpResponseBody);
                    this.mAPISuccess = true;
                }
                catch (Exception ex)
                {
                    this.mAPISuccess = false;
                    this.mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_PARSE + ex.Message;
                }
            }


            return retVal;
        }

        /// <summary>
        /// Get a JSON list of all objects in a model set.
        /// </summary>
        /// <param name="set_id">Set (AKA Layer) GUID</param>
        /// <param name="model_id">Model GUID of parent model containing the object</param>
        /// <param name="version_id">Model version GUID if an earlier version of a model is in use, otherwise empty</param>
        /// <param name="stream_compression">Set to True if the result is expected to be gzip compressed; by default the content is streamed uncompressed.</param>
        /// <returns>Raw JSON response string</returns>
        public String model_set_objects(String set_id, 
                                                    String model_id, 
                                                    String version_id = "",
                                                    Boolean stream_compression = false)
        {
            // The response body is returned as a string rather than an entity, so parsing is left
            // to the caller.
            String postData = "";
            String retVal = null;

            if (!ValidRESTConfig())
            {
                return retVal;
            }

            // Both set_id and model_id are required.
            if (String.IsNullOrEmpty(set_id) || String.IsNullOrEmpty(model_id))
            {
                mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_INVALID_CALL_PARAMETERS;
                return retVal;
            }

            // Pretty output is switched off on the shared client before the query is built, so
            // pretty=0 is sent here and the flag stays false for every later call on this
            // instance.
            this.mPrettyResponse = false;

            String generatedTimestamp = GetUNIXEpochTimestamp().ToString();

            postData += ("api_key=" + HttpUtility.UrlEncode(mAPIKey));
            postData += ("&timestamp=" + HttpUtility.UrlEncode(generatedTimestamp));
            postData += ("&sig=" + HttpUtility.UrlEncode(GenerateAPISignature(generatedTimestamp)));
            postData += ("&pretty=" + Convert.ToInt32(mPrettyResponse).ToString());
            postData += ("&company_id=" + HttpUtility.UrlEncode(mCompanyID).ToString());
            postData += ("&set_id=" + HttpUtility.UrlEncode(set_id));
            postData += ("&model_id=" + HttpUtility.UrlEncode(model_id));
            postData += ("&version_id=" + HttpUtility.UrlEncode(version_id));
            // stream_mode=1 is always sent for this endpoint.
            postData += ("&stream_mode=1");

            if (stream_compression)
            {
                postData += ("&stream_compression=1");
            }

            
            // The timeout is given in seconds and multiplied by 1000, giving 300000; it is written
            // to the shared mRequestTimeout, so it also stays in effect for later calls that do
            // not set their own.
            Int32 MODEL_SET_OBJECT_JSON_TIMEOUT_IN_SEC = 300;
            this.mRequestTimeout = 1000 * MODEL_SET_OBJECT_JSON_TIMEOUT_IN_SEC;

            // With compression, the ".json" path is called in binary format and DecompressResponse
            // runs before the status check below; without compression, the plain path is called in
            // JSON format.
            if (stream_compression) 
            {
                MakeAPICall("model/v1/set_objects.json", postData, GlueHTTPConstants.HTTP_GET, GlueHTTPConstants.HTTP_BINARY);
                DecompressResponse();
            }
            else
            {
                MakeAPICall("model/v1/set_objects", postData, GlueHTTPConstants.HTTP_GET, GlueHTTPConstants.JSON);
            }

            // The same status and empty-body checks as the other methods decide whether the body
            // is returned.
            if (this.mHttpStatusCode != System.Net.HttpStatusCode.OK)
            {
                this.mAPISuccess = false;
                return retVal;
            }
            else if (String.IsNullOrEmpty(mHttpResponseBody))
            {
                mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_EMPTY_RESPONSE;
                return retVal;
            }
            else
            {
                try
                {
                    retVal = this.mHttpResponseBody;
                    this.mAPISuccess = true;
                }
                catch (Exception ex)
                {
                    this.mAPISuccess = false;
                    this.mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_PARSE + ex.Message;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Builds a signed GET URL for a model thumbnail without sending any request. model_id is
        /// not checked, and an unusable configuration yields an empty string rather than null.
        /// </summary>
        public String model_thumbnail_url(String model_id, String version_id = "", String size ="")
        {
            String postData = "";

            if (!ValidRESTConfig())
            {
                return "";
            }

            // The signature is tied to the timestamp taken here, so the URL carries the signature
            // from the moment it was built.
            String generatedTimestamp = GetUNIXEpochTimestamp().ToString();

            postData += ("api_key=" + HttpUtility.UrlEncode(mAPIKey));
            postData += ("&timestamp=" + HttpUtility.UrlEncode(generatedTimestamp));
            postData += ("&sig=" + HttpUtility.UrlEncode(GenerateAPISignature(generatedTimestamp)));
            postData += ("&pretty=" + Convert.ToInt32(mPrettyResponse).ToString());
            postData += ("&auth_token=" + HttpUtility.UrlEncode(mAuthToken).ToString());
            postData += ("&company_id=" + HttpUtility.UrlEncode(mCompanyID).ToString());
            postData += ("&model_id=" + HttpUtility.UrlEncode(model_id));
            postData += ("&version_id=" + HttpUtility.UrlEncode(version_id));

            // size is optional and is left out when empty.
            if (!String.IsNullOrEmpty(size))
            {
                postData += ("&size=" + HttpUtility.UrlEncode(size.ToString()));
            }


            // The query string is appended after "model/v1/thumbnail?" to the base URL, and a "/"
            // is inserted only when the base does not already end with one, so a base ending in
            // "api" becomes "api/model/v1/thumbnail?...".
            String url = mURLBase;

            // append / if needed
            if (mURLBase.Substring(mURLBase.Length - 1) != "/")
            {
                url += "/";
            }

            url += "model/v1/thumbnail?" + postData;           

            return url;
        }

        /// <summary>
        /// Upload a model file in chunks into a BIM 360 Glue project.
        /// </summary>
        /// <param name="project_id">BIM 360 Glue project id to upload the model into.</param>
        /// <param name="dest_folder_id">BIM 360 Glue destination folder (Package) id to upload the model into.</param>
        /// <param name="model_file_on_disk">Path to the model on the local file system.</param>
        /// <param name="aCallback">A method call back used to inform client code about status.</param>
        /// <param name="alternate_file_name">A string value to use as the model name instead of the default model file name.</param>
        /// <returns>model_upload_response_v1 JSON entity</returns>
        public async Task<model_upload_response_v1> model_upload(String project_id, 
                                                                    String dest_folder_id,
                                                                    String model_file_on_disk,
                                                                    Action<String, Int32> aCallback = null,
                                                                    String alternate_file_name = "")
        {
            // A non-null mUploadRequest is treated as an upload in progress, so a second call
            // returns null with the upload-active error instead of running alongside it; the
            // failure exits in the chunk loop and the normal end set it back to null.
            if (this.mUploadRequest != null)
            {
                this.mAPISuccess = false;
                this.mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_UPLOAD_ACTIVE;
                return null;
            }

            // The callback is stored before validation so that HandleCallback reports through it
            // during this upload; passing null turns progress reports off.
            this.mUploadProgressCallback = aCallback;

            if (!ValidRESTConfig())
            {
                return null;
            }


            // dest_folder_id is not checked here and is sent even when empty.
            if (String.IsNullOrEmpty(project_id) || String.IsNullOrEmpty(model_file_on_disk))
            {
                this.mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_INVALID_CALL_PARAMETERS;
                return null;
            }

            // The cancel flag is cleared at the start so that a cancel from an earlier upload does
            // not stop this one; the retry loop and the failure check read it between chunk
            // attempts.
            mCancelUpload = false;

            

            // startTime feeds mExecutionTime, which is only set once the whole file has been sent.
            DateTime startTime = DateTime.Now;

            FileInfo mdlFileInfo = new FileInfo(model_file_on_disk);
            this.mUploadTotalSize = mdlFileInfo.Length;

            // An empty file is rejected as an invalid argument, so at least one chunk is sent
            // after this point.
            if (this.mUploadTotalSize == 0)
            {
                this.mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_INVALID_CALL_PARAMETERS;
                return null;
            }

            Int64 sentCounter = 0;
            this.mCurrentOffset = 0;

            Int32 chunk_number = 1;
            // chunk_total is the chunk count rounded up: with a 10-byte file and a chunk size of
            // 4, 10/4 gives 2 and the remainder of 2 adds one more, for 3 chunks of 4, 4 and 2
            // bytes.
            Int32 chunk_total = (Int32)(mUploadTotalSize / MODEL_UPLOAD_CHUNK_SIZE);

            if ((mUploadTotalSize % MODEL_UPLOAD_CHUNK_SIZE) > 0)
            {
                chunk_total += 1;
            }

            Int32 upload_progress = 0;
            // Progress 0 is reported before the first chunk is read.
            HandleCallback(GlueCallbackTypeConstants.PROGRESS, upload_progress);

            String fileNameOnly = "";

            // alternate_file_name, when given, replaces the file's own name as the name sent with
            // each chunk; otherwise Path.GetFileName strips the folder part of the path.
            if (!String.IsNullOrEmpty(alternate_file_name))
            {
                fileNameOnly = alternate_file_name;
            }
            else
            {
                fileNameOnly = System.IO.Path.GetFileName(model_file_on_disk);
            }

            // i steps by the chunk size only to bound the loop; the real position is held in
            // mCurrentOffset and sentCounter, which grow by bytesToSend after each successful
            // chunk and reach mUploadTotalSize on the last pass.
            for (Int64 i = 0; i < mUploadTotalSize; i += MODEL_UPLOAD_CHUNK_SIZE)
            {
                Int64 remainingToSend = mUploadTotalSize - sentCounter;
                Int64 bytesToSend;

                // Each chunk is the full chunk size except the last, which takes what remains, 2
                // bytes in the 10-byte example.
                if (remainingToSend > MODEL_UPLOAD_CHUNK_SIZE)
                {
                    bytesToSend = MODEL_UPLOAD_CHUNK_SIZE;
                }
                else
                {
                    bytesToSend = remainingToSend;
                }

                // Each chunk is read from disk at the current offset; a null result means the read
                // failed, and readFileChunkToBuffer has already stored the reason in mLastError.
                byte[] chunk = readFileChunkToBuffer(model_file_on_disk, this.mCurrentOffset, bytesToSend);

                if (chunk == null)
                {
                    mUploadRequest = null;
                    mAPISuccess = false;
                    return null;
                }

                // Each chunk is a separate multipart POST carrying the full set of fields, with a
                // fresh timestamp and signature so that every request is signed on its own.
                MultipartPostData uploadData = new MultipartPostData();
                uploadData.Params.Add(new PostDataParam("project_id", HttpUtility.UrlEncode(project_id), PostDataParamType.Field));
                uploadData.Params.Add(new PostDataParam("dest_folder_id", HttpUtility.UrlEncode(dest_folder_id), PostDataParamType.Field));

                String generatedTimestamp = GetUNIXEpochTimestamp().ToString();
            
                uploadData.Params.Add(new PostDataParam("api_key", HttpUtility.UrlEncode(mAPIKey), PostDataParamType.Field));
                uploadData.Params.Add(new PostDataParam("timestamp", HttpUtility.UrlEncode(generatedTimestamp), PostDataParamType.Field));
                uploadData.Params.Add(new PostDataParam("sig", HttpUtility.UrlEncode(GenerateAPISignature(generatedTimestamp)), PostDataParamType.Field));
                uploadData.Params.Add(new PostDataParam("auth_token", HttpUtility.UrlEncode(mAuthToken), PostDataParamType.Field));
                uploadData.Params.Add(new PostDataParam("format", GlueHTTPConstants.JSON, PostDataParamType.Field));
                uploadData.Params.Add(new PostDataParam("company_id", HttpUtility.UrlEncode(mCompanyID), PostDataParamType.Field));
                uploadData.Params.Add(new PostDataParam("pretty", Convert.ToInt32(mPrettyResponse).ToString(), PostDataParamType.Field));

                // chunk_number starts at 1 and chunk_total is at least 1 for a non-empty file, so
                // the chunk fields and the file part are added on every pass; chunk_number reaches
                // chunk_total on the last chunk.
                if (chunk_number >= 0 && chunk_total >= 0)
                {
                    uploadData.Params.Add(new PostDataParam("chunk_number", chunk_number.ToString(), PostDataParamType.Field));
                    uploadData.Params.Add(new PostDataParam("chunk_total", chunk_total.ToString(), PostDataParamType.Field));
                    uploadData.Params.Add(new PostDataParam("chunk", HttpUtility.UrlEncode(fileNameOnly), chunk, PostDataParamType.File));
                }

                // Each chunk gets up to MAX_CHUNK_UPLOAD_RETRY attempts; the loop stops on the
                // first success, on cancel, or when the attempts run out.
                Int32 chunkTryCount = 0;
                Boolean chunkUploadSuccess = false;

                while ((chunkUploadSuccess == false) && (chunkTryCount < MAX_CHUNK_UPLOAD_RETRY) && (this.mCancelUpload == false))
                {
                    // An exception from the call is not retried: it ends the whole upload at once
                    // with the internal-error message.
                    try
                    {
                        chunkUploadSuccess = await MakeFileMultipartPostAPICallAsync("model/v1/upload", uploadData, fileNameOnly, aCallback).ConfigureAwait(false);
                    }
                    catch (Exception)
                    {
                        mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_INTERNAL_ERROR;
                        this.mUploadRequest = null;
                        this.mAPISuccess = false;
                        return null;
                    }
                    
                    chunkTryCount++;
                }

                //CALL FAILED, retried MAX
                if (chunkUploadSuccess == false || this.mCancelUpload)
                {
                    this.mUploadRequest = null;
                    this.mAPISuccess = false;

                    if (this.mCancelUpload)
                    {
                        upload_progress = 0;
                        HandleCallback(GlueCallbackTypeConstants.PROGRESS, upload_progress);
                    }

                    return null;
                }
                else
                {
                    // On success the offset, counter and chunk number move forward, and progress
                    // is reported as a whole percentage of bytes sent, so 8 of 10 bytes gives
                    // (8/10)*100 = 80.
                    mCurrentOffset += bytesToSend;
                    sentCounter += bytesToSend;
                    chunk_number++;

                    upload_progress = (Int32)(((double)this.mCurrentOffset / (double)this.mUploadTotalSize) * 100);
                    HandleCallback(GlueCallbackTypeConstants.PROGRESS, upload_progress);
                }
            }

            // Only the response body of the last chunk is parsed, and its md5_checksum is compared
            // with the lowercase hex MD5 of the local file from GetMD5HashFromFile.
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            model_upload_response_v1 uploadResponse = serializer.Deserialize<model_upload_response_v1>(mHttpResponseBody);

            // A mismatch marks the call unsuccessful with the checksum error but still returns the
            // parsed response to the caller.
            if (uploadResponse.md5_checksum != GetMD5HashFromFile(model_file_on_disk))
            {
                this.mAPISuccess = false;
                this.mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_MD5_CHECKSUM;
            }
            else
            {
                this.mAPISuccess = true;
            }

            // Clearing mUploadRequest allows the next upload to start; mExecutionTime is the
            // wall-clock seconds elapsed since startTime.
            mUploadRequest = null;
            mExecutionTime = (float)((DateTime.Now - startTime).TotalSeconds);

            return uploadResponse;
        }

        /// <summary>
        /// Reads aSize bytes starting at aOffset from a newly opened stream, which is closed before
        /// returning. Any error is caught, its message stored in mLastError, and null returned,
        /// which model_upload treats as a failed upload.
        /// </summary>
        private byte[] readFileChunkToBuffer(String aFileName, Int64 aOffset, Int64 aSize)
        {
            byte[] buffer = null;

            try
            {
                using (FileStream fileStream = new FileStream(aFileName, FileMode.Open, FileAccess.Read))
                {
                    fileStream.Seek(aOffset, SeekOrigin.Begin);

                    BinaryReader binReader = new BinaryReader(fileStream);
                    // ReadBytes returns fewer bytes if the end of the file comes first, so the
                    // buffer can be shorter than aSize.
                    buffer = binReader.ReadBytes((Int32)aSize);
                }
            }
            catch (Exception ex)
            {
                this.mLastError = "Error Reading Model File: " + ex.Message;
                return null;
            }

            return buffer;
        }

        /// <summary>
        /// Hashes the whole file with MD5 and returns the digest as lowercase hex, two characters
        /// per byte ("x2" turns 10 into "0a"), giving 32 characters for the 16-byte digest; any
        /// error yields an empty string.
        /// </summary>
        public static String GetMD5HashFromFile(String fileName)
        {
            try
            {
                byte[] retVal;
                // FileShare.Read lets other readers keep the file open while it is being hashed.
                using (FileStream file = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    System.Security.Cryptography.MD5 md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
                    retVal = md5.ComputeHash(file);
                }

                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                for (int i = 0; i < retVal.Length; i++)
                {
                    sb.Append(retVal[i].ToString("x2"));
                }
                return sb.ToString();
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Forwards a message type and value to the callback stored by model_upload; with no
        /// callback stored it does nothing, so progress reporting is optional.
        /// </summary>
        private void HandleCallback(String aMessageType, Int32 aData)
        {
            if (mUploadProgressCallback != null)
            {
                mUploadProgressCallback(aMessageType, aData);
            }
        }
    }
}
