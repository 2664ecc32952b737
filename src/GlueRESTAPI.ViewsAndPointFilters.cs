/*
 * Wraps view and point-filter endpoints of a REST service as methods on a partial client class.
 * Each method checks configuration and required arguments, builds a URL-encoded query string,
 * sends it through MakeAPICall, and turns the JSON reply into a typed response object, or returns
 * null. Every query begins with api_key, a fresh timestamp, a signature computed from that same
 * timestamp, pretty and company_id. The POST methods add auth_token and the GET methods do not.
 * Outcomes come back through instance state: each method reads mHttpStatusCode and
 * mHttpResponseBody after MakeAPICall and records the result in mAPISuccess and mLastError, so
 * callers inspect those after a null return.
 */
using System;
using System.Text;
using System.Net;
using System.Security.Cryptography;
using System.Collections.Generic;
using Autodesk.Bim360.Glue.Entities;

namespace Autodesk.Glue
{
	public partial class GlueRESTAPI
	{
		#region MODEL_API

		/// <summary>
		/// POST model/v1/view_create
		/// Create a model view
		/// </summary>
		public model_view_create_response_v1 model_view_create(string model_id, bool is_global, bool is_folder, string version_id = "",
			model_view_info_navisworks view_object = null, string view_id = "", string view_name = "", string view_display_mode = "",
			string parent_id = "", model_hidden_set hidden_set = null, model_transparent_set transparent_set = null, model_color_object_set color_object_set = null,
			model_selection_set selection_set = null, model_clip_plane_set clip_plane_set = null)
		{
			// The query is accumulated in a StringBuilder here, while the other methods
			// concatenate strings. Both produce the same kind of text, passed as the second
			// argument to MakeAPICall.
			StringBuilder sb = new StringBuilder();
			// ret stays null on every early exit and in the parse-error path, so null is the
			// failure signal and the reason is left in mLastError or mAPISuccess.
			model_view_create_response_v1 ret = null;

			// Configuration is checked before any argument, so an unconfigured client returns null
			// without building or sending a request.
			if (!ValidRESTConfig())
				return (ret);

			// model_id is the only required argument. The other parameters default to empty
			// strings or null and are either sent as empty values or dropped, as described below.
			if (string.IsNullOrEmpty(model_id))
			{
				// Only mLastError is set on this path, and no request is made.
				mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_INVALID_CALL_PARAMETERS;
				return (ret);
			}

			// Create timestamp
			string strtimestamp = GetUNIXEpochTimestamp().ToString();

			// Build URL...Glue RESTAPIClient appends baseurl
			sb.Append("api_key=" + System.Web.HttpUtility.UrlEncode(mAPIKey));
			sb.Append("&timestamp=" + System.Web.HttpUtility.UrlEncode(strtimestamp));
			// GenerateAPISignature receives the same strtimestamp that was just appended as the
			// timestamp parameter, so the signature always matches the sent timestamp. Taking a
			// second timestamp here could send a pair that does not correspond.
			sb.Append("&sig=" + System.Web.HttpUtility.UrlEncode(GenerateAPISignature(strtimestamp)));
			// Convert.ToInt32 on the bool yields 1 or 0, so mPrettyResponse true sends pretty=1.
			sb.Append("&pretty=" + Convert.ToInt32(this.mPrettyResponse).ToString());
			// auth_token is sent by this method and by every other POST method in this file. The
			// GET methods omit it.
			sb.Append("&auth_token=" + System.Web.HttpUtility.UrlEncode(this.mAuthToken).ToString());
			sb.Append("&company_id=" + System.Web.HttpUtility.UrlEncode(this.mCompanyID).ToString());

			// Only model_id was checked for emptiness. The string parameters after it are appended
			// even when empty, producing entries such as version_id= with no value.
			sb.Append("&model_id=" + System.Web.HttpUtility.UrlEncode(model_id));
			// Booleans are encoded as 1 or 0. For example, is_global true and is_folder false
			// append is_global=1&is_folder=0. model_view_tree formats its flags differently.
			if (is_global)
				sb.Append("&is_global=1");
			else
				sb.Append("&is_global=0");
			if (is_folder)
				sb.Append("&is_folder=1");
			else
				sb.Append("&is_folder=0");

			// version_id, view_id, view_name, view_display_mode and parent_id are always present
			// in the query, whether or not the caller passed them.
			sb.Append("&version_id=" + System.Web.HttpUtility.UrlEncode(version_id));

			sb.Append("&view_id=" + System.Web.HttpUtility.UrlEncode(view_id));
			sb.Append("&view_name=" + System.Web.HttpUtility.UrlEncode(view_name));
			sb.Append("&view_display_mode=" + System.Web.HttpUtility.UrlEncode(view_display_mode));
			sb.Append("&parent_id=" + System.Web.HttpUtility.UrlEncode(parent_id));

			// Each optional object is serialized by Json.NET with Formatting.None into single-line
			// JSON, then URL-encoded so braces, quotes and commas stay inside one query value. A
			// null object drops the parameter entirely instead of sending an empty one.
			if (view_object != null)
				sb.Append("&view_object=" + System.Web.HttpUtility.UrlEncode(Newtonsoft.Json.JsonConvert.SerializeObject(view_object,
					new Newtonsoft.Json.JsonSerializerSettings { Formatting = Newtonsoft.Json.Formatting.None })));

			// The five display sets follow the same rule: each is present only when non-null, as
			// compact JSON under its own parameter name, so any combination can be sent
			// independently.
			if (hidden_set != null)
				sb.Append("&hidden_set=" + System.Web.HttpUtility.UrlEncode(Newtonsoft.Json.JsonConvert.SerializeObject(hidden_set,
					new Newtonsoft.Json.JsonSerializerSettings { Formatting = Newtonsoft.Json.Formatting.None })));
			if (transparent_set != null)
				sb.Append("&transparent_set=" + System.Web.HttpUtility.UrlEncode(Newtonsoft.Json.JsonConvert.SerializeObject(transparent_set,
					new Newtonsoft.Json.JsonSerializerSettings { Formatting = Newtonsoft.Json.Formatting.None })));
			if (color_object_set != null)
				sb.Append("&color_object_set=" + System.Web.HttpUtility.UrlEncode(Newtonsoft.Json.JsonConvert.SerializeObject(color_object_set,
					new Newtonsoft.Json.JsonSerializerSettings { Formatting = Newtonsoft.Json.Formatting.None })));
			if (selection_set != null)
				sb.Append("&selection_set=" + System.Web.HttpUtility.UrlEncode(Newtonsoft.Json.JsonConvert.SerializeObject(selection_set,
					new Newtonsoft.Json.JsonSerializerSettings { Formatting = Newtonsoft.Json.Formatting.None })));
			if (clip_plane_set != null)
				sb.Append("&clip_plane_set=" + System.Web.HttpUtility.UrlEncode(Newtonsoft.Json.JsonConvert.SerializeObject(clip_plane_set,
					new Newtonsoft.Json.JsonSerializerSettings { Formatting = Newtonsoft.Json.Formatting.None })));

			// Make RESTAPI ***ALL REST API CALLS IN GLUE ARE SCOPED WITH 'API_KEY'
			MakeAPICall("model/v1/view_create", sb.ToString(), GlueHTTPConstants.HTTP_POST, GlueHTTPConstants.JSON);

			// Any status other than 200, including other 2xx codes, counts as failure. This branch
			// sets mAPISuccess to false but does not write mLastError itself.
			if (this.mHttpStatusCode != HttpStatusCode.OK)
			{
				this.mAPISuccess = false;
				return (ret);
			}

			// A 200 with no body is reported as an empty response and yields null.
			if (string.IsNullOrEmpty(this.mHttpResponseBody))
			{
				this.mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_EMPTY_RESPONSE;
				return (ret);
			}

			try
			{
				// This response is parsed with JavaScriptSerializer at its default maximum JSON
				// length, unlike model_view_info and model_view_tree, which raise that limit
				// before deserializing.
				System.Web.Script.Serialization.JavaScriptSerializer jss = new System.Web.Script.Serialization.JavaScriptSerializer();
				ret = jss.Deserialize<model_view_create_response_v1>(this.mHttpResponseBody);
				mAPISuccess = true;
			}
			catch (Exception e)
			{
				// Any exception from deserialization is caught and turned into a null return, with
				// the exception message appended to the parse-error text. No exception escapes the
				// method.
				mAPISuccess = false;
				this.mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_PARSE + e.Message;
			}

			return (ret);
		}


