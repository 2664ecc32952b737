using System;
using System.IO;
using System.Net;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Web;
using System.Web.Script.Serialization;

using Autodesk.Bim360.Glue.Entities;
using Properties = GlueRESTAPIClient.Properties;

namespace Autodesk.Glue
{
    /// <summary>
    /// C# Wrapper for the Glue REST API
    /// </summary>
    public partial class GlueRESTAPI
    {
        #region Class Members
        /// <summary>
        /// Uploads a new Attachment to a model
        /// </summary>
        /// <param name="model_id">[required] the id of the model to attach the file to</param>
        /// <param name="attachment_file_on_disk">the file to upload</param>
        /// <param name="selected_objects_json_string">json array as a string of object ids that in the accepted format of v1 or v2</param>
        /// <param name="attachment_version_id">if this upload is a version to an existing attachment, the attachment version id to supercede</param>
        /// <param name="aCallback">instance of a class with a callback method to let the program using this code know what is going on.</param>
        /// <returns>Attachment upload response</returns>
        /// <example>
        /// <code>
        /// var result = await attachment_upload("test-model", "path/to/the/attachment.jpg", "[]");
        /// </code>
        /// </example>
        public async Task<model_attachment_upload_response_v1> attachment_upload(
            string model_id,
            string attachment_file_on_disk,
            string selected_objects_json_string,
            string attachment_version_id = "",
            Action<string, int> aCallback = null)
        {
            // Uploads a new attachment in chunks, or, when attachment_version_id is given, makes a
            // single form post with no file content. mCancelUpload is cleared first so that a
            // cancel flag from an earlier upload does not carry into this one.
            mCancelUpload = false;
            // A non-null mUploadRequest marks an upload already in progress on this instance. A
            // second call fails at once instead of interleaving its posts with the first.
            if (null != mUploadRequest)
            {
                mAPISuccess = false;
                mLastError = Properties.Resources.ERROR_UPLOAD_ACTIVE;
                return null;
            }

            if (!ValidRESTConfig(true))
            {
                return null;
            }

            if (string.IsNullOrEmpty(model_id) || 
                string.IsNullOrEmpty(attachment_file_on_disk))
            {
                mLastError = Properties.Resources.ERROR_INVALID_CALL_PARAMETERS;
                return null;
            }

            // The start time is taken after validation, so mExecutionTime covers only the file
            // handling and network calls.
            DateTime startTime = DateTime.Now;

            // FileInfo.Length throws FileNotFoundException when the file does not exist. It is not
            // caught here, so the exception reaches the caller.
            mUploadTotalSize = new FileInfo(attachment_file_on_disk).Length;
            // An empty file is rejected for a new attachment because it would give zero chunks and
            // no post at all. With a version id the file is never sent, so a size of zero is
            // allowed.
            if (mUploadTotalSize == 0 && string.IsNullOrEmpty(attachment_version_id))
            {
                mLastError = Properties.Resources.ERROR_INVALID_CALL_PARAMETERS;
                return null;
            }

            // sentCounter and mCurrentOffset advance together by the same amount after each chunk.
            // mCurrentOffset is the file position the next read starts from.
            long sentCounter = 0;
            mCurrentOffset = 0;

            // Chunk numbers run from 1 to chunk_total.
            int chunk_number = 1;
            // This is ceiling division: whole chunks plus one for any remainder. For a file of 2.5
            // chunk sizes, the division gives 2 and the remainder adds 1, so chunk_total is 3. The
            // cast to int needs the count to stay below Int32.MaxValue.
            int chunk_total = (int)(mUploadTotalSize / ATTACHMENT_UPLOAD_CHUNK_SIZE);
            if (mUploadTotalSize % ATTACHMENT_UPLOAD_CHUNK_SIZE > 0)
                chunk_total++;

            int percComplete = 0;
            if (aCallback != null)
            {
                // An initial 0% is reported before any request is made.
                aCallback(GlueCallbackTypeConstants.PROGRESS, percComplete);
            }

            // Version path: a single post carrying form fields only. The file is not read and no
            // chunk part is attached. The file on disk matters only for the existence and size
            // check above.
            if (!string.IsNullOrEmpty(attachment_version_id))
            {
                //construct form
                MultipartPostData multipartData = new MultipartPostData();
                // Field values are URL-encoded even though they travel as multipart fields, the
                // same as the query-string calls.
                multipartData.Params.Add(new PostDataParam("model_id", HttpUtility.UrlEncode(model_id), PostDataParamType.Field));
                multipartData.Params.Add(new PostDataParam("selected_objects", HttpUtility.UrlEncode(selected_objects_json_string), PostDataParamType.Field));
                multipartData.Params.Add(new PostDataParam("attachment_version_id", HttpUtility.UrlEncode(attachment_version_id), PostDataParamType.Field));
                // The timestamp field and the signature are built from this one string, so they
                // always match.
                var uts_string = GetUNIXEpochTimestamp().ToString();
                multipartData.Params.Add(new PostDataParam("api_key", HttpUtility.UrlEncode(mAPIKey), PostDataParamType.Field));
                multipartData.Params.Add(new PostDataParam("timestamp", HttpUtility.UrlEncode(uts_string), PostDataParamType.Field));
                multipartData.Params.Add(new PostDataParam("sig", HttpUtility.UrlEncode(GenerateAPISignature(uts_string)), PostDataParamType.Field));
                multipartData.Params.Add(new PostDataParam("auth_token", HttpUtility.UrlEncode(mAuthToken), PostDataParamType.Field));
                multipartData.Params.Add(new PostDataParam("format", GlueHTTPConstants.JSON, PostDataParamType.Field));
                multipartData.Params.Add(new PostDataParam("company_id", HttpUtility.UrlEncode(mCompanyID), PostDataParamType.Field));
                multipartData.Params.Add(new PostDataParam("pretty", Convert.ToInt32(mPrettyResponse).ToString(), PostDataParamType.Field));

                // The file name argument is empty because no file part is included in this form.
                if (!await MakeFileMultipartPostAPICallAsync(
                    "model/v1/attachment_upload",
                    multipartData,
                    "",
                    aCallback).ConfigureAwait(false))
                {
                    mAPISuccess = false;
                    return null;
                }
            }
            else
            {
                // send as many chunks as necessary
                string fileNameOnly = Path.GetFileName(attachment_file_on_disk);
                // i steps in chunk-size strides and serves only as the loop bound; mCurrentOffset
                // holds the actual read position. The loop runs exactly chunk_total times.
                for (long i = 0; i < mUploadTotalSize; i += ATTACHMENT_UPLOAD_CHUNK_SIZE)
                {
                    var remainingBytes = mUploadTotalSize - sentCounter;                   

                    // Every chunk is full-size except possibly the last. With a chunk size C and a
                    // file of 2.5C, the sends are C, C, then 0.5C.
                    long bytesToSend =
                        remainingBytes > ATTACHMENT_UPLOAD_CHUNK_SIZE
                            ? ATTACHMENT_UPLOAD_CHUNK_SIZE
                            : remainingBytes;

                    // A null buffer ends the upload with failure. No request is made to undo
                    // chunks that were already posted.
                    var bytesInBuffer = readFileChunkToBuffer(attachment_file_on_disk, mCurrentOffset, bytesToSend);
                    if (bytesInBuffer == null)
                    {
                        mAPISuccess = false;
                        return null;
                    }

                    //construct form
                    MultipartPostData multipartData = new MultipartPostData();
                    multipartData.Params.Add(new PostDataParam("model_id", HttpUtility.UrlEncode(model_id), PostDataParamType.Field));
                    multipartData.Params.Add(new PostDataParam("selected_objects", HttpUtility.UrlEncode(selected_objects_json_string), PostDataParamType.Field));
                    // attachment_version_id is always empty on this path but is still sent as a
                    // field.
                    multipartData.Params.Add(new PostDataParam("attachment_version_id", HttpUtility.UrlEncode(attachment_version_id), PostDataParamType.Field));
                    // A fresh timestamp and signature are generated for each chunk, so a long
                    // upload does not keep reusing the time taken at its start.
                    var uts_string = GetUNIXEpochTimestamp().ToString();
                    multipartData.Params.Add(new PostDataParam("api_key", HttpUtility.UrlEncode(mAPIKey), PostDataParamType.Field));
                    multipartData.Params.Add(new PostDataParam("timestamp", HttpUtility.UrlEncode(uts_string), PostDataParamType.Field));
                    multipartData.Params.Add(new PostDataParam("sig", HttpUtility.UrlEncode(GenerateAPISignature(uts_string)), PostDataParamType.Field));
                    multipartData.Params.Add(new PostDataParam("auth_token", HttpUtility.UrlEncode(mAuthToken), PostDataParamType.Field));
                    multipartData.Params.Add(new PostDataParam("format", GlueHTTPConstants.JSON, PostDataParamType.Field));
                    multipartData.Params.Add(new PostDataParam("company_id", HttpUtility.UrlEncode(mCompanyID), PostDataParamType.Field));
                    multipartData.Params.Add(new PostDataParam("pretty", Convert.ToInt32(mPrettyResponse).ToString(), PostDataParamType.Field));

                    //////////////////////////////////////////////////////////////////////////
                    // chunked
                    multipartData.Params.Add(new PostDataParam("chunk_number", chunk_number.ToString(), PostDataParamType.Field));
                    // chunk_total is identical in every post. chunk_number rises by one after each
                    // successful post.
                    multipartData.Params.Add(new PostDataParam("chunk_total", chunk_total.ToString(), PostDataParamType.Field));

                    // The chunk bytes go out as a file part named "chunk", labelled with the local
                    // file name without its directory.
                    multipartData.Params.Add(new PostDataParam("chunk", HttpUtility.UrlEncode(fileNameOnly), bytesInBuffer, PostDataParamType.File));
                    //////////////////////////////////////////////////////////////////////////

                    if (!await MakeFileMultipartPostAPICallAsync(
                        "model/v1/attachment_upload",
                        multipartData,
                        fileNameOnly,
                        aCallback).ConfigureAwait(false))
                    {
                        mAPISuccess = false;
                        return null;
                    }

                    // Progress is computed from the end of the chunk just sent. For a 1000-byte
                    // file with 400 bytes already sent and a 400-byte chunk, the result is (400 +
                    // 400) / 1000 = 80%. The doubles avoid integer division, which would give 0
                    // until the final chunk.
                    if (aCallback != null)
                    {
                        percComplete = (int)(100.00 * (((double)(mCurrentOffset + bytesToSend)) / ((double)mUploadTotalSize)));
                        aCallback(GlueCallbackTypeConstants.PROGRESS, percComplete);
                    }


                    // Offsets advance only after a successful post. On failure, mCurrentOffset
                    // therefore still shows where the failed chunk began.
                    mCurrentOffset += bytesToSend;
                    sentCounter += bytesToSend;
                    chunk_number++;
                }
            }

            if (aCallback != null)
            {
                // 100% is reported on both paths once every post has succeeded.
                percComplete = 100;
                aCallback(GlueCallbackTypeConstants.PROGRESS, percComplete);
            }

            var json_serial = new JavaScriptSerializer();
            // mHttpResponseBody holds the reply to the last post made, which for a chunked upload
            // is the final chunk's reply. This Deserialize is outside any try, so a parse
            // exception propagates to the caller.
            model_attachment_upload_response_v1 resp = json_serial.Deserialize<model_attachment_upload_response_v1>(mHttpResponseBody);

            //////////////////////////////////////////////////////////////////////////
            // check hash (if any)

            if (string.IsNullOrEmpty(attachment_version_id))
            {
                // The MD5 of the whole local file is compared with the checksum in the reply. A
                // mismatch still returns resp but sets mAPISuccess to false with
                // ERROR_MD5_CHECKSUM. On the version path no check is made and mAPISuccess is not
                // set here.
                if (resp.md5_checksum != GetMD5HashFromFile(attachment_file_on_disk))
                {
                    mAPISuccess = false;
                    mLastError = Properties.Resources.ERROR_MD5_CHECKSUM;
                }
                else
                {
                    mAPISuccess = true;
                }
            }

            //////////////////////////////////////////////////////////////////////////
            mExecutionTime = (float)(DateTime.Now - startTime).TotalSeconds;
            // resp is returned whether or not the checksum matched, so callers must read
            // mAPISuccess to tell the two cases apart.
            return resp;
        }

