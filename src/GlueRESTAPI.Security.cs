/*
 * Wraps the service's security and system endpoints as blocking calls on one shared GlueRESTAPI
 * instance. Each method checks the configuration and its own arguments, then builds a URL-encoded
 * form string holding the API key, a timestamp and a signature over that timestamp. It sends that
 * string through MakeAPICall and turns the JSON reply into a typed response with
 * JavaScriptSerializer. Results travel through instance fields rather than exceptions: a failing
 * method returns null and leaves mAPISuccess and mLastError for the caller to read, and each call
 * overwrites them. The authenticate and login methods store the returned auth_token in mAuthToken,
 * and the other calls here that send auth_token reuse whatever was stored last.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Web;
using System.Web.Script.Serialization;
using Autodesk.Bim360.Glue.Entities;

namespace Autodesk.Glue
{
    public partial class GlueRESTAPI
    {
        /// <summary>
        /// Signs in with a bearer token by posting to security/v1/authenticate2. It returns the
        /// parsed response and keeps its auth_token for later calls, or returns null when the
        /// configuration check, the token check, the HTTP status or the parse fails.
        /// </summary>
        public security_authenticate_response_v1 security_authenticate2(String bearer_token, String product = "", bool more_details = false)
        {
            String data = "";
            security_authenticate_response_v1 ret = null;
            String secureTimestamp;

            // ValidRESTConfig is called here with (false, false), as in security_authenticate and
            // security_validate. The calls that send mAuthToken use (true, true), and
            // security_login and system_apikey use (false, true). A failed check returns null with
            // no request sent.
            if (!ValidRESTConfig(false, false))
            {
                return ret;
            }
            // A null or empty token stops the call before any network traffic, and mLastError
            // names the bad argument. mAPISuccess is not touched on this path.
            if (string.IsNullOrEmpty(bearer_token))
            {
                mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_INVALID_CALL_PARAMETERS;
                return ret;
            }


            // The one timestamp string is both sent and signed, so the timestamp field and the sig
            // field always describe the same moment. Reading the clock twice could make them
            // differ.
            secureTimestamp = GetUNIXEpochTimestamp().ToString();
            data += "api_key=" + HttpUtility.UrlEncode(mAPIKey);
            data += "&timestamp=" + HttpUtility.UrlEncode(secureTimestamp);
            data += "&sig=" + HttpUtility.UrlEncode(GenerateAPISignature(secureTimestamp));
            // Convert.ToInt32 maps the flag to 1 or 0, so a true mPrettyResponse sends "pretty=1"
            // and a false one sends "pretty=0".
            data += "&pretty=" + System.Convert.ToInt32(mPrettyResponse).ToString();
            data += "&company_id=" + HttpUtility.UrlEncode(mCompanyID);
            data += "&bearer_token=" + HttpUtility.UrlEncode(bearer_token);
            // The product and more_details fields are only appended when asked for. With the
            // defaults, the body ends at the bearer_token field.
            if (product != "")
            {
                data += "&product=" + HttpUtility.UrlEncode(product);
            }
            if (more_details)
            {
                data += "&more_details=1";
            }

            // The code reads mHttpStatusCode and mHttpResponseBody right after this call, so it
            // relies on MakeAPICall to fill both fields for this request.
            MakeAPICall("security/v1/authenticate2", data, GlueHTTPConstants.HTTP_POST, GlueHTTPConstants.JSON);
            // Any status other than 200, including other 2xx codes, counts as failure. mLastError
            // is not written here, so any message comes from elsewhere.
            if (mHttpStatusCode != HttpStatusCode.OK)
            {
                mAPISuccess = false;
                return ret;
            }
            // A 200 reply with no body is reported through mLastError. mAPISuccess is not changed
            // on this path.
            if (string.IsNullOrEmpty(mHttpResponseBody))
            {
                mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_EMPTY_RESPONSE;
                return ret;
            }
            try
            {
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                // Raising the limit to Int32.MaxValue lets large replies deserialize. Without it,
                // the serializer's default length limit would throw, and the catch below would
                // report a parse error.
                serializer.MaxJsonLength = Int32.MaxValue;
                ret = serializer.Deserialize<security_authenticate_response_v1>(mHttpResponseBody);
                // If the body deserializes to null, reading auth_token throws, and the catch turns
                // that into a parse error with ret still null.
                mAuthToken = ret.auth_token;
                mAPISuccess = true;
            }
            catch (Exception ex)
            {
                mAPISuccess = false;
                mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_PARSE + ex.Message;
            }
            return ret;
        }

        /// <summary>
        /// Signs in with an access key and secret by posting to security/v1/authenticate. It
        /// follows the same steps and failure rules as security_authenticate2, and only the
        /// credential fields in the body differ.
        /// </summary>
        public security_authenticate_response_v1 security_authenticate(String access_key, String access_secret, String product = "", bool more_details = false)
        {
            String data = "";
            security_authenticate_response_v1 ret = null;
            String secureTimestamp;

            if (!ValidRESTConfig(false, false))
            {
                return ret;
            }
            // Both the key and the secret must be non-empty. If either is missing, the call
            // returns null before the request is built.
            if (string.IsNullOrEmpty(access_key) || string.IsNullOrEmpty(access_secret))
            {
                mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_INVALID_CALL_PARAMETERS;
                return ret;
            }


            secureTimestamp = GetUNIXEpochTimestamp().ToString();
            data += "api_key=" + HttpUtility.UrlEncode(mAPIKey);
            data += "&timestamp=" + HttpUtility.UrlEncode(secureTimestamp);
            data += "&sig=" + HttpUtility.UrlEncode(GenerateAPISignature(secureTimestamp));
            data += "&pretty=" + System.Convert.ToInt32(mPrettyResponse).ToString();
            data += "&company_id=" + HttpUtility.UrlEncode(mCompanyID);
            // Both credentials are URL-encoded, so characters such as '&' or '=' in a secret
            // cannot split into extra form fields. For example, "a&b" is sent as "a%26b".
            data += "&access_key=" + HttpUtility.UrlEncode(access_key);
            data += "&access_secret=" + HttpUtility.UrlEncode(access_secret);
            if (product != "")
            {
                data += "&product=" + HttpUtility.UrlEncode(product);
            }
            if (more_details)
            {
                data += "&more_details=1";
            }
            // A successful parse replaces mAuthToken with the new token, and the later calls in
            // this class then send that token.
            MakeAPICall("security/v1/authenticate", data, GlueHTTPConstants.HTTP_POST, GlueHTTPConstants.JSON);
            if (mHttpStatusCode != HttpStatusCode.OK)
            {
                mAPISuccess = false;
                return ret;
            }
            if (string.IsNullOrEmpty(mHttpResponseBody))
            {
                mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_EMPTY_RESPONSE;
                return ret;
            }
            try
            {
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                serializer.MaxJsonLength = Int32.MaxValue;
                ret = serializer.Deserialize<security_authenticate_response_v1>(mHttpResponseBody);
                mAuthToken = ret.auth_token;
                mAPISuccess = true;
            }
            catch (Exception ex)
            {
                mAPISuccess = false;
                mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_PARSE + ex.Message;
            }
            return ret;
        }

        /// <summary>
        /// Signs in with a signed header string, posted as the signed_header field to
        /// security/v1/authenticate. On success, the returned auth_token is stored just as in the
        /// other sign-in methods.
        /// </summary>
        public security_authenticate_response_v1 security_authenticate_by_signed_header(String signedHeader, String product = "", bool more_details = false)
        {
            String data = "";
            security_authenticate_response_v1 ret = null;
            String secureTimestamp;

            if (!ValidRESTConfig(false, false))
            {
                return ret;
            }
            if (string.IsNullOrEmpty(signedHeader))
            {
                mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_INVALID_CALL_PARAMETERS;
                return ret;
            }


            secureTimestamp = GetUNIXEpochTimestamp().ToString();
            data += "api_key=" + HttpUtility.UrlEncode(mAPIKey);
            data += "&timestamp=" + HttpUtility.UrlEncode(secureTimestamp);
            data += "&sig=" + HttpUtility.UrlEncode(GenerateAPISignature(secureTimestamp));
            data += "&pretty=" + System.Convert.ToInt32(mPrettyResponse).ToString();
            data += "&company_id=" + HttpUtility.UrlEncode(mCompanyID);
            // The header text travels as one URL-encoded form value, so its own separators reach
            // the server unchanged inside that field.
            data += "&signed_header=" + HttpUtility.UrlEncode(signedHeader);
            if (product != "")
            {
                data += "&product=" + HttpUtility.UrlEncode(product);
            }
            if (more_details)
            {
                data += "&more_details=1";
            }
            MakeAPICall("security/v1/authenticate", data, GlueHTTPConstants.HTTP_POST, GlueHTTPConstants.JSON);
            if (mHttpStatusCode != HttpStatusCode.OK)
            {
                mAPISuccess = false;
                return ret;
            }
            if (string.IsNullOrEmpty(mHttpResponseBody))
            {
                mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_EMPTY_RESPONSE;
                return ret;
            }
            try
            {
                // Here the serializer is built without setting MaxJsonLength, so it uses
                // JavaScriptSerializer's default length limit.
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                ret = serializer.Deserialize<security_authenticate_response_v1>(mHttpResponseBody);
                // A null deserialize result makes this line throw, and the catch reports it as a
                // parse error.
                mAuthToken = ret.auth_token;
                mAPISuccess = true;
            }
            catch (Exception ex)
            {
                mAPISuccess = false;
                mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_PARSE + ex.Message;
            }
            return ret;
        }
        
        /// <summary>
        /// Renames the current company by posting new_company_name to security/v1/company_update.
        /// It returns the parsed reply or null, and it does not change mAuthToken.
        /// </summary>
        public company_update_response_v1 security_company_update(String new_company_name)
        {
            String data = "";
            company_update_response_v1 ret = null;
            String secureTimestamp;

            // This call sends mAuthToken and runs the configuration check with (true, true). The
            // new name itself is not checked for empty before sending.
            if (!ValidRESTConfig(true, true))
            {
                return ret;
            }


            secureTimestamp = GetUNIXEpochTimestamp().ToString();
            data += "api_key=" + HttpUtility.UrlEncode(mAPIKey);
            data += "&timestamp=" + HttpUtility.UrlEncode(secureTimestamp);
            data += "&sig=" + HttpUtility.UrlEncode(GenerateAPISignature(secureTimestamp));
            data += "&pretty=" + System.Convert.ToInt32(mPrettyResponse).ToString();
            data += "&auth_token=" + HttpUtility.UrlEncode(mAuthToken);
            data += "&company_id=" + HttpUtility.UrlEncode(mCompanyID);
            // UrlEncode turns spaces into '+' and reserved characters into percent escapes, so
            // "A&B Co" goes out as "A%26B+Co".
            data += "&new_company_name=" + HttpUtility.UrlEncode(new_company_name);
            MakeAPICall("security/v1/company_update", data, GlueHTTPConstants.HTTP_POST, GlueHTTPConstants.JSON);
            if (mHttpStatusCode != HttpStatusCode.OK)
            {
                mAPISuccess = false;
                return ret;
            }
            if (string.IsNullOrEmpty(mHttpResponseBody))
            {
                mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_EMPTY_RESPONSE;
                return ret;
            }
            try
            {
                // This parse uses the serializer's default maximum JSON length.
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                ret = serializer.Deserialize<company_update_response_v1>(mHttpResponseBody);
                mAPISuccess = true;
            }
            catch (Exception ex)
            {
                mAPISuccess = false;
                mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_PARSE + ex.Message;
            }
            return ret;
        }

        /// <summary>
        /// Posts requestId and userEnvironment to security/v1/generate_offline_token with the
        /// stored auth token. It returns the parsed token response, or null on any failure.
        /// </summary>
        public security_generate_offline_token_response_v1 security_generate_offline_token(String requestId, String userEnvironment)
        {
            String data = "";
            security_generate_offline_token_response_v1 ret = null;
            String secureTimestamp;

            if (!ValidRESTConfig(true, true))
            {
                return ret;
            }


            // Unlike most calls here, this body carries no pretty field, and neither argument is
            // checked for empty before it is encoded.
            secureTimestamp = GetUNIXEpochTimestamp().ToString();
            data += "api_key=" + HttpUtility.UrlEncode(mAPIKey);
            data += "&timestamp=" + HttpUtility.UrlEncode(secureTimestamp);
            data += "&sig=" + HttpUtility.UrlEncode(GenerateAPISignature(secureTimestamp));
            data += "&auth_token=" + HttpUtility.UrlEncode(mAuthToken).ToString();
            data += "&company_id=" + HttpUtility.UrlEncode(mCompanyID).ToString();
            data += "&request_id=" + HttpUtility.UrlEncode(requestId).ToString();
            data += "&user_environment=" + HttpUtility.UrlEncode(userEnvironment).ToString();

            MakeAPICall("security/v1/generate_offline_token", data, GlueHTTPConstants.HTTP_POST, GlueHTTPConstants.JSON);
            if (mHttpStatusCode != HttpStatusCode.OK)
            {
                mAPISuccess = false;
                return ret;
            }
            if (string.IsNullOrEmpty(mHttpResponseBody))
            {
                mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_EMPTY_RESPONSE;
                return ret;
            }
            try
            {
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                // The response is returned to the caller, but no field of it is copied into
                // instance state here.
                ret = serializer.Deserialize<security_generate_offline_token_response_v1>(mHttpResponseBody);
                mAPISuccess = true;
            }
            catch (Exception ex)
            {
                mAPISuccess = false;
                mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_PARSE + ex.Message;
            }
            return ret;
        }

        /// <summary>
        /// Posts to security/v1/disable with the stored auth token. The target is given by
        /// proxy_user_id and proxy_login_name, both optional. It returns the parsed reply or null.
        /// </summary>
        public security_disable_response_v1 security_disable(String proxy_user_id = "", String proxy_login_name = "")
        {
            String data = "";
            security_disable_response_v1 ret = null;
            String secureTimestamp;

            if (!ValidRESTConfig(true, true))
            {
                return ret;
            }


            secureTimestamp = GetUNIXEpochTimestamp().ToString();
            data += "api_key=" + HttpUtility.UrlEncode(mAPIKey);
            data += "&timestamp=" + HttpUtility.UrlEncode(secureTimestamp);
            data += "&sig=" + HttpUtility.UrlEncode(GenerateAPISignature(secureTimestamp));
            data += "&pretty=" + System.Convert.ToInt32(mPrettyResponse).ToString();
            data += "&auth_token=" + HttpUtility.UrlEncode(mAuthToken).ToString();
            data += "&company_id=" + HttpUtility.UrlEncode(mCompanyID).ToString();
            // Both proxy fields are always sent. With the defaults, they go out as empty values,
            // "proxy_user_id=&proxy_login_name=". Which one, if any, the server uses is decided on
            // its side.
            data += "&proxy_user_id=" + HttpUtility.UrlEncode(proxy_user_id);
            data += "&proxy_login_name=" + HttpUtility.UrlEncode(proxy_login_name);
            MakeAPICall("security/v1/disable", data, GlueHTTPConstants.HTTP_POST, GlueHTTPConstants.JSON);
            if (mHttpStatusCode != HttpStatusCode.OK)
            {
                mAPISuccess = false;
                return ret;
            }
            if (string.IsNullOrEmpty(mHttpResponseBody))
            {
                mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_EMPTY_RESPONSE;
                return ret;
            }
            try
            {
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                // Only mAPISuccess is updated on success. No token or company state changes here.
                ret = serializer.Deserialize<security_disable_response_v1>(mHttpResponseBody);
                mAPISuccess = true;
            }
            catch (Exception ex)
            {
                mAPISuccess = false;
                mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_PARSE + ex.Message;
            }
            return ret;
        }
        /// <summary>
        /// Mirrors security_disable but posts to security/v1/enable. The body and the result
        /// handling are the same.
        /// </summary>
        public security_enable_response_v1 security_enable(String proxy_user_id = "", String proxy_login_name = "")
        {
            String data = "";
            security_enable_response_v1 ret = null;
            String secureTimestamp;

            if (!ValidRESTConfig(true, true))
            {
                return ret;
            }


            secureTimestamp = GetUNIXEpochTimestamp().ToString();
            data += "api_key=" + HttpUtility.UrlEncode(mAPIKey);
            data += "&timestamp=" + HttpUtility.UrlEncode(secureTimestamp);
            data += "&sig=" + HttpUtility.UrlEncode(GenerateAPISignature(secureTimestamp));
            data += "&pretty=" + System.Convert.ToInt32(mPrettyResponse).ToString();
            data += "&auth_token=" + HttpUtility.UrlEncode(mAuthToken).ToString();
            data += "&company_id=" + HttpUtility.UrlEncode(mCompanyID).ToString();
            // As in security_disable, the two proxy fields are sent even when empty.
            data += "&proxy_user_id=" + HttpUtility.UrlEncode(proxy_user_id);
            data += "&proxy_login_name=" + HttpUtility.UrlEncode(proxy_login_name);
            MakeAPICall("security/v1/enable", data, GlueHTTPConstants.HTTP_POST, GlueHTTPConstants.JSON);
            if (mHttpStatusCode != HttpStatusCode.OK)
            {
                mAPISuccess = false;
                return ret;
            }
            if (string.IsNullOrEmpty(mHttpResponseBody))
            {
                mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_EMPTY_RESPONSE;
                return ret;
            }
            try
            {
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                // On success, the reply object is returned and mAPISuccess is set. The parse error
                // path leaves ret null.
                ret = serializer.Deserialize<security_enable_response_v1>(mHttpResponseBody);
                mAPISuccess = true;
            }
            catch (Exception ex)
            {
                mAPISuccess = false;
                mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_PARSE + ex.Message;
            }
            return ret;
        }
        /// <summary>
        /// Invites a user by email through security/v1/invite. The call can also send an email with
        /// an optional message and attach the new user to listed projects. It returns the parsed
        /// reply or null.
        /// </summary>
        public security_invite_response_v1 security_invite(String email, GlueUserTypes user_type = GlueUserTypes.Full, bool send_email = true, String message = "", IEnumerable<String> projectIds = null)
        {
            String data = "";
            security_invite_response_v1 ret = null;
            String secureTimestamp;

            if (!ValidRESTConfig(true, true))
            {
                return ret;
            }
            // Only the email is checked. An empty email stops the call before the request is
            // built.
            if (string.IsNullOrEmpty(email))
            {
                mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_INVALID_CALL_PARAMETERS;
                return ret;
            }


            secureTimestamp = GetUNIXEpochTimestamp().ToString();
            data += "api_key=" + HttpUtility.UrlEncode(mAPIKey);
            data += "&timestamp=" + HttpUtility.UrlEncode(secureTimestamp);
            data += "&sig=" + HttpUtility.UrlEncode(GenerateAPISignature(secureTimestamp));
            data += "&pretty=" + System.Convert.ToInt32(mPrettyResponse).ToString();
            data += "&auth_token=" + HttpUtility.UrlEncode(mAuthToken);
            data += "&company_id=" + HttpUtility.UrlEncode(mCompanyID);
            data += "&email=" + HttpUtility.UrlEncode(email);
            // The enum's integer value indexes USER_TYPE_TAGS, so the tag sent depends on the enum
            // order matching the array order. A value past the array's end throws here, before the
            // try block, and that exception reaches the caller.
            data += "&user_type=" + HttpUtility.UrlEncode(GlueRESTAPI.USER_TYPE_TAGS[(int)user_type]);
            // The message is only sent together with send_email=1. Passing a message with
            // send_email false drops it. When send_email is false, no send_email field is sent at
            // all.
            if (send_email)
            {
                data += "&send_email=1";
                if (!String.IsNullOrEmpty(message))
                {
                    data += "&message=" + HttpUtility.UrlEncode(message);
                }
            }
            // The project ids are joined with ';' into one field. For example, ["p1","p2"] becomes
            // "p1;p2" and is encoded as "p1%3bp2". An empty list, or a list of only one empty
            // string, joins to "" and the field is left out.
            if (projectIds != null)
            {
                String value = String.Join(";", projectIds);
                if (!String.IsNullOrEmpty(value))
                {
                    data += "&project_ids=" + HttpUtility.UrlEncode(value);
                }
            }
            MakeAPICall("security/v1/invite", data, GlueHTTPConstants.HTTP_POST, GlueHTTPConstants.JSON);
            if (mHttpStatusCode != HttpStatusCode.OK)
            {
                mAPISuccess = false;
                return ret;
            }
            if (string.IsNullOrEmpty(mHttpResponseBody))
            {
                mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_EMPTY_RESPONSE;
                return ret;
            }
            try
            {
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                // The parsed reply is returned as is. No instance field besides mAPISuccess
                // changes.
                ret = serializer.Deserialize<security_invite_response_v1>(mHttpResponseBody);
                mAPISuccess = true;
            }
            catch (Exception ex)
            {
                mAPISuccess = false;
                mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_PARSE + ex.Message;
            }
            return ret;
        }
        /// <summary>
        /// Repeats an invitation for an existing proxy user through security/v1/invite_repeat. It
        /// can resend the email to a given address and add project ids. It returns the parsed reply
        /// or null.
        /// </summary>
        public security_invite_repeat_response_v1 security_invite_repeat(String proxy_user_id, bool send_email = true, String email = "", IEnumerable<String> projectIds = null)
        {
            String data = "";
            security_invite_repeat_response_v1 ret = null;
            String secureTimestamp;

            if (!ValidRESTConfig(true, true))
            {
                return ret;
            }
            // proxy_user_id is the only required argument. The email may stay empty.
            if (string.IsNullOrEmpty(proxy_user_id))
            {
                mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_INVALID_CALL_PARAMETERS;
                return ret;
            }


            secureTimestamp = GetUNIXEpochTimestamp().ToString();
            data += "api_key=" + HttpUtility.UrlEncode(mAPIKey);
            data += "&timestamp=" + HttpUtility.UrlEncode(secureTimestamp);
            data += "&sig=" + HttpUtility.UrlEncode(GenerateAPISignature(secureTimestamp));
            data += "&pretty=" + System.Convert.ToInt32(mPrettyResponse).ToString();
            data += "&auth_token=" + HttpUtility.UrlEncode(mAuthToken).ToString();
            data += "&company_id=" + HttpUtility.UrlEncode(mCompanyID).ToString();
            data += "&proxy_user_id=" + HttpUtility.UrlEncode(proxy_user_id);
            // When send_email is false, the field is omitted rather than sent as 0.
            if (send_email)
            {
                data += "&send_email=1";
            }
            // The email field is always present, and it is sent empty when the default is kept.
            // This differs from security_invite, where the address is required.
            data += "&email=" + HttpUtility.UrlEncode(email);
            if (projectIds != null)
            {
                // The project list is handled the same way as in security_invite: ';'-joined,
                // URL-encoded, and skipped when it joins to an empty string.
                String value = String.Join(";", projectIds);
                if (!String.IsNullOrEmpty(value))
                {
                    data += "&project_ids=" + HttpUtility.UrlEncode(value);
                }
            }
            MakeAPICall("security/v1/invite_repeat", data, GlueHTTPConstants.HTTP_POST, GlueHTTPConstants.JSON);
            if (mHttpStatusCode != HttpStatusCode.OK)
            {
                mAPISuccess = false;
                return ret;
            }
            if (string.IsNullOrEmpty(mHttpResponseBody))
            {
                mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_EMPTY_RESPONSE;
                return ret;
            }
            try
            {
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                ret = serializer.Deserialize<security_invite_repeat_response_v1>(mHttpResponseBody);
                mAPISuccess = true;
            }
            catch (Exception ex)
            {
                mAPISuccess = false;
                mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_PARSE + ex.Message;
            }
            return ret;
        }

        /// <summary>
        /// Ends the session by posting the stored auth token to security/v1/logout. It returns the
        /// parsed reply or null.
        /// </summary>
        public security_logout_response_v1 security_logout()
        {
            String data = "";
            security_logout_response_v1 ret = null;
            String secureTimestamp;

            if (!ValidRESTConfig(true, true))
            {
                return ret;
            }


            // The body carries only the common fields plus auth_token and company_id. The method
            // takes no arguments to check.
            secureTimestamp = GetUNIXEpochTimestamp().ToString();
            data += "api_key=" + HttpUtility.UrlEncode(mAPIKey);
            data += "&timestamp=" + HttpUtility.UrlEncode(secureTimestamp);
            data += "&sig=" + HttpUtility.UrlEncode(GenerateAPISignature(secureTimestamp));
            data += "&pretty=" + System.Convert.ToInt32(mPrettyResponse).ToString();
            data += "&auth_token=" + HttpUtility.UrlEncode(mAuthToken).ToString();
            data += "&company_id=" + HttpUtility.UrlEncode(mCompanyID).ToString();
            MakeAPICall("security/v1/logout", data, GlueHTTPConstants.HTTP_POST, GlueHTTPConstants.JSON);
            if (mHttpStatusCode != HttpStatusCode.OK)
            {
                mAPISuccess = false;
                return ret;
            }
            if (string.IsNullOrEmpty(mHttpResponseBody))
            {
                mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_EMPTY_RESPONSE;
                return ret;
            }
            try
            {
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                // mAuthToken is not changed by this method, even after a successful logout.
                ret = serializer.Deserialize<security_logout_response_v1>(mHttpResponseBody);
                mAPISuccess = true;
            }
            catch (Exception ex)
            {
                mAPISuccess = false;
                mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_PARSE + ex.Message;
            }
            return ret;
        }

        /// <summary>
        /// Signs in with a login name and password through security/v1/login. On success, it stores
        /// the returned auth_token in mAuthToken for later calls.
        /// </summary>
        public security_login_response_v1 security_login(String login_name, String password)
        {
            String data = "";
            security_login_response_v1 ret = null;
            String secureTimestamp;

            // The configuration check here uses (false, true), and the body sends no auth_token,
            // since this call is what produces one.
            if (!ValidRESTConfig(false, true))
            {
                return ret;
            }
            // Both the name and the password must be non-empty. Otherwise the call returns null
            // with an invalid-parameter message.
            if (string.IsNullOrEmpty(login_name) || string.IsNullOrEmpty(password))
            {
                mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_INVALID_CALL_PARAMETERS;
                return ret;
            }


            secureTimestamp = GetUNIXEpochTimestamp().ToString();
            data += "api_key=" + HttpUtility.UrlEncode(mAPIKey);
            data += "&timestamp=" + HttpUtility.UrlEncode(secureTimestamp);
            data += "&sig=" + HttpUtility.UrlEncode(GenerateAPISignature(secureTimestamp));
            data += "&pretty=" + System.Convert.ToInt32(mPrettyResponse).ToString();
            data += "&company_id=" + HttpUtility.UrlEncode(mCompanyID).ToString();
            data += "&login_name=" + HttpUtility.UrlEncode(login_name);
            // The password is URL-encoded like every other field, so characters such as '+' arrive
            // intact as "%2b" rather than being read back as a space.
            data += "&password=" + HttpUtility.UrlEncode(password);
            MakeAPICall("security/v1/login", data, GlueHTTPConstants.HTTP_POST, GlueHTTPConstants.JSON);
            if (mHttpStatusCode != HttpStatusCode.OK)
            {
                mAPISuccess = false;
                return ret;
            }
            if (string.IsNullOrEmpty(mHttpResponseBody))
            {
                mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_EMPTY_RESPONSE;
                return ret;
            }
            try
            {
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                // As in the authenticate methods, the length limit is raised to Int32.MaxValue
                // before parsing.
                serializer.MaxJsonLength = Int32.MaxValue;
                ret = serializer.Deserialize<security_login_response_v1>(mHttpResponseBody);
                // A null parse result throws here and is reported as a parse error, so mAuthToken
                // is only replaced after a non-null reply.
                mAuthToken = ret.auth_token;
                mAPISuccess = true;
            }
            catch (Exception ex)
            {
                mAPISuccess = false;
                mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_PARSE + ex.Message;
            }
            return ret;
        }
        /// <summary>
        /// Checks a login name and password through security/v1/validate and returns the parsed
        /// company list, or null on failure. Unlike security_login, it does not store any token.
        /// </summary>
        public user_company_list security_validate(String login_name, String password, bool more_details_bool = false)
        {
            String data = "";
            user_company_list ret = null;
            String secureTimestamp;
            String more_details;

            if (!ValidRESTConfig(false, false))
            {
                return ret;
            }
            if (string.IsNullOrEmpty(login_name) || string.IsNullOrEmpty(password))
            {
                mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_INVALID_CALL_PARAMETERS;
                return ret;
            }
            // more_details is always sent, as "1" or "0". The authenticate methods instead send
            // only "more_details=1" and omit the field otherwise.
            more_details = (more_details_bool ? "1" : "0");

            secureTimestamp = GetUNIXEpochTimestamp().ToString();
            data += "api_key=" + HttpUtility.UrlEncode(mAPIKey);
            data += "&timestamp=" + HttpUtility.UrlEncode(secureTimestamp);
            data += "&sig=" + HttpUtility.UrlEncode(GenerateAPISignature(secureTimestamp));
            data += "&pretty=" + System.Convert.ToInt32(mPrettyResponse).ToString();
            // This body includes the stored auth_token and the login credentials together. The
            // configuration check above uses (false, false), like the authenticate methods.
            data += "&auth_token=" + HttpUtility.UrlEncode(mAuthToken);
            data += "&company_id=" + HttpUtility.UrlEncode(mCompanyID);
            data += "&login_name=" + HttpUtility.UrlEncode(login_name);
            data += "&password=" + HttpUtility.UrlEncode(password);
            data += "&more_details=" + HttpUtility.UrlEncode(more_details);
            MakeAPICall("security/v1/validate", data, GlueHTTPConstants.HTTP_POST, GlueHTTPConstants.JSON);
            if (mHttpStatusCode != HttpStatusCode.OK)
            {
                mAPISuccess = false;
                return ret;
            }
            if (string.IsNullOrEmpty(mHttpResponseBody))
            {
                mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_EMPTY_RESPONSE;
                return ret;
            }
            try
            {
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                // The reply deserializes into user_company_list with the serializer's default
                // maximum JSON length.
                ret = serializer.Deserialize<user_company_list>(mHttpResponseBody);
                mAPISuccess = true;
            }
            catch (Exception ex)
            {
                mAPISuccess = false;
                mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_PARSE + ex.Message;
            }
            return ret;
        }

        /// <summary>
        /// Fetches API key information from system/v1/apikey and returns the parsed reply, or null
        /// on failure.
        /// </summary>
        public system_apikey_response_v1 system_apikey()
        {
            String data = "";
            system_apikey_response_v1 ret = null;
            String secureTimestamp;

            if (!ValidRESTConfig(false, true))
            {
                return ret;
            }


            // The same signed field set as the other calls is built here, without an auth_token.
            secureTimestamp = GetUNIXEpochTimestamp().ToString();
            data += "api_key=" + HttpUtility.UrlEncode(mAPIKey);
            data += "&timestamp=" + HttpUtility.UrlEncode(secureTimestamp);
            data += "&sig=" + HttpUtility.UrlEncode(GenerateAPISignature(secureTimestamp));
            data += "&pretty=" + System.Convert.ToInt32(mPrettyResponse).ToString();
            data += "&company_id=" + HttpUtility.UrlEncode(mCompanyID).ToString();
            // This is the only call in the file that uses HTTP_GET. The same data string is handed
            // to MakeAPICall, which decides how to send it for that method.
            MakeAPICall("system/v1/apikey", data, GlueHTTPConstants.HTTP_GET, GlueHTTPConstants.JSON);
            if (mHttpStatusCode != HttpStatusCode.OK)
            {
                mAPISuccess = false;
                return ret;
            }
            if (string.IsNullOrEmpty(mHttpResponseBody))
            {
                mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_EMPTY_RESPONSE;
                return ret;
            }
            try
            {
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                // Success sets only mAPISuccess. The parsed key data is returned to the caller and
                // not kept in instance state.
                ret = serializer.Deserialize<system_apikey_response_v1>(mHttpResponseBody);
                mAPISuccess = true;
            }
            catch (Exception ex)
            {
                mAPISuccess = false;
                mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_PARSE + ex.Message;
            }
            return ret;
        }
    }
}
