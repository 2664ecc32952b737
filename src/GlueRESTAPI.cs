/*
 * Holds the client's configuration and the outcome of its last HTTP call, and sends the calls for
 * every API area. MakeAPICall sends ordinary calls, and MakeFileMultipartPostAPICallAsync sends
 * upload chunks. Both clear the previous answer with ResetResponse. They fill the shared status,
 * body, header and error fields through ReadResponse, or through ReadErrorResponse when the server
 * refuses the call, and then record the time taken. Each call overwrites these fields, so read
 * them before making the next call. ValidRESTConfig checks the configuration and clears APISuccess
 * before a call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using Properties = GlueRESTAPIClient.Properties;

namespace Autodesk.Glue
{
    /// <summary>
    /// C# client of the BIM 360 Glue REST API: the state of the client and the HTTP work shared by all API areas.
    /// </summary>
    public partial class GlueRESTAPI
    {
        #region Constants
        /// <summary>
        /// 1024 * 1024 = 1,048,576 bytes, one mebibyte.
        /// </summary>
        private const Int64 MODEL_UPLOAD_CHUNK_SIZE = 1024 * 1024;
        private const Int64 ATTACHMENT_UPLOAD_CHUNK_SIZE = 1024 * 1024;
        private const Int64 POINT_UPLOAD_CHUNK_SIZE = 1024 * 1024;
        private const Int64 THUMBNAIL_MAX_SIZE = 1024 * 1024;
        private const Int32 MAX_CHUNK_UPLOAD_RETRY = 3;
        /// <summary>
        /// HttpWebRequest.Timeout is in milliseconds: 100000 ms is 100 seconds.
        /// </summary>
        private const Int32 DEFAULT_REQUEST_TIMEOUT = 100000;

        // Tags of GlueUserTypes, indexed by (int)GlueUserTypes
        private static readonly String[] USER_TYPE_TAGS = { "full" };
        #endregion

        #region Class Members
        private String mURLBase = "";
        private String mAPIKey = "";
        private String mAPISecret = "";
        private String mCompanyID = "";
        /// <summary>
        /// ValidRESTConfig fails while this is empty, unless it is called with useAuthToken false.
        /// </summary>
        private String mAuthToken = "";
        private Boolean mPrettyResponse = false;

        /// <summary>
        /// ValidRESTConfig resets this to false, and MakeAPICall never sets it, so a caller must
        /// set it after a plain call.
        /// </summary>
        private Boolean mAPISuccess = false;
        private String mLastError = "";
        private HttpStatusCode mHttpStatusCode = 0;
        private String mHttpResponseBody = "";
        private byte[] mHttpResponseBodyBinary = null;
        private String mHttpResponseHeader = "";
        private WebHeaderCollection mHTTPHeaders = null;
        private float mExecutionTime = 0;
        private Int32 mRequestTimeout = DEFAULT_REQUEST_TIMEOUT;
        /// <summary>
        /// A value of -1 means no range. MakeAPICall adds a Range header only when both ends are 0
        /// or more, then resets both to -1, so a range applies to a single call.
        /// </summary>
        private Int64 mByteRangeStart = -1;
        private Int64 mByteRangeEnd = -1;

        /// <summary>
        /// This is non-null only while a multipart chunk is being sent, so that CancelUpload can
        /// abort it.
        /// </summary>
        private HttpWebRequest mUploadRequest = null;
        private Boolean mCancelUpload = false;
        private Int64 mUploadTotalSize = 0;
        private Int64 mCurrentOffset = 0;
        private Action<String, Int32> mUploadProgressCallback = null;
        #endregion

        /// <summary>
        /// Create a client of the Glue REST API.
        /// </summary>
        /// <param name="url_base">The base URL of the API, e.g. https://b4.autodesk.com/api/</param>
        /// <param name="api_key">The API key of the application.</param>
        /// <param name="api_secret">The API secret of the application.</param>
        /// <param name="company_id">The company id the calls are scoped to.</param>
        public GlueRESTAPI(String url_base, String api_key, String api_secret, String company_id)
        {
            mURLBase = url_base;
            mAPIKey = api_key;
            mAPISecret = api_secret;
            mCompanyID = company_id;
        }

        /// <summary>The error of the last call, empty when it had none.</summary>
        public String LastError { get { return mLastError; } }

        /// <summary>True when the last call succeeded.</summary>
        public Boolean APISuccess { get { return mAPISuccess; } }

        /// <summary>The HTTP status of the last call's answer.</summary>
        public HttpStatusCode HttpStatusCode { get { return mHttpStatusCode; } }

        /// <summary>The seconds the last call (or whole upload) took.</summary>
        public float ExecutionTime { get { return mExecutionTime; } }

        /// <summary>
        /// Cancel the running upload: the current chunk is aborted and no further chunk is sent.
        /// </summary>
        public void CancelUpload()
        {
            mCancelUpload = true;

            // Copied to a local so that the upload's finally block clearing the field between the
            // null check and Abort cannot cause a null dereference.
            HttpWebRequest request = mUploadRequest;
            if (request != null)
            {
                request.Abort();
            }
        }

        private Boolean ValidRESTConfig(Boolean useAuthToken = true, Boolean useCompanyID = true)
        {
            // Failure is marked up front, so every early return leaves APISuccess false.
            mAPISuccess = false;

            // URL base, key and secret are always required. The token and company id are required
            // only when asked for, and the first failing check sets LastError.
            if (String.IsNullOrEmpty(mURLBase) || String.IsNullOrEmpty(mAPIKey) || String.IsNullOrEmpty(mAPISecret))
            {
                mLastError = Properties.Resources.ERROR_INVALID_REST_CONFIG;
                return false;
            }

            if (useAuthToken && String.IsNullOrEmpty(mAuthToken))
            {
                mLastError = Properties.Resources.ERROR_NO_AUTH_TOKEN;
                return false;
            }

            if (useCompanyID && String.IsNullOrEmpty(mCompanyID))
            {
                mLastError = Properties.Resources.ERROR_NO_COMPANY_ID;
                return false;
            }

            return true;
        }

        private Int32 GetUNIXEpochTimestamp()
        {
            // Whole seconds since 1970-01-01 UTC, truncated to Int32.
            return (Int32)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
        }

        private String GenerateAPISignature(String timestamp)
        {
            using (MD5 md5 = MD5.Create())
            {
                // The hash input is the key, the secret and the timestamp joined with no
                // separator, encoded as UTF-8.
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(mAPIKey + mAPISecret + timestamp));

                StringBuilder sb = new StringBuilder();
                foreach (byte b in hash)
                {
                    // "x2" writes each byte as two lowercase, zero-padded hex digits, for example
                    // 0x0A as "0a", so the 16-byte MD5 gives 32 characters.
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }

        private String BuildURL(String call)
        {
            // TrimEnd removes every trailing slash, so "host/api/" or "host/api" with
            // "model/v1/list" both give "host/api/model/v1/list".
            return mURLBase.TrimEnd('/') + "/" + call;
        }

        /// <summary>
        /// mAPISuccess and mExecutionTime are not reset here.
        /// </summary>
        private void ResetResponse()
        {
            mLastError = "";
            mHttpStatusCode = 0;
            mHttpResponseBody = "";
            mHttpResponseBodyBinary = null;
            mHttpResponseHeader = "";
            mHTTPHeaders = null;
        }

        /// <summary>
        /// Send a call. GET and HEAD carry the arguments in the query, POST in a form body, or in the query
        /// when a body stream is given. JSON answers land in mHttpResponseBody, others in mHttpResponseBodyBinary.
        /// </summary>
        private void MakeAPICall(String call, String arguments, String method, String format, Boolean readHeaders = false, Stream body = null)
        {
            ResetResponse();
            DateTime startTime = DateTime.Now;
            Boolean json = (format == GlueHTTPConstants.JSON);

            // A JSON call gets the format constant appended as an extension, and other formats use
            // the bare call path.
            String url = BuildURL(call) + (json ? "." + GlueHTTPConstants.JSON : "");
            // The arguments go in the query for every method except a POST with no body stream.
            // "?" is added even when the arguments are empty.
            if (method != GlueHTTPConstants.HTTP_POST || body != null)
            {
                url += "?" + arguments;
            }

            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = method;
                request.Timeout = mRequestTimeout;

                if (mByteRangeStart >= 0 && mByteRangeEnd >= 0)
                {
                    request.AddRange(mByteRangeStart, mByteRangeEnd);
                }
                // Cleared on every call that gets this far, so a range set for one request never
                // carries over to the next.
                mByteRangeStart = -1;
                mByteRangeEnd = -1;

                if (method == GlueHTTPConstants.HTTP_POST)
                {
                    // A form POST sends the arguments as a URL-encoded body, and a stream POST
                    // sends raw bytes.
                    request.ContentType = (body == null) ? "application/x-www-form-urlencoded" : "application/octet-stream";
                    using (Stream requestStream = request.GetRequestStream())
                    {
                        if (body == null)
                        {
                            byte[] form = Encoding.UTF8.GetBytes(arguments);
                            requestStream.Write(form, 0, form.Length);
                        }
                        else
                        {
                            // Copies from the stream's current position. The caller keeps
                            // ownership of the stream, and it is not disposed here.
                            body.CopyTo(requestStream);
                        }
                    }
                }

                // GetResponse throws a WebException for error statuses, which is caught below.
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    ReadResponse(response, json, readHeaders);
                }
            }
            catch (WebException ex)
            {
                ReadErrorResponse(ex);
            }
            catch (Exception ex)
            {
                // Other failures leave the status at 0, with only the exception message recorded.
                mLastError = ex.Message;
            }

            // Time is measured even when the call failed.
            mExecutionTime = (float)(DateTime.Now - startTime).TotalSeconds;
        }

        /// <summary>
        /// POST a multipart/form-data request (an upload chunk). mUploadRequest holds the request while it runs.
        /// </summary>
        private async Task<Boolean> MakeFileMultipartPostAPICallAsync(String call, MultipartPostData data, String fileName, Action<String, Int32> callback)
        {
            ResetResponse();
            DateTime startTime = DateTime.Now;

            // The tick count in hex makes the boundary differ from call to call.
            String boundary = "----GlueRESTAPIBoundary" + DateTime.Now.Ticks.ToString("x");
            byte[] body = data.ToMultipartBody(boundary);

            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(BuildURL(call));
                request.Method = GlueHTTPConstants.HTTP_POST;
                request.Timeout = mRequestTimeout;
                request.ContentType = "multipart/form-data; boundary=" + boundary;
                // The whole multipart body is built in memory first, so its exact length is known.
                request.ContentLength = body.Length;
                // Published before any I/O, so CancelUpload can abort the request either during
                // the write or while waiting for the answer. An aborted request throws a
                // WebException, which is handled below.
                mUploadRequest = request;

                using (Stream requestStream = await request.GetRequestStreamAsync().ConfigureAwait(false))
                {
                    await requestStream.WriteAsync(body, 0, body.Length).ConfigureAwait(false);
                }

                using (HttpWebResponse response = (HttpWebResponse)await request.GetResponseAsync().ConfigureAwait(false))
                {
                    ReadResponse(response, true, false);
                }
            }
            catch (WebException ex)
            {
                ReadErrorResponse(ex);
            }
            catch (Exception ex)
            {
                mLastError = ex.Message;
            }
            finally
            {
                // Cleared on every path, so CancelUpload never aborts a finished request.
                mUploadRequest = null;
            }

            mExecutionTime = (float)(DateTime.Now - startTime).TotalSeconds;
            // Only 200 counts as success; any other status, including other 2xx codes, returns
            // false.
            mAPISuccess = (mHttpStatusCode == HttpStatusCode.OK);
            return mAPISuccess;
        }

        private void ReadResponse(HttpWebResponse response, Boolean json, Boolean readHeaders)
        {
            mHttpStatusCode = response.StatusCode;

            if (readHeaders)
            {
                // Headers are kept only when the caller asks for them.
                mHTTPHeaders = response.Headers;
                mHttpResponseHeader = response.Headers.ToString();
            }

            using (Stream responseStream = response.GetResponseStream())
            using (MemoryStream buffer = new MemoryStream())
            {
                // The whole answer is buffered in memory before it is stored as UTF-8 text or as
                // raw bytes.
                responseStream.CopyTo(buffer);
                if (json)
                {
                    mHttpResponseBody = Encoding.UTF8.GetString(buffer.ToArray());
                }
                else
                {
                    mHttpResponseBodyBinary = buffer.ToArray();
                }
            }
        }

        // A refused call keeps its status and the server's message; no answer at all keeps the exception's message.
        private void ReadErrorResponse(WebException ex)
        {
            HttpWebResponse response = ex.Response as HttpWebResponse;
            // There is no response object when the server never answered, for example on a
            // timeout, a name lookup failure or an aborted request.
            if (response == null)
            {
                mLastError = ex.Message;
                return;
            }

            using (response)
            {
                mHttpStatusCode = response.StatusCode;
                String text;
                using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                {
                    text = reader.ReadToEnd();
                }

                // Fallback order: the "message" field of a JSON answer, then the raw answer text,
                // then the exception message. For example, an answer of {"message":"Invalid
                // token"} gives "Invalid token".
                mLastError = String.IsNullOrEmpty(text) ? ex.Message : text;
                try
                {
                    Dictionary<String, Object> error = new JavaScriptSerializer().Deserialize<Dictionary<String, Object>>(text);
                    if (error != null && error.ContainsKey("message"))
                    {
                        mLastError = Convert.ToString(error["message"]);
                    }
                }
                catch (Exception)
                {
                    // Not a JSON error answer: keep its text
                }
            }
        }

        private Boolean WriteBufferToDisk(String fileName, byte[] buffer, Boolean overwrite)
        {
            // An existing file is refused unless overwrite is true. Exceptions from WriteAllBytes
            // reach the caller.
            if (!overwrite && File.Exists(fileName))
            {
                mLastError = Properties.Resources.ERROR_UNABLE_TO_WRITE_FILE + " - " + fileName;
                return false;
            }

            File.WriteAllBytes(fileName, buffer);
            return true;
        }

        // Unzip a gzip answer into mHttpResponseBody
        private void DecompressResponse()
        {
            // Runs only on a 200 answer whose body was read as binary, meaning a non-JSON call.
            if (mHttpStatusCode != HttpStatusCode.OK || mHttpResponseBodyBinary == null)
            {
                return;
            }

            try
            {
                using (GZipStream gzip = new GZipStream(new MemoryStream(mHttpResponseBodyBinary), CompressionMode.Decompress))
                using (StreamReader reader = new StreamReader(gzip, Encoding.UTF8))
                {
                    mHttpResponseBody = reader.ReadToEnd();
                }
            }
            catch (Exception ex)
            {
                // The status is reset to 0 so that callers checking for OK treat an unreadable
                // archive as a failure.
                mHttpStatusCode = 0;
                mLastError = Properties.Resources.ERROR_PARSE + ex.Message;
            }
        }
    }
}
