using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using System.Security.Cryptography;
using Autodesk.Bim360.Glue.Entities;
using System.Web.Script.Serialization;
using GlueRESTAPIClient.Properties;

namespace Autodesk.Glue
{

public partial class GlueRESTAPI
{

  // Allows for direct calls to the REST APIs. This call can be used when a REST API is not explicitly
  // defined in the Glue REST API. Most of the APIs will need the DOD parameter as an attribute.
  public Stream abusrest_dod_operation(string projectId, IEnumerable<Tuple<string, string>> queryString, Stream requestBody)
  {

    // Signed POST to the dod_op endpoint. It forwards caller-supplied query pairs and a raw
    // request body, and returns the binary reply as a new stream. Every failure path returns null.
    string querystring = "";

    if (!ValidRESTConfig(true, true) )
      return null;

    // Construct the query string
    Int64 timestamp = GetUNIXEpochTimestamp();
    // The signature is generated from this same timestamp string, so the timestamp and sig
    // parameters must both come from the single GetUNIXEpochTimestamp reading above. Taking a
    // second reading for either one would pair a signature with a different time.
    querystring += "api_key="         + HttpUtility.UrlEncode(mAPIKey);
    querystring += "&timestamp="      + HttpUtility.UrlEncode(timestamp.ToString());
    querystring += "&sig="            + HttpUtility.UrlEncode(GenerateAPISignature(timestamp.ToString()));
    querystring += "&company_id="     + HttpUtility.UrlEncode(mCompanyID).ToString();
    querystring += "&project_id="     + HttpUtility.UrlEncode(projectId).ToString();

    // The fixed, encoded parameters come first. Caller pairs are appended after them in
    // enumeration order.
    var qs = new StringBuilder(querystring);

    // queryString must not be null, because foreach would throw. An empty sequence leaves only the
    // fixed parameters.
    foreach (var tuple in queryString)
    {
      // Names and values are appended as given, with no encoding here. Callers must pass them
      // already URL-encoded, or an '&' or '=' inside a value changes how the query splits into
      // parameters.
      qs.Append("&").Append(tuple.Item1).Append("=").Append(tuple.Item2);
    }
    // Make the call
    MakeAPICall("abusrest/v1/dod_op", qs.ToString(), 
                GlueHTTPConstants.HTTP_POST, GlueHTTPConstants.HTTP_BINARY, false, requestBody);

    // Check the HTTP status code first, and return null if failed.
    if (mHttpStatusCode != HttpStatusCode.OK)
    {
      mAPISuccess = false;
      return null;
    }
    // We should have a buffer response, if not this is an error condition.
    if (mHttpResponseBodyBinary == null)
    {
      mLastError = Resources.ERROR_EMPTY_RESPONSE;
      return null;
    }
    try
    {
      // Success is flagged before the stream is built, so the catch below can reset it if
      // construction throws.
      mAPISuccess = true;
      return new MemoryStream(mHttpResponseBodyBinary);
    }
    catch (Exception ex)
    {
      mAPISuccess = false;
      mLastError = Resources.ERROR_PARSE + ex.Message;
      return null;
    }
  }