        /// <summary>
        /// Constructs a valid URL for embedding an attachment into a web page
        /// </summary>
        /// <param name="model_id">the id of the model to get the attachment for</param>
        /// <param name="attachment_id">the id of the attachment to get</param>
        /// <returns>string - the valid Glue REST API URL</returns>
        /// <example>
        /// <code>
        /// var url = model_attachment_url("1006660", "5521422");
        /// </code>
        /// </example>
        public string model_attachment_url(
            string model_id,
            string attachment_id)
        {
            // No request is made; the signed query is assembled locally for embedding. The
            // timestamp and signature are fixed when the string is built. An invalid config yields
            // "" rather than null.
            string url = "";

            if (!ValidRESTConfig(true))
            {
                return "";
            }

            int uts = GetUNIXEpochTimestamp();

            url += "api_key=" + HttpUtility.UrlEncode(mAPIKey);
            url += "&timestamp=" + HttpUtility.UrlEncode(uts.ToString());
            url += "&sig=" + HttpUtility.UrlEncode(GenerateAPISignature(uts.ToString()));
            url += "&pretty=" + Convert.ToInt32(mPrettyResponse).ToString();
            url += "&auth_token=" + HttpUtility.UrlEncode(mAuthToken).ToString();
            url += "&company_id=" + HttpUtility.UrlEncode(mCompanyID).ToString();
            url += "&model_id=" + HttpUtility.UrlEncode(model_id);
            // model_id and attachment_id are not checked, so empty arguments produce a URL with
            // empty values.
            url += "&attachment_id=" + HttpUtility.UrlEncode(attachment_id);

            var url_base = mURLBase;
            // A slash is appended only when the base lacks one, so exactly one '/' separates the
            // base from "model/v1/...". Substring(Length - 1) requires mURLBase to hold at least
            // one character.
            if (mURLBase.Substring(mURLBase.Length - 1) != "/")
            {
                url_base += "/";
            }

            return url_base + "model/v1/attachment?" + url;
        }