		/// <summary>
		///  GET model/v2/view_info
		/// </summary>
		public model_view_node_navisworks model_view_info(Guid view_id, Guid? contextModelVersionId)
		{
			string strRESTAPICall = "";
			model_view_node_navisworks ret = null;

			// There is no argument check after this, because view_id is a Guid and
			// contextModelVersionId a nullable Guid, so neither can be an empty string. Guid.Empty
			// is sent unchanged.
			if (!ValidRESTConfig())
				return (ret);

			// Create timestamp
			string strtimestamp = GetUNIXEpochTimestamp().ToString(); // Now

			// Build REST API call
			strRESTAPICall += "api_key=" + System.Web.HttpUtility.UrlEncode(mAPIKey);
			strRESTAPICall += "&timestamp=" + System.Web.HttpUtility.UrlEncode(strtimestamp);
			strRESTAPICall += "&sig=" + System.Web.HttpUtility.UrlEncode(GenerateAPISignature(strtimestamp));
			strRESTAPICall += "&pretty=" + Convert.ToInt32(mPrettyResponse).ToString();
			// As a GET call, this builds no auth_token entry. The query ends with company_id
			// before the view parameters.
			strRESTAPICall += "&company_id=" + System.Web.HttpUtility.UrlEncode(this.mCompanyID).ToString();

			// GET Call
			strRESTAPICall += "&view_id=" + view_id.ToString();
			// context_model_version_id is appended only when the nullable has a value.
			// Guid.ToString yields hyphenated hexadecimal that needs no URL encoding, which is why
			// these two values skip UrlEncode.
			if (contextModelVersionId.HasValue)
			{
				strRESTAPICall += "&context_model_version_id=" + contextModelVersionId.Value.ToString();
			}

			// Make REST API Call
			MakeAPICall("model/v2/view_info", strRESTAPICall, GlueHTTPConstants.HTTP_GET, GlueHTTPConstants.JSON);

			// A non-200 status returns null with mAPISuccess false, before the body is examined.
			if (this.mHttpStatusCode != HttpStatusCode.OK)
			{
				mAPISuccess = false;
				return (ret);
			}

			if (string.IsNullOrEmpty(this.mHttpResponseBody))
			{
				this.mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_EMPTY_RESPONSE;
				return (ret);
			}

			try
			{
				System.Web.Script.Serialization.JavaScriptSerializer json = new System.Web.Script.Serialization.JavaScriptSerializer();
				// Raising MaxJsonLength to Int32.MaxValue lets large view payloads parse. At the
				// serializer's default limit, a longer body would throw and land in the
				// parse-error branch below.
				json.MaxJsonLength = Int32.MaxValue;
				ret = json.Deserialize<model_view_node_navisworks>(this.mHttpResponseBody);
				mAPISuccess = true;
			}
			catch (Exception e)
			{
				mAPISuccess = false;
				this.mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_PARSE + e.Message;
			}

			return (ret);
		}