  // This API defines a new action event in the Glue Audit Trail.
  public action_add_response_v1 action_add(string subject, string project_id, string model_id = "", 
                                           string model_version_id = "", string object_id = "")
  {

    // Records an audit-trail action with a signed POST that includes auth_token. subject and
    // project_id are required. model_id, model_version_id and object_id default to empty and are
    // still sent, with empty values, when omitted.
    string querystring = "";
    action_add_response_v1 result = null;

    // Is the REST config valid? Authentication Token is required here. 
    if (!ValidRESTConfig(true, true))
      return result;

    // Check for mandatory parameters
    if (String.IsNullOrEmpty(subject) || String.IsNullOrEmpty(project_id))
    {
      mLastError = Resources.ERROR_INVALID_CALL_PARAMETERS;
      return result;
    }

    // Construct the query string
    Int64 timestamp = GetUNIXEpochTimestamp();
    querystring += "api_key="         + HttpUtility.UrlEncode(mAPIKey);
    querystring += "&timestamp="      + HttpUtility.UrlEncode(timestamp.ToString());
    querystring += "&sig="            + HttpUtility.UrlEncode(GenerateAPISignature(timestamp.ToString()));
    // pretty goes out as 1 or 0 from the boolean mPrettyResponse. It needs no encoding because it
    // is always a single digit.
    querystring += "&pretty="         + Convert.ToInt32(mPrettyResponse).ToString();
    // This call sends auth_token. action_info and action_search send only the API key, signature
    // and company.
    querystring += "&auth_token="     + HttpUtility.UrlEncode(mAuthToken);
    querystring += "&company_id="     + HttpUtility.UrlEncode(mCompanyID);
    querystring += "&subject="        + HttpUtility.UrlEncode(subject);
    querystring += "&project_id="     + HttpUtility.UrlEncode(project_id);
    querystring += "&model_id="       + HttpUtility.UrlEncode(model_id);
    querystring += "&model_version_id=" + HttpUtility.UrlEncode(model_version_id);
    querystring += "&object_id="      + HttpUtility.UrlEncode(object_id);

    // Make the call
    MakeAPICall("action/v1/add", querystring, 
                GlueHTTPConstants.HTTP_POST, GlueHTTPConstants.JSON, false, null);

    // Check the HTTP status code first, and return null if failed.
    if (mHttpStatusCode != HttpStatusCode.OK)
    {
      mAPISuccess = false;
      return result;
    }
    // We should have a response, if not this is an error condition.
    if (String.IsNullOrEmpty(mHttpResponseBody))
    {
      mLastError = Resources.ERROR_EMPTY_RESPONSE;
      return result;
    }
    try
    {
      // We should have a parsable JSON response. We need to deserialize it.
      // The default attributes in a data contract are case sensitive, so standard
      // serialization is used here instead of the DataContractJsonSerializer class.
      JavaScriptSerializer jsondec = new JavaScriptSerializer();
      // Parse exceptions are caught below, so a malformed body leaves result null and puts the
      // parser message in mLastError.
      result = jsondec.Deserialize<action_add_response_v1>(mHttpResponseBody);
      mAPISuccess = true;
    }
    catch (Exception ex)
    {
      mAPISuccess = false;
      mLastError = Resources.ERROR_PARSE + ex.Message;
      // Deserialization failed
    }
    // result stays null on every failure path, parse failures included, so callers can test it
    // directly.
    return result;
  }
  // Returns information about action events.
  public action_info action_info(string action_id)
  {
    // Signed GET for a single action. action_id is the only required argument, and no auth_token
    // is sent.
    string querystring = "";
    action_info result = null;

    // Is the REST config valid? Authentication Token is required here. 
    if (!ValidRESTConfig(true, true))
      return result;

    // Check for mandatory parameters
    if (String.IsNullOrEmpty(action_id))
    {
      mLastError = Resources.ERROR_INVALID_CALL_PARAMETERS;
      return result;
    }

    // Construct the query string
    Int64 timestamp = GetUNIXEpochTimestamp();
    querystring += "api_key="         + HttpUtility.UrlEncode(mAPIKey);
    querystring += "&timestamp="      + HttpUtility.UrlEncode(timestamp.ToString());
    querystring += "&sig="            + HttpUtility.UrlEncode(GenerateAPISignature(timestamp.ToString()));
    querystring += "&pretty="         + Convert.ToInt32(mPrettyResponse).ToString();
    querystring += "&company_id="     + HttpUtility.UrlEncode(mCompanyID).ToString();
    querystring += "&action_id="     + HttpUtility.UrlEncode(action_id);

    // Make the call
    MakeAPICall("action/v1/info", querystring, 
                GlueHTTPConstants.HTTP_GET, GlueHTTPConstants.JSON, false, null);

    // Check the HTTP status code first, and return null if failed.
    if (mHttpStatusCode != HttpStatusCode.OK)
    {
      mAPISuccess = false;
      return result;
    }
    // We should have a response, if not this is an error condition.
    if (String.IsNullOrEmpty(mHttpResponseBody))
    {
      mLastError = Resources.ERROR_EMPTY_RESPONSE;
      return result;
    }
    try
    {
      // See description in the action_add API call for the serializer choice
      JavaScriptSerializer jsondec = new JavaScriptSerializer();
      result = jsondec.Deserialize<action_info>(mHttpResponseBody);
      mAPISuccess = true;
    }
    catch (Exception ex)
    {
      mAPISuccess = false;
      mLastError = Resources.ERROR_PARSE + ex.Message;
    }
    return result;
  }
  // Queries for actions based on certain parameters.
  public action_search_response_v1 action_search(string project_id = "", string model_id = "", string user_id = "", string login_name = "",
                                                  string type = "", string created_after = "", int page = -1, int page_size = -1, string subjects = "") 
  {
    // Every filter is optional and is sent even when empty. For example, an omitted model_id still
    // produces "&model_id=" with no value. Paging is handled differently, below.
    string querystring = "";
    action_search_response_v1 result = null;

    // Is the REST config valid? Authentication Token is required here. 
    if (!ValidRESTConfig(true, true))
      return result;

    // Construct the query string
    Int64 timestamp = GetUNIXEpochTimestamp();
    querystring += "api_key="         + HttpUtility.UrlEncode(mAPIKey);
    querystring += "&timestamp="      + HttpUtility.UrlEncode(timestamp.ToString());
    querystring += "&sig="            + HttpUtility.UrlEncode(GenerateAPISignature(timestamp.ToString()));
    querystring += "&pretty="         + Convert.ToInt32(mPrettyResponse).ToString();
    querystring += "&company_id="     + HttpUtility.UrlEncode(mCompanyID).ToString();
    querystring += "&project_id="     + HttpUtility.UrlEncode(project_id);
    querystring += "&model_id="       + HttpUtility.UrlEncode(model_id);
    querystring += "&user_id="        + HttpUtility.UrlEncode(user_id);
    querystring += "&login_name="     + HttpUtility.UrlEncode(login_name);
    querystring += "&type="           + HttpUtility.UrlEncode(type);
    // The subjects argument goes out under the singular parameter name subject.
    querystring += "&subject="        + HttpUtility.UrlEncode(subjects);
    querystring += "&created_after="  + HttpUtility.UrlEncode(created_after);

    // page and page_size are sent only when positive. The default -1, and also 0, leave the
    // parameter out entirely. For example, page = 2 and page_size = 50 add "&page=2&page_size=50",
    // while page = 0 adds nothing.
    if (page > 0)
      querystring += "&page="         + HttpUtility.UrlEncode(page.ToString());
    if (page_size > 0)
      querystring += "&page_size="    + HttpUtility.UrlEncode(page_size.ToString());

    // Make the call
    MakeAPICall("action/v1/search", querystring, 
                GlueHTTPConstants.HTTP_GET, GlueHTTPConstants.JSON, false, null);

    // Check the HTTP status code first, and return null if failed.
    if (mHttpStatusCode != HttpStatusCode.OK)
    {
      mAPISuccess = false;
      return result;
    }
    // We should have a response, if not this is an error condition.
    if (String.IsNullOrEmpty(mHttpResponseBody))
    {
      mLastError = Resources.ERROR_EMPTY_RESPONSE;
      return result;
    }
    try
    {
      // See description in the action_add API call for the serializer choice
      JavaScriptSerializer jsondec = new JavaScriptSerializer();
      result = jsondec.Deserialize<action_search_response_v1>(mHttpResponseBody);
      mAPISuccess = true;
    }
    catch (Exception ex)
    {
      mAPISuccess = false;
      mLastError = Resources.ERROR_PARSE + ex.Message;
    }
    return result;
  }
  // Returns information about a specific metric. 
  public analytics_metric_response_v1 analytics_metric(string metric, string metric_company = "", string scope = "", string start_date = "", string end_date = "") 
  {
    // metric is required. metric_company, scope and the two dates are optional and are sent empty
    // when omitted.
    string querystring = "";
    analytics_metric_response_v1 result = null;

    // Is the REST config valid? Authentication Token is required here. 
    if (!ValidRESTConfig(true, true))
      return result;

    // Check for mandatory parameters
    if (String.IsNullOrEmpty(metric))
    {
      mLastError = Resources.ERROR_INVALID_CALL_PARAMETERS;
      return result;
    }

    // Construct the query string
    Int64 timestamp = GetUNIXEpochTimestamp();
    querystring += "api_key="         + HttpUtility.UrlEncode(mAPIKey);
    querystring += "&timestamp="      + HttpUtility.UrlEncode(timestamp.ToString());
    querystring += "&sig="            + HttpUtility.UrlEncode(GenerateAPISignature(timestamp.ToString()));
    querystring += "&pretty="         + Convert.ToInt32(mPrettyResponse).ToString();
    querystring += "&company_id="     + HttpUtility.UrlEncode(mCompanyID).ToString();
    querystring += "&metric="         + HttpUtility.UrlEncode(metric);
    querystring += "&metric_company=" + HttpUtility.UrlEncode(metric_company);
    querystring += "&scope="          + HttpUtility.UrlEncode(scope);
    querystring += "&start_date="     + HttpUtility.UrlEncode(start_date);        
    querystring += "&end_date="       + HttpUtility.UrlEncode(end_date);

    // Make the call
    MakeAPICall("analytics/v1/metric", querystring, 
                GlueHTTPConstants.HTTP_GET, GlueHTTPConstants.JSON, false, null);

    // Check the HTTP status code first, and return null if failed.
    if (mHttpStatusCode != HttpStatusCode.OK)
    {
      mAPISuccess = false;
      return result;
    }
    // We should have a response, if not this is an error condition.
    if (String.IsNullOrEmpty(mHttpResponseBody))
    {
      mLastError = Resources.ERROR_EMPTY_RESPONSE;
      return result;
    }
    try
    {
      // See description in the action_add API call for the serializer choice
      JavaScriptSerializer jsondec = new JavaScriptSerializer();
      result = jsondec.Deserialize<analytics_metric_response_v1>(mHttpResponseBody);
      mAPISuccess = true;
    }
    catch (Exception ex)
    {
      mAPISuccess = false;
      mLastError = Resources.ERROR_PARSE + ex.Message;
    }
    return result;
  }
  // Returns data relevant to project level information. 
  public analytics_project_response_v1 analytics_project(string metrics = "", string metric_company = "", string start_date = "", string end_date = "") 
  {
    // Nothing is required here. All four filters are sent even when empty, and the first one uses
    // the plural name metrics.
    string querystring = "";
    analytics_project_response_v1 result = null;

    // Is the REST config valid? Authentication Token is required here. 
    if (!ValidRESTConfig(true, true))
      return result;

    // Construct the query string
    Int64 timestamp = GetUNIXEpochTimestamp();
    querystring += "api_key="         + HttpUtility.UrlEncode(mAPIKey);
    querystring += "&timestamp="      + HttpUtility.UrlEncode(timestamp.ToString());
    querystring += "&sig="            + HttpUtility.UrlEncode(GenerateAPISignature(timestamp.ToString()));
    querystring += "&pretty="         + Convert.ToInt32(mPrettyResponse).ToString();
    querystring += "&company_id="     + HttpUtility.UrlEncode(mCompanyID).ToString();
    querystring += "&metrics="        + HttpUtility.UrlEncode(metrics);
    querystring += "&metric_company=" + HttpUtility.UrlEncode(metric_company);
    querystring += "&start_date="     + HttpUtility.UrlEncode(start_date);        
    querystring += "&end_date="       + HttpUtility.UrlEncode(end_date);

    // Make the call
    MakeAPICall("analytics/v1/project", querystring, 
                GlueHTTPConstants.HTTP_GET, GlueHTTPConstants.JSON, false, null);

    // Check the HTTP status code first, and return null if failed.
    if (mHttpStatusCode != HttpStatusCode.OK)
    {
      mAPISuccess = false;
      return result;
    }
    // We should have a response, if not this is an error condition.
    if (String.IsNullOrEmpty(mHttpResponseBody))
    {
      mLastError = Resources.ERROR_EMPTY_RESPONSE;
      return result;
    }
    try
    {
      // See description in the action_add API call for the serializer choice
      JavaScriptSerializer jsondec = new JavaScriptSerializer();
      result = jsondec.Deserialize<analytics_project_response_v1>(mHttpResponseBody);
      mAPISuccess = true;
    }
    catch (Exception ex)
    {
      mAPISuccess = false;
      mLastError = Resources.ERROR_PARSE + ex.Message;
    }
    return result;
  }
  // Returns data relevant to tenant level information. 
  public analytics_tenant_response_v1 analytics_tenant(string metric_company = "")
  {
    // The only filter is metric_company, which is sent with an empty value when omitted.
    string querystring = "";
    analytics_tenant_response_v1 result = null;

    // Is the REST config valid? Authentication Token is required here. 
    if (!ValidRESTConfig(true, true))
      return result;

    // Construct the query string
    Int64 timestamp = GetUNIXEpochTimestamp();
    querystring += "api_key="         + HttpUtility.UrlEncode(mAPIKey);
    querystring += "&timestamp="      + HttpUtility.UrlEncode(timestamp.ToString());
    querystring += "&sig="            + HttpUtility.UrlEncode(GenerateAPISignature(timestamp.ToString()));
    querystring += "&pretty="         + Convert.ToInt32(mPrettyResponse).ToString();
    querystring += "&company_id="     + HttpUtility.UrlEncode(mCompanyID).ToString();
    querystring += "&metric_company=" + HttpUtility.UrlEncode(metric_company);

    // Make the call
    MakeAPICall("analytics/v1/tenant", querystring, 
                GlueHTTPConstants.HTTP_GET, GlueHTTPConstants.JSON, false, null);

    // Check the HTTP status code first, and return null if failed.
    if (mHttpStatusCode != HttpStatusCode.OK)
    {
      mAPISuccess = false;
      return result;
    }
    // We should have a response, if not this is an error condition.
    if (String.IsNullOrEmpty(mHttpResponseBody))
    {
      mLastError = Resources.ERROR_EMPTY_RESPONSE;
      return result;
    }
    try
    {
      // See description in the action_add API call for the serializer choice
      JavaScriptSerializer jsondec = new JavaScriptSerializer();
      result = jsondec.Deserialize<analytics_tenant_response_v1>(mHttpResponseBody);
      mAPISuccess = true;
    }
    catch (Exception ex)
    {
      mAPISuccess = false;
      mLastError = Resources.ERROR_PARSE + ex.Message;
    }
    return result;
  }