        /// <summary>
        /// Adds a comment to a clash test result.
        /// </summary>
        /// <param name="clash_test_result_id">[required] the id of the clash test result to comment on</param>
        /// <param name="comment">[required] the comment text</param>
        /// <returns>clash result comment response or null on error</returns>
        public model_clash_result_comment_response_v1 model_clash_result_comment(
            string clash_test_result_id,
            string comment)
        {
            // Signed POST with auth_token. Both the result id and the comment text are required.
            // The comment is URL-encoded so that spaces and punctuation survive the query string.
            string arguments = "";
            model_clash_result_comment_response_v1 result = null;

            if (!ValidRESTConfig(true))
            {
                return result;
            }

            if (string.IsNullOrEmpty(clash_test_result_id) || string.IsNullOrEmpty(comment))
            {
                mLastError = Properties.Resources.ERROR_INVALID_CALL_PARAMETERS;
                return result;
            }

            int uts = GetUNIXEpochTimestamp();

            arguments += "api_key=" + HttpUtility.UrlEncode(mAPIKey);
            arguments += "&timestamp=" + HttpUtility.UrlEncode(uts.ToString());
            arguments += "&sig=" + HttpUtility.UrlEncode(GenerateAPISignature(uts.ToString()));
            arguments += "&pretty=" + Convert.ToInt32(mPrettyResponse).ToString();
            arguments += "&auth_token=" + HttpUtility.UrlEncode(mAuthToken).ToString();
            arguments += "&company_id=" + HttpUtility.UrlEncode(mCompanyID).ToString();
            arguments += "&clash_test_result_id=" + HttpUtility.UrlEncode(clash_test_result_id);
            arguments += "&comment=" + HttpUtility.UrlEncode(comment);

            MakeAPICall("model/v1/clash_result_comment", arguments, GlueHTTPConstants.HTTP_POST, GlueHTTPConstants.JSON);

            if (mHttpStatusCode != HttpStatusCode.OK)
            {
                mAPISuccess = false;
                return result;
            }

            if (string.IsNullOrEmpty(mHttpResponseBody))
            {
                mLastError = Properties.Resources.ERROR_EMPTY_RESPONSE;
                return result;
            }

            try
            {
                    var json_serial = new JavaScriptSerializer();
                    result = json_serial.Deserialize<model_clash_result_comment_response_v1>(mHttpResponseBody);
                    mAPISuccess = true;
            }
            catch (Exception ex)
            {
                mAPISuccess = false;
                mLastError = Properties.Resources.ERROR_PARSE + ex.Message;
            }
            return result;
        }