		/// <summary>
		///  GET model/v2/view_tree
		/// </summary>
		public model_view_tree_response_v2 model_view_tree(string model_id, string version_id = "", bool lightweight = false, bool includeMarkupsForLightweight = false)
		{
			string strRESTAPICall = "";
			model_view_tree_response_v2 ret = null;

			if (!ValidRESTConfig())
				return (ret);

			// model_id is required. version_id may be left empty, and the two flags always have a
			// value.
			if (string.IsNullOrEmpty(model_id))
			{
				mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_INVALID_CALL_PARAMETERS;
				return (ret);
			}

			// Create timestamp
			string strtimestamp = GetUNIXEpochTimestamp().ToString(); // Now

			// Build REST API call
			strRESTAPICall += "api_key=" + System.Web.HttpUtility.UrlEncode(mAPIKey);
			strRESTAPICall += "&timestamp=" + System.Web.HttpUtility.UrlEncode(strtimestamp);
			strRESTAPICall += "&sig=" + System.Web.HttpUtility.UrlEncode(GenerateAPISignature(strtimestamp));
			strRESTAPICall += "&pretty=" + Convert.ToInt32(mPrettyResponse).ToString();
			strRESTAPICall += "&company_id=" + System.Web.HttpUtility.UrlEncode(this.mCompanyID).ToString();

			strRESTAPICall += "&model_id=" + System.Web.HttpUtility.UrlEncode(model_id);
			// version_id defaults to empty and is still sent, as version_id= with no value.
			strRESTAPICall += "&version_id=" + System.Web.HttpUtility.UrlEncode(version_id);
			// bool.ToString produces True or False, so these flags go out as lightweight=True or
			// lightweight=False. model_view_create instead sends its booleans as 1 and 0.
			strRESTAPICall += "&lightweight=" + lightweight.ToString();
			strRESTAPICall += "&include_markups_for_lightweight=" + includeMarkupsForLightweight.ToString();

			// Make the actual RESTAPI Call
			MakeAPICall("model/v2/view_tree", strRESTAPICall, GlueHTTPConstants.HTTP_GET, GlueHTTPConstants.JSON);

			if (this.mHttpStatusCode != HttpStatusCode.OK)
			{
				mAPISuccess = false;
				return (ret);
			}

			if (string.IsNullOrEmpty(this.mHttpResponseBody))
			{
				this.mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_EMPTY_RESPONSE;
				return (ret);
			}

			try
			{
				System.Web.Script.Serialization.JavaScriptSerializer json = new System.Web.Script.Serialization.JavaScriptSerializer();
				// The length limit is lifted here as well, since a whole view tree can exceed the
				// default size.
				json.MaxJsonLength = Int32.MaxValue;
				ret = json.Deserialize<model_view_tree_response_v2>(this.mHttpResponseBody);
				mAPISuccess = true;
			}
			catch (Exception e)
			{
				mAPISuccess = false;
				this.mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_PARSE + e.Message;
			}

			return (ret);
		}