  // Aggregate the data of a model.
  public model_aggregate_response_v1 model_aggregate(string model_id)
  {
    // Signed POST that carries auth_token. model_id is required.
    string querystring = "";
    model_aggregate_response_v1 result = null;

    // Is the REST config valid? Authentication Token is required here. 
    if (!ValidRESTConfig(true, true))
      return result;

    // Check for mandatory parameters
    if (String.IsNullOrEmpty(model_id))
    {
      mLastError = Resources.ERROR_INVALID_CALL_PARAMETERS;
      return result;
    }

    // Construct the query string
    Int64 timestamp = GetUNIXEpochTimestamp();
    querystring += "api_key="         + HttpUtility.UrlEncode(mAPIKey);
    querystring += "&timestamp="      + HttpUtility.UrlEncode(timestamp.ToString());
    querystring += "&sig="            + HttpUtility.UrlEncode(GenerateAPISignature(timestamp.ToString()));
    querystring += "&pretty="         + Convert.ToInt32(mPrettyResponse).ToString();
    querystring += "&auth_token="     + HttpUtility.UrlEncode(mAuthToken).ToString();
    querystring += "&company_id="     + HttpUtility.UrlEncode(mCompanyID).ToString();
    querystring += "&model_id="       + HttpUtility.UrlEncode(model_id);

    // Make the call
    MakeAPICall("model/v1/aggregate", querystring, 
                GlueHTTPConstants.HTTP_POST, GlueHTTPConstants.JSON, false, null);

    // Check the HTTP status code first, and return null if failed.
    if (mHttpStatusCode != HttpStatusCode.OK)
    {
      mAPISuccess = false;
      return result;
    }
    // We should have a response, if not this is an error condition.
    if (String.IsNullOrEmpty(mHttpResponseBody))
    {
      mLastError = Resources.ERROR_EMPTY_RESPONSE;
      return result;
    }
    try
    {
      // See description in the action_add API call for the serializer choice
      JavaScriptSerializer jsondec = new JavaScriptSerializer();
      result = jsondec.Deserialize<model_aggregate_response_v1>(mHttpResponseBody);
      mAPISuccess = true;
    }
    catch (Exception ex)
    {
      mAPISuccess = false;
      mLastError = Resources.ERROR_PARSE + ex.Message;
    }
    return result;
  }