        /// <summary>
        /// Requests the results of a clash test version.
        /// </summary>
        /// <param name="clash_test_version_id">[required] the id of the clash test version</param>
        /// <returns>clash test results or null on error</returns>
        public clash_test_results_response_v1 model_clash_test_results(
            string clash_test_version_id)
        {
            // Signed GET without auth_token. clash_test_version_id is required.
            string arguments = "";
            clash_test_results_response_v1 result = null;

            if (!ValidRESTConfig(true))
            {
                return result;
            }

            if (string.IsNullOrEmpty(clash_test_version_id))
            {
                mLastError = Properties.Resources.ERROR_INVALID_CALL_PARAMETERS;
                return result;
            }

            int uts = GetUNIXEpochTimestamp();

            arguments += "api_key=" + HttpUtility.UrlEncode(mAPIKey);
            arguments += "&timestamp=" + HttpUtility.UrlEncode(uts.ToString());
            arguments += "&sig=" + HttpUtility.UrlEncode(GenerateAPISignature(uts.ToString()));
            arguments += "&pretty=" + Convert.ToInt32(mPrettyResponse).ToString();
            arguments += "&company_id=" + HttpUtility.UrlEncode(mCompanyID).ToString();
            arguments += "&clash_test_version_id=" + HttpUtility.UrlEncode(clash_test_version_id);

            MakeAPICall("model/v1/clash_test_results", arguments, GlueHTTPConstants.HTTP_GET, GlueHTTPConstants.JSON);

            if (mHttpStatusCode != HttpStatusCode.OK)
            {
                mAPISuccess = false;
                return result;
            }

            if (string.IsNullOrEmpty(mHttpResponseBody))
            {
                mLastError = Properties.Resources.ERROR_EMPTY_RESPONSE;
                return result;
            }

            try
            {
                // MaxJsonLength is raised to Int32.MaxValue because JavaScriptSerializer's default
                // limit of 2,097,152 characters would make large result sets fail to parse.
                var json_serial = new JavaScriptSerializer { MaxJsonLength = Int32.MaxValue };
                result = json_serial.Deserialize<clash_test_results_response_v1>(mHttpResponseBody);
                mAPISuccess = true;
            }
            catch (Exception ex)
            {
                mAPISuccess = false;
                mLastError = Properties.Resources.ERROR_PARSE + ex.Message;
            }
            return result;
        }

        /// <summary>
        /// Request a model download.
        /// </summary>
        /// <param name="model_id">[required] The id of the model to fetch. Either model_id or document_id must be specified.</param>
        /// <param name="version_id">If both document_id and model_id are specified, model_id will override document_id. If omitted, the latest version of the model will be returned.</param>
        /// <param name="alt_format">Attempt to return an alterate format of the model instead of the actual file uploaded. Not all original file formats have translations to other formats.</param>
        /// <param name="byte_range_start">Requested byte offset for the start of data in this request</param>
        /// <param name="byte_range_end">Requested byte offset for the end of data in this request</param>
        /// <param name="output_file">If specified this will save the downloaded model to this path on disk in addition to returning it in bytes</param>
        /// <returns>byte array containing model data or null on error</returns>
        /// <example>
        /// <code>
        /// var model = model_download("normal-model", "3"); //downloads and stores the contents into the model variable
        /// </code>
        /// </example>
        public byte[] model_download(
            string model_id,
            string version_id = "",
            string alt_format = "",
            long byte_range_start = -1,
            long byte_range_end = -1,
            string output_file = "")
        {
            // Returns the downloaded bytes and also writes them to output_file when one is given.
            // Only model_id is required.
            string arguments = "";

            if (!ValidRESTConfig(true))
            {
                return null;
            }

            if (string.IsNullOrEmpty(model_id))
            {
                mLastError = Properties.Resources.ERROR_INVALID_CALL_PARAMETERS;
                return null;
            }

            int uts = GetUNIXEpochTimestamp();

            arguments += "api_key=" + HttpUtility.UrlEncode(mAPIKey);
            arguments += "&timestamp=" + HttpUtility.UrlEncode(uts.ToString());
            arguments += "&sig=" + HttpUtility.UrlEncode(GenerateAPISignature(uts.ToString()));
            arguments += "&pretty=" + Convert.ToInt32(mPrettyResponse).ToString();
            arguments += "&company_id=" + HttpUtility.UrlEncode(mCompanyID).ToString();
            arguments += "&model_id=" + HttpUtility.UrlEncode(model_id);
            // version_id is sent even when empty, while alt_format is added only when set.
            arguments += "&version_id=" + HttpUtility.UrlEncode(version_id);
            if (!string.IsNullOrEmpty(alt_format))
            {
                arguments += "&alt_format=" + HttpUtility.UrlEncode(alt_format);
            }

            // The range is recorded in mByteRangeStart and mByteRangeEnd only when both ends are
            // non-negative; otherwise those members are not changed here. The range travels
            // through these members, not through the query string.
            if (byte_range_start >= 0 && byte_range_end >= 0)
            {
                mByteRangeStart = byte_range_start;
                mByteRangeEnd = byte_range_end;
            }

            MakeAPICall("model/v1/download", arguments, GlueHTTPConstants.HTTP_GET, GlueHTTPConstants.HTTP_BINARY);

            // 206 Partial Content is accepted alongside 200, since a ranged request is answered
            // with it.
            if (mHttpStatusCode != HttpStatusCode.OK && mHttpStatusCode != HttpStatusCode.PartialContent)
            {
                mAPISuccess = false;
                return null;
            }

            // Success is set before the disk write so that the catch can reverse it if writing
            // fails.
            mAPISuccess = true;
            try
            {
                if (!string.IsNullOrEmpty(output_file))
                {
                    // WriteBufferToDisk's return value is not used here. Only an exception from it
                    // turns the call into a failure, and then null is returned even though the
                    // bytes were downloaded.
                    WriteBufferToDisk(output_file, mHttpResponseBodyBinary, true);
                }

                return mHttpResponseBodyBinary;
            }
            catch (Exception ex)
            {
                mAPISuccess = false;
                mLastError = Properties.Resources.ERROR_UNABLE_TO_GET_DATA + " - " + ex.Message;
            }

            return null;
        }