		/// <summary>
		/// POST model/v1/view_update
		/// 	Update/Move existing model view
		/// </summary>
		public model_view_update_response_v1 model_view_update(string view_id, string view_type, string new_view_name, string new_parent_folder_id = "")
		{
			string strRESTAPICall = "";
			model_view_update_response_v1 ret = null;

			if (!ValidRESTConfig())
				return (ret);

			// view_id and view_type are required. new_view_name is not checked and is sent even
			// when empty.
			if (string.IsNullOrEmpty(view_id) || String.IsNullOrEmpty(view_type))
			{
				this.mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_INVALID_CALL_PARAMETERS;
				return (ret);
			}

			// Create timestamp
			string strtimestamp = GetUNIXEpochTimestamp().ToString(System.Globalization.CultureInfo.InvariantCulture); // Now

			// Build REST API call
			strRESTAPICall += "api_key=" + System.Web.HttpUtility.UrlEncode(this.mAPIKey);
			// This method formats the timestamp and pretty flag with the invariant culture, so
			// their digits do not depend on the thread's culture. The other methods call ToString
			// without a culture.
			strRESTAPICall += "&timestamp=" + System.Web.HttpUtility.UrlEncode(strtimestamp);
			strRESTAPICall += "&sig=" + System.Web.HttpUtility.UrlEncode(GenerateAPISignature(strtimestamp));
			strRESTAPICall += "&pretty=" + Convert.ToInt32(this.mPrettyResponse).ToString(System.Globalization.CultureInfo.InvariantCulture);
			strRESTAPICall += "&auth_token=" + System.Web.HttpUtility.UrlEncode(this.mAuthToken);
			strRESTAPICall += "&company_id=" + System.Web.HttpUtility.UrlEncode(this.mCompanyID);

			strRESTAPICall += "&view_id=" + System.Web.HttpUtility.UrlEncode(view_id);
			strRESTAPICall += "&view_type=" + System.Web.HttpUtility.UrlEncode(view_type);
			strRESTAPICall += "&new_view_name=" + System.Web.HttpUtility.UrlEncode(new_view_name);
			// new_parent_folder_id is appended only when non-empty, so an omitted value leaves the
			// parameter out entirely. The other optional strings in this file are sent as empty
			// values instead.
			if (!string.IsNullOrEmpty(new_parent_folder_id))
				strRESTAPICall += "&new_parent_folder_id=" + System.Web.HttpUtility.UrlEncode(new_parent_folder_id);


			// Make the actual RESTAPI Call
			MakeAPICall("model/v1/view_update", strRESTAPICall, GlueHTTPConstants.HTTP_POST, GlueHTTPConstants.JSON);

			// On a non-200 status, the method returns null without reading the body.
			if (this.mHttpStatusCode != HttpStatusCode.OK)
			{
				this.mAPISuccess = false;
				return (ret);
			}

			if (string.IsNullOrEmpty(this.mHttpResponseBody))
			{
				this.mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_EMPTY_RESPONSE;
				return (ret);
			}

			try
			{
				System.Web.Script.Serialization.JavaScriptSerializer jss = new System.Web.Script.Serialization.JavaScriptSerializer();
				ret = jss.Deserialize<model_view_update_response_v1>(this.mHttpResponseBody);
				mAPISuccess = true;
			}
			catch (Exception e)
			{
				mAPISuccess = false;
				this.mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_PARSE + e.Message;
			}

			return (ret);
		}