  // Returns a list of objects in a model that have BIM 360 field integrated attachments.
  public model_attachments_response_v1 model_attachments(string model_id, string version_id = "")
  {
    // Signed GET without auth_token. model_id is required, and version_id is sent empty when
    // omitted.
    string querystring = "";
    model_attachments_response_v1 result = null;

    // Is the REST config valid? Authentication Token is required here. 
    if (!ValidRESTConfig(true, true))
      return result;

    // Check for mandatory parameters
    if (String.IsNullOrEmpty(model_id))
    {
      mLastError = Resources.ERROR_INVALID_CALL_PARAMETERS;
      return result;
    }

    // Construct the query string
    Int64 timestamp = GetUNIXEpochTimestamp();
    querystring += "api_key="         + HttpUtility.UrlEncode(mAPIKey);
    querystring += "&timestamp="      + HttpUtility.UrlEncode(timestamp.ToString());
    querystring += "&sig="            + HttpUtility.UrlEncode(GenerateAPISignature(timestamp.ToString()));
    querystring += "&pretty="         + Convert.ToInt32(mPrettyResponse).ToString();
    querystring += "&company_id="     + HttpUtility.UrlEncode(mCompanyID).ToString();
    querystring += "&model_id="       + HttpUtility.UrlEncode(model_id);
    querystring += "&version_id="     + HttpUtility.UrlEncode(version_id);

    // Make the call
    MakeAPICall("model/v1/attachments", querystring, 
                GlueHTTPConstants.HTTP_GET, GlueHTTPConstants.JSON, false, null);

    // Check the HTTP status code first, and return null if failed.
    if (mHttpStatusCode != HttpStatusCode.OK)
    {
      mAPISuccess = false;
      return result;
    }
    // We should have a response, if not this is an error condition.
    if (String.IsNullOrEmpty(mHttpResponseBody))
    {
      mLastError = Resources.ERROR_EMPTY_RESPONSE;
      return result;
    }
    try
    {
      // See description in the action_add API call for the serializer choice
      JavaScriptSerializer jsondec = new JavaScriptSerializer();
      result = jsondec.Deserialize<model_attachments_response_v1>(mHttpResponseBody);
      mAPISuccess = true;
    }
    catch (Exception ex)
    {
      mAPISuccess = false;
      mLastError = Resources.ERROR_PARSE + ex.Message;
    }
    return result;
  }