        /// <summary>
        /// Sets a model as the published version of its model or unpublish it. One published version per model is allowed so this api call will automatically unpublish whatever other version was published.
        /// </summary>
        /// <param name="model_id">[required] the id of the model to publish. This can be a reference in a Document.</param>
        /// <param name="version_id">the id of the model version to publish. Defaults to the latest version.</param>
        /// <param name="unpublish">Optional, but if specified, the published version is removed, and this method will not return a version to make public.</param>
        /// <returns>model_publish_response or null on error</returns>
        /// <example>
        /// <code>
        /// var result = model_publish("test-model");
        /// </code>
        /// </example>
        public model_publish_response_v1 model_publish(string model_id,
                                                       string version_id= "",
                                                       bool unpublish = false)
        {
            // Signed POST with auth_token that publishes one version of a model, or removes the
            // published version when unpublish is true. model_id is required, and version_id is
            // sent empty when omitted.
            string arguments = "";
            model_publish_response_v1 result = null;

            if (!ValidRESTConfig(true))
            {
                return null;
            }

            if (string.IsNullOrEmpty(model_id))
            {
                mLastError = Properties.Resources.ERROR_INVALID_CALL_PARAMETERS;
                return null;
            }

            int uts = GetUNIXEpochTimestamp();

            arguments += "api_key=" + HttpUtility.UrlEncode(mAPIKey);
            arguments += "&timestamp=" + HttpUtility.UrlEncode(uts.ToString());
            arguments += "&sig=" + HttpUtility.UrlEncode(GenerateAPISignature(uts.ToString()));
            arguments += "&pretty=" + Convert.ToInt32(mPrettyResponse).ToString();
            arguments += "&auth_token=" + HttpUtility.UrlEncode(mAuthToken).ToString();
            arguments += "&company_id=" + HttpUtility.UrlEncode(mCompanyID).ToString();
            arguments += "&model_id=" + HttpUtility.UrlEncode(model_id);
            arguments += "&version_id=" + HttpUtility.UrlEncode(version_id);
            // unpublish=1 is added only when the flag is true. False sends no unpublish parameter
            // at all rather than a 0.
            if (unpublish)
            {
                arguments += "&unpublish=1";
            }
            MakeAPICall("model/v1/publish", arguments, GlueHTTPConstants.HTTP_POST, GlueHTTPConstants.JSON);

            if (mHttpStatusCode != HttpStatusCode.OK)
            {
                mAPISuccess = false;
                return null;
            }

            if (string.IsNullOrEmpty(mHttpResponseBody))
            {
                mLastError = Properties.Resources.ERROR_EMPTY_RESPONSE;
                return null;
            }

            try
            {
                var json_serial = new JavaScriptSerializer();
                result = json_serial.Deserialize<model_publish_response_v1>(mHttpResponseBody);
                mAPISuccess = true;
            }
            catch (Exception ex)
            {
                mAPISuccess = false;
                mLastError = Properties.Resources.ERROR_PARSE + ex.Message;
            }
            return result;
        }

        /// <summary>
        /// Get information about any model that's been published by a user.
        /// </summary>
        /// <param name="login_name">Optional, the login name of the user whose models we want to look up</param>
        /// <param name="autodesk_id">Optional, the 32bit value id id of the user whose models we want to look up</param>
        /// <returns>model_published_response results</returns>
        /// <example>
        /// <code>
        /// var result = model_published("test-user");
        /// </code>
        /// </example>
        public model_published_response_v1 model_published(
            string login_name = "", 
            string autodesk_id = "")
        {
            // Both filters are optional and are sent empty when omitted. A call with neither one
            // still makes the request.
            string arguments = "";
            model_published_response_v1 result = null;

            if (!ValidRESTConfig(true))
            {
                return null;
            }

            int uts = GetUNIXEpochTimestamp();

            arguments += "api_key=" + HttpUtility.UrlEncode(mAPIKey);
            arguments += "&timestamp=" + HttpUtility.UrlEncode(uts.ToString());
            arguments += "&sig=" + HttpUtility.UrlEncode(GenerateAPISignature(uts.ToString()));
            arguments += "&pretty=" + Convert.ToInt32(mPrettyResponse).ToString();
            arguments += "&company_id=" + HttpUtility.UrlEncode(mCompanyID).ToString();
            arguments += "&login_name=" + HttpUtility.UrlEncode(login_name);
            arguments += "&autodesk_id=" + HttpUtility.UrlEncode(autodesk_id);

            MakeAPICall("model/v1/published", arguments, GlueHTTPConstants.HTTP_GET, GlueHTTPConstants.JSON);

            if (mHttpStatusCode != HttpStatusCode.OK)
            {
                mAPISuccess = false;
                return null;
            }

            if (string.IsNullOrEmpty(mHttpResponseBody))
            {
                mLastError = Properties.Resources.ERROR_EMPTY_RESPONSE;
                return null;
            }

            try
            {
                var json_serial = new JavaScriptSerializer();
                result = json_serial.Deserialize<model_published_response_v1>(mHttpResponseBody);
                mAPISuccess = true;
            }
            catch (Exception ex)
            {
                mAPISuccess = false;
                mLastError = Properties.Resources.ERROR_PARSE + ex.Message;
            }
            return result;
        }