		#endregion

		#region POINTS_API


		/// <summary>
		/// POST points/v1/filter_create
		/// 	Create new point filter
		/// </summary>
		public points_filter_create_response_v1 points_filter_create(string model_id, string filter_name, string description, string filter)
		{
			string strRESTAPICall = "";
			points_filter_create_response_v1 ret = null;

			if (!ValidRESTConfig())
				return (ret);

			// Only model_id is checked. filter_name, description and filter are sent even if
			// empty.
			if (string.IsNullOrEmpty(model_id))
			{
				this.mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_INVALID_CALL_PARAMETERS;
				return (ret);
			}

			// Create timestamp
			string strtimestamp = GetUNIXEpochTimestamp().ToString();

			// Build REST API call
			strRESTAPICall += "api_key=" + System.Web.HttpUtility.UrlEncode(this.mAPIKey);
			strRESTAPICall += "&timestamp=" + System.Web.HttpUtility.UrlEncode(strtimestamp);
			strRESTAPICall += "&sig=" + System.Web.HttpUtility.UrlEncode(GenerateAPISignature(strtimestamp));
			strRESTAPICall += "&pretty=" + Convert.ToInt32(this.mPrettyResponse).ToString();
			strRESTAPICall += "&auth_token=" + System.Web.HttpUtility.UrlEncode(this.mAuthToken).ToString();
			strRESTAPICall += "&company_id=" + System.Web.HttpUtility.UrlEncode(this.mCompanyID).ToString();


			strRESTAPICall += "&model_id=" + System.Web.HttpUtility.UrlEncode(model_id);
			strRESTAPICall += "&filter_name=" + System.Web.HttpUtility.UrlEncode(filter_name);
			strRESTAPICall += "&description=" + System.Web.HttpUtility.UrlEncode(description);
			// filter is a caller-supplied string that is URL-encoded as is. Unlike the sets in
			// model_view_create, no JSON serialization happens here, so the caller provides the
			// already formatted filter text.
			strRESTAPICall += "&filter=" + System.Web.HttpUtility.UrlEncode(filter);

			// Make the actual RESTAPI Call
			MakeAPICall("points/v1/filter_create", strRESTAPICall, GlueHTTPConstants.HTTP_POST, GlueHTTPConstants.JSON);

			// Non-200 returns null with mAPISuccess false, following the same sequence as the view
			// methods.
			if (this.mHttpStatusCode != HttpStatusCode.OK)
			{
				this.mAPISuccess = false;
				return (ret);
			}

			if (string.IsNullOrEmpty(this.mHttpResponseBody))
			{
				this.mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_EMPTY_RESPONSE;
				return (ret);
			}

			try
			{
				System.Web.Script.Serialization.JavaScriptSerializer jss = new System.Web.Script.Serialization.JavaScriptSerializer();
				// The reply uses the default JavaScriptSerializer limit, so only responses within
				// that size parse successfully.
				ret = jss.Deserialize<points_filter_create_response_v1>(this.mHttpResponseBody);
				mAPISuccess = true;
			}
			catch (Exception e)
			{
				mAPISuccess = false;
				this.mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_PARSE + e.Message;
			}

			return (ret);
		}