  // Allows for deletion of an attachment in the model.
  public model_attachment_delete_response_v1 attachment_delete(string model_id, string attachment_id, 
                                                               string attachment_version_id = "", string object_path_id = "")
  {
    // Signed POST with auth_token. model_id and attachment_id must both be non-empty before any
    // request is built.
    string querystring = "";
    model_attachment_delete_response_v1 result = null;

    // Is the REST config valid? Authentication Token is required here. 
    if (!ValidRESTConfig(true, true))
      return result;

    // Check for mandatory parameters
    if (String.IsNullOrEmpty(model_id) || String.IsNullOrEmpty(attachment_id))
    {
      mLastError = Resources.ERROR_INVALID_CALL_PARAMETERS;
      return result;
    }

    // Construct the query string
    Int64 timestamp = GetUNIXEpochTimestamp();
    querystring += "api_key="         + HttpUtility.UrlEncode(mAPIKey);
    querystring += "&timestamp="      + HttpUtility.UrlEncode(timestamp.ToString());
    querystring += "&sig="            + HttpUtility.UrlEncode(GenerateAPISignature(timestamp.ToString()));
    querystring += "&pretty="         + Convert.ToInt32(mPrettyResponse).ToString();
    querystring += "&auth_token="     + HttpUtility.UrlEncode(mAuthToken);
    querystring += "&company_id="     + HttpUtility.UrlEncode(mCompanyID);
    querystring += "&model_id="       + HttpUtility.UrlEncode(model_id);
    querystring += "&attachment_id="  + HttpUtility.UrlEncode(attachment_id);

    // The optional identifiers are added only when non-empty. An omitted value is absent from the
    // request rather than sent as an empty parameter.
    if (!String.IsNullOrEmpty(attachment_version_id))
      querystring += "&attachment_version_id="  + HttpUtility.UrlEncode(attachment_version_id);
    if (!String.IsNullOrEmpty(object_path_id))
      querystring += "&object_path_id="  + HttpUtility.UrlEncode(object_path_id);

    // Make the call
    MakeAPICall("model/v1/attachment_delete", querystring,
                GlueHTTPConstants.HTTP_POST, GlueHTTPConstants.JSON, false, null);

    // Check the HTTP status code first, and return null if failed.
    if (mHttpStatusCode != HttpStatusCode.OK)
    {
      mAPISuccess = false;
      return result;
    }
    // We should have a response, if not this is an error condition.
    if (String.IsNullOrEmpty(mHttpResponseBody))
    {
      mLastError = Resources.ERROR_EMPTY_RESPONSE;
      return result;
    }
    try
    {
      // See description in the action_add API call for the serializer choice
      JavaScriptSerializer jsondec = new JavaScriptSerializer();
      result = jsondec.Deserialize<model_attachment_delete_response_v1>(mHttpResponseBody);
      mAPISuccess = true;
    }
    catch (Exception ex)
    {
      mAPISuccess = false;
      mLastError = Resources.ERROR_PARSE + ex.Message;
    }
    return result;
  }