        /// <summary>
        /// Constructs a valid URL for embedding a live stingray view (a view in the model ) of a model
        /// </summary>
        /// <param name="model_id">the id of the model to show a preview of.</param>
        /// <param name="view_id">the id of the view in the model to embed in the web page. <see cref="model_gpu_view_list"/> to get a list of views in a model.</param>
        /// <param name="size">(optional) the image viewport size. this defaults to 512x512, but valid size query strings are 'full' for full browser window, 'medium' for a medium sized viewport, 'small' for a small size viewport or variable 'width,height' where width and height are both &lt; 1920 and &gt; 200. Ex. 1024,768</param>
        /// <param name="reset">(optional) whether to reset the rendering in the view by passing 1 as the value or not to reset by passing 0. resetting the rendering means it will start showing the most recent image first, non-resetting will make it start from the last point and keep going from there</param>
        /// <returns>string - the valid Glue REST API URL</returns>
        /// <example>
        /// <code>
        /// var url = model_rendering_url("1006660", "5521422");
        /// </code>
        /// </example>
        public string model_rendering_url(
            string model_id,
            string view_id,
            string size = "",
            bool reset = false)
        {
            // No request is made; the signed URL is built locally. reset is added only when true,
            // and size only when non-empty. An invalid config yields "".
            string url = "";

            if (!ValidRESTConfig(true))
            {
                return "";
            }

            int uts = GetUNIXEpochTimestamp();

            url += "api_key=" + HttpUtility.UrlEncode(mAPIKey);
            url += "&timestamp=" + HttpUtility.UrlEncode(uts.ToString());
            url += "&sig=" + HttpUtility.UrlEncode(GenerateAPISignature(uts.ToString()));
            url += "&pretty=" + Convert.ToInt32(mPrettyResponse).ToString();
            url += "&auth_token=" + HttpUtility.UrlEncode(mAuthToken).ToString();
            url += "&company_id=" + HttpUtility.UrlEncode(mCompanyID).ToString();
            url += "&model_id=" + HttpUtility.UrlEncode(model_id);
            url += "&view_id=" + HttpUtility.UrlEncode(view_id);
            if (reset)
            {
                url += "&reset=1";
            }
            if (!string.IsNullOrEmpty(size))
            {
                url += "&size=" + HttpUtility.UrlEncode(size.ToString());
            }

            var url_base = mURLBase;
            // Same trailing-slash handling as model_attachment_url. mURLBase must be non-empty.
            if (mURLBase.Substring(mURLBase.Length - 1) != "/")
            {
                url_base += "/";
            }

            return url_base + "model/v1/rendering?" + url;
        }

        /// <summary>
        /// Downloads a preview as an image of a model
        /// </summary>
        /// <param name="model_id">the id of the model to show a preview of.</param>
        /// <param name="version_id">(optional) the id of the version to show a preview of if you need a specific version preview instead of the most current. If omitted, the latest version preview will be provided.</param>
        /// <param name="output_file">the image filename to save the preview image to. This should end in a .jpg extension.</param>
        /// <param name="size">(optional) the image size, defaults to 512. valid sizes are 200-512. if a value is specified outside the valid bounds, the size will be automatically truncated to the nearest valid bound</param>
        /// <returns>bool - true if successful, false if an error was encountered</returns>
        /// <example>
        /// <code>
        /// bool success = model_thumbnail_download("1006660", "filename.jpg");
        /// </code>
        /// </example>
        public bool model_thumbnail_download(
            string model_id,
            string output_file,
            string version_id = "",
            string size = "")
        {
            // Binary GET written to output_file. Only output_file is checked before the request.
            // version_id is sent empty when omitted, and size only when set.
            var arguments = "";

            if (!ValidRESTConfig(true))
            {
                return false;
            }

            if (string.IsNullOrEmpty(output_file))
            {
                mLastError = Properties.Resources.ERROR_INVALID_CALL_PARAMETERS;
                return false;
            }

            int uts = GetUNIXEpochTimestamp();

            arguments += "api_key=" + HttpUtility.UrlEncode(mAPIKey);
            arguments += "&timestamp=" + HttpUtility.UrlEncode(uts.ToString());
            arguments += "&sig=" + HttpUtility.UrlEncode(GenerateAPISignature(uts.ToString()));
            arguments += "&pretty=" + Convert.ToInt32(mPrettyResponse).ToString();
            arguments += "&auth_token=" + HttpUtility.UrlEncode(mAuthToken).ToString();
            arguments += "&company_id=" + HttpUtility.UrlEncode(mCompanyID).ToString();
            arguments += "&model_id=" + HttpUtility.UrlEncode(model_id);
            arguments += "&version_id=" + HttpUtility.UrlEncode(version_id);
            if (!string.IsNullOrEmpty(size))
            {
                arguments += "&size=" + HttpUtility.UrlEncode(size.ToString());
            }

            MakeAPICall("model/v1/thumbnail", arguments, GlueHTTPConstants.HTTP_GET,GlueHTTPConstants.HTTP_BINARY);

            if (mHttpStatusCode != HttpStatusCode.OK)
            {
                mAPISuccess = false;
                return false;
            }
            else
            {
                try
                {
                    // As in model_attachment_download, WriteBufferToDisk's return value is the
                    // result, and its exceptions become ERROR_UNABLE_TO_WRITE_FILE.
                    mAPISuccess = WriteBufferToDisk(output_file, mHttpResponseBodyBinary, true);
                }
                catch (Exception ex)
                {
                    mAPISuccess = false;
                    mLastError = Properties.Resources.ERROR_UNABLE_TO_WRITE_FILE + " - " + ex.Message;
                }
            }

            return mAPISuccess;
        }