		/// <summary>
		/// POST points/v1/filter_delete
		/// 	Delete point filter
		/// </summary>
		public points_filter_delete_response_v1 points_filter_delete(string model_id, string filter_id)
		{
			string strRESTAPICall = "";
			points_filter_delete_response_v1 ret = null;

			if (!ValidRESTConfig())
				return (ret);

			// Both identifiers are required. If either is null or empty, the method fails before
			// any timestamp or signature is generated.
			if ((String.IsNullOrEmpty(model_id)) || (String.IsNullOrEmpty(filter_id)))
			{
				this.mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_INVALID_CALL_PARAMETERS;
				return (ret);
			}

			// Create timestamp
			string strtimestamp = GetUNIXEpochTimestamp().ToString();

			// Build REST API call
			strRESTAPICall += "api_key=" + System.Web.HttpUtility.UrlEncode(this.mAPIKey);
			strRESTAPICall += "&timestamp=" + System.Web.HttpUtility.UrlEncode(strtimestamp);
			strRESTAPICall += "&sig=" + System.Web.HttpUtility.UrlEncode(GenerateAPISignature(strtimestamp));
			strRESTAPICall += "&pretty=" + Convert.ToInt32(this.mPrettyResponse).ToString();
			strRESTAPICall += "&auth_token=" + System.Web.HttpUtility.UrlEncode(this.mAuthToken).ToString();
			strRESTAPICall += "&company_id=" + System.Web.HttpUtility.UrlEncode(this.mCompanyID).ToString();


			strRESTAPICall += "&model_id=" + System.Web.HttpUtility.UrlEncode(model_id);
			// The filter to delete is named by both the model and the filter identifier.
			strRESTAPICall += "&filter_id=" + System.Web.HttpUtility.UrlEncode(filter_id);

			// Make the actual RESTAPI Call
			MakeAPICall("points/v1/filter_delete", strRESTAPICall, GlueHTTPConstants.HTTP_POST, GlueHTTPConstants.JSON);

			if (this.mHttpStatusCode != HttpStatusCode.OK)
			{
				this.mAPISuccess = false;
				return (ret);
			}

			if (string.IsNullOrEmpty(this.mHttpResponseBody))
			{
				this.mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_EMPTY_RESPONSE;
				return (ret);
			}

			try
			{
				System.Web.Script.Serialization.JavaScriptSerializer jss = new System.Web.Script.Serialization.JavaScriptSerializer();
				ret = jss.Deserialize<points_filter_delete_response_v1>(this.mHttpResponseBody);
				mAPISuccess = true;
			}
			catch (Exception e)
			{
				mAPISuccess = false;
				this.mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_PARSE + e.Message;
			}

			return (ret);
		}


		/// <summary>
		/// GET points/v1/filter_list
		/// 	List all or particular point filter
		/// </summary>
		public points_filter_list_response_v1 points_filter_list(string model_id, string filter_id = "")
		{
			string strRESTAPICall = "";
			points_filter_list_response_v1 ret = null;

			if (!ValidRESTConfig())
				return (ret);

			// model_id is required, while filter_id is optional.
			if (String.IsNullOrEmpty(model_id))
			{
				this.mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_INVALID_CALL_PARAMETERS;
				return (ret);
			}

			// Create timestamp
			string strtimestamp = GetUNIXEpochTimestamp().ToString();

			// Build REST API call
			strRESTAPICall += "api_key=" + System.Web.HttpUtility.UrlEncode(this.mAPIKey);
			strRESTAPICall += "&timestamp=" + System.Web.HttpUtility.UrlEncode(strtimestamp);
			strRESTAPICall += "&sig=" + System.Web.HttpUtility.UrlEncode(GenerateAPISignature(strtimestamp));
			strRESTAPICall += "&pretty=" + Convert.ToInt32(this.mPrettyResponse).ToString();
			// This GET call carries no auth_token, only the key, timestamp, signature, pretty flag
			// and company.
			strRESTAPICall += "&company_id=" + System.Web.HttpUtility.UrlEncode(this.mCompanyID).ToString();


			strRESTAPICall += "&model_id=" + System.Web.HttpUtility.UrlEncode(model_id);
			// filter_id defaults to empty and is always sent. An empty value appears as filter_id=
			// with nothing after it.
			strRESTAPICall += "&filter_id=" + System.Web.HttpUtility.UrlEncode(filter_id);

			// Make the actual RESTAPI Call
			MakeAPICall("points/v1/filter_list", strRESTAPICall, GlueHTTPConstants.HTTP_GET, GlueHTTPConstants.JSON);

			if (this.mHttpStatusCode != HttpStatusCode.OK)
			{
				this.mAPISuccess = false;
				return (ret);
			}

			if (string.IsNullOrEmpty(this.mHttpResponseBody))
			{
				this.mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_EMPTY_RESPONSE;
				return (ret);
			}

			try
			{
				System.Web.Script.Serialization.JavaScriptSerializer jss = new System.Web.Script.Serialization.JavaScriptSerializer();
				ret = jss.Deserialize<points_filter_list_response_v1>(this.mHttpResponseBody);
				mAPISuccess = true;
			}
			catch (Exception e)
			{
				mAPISuccess = false;
				this.mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_PARSE + e.Message;
			}

			return (ret);
		}