  // Download an attachment file making the call.  
  public bool model_attachment_download(string model_id, string output_file, string attachment_id, string attachment_version_id = "")
  {
    // Binary GET whose response body is written to output_file. Only output_file is checked before
    // the request. The result is a bool, with details in mLastError.
    string querystring = "";

    // Is the REST config valid? Authentication Token is required here. 
    if (!ValidRESTConfig(true, true))
      return false;

    // Check for mandatory parameters
    if (String.IsNullOrEmpty(output_file))
    {
      mLastError = Resources.ERROR_INVALID_CALL_PARAMETERS;
      return false;
    }

    // Construct the query string
    Int64 timestamp = GetUNIXEpochTimestamp();
    querystring += "api_key="         + HttpUtility.UrlEncode(mAPIKey);
    querystring += "&timestamp="      + HttpUtility.UrlEncode(timestamp.ToString());
    querystring += "&sig="            + HttpUtility.UrlEncode(GenerateAPISignature(timestamp.ToString()));
    querystring += "&pretty="         + Convert.ToInt32(mPrettyResponse).ToString();
    querystring += "&auth_token="     + HttpUtility.UrlEncode(mAuthToken);
    querystring += "&company_id="     + HttpUtility.UrlEncode(mCompanyID);
    querystring += "&model_id="       + HttpUtility.UrlEncode(model_id);
    querystring += "&attachment_id="  + HttpUtility.UrlEncode(attachment_id);

    // Same rule as attachment_delete: the version parameter appears only when a value is given.
    if (!String.IsNullOrEmpty(attachment_version_id))
      querystring += "&attachment_version_id="  + HttpUtility.UrlEncode(attachment_version_id);

    // Make the call
    MakeAPICall("model/v1/attachment", querystring, GlueHTTPConstants.HTTP_GET, GlueHTTPConstants.HTTP_BINARY, false, null);

    // Check the HTTP status code first, and return null if failed.
    if (mHttpStatusCode != HttpStatusCode.OK)
    {
      mAPISuccess = false;
      return false;
    }

    // Try to write the file out. The HTTP response body has the binary contents.
    try
    {
      // WriteBufferToDisk's own return value becomes the result. An exception from it is turned
      // into ERROR_UNABLE_TO_WRITE_FILE followed by the exception message.
      mAPISuccess = WriteBufferToDisk(output_file, mHttpResponseBodyBinary, true);
    }
    catch (Exception ex)
    {
      mAPISuccess = false;
      mLastError = Resources.ERROR_UNABLE_TO_WRITE_FILE + " - " + ex.Message;
    }
    return mAPISuccess;
  }
}
}