        /// <summary>
        /// Get the HTTP headers for a model download. This lets you check the file size and filename of a
        /// model.
        /// </summary>
        /// <param name="model_id">[required] The id of the model to fetch. Either model_id or document_id must be specified.</param>
        /// <param name="version_id">If both document_id and model_id are specified, model_id will override document_id. If omitted, the latest version of the model will be returned.</param>
        /// <param name="alt_format">Attempt to return an alterate format of the model instead of the actual file uploaded. Not all original file formats have translations to other formats.</param>
        /// <returns>HTTP headers or null if an error occured.</returns>
        /// <example>
        /// <code>
        /// var headers = model_download_header("normal-model");
        /// </code>
        /// </example>
        public WebHeaderCollection model_download_header(
            string model_id,
            string version_id = "",
            string alt_format = "")
        {
            // HEAD request against the download endpoint that reads only the headers. Unlike
            // model_download, alt_format is sent even when empty.
            string arguments = "";

            if (!ValidRESTConfig(true))
            {
                return null;
            }

            int uts = GetUNIXEpochTimestamp();

            arguments += "api_key=" + HttpUtility.UrlEncode(mAPIKey);
            arguments += "&timestamp=" + HttpUtility.UrlEncode(uts.ToString());
            arguments += "&sig=" + HttpUtility.UrlEncode(GenerateAPISignature(uts.ToString()));
            arguments += "&pretty=" + Convert.ToInt32(mPrettyResponse).ToString();
            arguments += "&company_id=" + HttpUtility.UrlEncode(mCompanyID).ToString();
            arguments += "&model_id=" + HttpUtility.UrlEncode(model_id);
            arguments += "&version_id=" + HttpUtility.UrlEncode(version_id);
            arguments += "&alt_format=" + HttpUtility.UrlEncode(alt_format);

            MakeAPICall("model/v1/download", arguments, GlueHTTPConstants.HTTP_HEAD, GlueHTTPConstants.HTTP_BINARY, true);

            if (mHttpStatusCode != HttpStatusCode.OK)
            {
                mAPISuccess = false;
                return null;
            }

            // Emptiness is tested on the raw header text, mHttpResponseHeader, but the parsed
            // mHTTPHeaders collection is what gets returned.
            if (string.IsNullOrEmpty(mHttpResponseHeader))
            {
                mLastError = Properties.Resources.ERROR_EMPTY_RESPONSE;
                return null;
            }

            mAPISuccess = true;
            return mHTTPHeaders;
        }

        /// <summary>
        /// Constructs a valid URL for embedding a model download (instead of doing an actual binary download)
        /// </summary>
        /// <param name="model_id">[required] the id of the model to get the download url for</param>
        /// <param name="version_id">the version id of the model to get the download url for, defaults to the latest, optional</param>
        /// <param name="alt_format">Attempt to return an alterate format of the model instead of the actual file uploaded. Not all original file formats have translations to other formats. Optional, but if specified, 'nwd', 'nwf', or 'iges' are the only valid alt format options.</param>
        /// <returns>string - the valid Glue REST API URL</returns>
        /// <example>
        /// <code>
        /// var url = model_download_url("1006660");
        /// </code>
        /// </example>
        public string model_download_url(
            string model_id,
            string version_id = "",
            string alt_format = "")
        {
            // No request is made. Unlike the attachment and rendering URLs, this one carries no
            // auth_token. version_id and alt_format appear even when empty.
            string arguments = "";

            if (!ValidRESTConfig(true))
            {
                return "";
            }

            int uts = GetUNIXEpochTimestamp();

            arguments += "api_key=" + HttpUtility.UrlEncode(mAPIKey);
            arguments += "&timestamp=" + HttpUtility.UrlEncode(uts.ToString());
            arguments += "&sig=" + HttpUtility.UrlEncode(GenerateAPISignature(uts.ToString()));
            arguments += "&pretty=" + Convert.ToInt32(mPrettyResponse).ToString();
            arguments += "&company_id=" + HttpUtility.UrlEncode(mCompanyID).ToString();
            arguments += "&model_id=" + HttpUtility.UrlEncode(model_id);
            arguments += "&version_id=" + HttpUtility.UrlEncode(version_id);
            arguments += "&alt_format=" + HttpUtility.UrlEncode(alt_format);

            var url_base = mURLBase;
            // Same trailing-slash handling as the other URL builders. mURLBase must be non-empty.
            if (mURLBase.Substring(mURLBase.Length - 1) != "/")
            {
                url_base += "/";
            }

            return url_base + "model/v1/download?" + arguments;
        }