		/// <summary>
		/// POST points/v1/filter_update
		/// 	Update point filter
		/// </summary>
		public points_filter_update_response_v1 points_filter_update(string model_id, string filter_id, string filter_name, string description, string filter)
		{
			string strRESTAPICall = "";
			points_filter_update_response_v1 ret = null;

			if (!ValidRESTConfig())
				return (ret);

			// model_id and filter_id identify the filter and are required. The three fields after
			// them are not checked.
			if (string.IsNullOrEmpty(model_id) || String.IsNullOrEmpty(filter_id))
			{
				this.mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_INVALID_CALL_PARAMETERS;
				return (ret);
			}


			// Create timestamp
			string strtimestamp = GetUNIXEpochTimestamp().ToString();

			// Build REST API call
			strRESTAPICall += "api_key=" + System.Web.HttpUtility.UrlEncode(this.mAPIKey);
			strRESTAPICall += "&timestamp=" + System.Web.HttpUtility.UrlEncode(strtimestamp);
			strRESTAPICall += "&sig=" + System.Web.HttpUtility.UrlEncode(GenerateAPISignature(strtimestamp));
			strRESTAPICall += "&pretty=" + Convert.ToInt32(this.mPrettyResponse).ToString();
			strRESTAPICall += "&auth_token=" + System.Web.HttpUtility.UrlEncode(this.mAuthToken).ToString();
			strRESTAPICall += "&company_id=" + System.Web.HttpUtility.UrlEncode(this.mCompanyID).ToString();


			strRESTAPICall += "&model_id=" + System.Web.HttpUtility.UrlEncode(model_id);
			strRESTAPICall += "&filter_id=" + System.Web.HttpUtility.UrlEncode(filter_id);
			// filter_name, description and filter are sent on every call, so passing empty strings
			// sends empty values rather than leaving those fields out.
			strRESTAPICall += "&filter_name=" + System.Web.HttpUtility.UrlEncode(filter_name);
			strRESTAPICall += "&description=" + System.Web.HttpUtility.UrlEncode(description);
			strRESTAPICall += "&filter=" + System.Web.HttpUtility.UrlEncode(filter);

			// Make the actual RESTAPI Call
			MakeAPICall("points/v1/filter_update", strRESTAPICall, GlueHTTPConstants.HTTP_POST, GlueHTTPConstants.JSON);

			if (this.mHttpStatusCode != HttpStatusCode.OK)
			{
				this.mAPISuccess = false;
				return (ret);
			}

			if (string.IsNullOrEmpty(this.mHttpResponseBody))
			{
				this.mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_EMPTY_RESPONSE;
				return (ret);
			}

			try
			{
				System.Web.Script.Serialization.JavaScriptSerializer jss = new System.Web.Script.Serialization.JavaScriptSerializer();
				// Deserialization failures here, as elsewhere, become a null return with the
				// parse-error text in mLastError.
				ret = jss.Deserialize<points_filter_update_response_v1>(this.mHttpResponseBody);
				mAPISuccess = true;
			}
			catch (Exception e)
			{
				mAPISuccess = false;
				this.mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_PARSE + e.Message;
			}

			return (ret);
		}