        /// <summary>
        /// Deletes a model or a version of a model. If either parent model or only version are involved in other
        /// places (documents), this call will abort, not the the references and retry again. If the the entire model and all of it's 
        /// versions are deletable, all of them will be deleted per your request.
        /// </summary>
        /// <param name="model_id">[required] the model id to delete - if selecting a version this is required still.</param>
        /// <param name="model_version_id">[required - if selecting a version] the model version id to delete.</param>
        /// <returns>model_delete_response</returns>
        /// <example>
        /// <code>
        /// var result = model_delete("test-model");
        /// </code>
        /// </example>
        public model_delete_response_v1 model_delete(string model_id, string model_version_id = "")
        {
            // Signed POST with auth_token. model_id is required even when deleting a single
            // version.
            string arguments = "";
            model_delete_response_v1 response = null;

            if (!ValidRESTConfig(true))
            {
                return null;
            }

            if (string.IsNullOrEmpty(model_id))
            {
                mLastError = Properties.Resources.ERROR_INVALID_CALL_PARAMETERS;
                return null;
            }

            int uts = GetUNIXEpochTimestamp();

            arguments += "api_key=" + HttpUtility.UrlEncode(mAPIKey);
            arguments += "&timestamp=" + HttpUtility.UrlEncode(uts.ToString());
            arguments += "&sig=" + HttpUtility.UrlEncode(GenerateAPISignature(uts.ToString()));
            arguments += "&pretty=" + Convert.ToInt32(mPrettyResponse).ToString();
            arguments += "&auth_token=" + HttpUtility.UrlEncode(mAuthToken).ToString();
            arguments += "&company_id=" + HttpUtility.UrlEncode(mCompanyID).ToString();
            arguments += "&model_id=" + HttpUtility.UrlEncode(model_id);
            // Leaving model_version_id empty drops the parameter, so the request names only the
            // model.
            if (!string.IsNullOrEmpty(model_version_id))
            {
                arguments += "&model_version_id=" + HttpUtility.UrlEncode(model_version_id);
            }

            MakeAPICall("model/v1/delete", arguments, GlueHTTPConstants.HTTP_POST, GlueHTTPConstants.JSON);

            if (mHttpStatusCode != HttpStatusCode.OK)
            {
                mAPISuccess = false;
                return null;
            }

            if (string.IsNullOrEmpty(mHttpResponseBody))
            {
                mLastError = Properties.Resources.ERROR_EMPTY_RESPONSE;
                return null;
            }

            try
            {
                var json_serial = new JavaScriptSerializer();
                response = json_serial.Deserialize<model_delete_response_v1>(mHttpResponseBody);
                mAPISuccess = true;
            }
            catch (Exception ex)
            {
                mAPISuccess = false;
                mLastError = Properties.Resources.ERROR_PARSE + ex.Message;
            }
            return response;
        }

        /// <summary>
        /// Returns the model file references (other files needed for this model to render) for the model file id listed or the default version if none is specified.
        /// </summary>
        /// <param name="model_id">The id of the model file parent</param>
        /// <returns>Model Response Data</returns>
        /// <example>
        /// <code>
        /// var deps = model_dependencies("test-model");
        /// </code>
        /// </example>
        public model_dependencies_response_v1 model_dependencies(string model_id)
        {
            // Signed GET without auth_token for the files a model references. model_id is
            // required.
            string arguments = "";
            model_dependencies_response_v1 response = null;

            if (!ValidRESTConfig(true))
            {
                return null;
            }

            if (string.IsNullOrEmpty(model_id))
            {
                mLastError = Properties.Resources.ERROR_INVALID_CALL_PARAMETERS;
                return null;
            }

            int uts = GetUNIXEpochTimestamp();

            arguments += "api_key=" + HttpUtility.UrlEncode(mAPIKey);
            arguments += "&timestamp=" + HttpUtility.UrlEncode(uts.ToString());
            arguments += "&sig=" + HttpUtility.UrlEncode(GenerateAPISignature(uts.ToString()));
            arguments += "&pretty=" + Convert.ToInt32(mPrettyResponse).ToString();
            arguments += "&company_id=" + HttpUtility.UrlEncode(mCompanyID).ToString();
            arguments += "&model_id=" + HttpUtility.UrlEncode(model_id);

            MakeAPICall("model/v1/dependencies", arguments, GlueHTTPConstants.HTTP_GET, GlueHTTPConstants.JSON);

            if (mHttpStatusCode != HttpStatusCode.OK)
            {
                mAPISuccess = false;
                return null;
            }

            if (string.IsNullOrEmpty(mHttpResponseBody))
            {
                mLastError = Properties.Resources.ERROR_EMPTY_RESPONSE;
                return null;
            }

            try 
            {
                var json_serial = new JavaScriptSerializer();
                // Raised for the same reason as in model_clash_test_results: a long dependency
                // list would otherwise exceed the serializer's default length limit.
                json_serial.MaxJsonLength = Int32.MaxValue;
                response = json_serial.Deserialize<model_dependencies_response_v1>(mHttpResponseBody);
                mAPISuccess = true;
            }
            catch (Exception ex)
            {
                mAPISuccess = false;
                mLastError = Properties.Resources.ERROR_PARSE + ex.Message;
            }

            return response;
        }
        #endregion
    }
}