		/// <summary>
		/// GET points/v1/filter_values
		/// 	Retrieve filtering field names and values for the cloud with their ranges and totals.        
		/// </summary>
		public points_filter_values_response_v1 points_filter_values(string model_id)
		{
			string strRESTAPICall = "";
			points_filter_values_response_v1 ret = null;

			if (!ValidRESTConfig())
				return (ret);

			// model_id is the only input, and it is required.
			if (String.IsNullOrEmpty(model_id))
			{
				this.mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_INVALID_CALL_PARAMETERS;
				return (ret);
			}

			// Create timestamp
			string strtimestamp = GetUNIXEpochTimestamp().ToString();

			// Build REST API call
			strRESTAPICall += "api_key=" + System.Web.HttpUtility.UrlEncode(this.mAPIKey);
			strRESTAPICall += "&timestamp=" + System.Web.HttpUtility.UrlEncode(strtimestamp);
			strRESTAPICall += "&sig=" + System.Web.HttpUtility.UrlEncode(GenerateAPISignature(strtimestamp));
			strRESTAPICall += "&pretty=" + Convert.ToInt32(this.mPrettyResponse).ToString();
			strRESTAPICall += "&company_id=" + System.Web.HttpUtility.UrlEncode(this.mCompanyID).ToString();

			// The query carries no filter or paging parameters, only the model identifier after
			// the common entries.
			strRESTAPICall += "&model_id=" + System.Web.HttpUtility.UrlEncode(model_id);

			// Make the actual RESTAPI Call
			MakeAPICall("points/v1/filter_values", strRESTAPICall, GlueHTTPConstants.HTTP_GET, GlueHTTPConstants.JSON);

			if (this.mHttpStatusCode != HttpStatusCode.OK)
			{
				this.mAPISuccess = false;
				return (ret);
			}

			if (string.IsNullOrEmpty(this.mHttpResponseBody))
			{
				this.mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_EMPTY_RESPONSE;
				return (ret);
			}

			try
			{
				System.Web.Script.Serialization.JavaScriptSerializer jss = new System.Web.Script.Serialization.JavaScriptSerializer();
				// The response type is parsed with the default JavaScriptSerializer length limit.
				ret = jss.Deserialize<points_filter_values_response_v1>(this.mHttpResponseBody);
				mAPISuccess = true;
			}
			catch (Exception e)
			{
				mAPISuccess = false;
				this.mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_PARSE + e.Message;
			}

			return (ret);
		}



		/// <summary>
		/// GET points/v1/points
		/// 	Retrieve points
		/// </summary>
		public points_points_response_v1 points_points(string model_id, string created_after = "", string filter = "")
		{
			string strRESTAPICall = "";
			points_points_response_v1 ret = null;

			if (!ValidRESTConfig())
				return (ret);

			// model_id is required. created_after and filter default to empty strings.
			if (String.IsNullOrEmpty(model_id))
			{
				this.mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_INVALID_CALL_PARAMETERS;
				return (ret);
			}

			// Create timestamp
			string strtimestamp = GetUNIXEpochTimestamp().ToString();

			// Build REST API call
			strRESTAPICall += "api_key=" + System.Web.HttpUtility.UrlEncode(this.mAPIKey);
			strRESTAPICall += "&timestamp=" + System.Web.HttpUtility.UrlEncode(strtimestamp);
			strRESTAPICall += "&sig=" + System.Web.HttpUtility.UrlEncode(GenerateAPISignature(strtimestamp));
			strRESTAPICall += "&pretty=" + Convert.ToInt32(this.mPrettyResponse).ToString();
			strRESTAPICall += "&company_id=" + System.Web.HttpUtility.UrlEncode(this.mCompanyID).ToString();


			strRESTAPICall += "&model_id=" + System.Web.HttpUtility.UrlEncode(model_id);
			// Both optional values are sent even when empty. created_after is a caller-formatted
			// string that is URL-encoded but not parsed or validated here.
			strRESTAPICall += "&created_after=" + System.Web.HttpUtility.UrlEncode(created_after);
			strRESTAPICall += "&filter=" + System.Web.HttpUtility.UrlEncode(filter);

			// Make the actual RESTAPI Call
			MakeAPICall("points/v1/points", strRESTAPICall, GlueHTTPConstants.HTTP_GET, GlueHTTPConstants.JSON);

			if (this.mHttpStatusCode != HttpStatusCode.OK)
			{
				this.mAPISuccess = false;
				return (ret);
			}

			if (string.IsNullOrEmpty(this.mHttpResponseBody))
			{
				this.mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_EMPTY_RESPONSE;
				return (ret);
			}

			try
			{
				// This endpoint's body is parsed with Json.NET instead of JavaScriptSerializer, so
				// the JavaScriptSerializer length limit does not apply. Json.NET exceptions fall
				// into the same catch below.
				ret = Newtonsoft.Json.JsonConvert.DeserializeObject<points_points_response_v1>(this.mHttpResponseBody);
				mAPISuccess = true;
			}
			catch (Exception e)
			{
				// A malformed points payload yields null, mAPISuccess false and the parse-error
				// text followed by the Json.NET message.
				mAPISuccess = false;
				this.mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_PARSE + e.Message;
			}

			return (ret);
		}



		#endregion

	}
}
