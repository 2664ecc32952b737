using System;
using System.Net;
using System.IO;
using System.Linq;
using System.Web;
using GlueRESTAPIClient.Properties;
using System.Security.Cryptography.X509Certificates;
using System.Web.Script.Serialization;
using Autodesk.Bim360.Glue.Entities;
using System.Globalization;
using System.Net.Security;
using System.Threading.Tasks;

namespace Autodesk.Glue
{
    public partial class GlueRESTAPI
    {
        //##########################
        //##########################
        //### Point cloud upload ###
        public async Task<points_upload_response_v1> points_upload (string model_id, string point_file_on_disk, string mode, Action<string, int> aCallback = null)
        {
            //Is the REST API Client Ready?
            if (!ValidRESTConfig (useAuthToken:true, useCompanyID:true)) 
                return null;
            
            //Check Call Parameters
            if (string.IsNullOrEmpty (model_id) || string.IsNullOrEmpty (point_file_on_disk)) {
                this.mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_INVALID_CALL_PARAMETERS;
                return null;
            }

            // The execution time recorded at the end covers every chunk plus the local MD5 pass.
            DateTime startTime = DateTime.Now;

            // Reset before each upload so a cancel flag left by an earlier upload does not carry
            // over.
            mCancelUpload = false;


            // FileInfo.Length throws if the file does not exist, so a missing file surfaces as an
            // exception rather than a null return; a zero-length file is rejected just below.
            this.mUploadTotalSize = new FileInfo (point_file_on_disk).Length;
            if (this.mUploadTotalSize == 0) {
                this.mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_INVALID_CALL_PARAMETERS;
                return null;
            }
            // sentCounter and mCurrentOffset start at zero and grow by the same amount on each
            // pass. sentCounter sizes the next chunk and mCurrentOffset positions the next read.
            Int64 sentCounter = 0;
            // mUploadTotalSize and mCurrentOffset are instance fields that
            // project_thumbnail_update also writes, so two uploads on the same instance at once
            // would share them.
            this.mCurrentOffset = 0;

            Int32 chunk_number = 1;
            // Ceiling division. For a file of two and a half chunk sizes, the division gives 2 and
            // the remainder adds 1, so 3 chunks are announced. The loop must send exactly that
            // many.
            Int32 chunk_total = (Int32)(this.mUploadTotalSize / POINT_UPLOAD_CHUNK_SIZE);
            if (this.mUploadTotalSize % POINT_UPLOAD_CHUNK_SIZE > 0)
                chunk_total++;

            
            // The 0% report goes out before any chunk is read, so the caller always sees at least
            // a 0 and a 100 on a successful run.
            int percentageSent = 0;            
            if (aCallback != null) 
                aCallback (GlueCallbackTypeConstants.PROGRESS, percentageSent);
            
            //Parse out the filename from the path
            string fileNameOnly = Path.GetFileName (point_file_on_disk);



            //Start sending chunks
            for(Int64 i = 0; i < mUploadTotalSize; i+=POINT_UPLOAD_CHUNK_SIZE)
            {
                //Determine Chunk Size
                Int64 byteRemaining = this.mUploadTotalSize - sentCounter;
                // Every chunk is full size except the last, which carries the remainder. For 2.5
                // chunk sizes, the third pass sends half a chunk.
                Int64 bytesToSend = 0;
                if (byteRemaining > POINT_UPLOAD_CHUNK_SIZE)
                    bytesToSend = POINT_UPLOAD_CHUNK_SIZE;
                else
                    bytesToSend = byteRemaining;

                
                //Read the chunk from disk
                byte[] uploadBuffer = readFileChunkToBuffer (point_file_on_disk, this.mCurrentOffset, bytesToSend);
                // A failed read stops the upload before anything is sent for this chunk. Chunks
                // already posted are not withdrawn.
                if (uploadBuffer == null) {
                    mAPISuccess = false;
                    return null;
                }

                //This becomes a parameter, send chunk for upload
                MultipartPostData pData = new MultipartPostData ();
                // Every chunk is a separate request with its own freshly generated timestamp and
                // signature. All the fields are rebuilt on each pass, and only chunk_number and
                // the chunk bytes change between passes.
                pData.Params.Add(new PostDataParam("model_id", HttpUtility.UrlEncode(model_id), PostDataParamType.Field));
                pData.Params.Add(new PostDataParam("mode", mode, PostDataParamType.Field));

                //Generate the required call timestamp and signature for authentication
                string timestamp = this.GetUNIXEpochTimestamp ().ToString ();
                
                //Add API Key
                pData.Params.Add(new PostDataParam("api_key", HttpUtility.UrlEncode(mAPIKey), PostDataParamType.Field));
                //Add Timestamp
                pData.Params.Add(new PostDataParam("timestamp", HttpUtility.UrlEncode(timestamp), PostDataParamType.Field));
                //Add Sig
                pData.Params.Add(new PostDataParam("sig", HttpUtility.UrlEncode(this.GenerateAPISignature (timestamp)), PostDataParamType.Field));
                //Add Auth Token 
                pData.Params.Add(new PostDataParam("auth_token", HttpUtility.UrlEncode(mAuthToken), PostDataParamType.Field));
                //Add Format
                pData.Params.Add(new PostDataParam("format", GlueHTTPConstants.JSON, PostDataParamType.Field));
                //Add Company ID
                pData.Params.Add(new PostDataParam("company_id", HttpUtility.UrlEncode(mCompanyID), PostDataParamType.Field));
                //Add Pretty bool
                pData.Params.Add(new PostDataParam("pretty", Convert.ToInt32(this.mPrettyResponse).ToString(), PostDataParamType.Field));
                //Add Chunk Number
                pData.Params.Add(new PostDataParam("chunk_number", chunk_number.ToString(), PostDataParamType.Field));
                //Add Chunk Total
                pData.Params.Add(new PostDataParam("chunk_total", chunk_total.ToString(), PostDataParamType.Field));

                //Add Chunk (actual point cloud data)
                pData.Params.Add(new PostDataParam("chunk", HttpUtility.UrlEncode(fileNameOnly), uploadBuffer, PostDataParamType.File));
                
                //This is a very important line!
                //This is the call that will upload a slice of pcg file to Autodesk BIM360 Glue.
                if (await this.MakeFileMultipartPostAPICallAsync ("points/v1/upload", pData, fileNameOnly, aCallback).ConfigureAwait(false) == false) {
                    // Any failed chunk aborts the whole upload with null. The server keeps the
                    // chunks it already received, and chunk numbering restarts at 1 on the next
                    // call.
                    this.mAPISuccess = false;
                    return null;
                }

                //Update Progressbar
                if (aCallback != null) {
                    // Computed from the offset before it is advanced, plus the bytes just sent, so
                    // it reports the state after this chunk. For 3 equal chunks the first report
                    // is 33, because the cast truncates. The final 100 is sent separately after
                    // the loop.
                    percentageSent = (Int32)(100 * ((double)(this.mCurrentOffset + bytesToSend) / (double)this.mUploadTotalSize));
                    aCallback (GlueCallbackTypeConstants.PROGRESS, percentageSent);
                }

                //Increment Offset
                this.mCurrentOffset += bytesToSend;
                //Increment Sent Byte Counter
                sentCounter += bytesToSend;
                //Increment Chunk Number
                chunk_number++;
            }

            //Send completion callback
            if (aCallback != null) 
                aCallback (GlueCallbackTypeConstants.PROGRESS, 100);

            
            //Deserialize Response 
            JavaScriptSerializer jSer = new JavaScriptSerializer ();
            // mHttpResponseBody holds only the reply to the last chunk, so the returned entity and
            // its md5_checksum come from that final response.
            points_upload_response_v1 theResponse = jSer.Deserialize<points_upload_response_v1> (mHttpResponseBody);

            //Verify the MD5 Checksum
            if (theResponse.md5_checksum != GetMD5HashFromFile (point_file_on_disk)) {
                // The server's checksum is compared with a local MD5 of the whole file. A mismatch
                // still returns the deserialized response, so callers must check mAPISuccess and
                // not only test for null.
                mAPISuccess = false;
                mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_MD5_CHECKSUM;
            } else {
                // This is the only place where this method sets mAPISuccess to true, and only
                // after every chunk was accepted and the checksum matched.
                mAPISuccess = true;
            }

            //Log execution time
            mExecutionTime = (float)(DateTime.Now - startTime).TotalSeconds;            
            
            // On a checksum mismatch this still returns a non-null entity, with mAPISuccess false
            // and mLastError set.
            return theResponse;              

        }


        //#############################
        //#############################
        //### Get Project Roster URL ###
        public string project_roster_export_url()
        {
            // Builds a signed URL without contacting the server. The timestamp and signature are
            // fixed when the URL is built, so the caller fetches it later with those values.
            string url = "";

            //Is the REST API Client Ready?
            if (!ValidRESTConfig(useAuthToken:true, useCompanyID:true)) 
                return "";
        
            //Generate the required call timestamp and signature for authentication
            string timestamp = this.GetUNIXEpochTimestamp().ToString();

            //Add API Key
            url += "api_key=" + HttpUtility.UrlEncode(this.mAPIKey);
            //Add Timestamp
            url += "&timestamp=" + HttpUtility.UrlEncode(timestamp);
            //Add Sig
            url += "&sig=" + HttpUtility.UrlEncode(this.GenerateAPISignature(timestamp));
            //Add Pretty bool
            url += "&pretty=" + Convert.ToInt32(this.mPrettyResponse).ToString();
            //Add Auth Token 
            url += "&auth_token="+HttpUtility.UrlEncode(this.mAuthToken).ToString();
            //Add Company ID 
            url += "&company_id="+HttpUtility.UrlEncode(this.mCompanyID).ToString();

            //Generate the final URL and return it to the user
            string urlBase = this.mURLBase;
            // Adds a trailing slash only when mURLBase lacks one, so the path is joined with
            // exactly one separator. Substring(Length-1) needs a non-empty mURLBase.
            if (this.mURLBase.Substring(this.mURLBase.Length-1) != "/")
                urlBase = urlBase + "/";

            // The query string is attached after the fixed path "project/v1/roster_export.csv?".
            return (urlBase + "project/v1/roster_export.csv?" + url);                            
        }




        //#################################
        //#################################
        //### Project Thumbnail Download ###
        public bool project_thumbnail_download(string project_id, string output_file, string size = "")
        {       
            // Only output_file is checked here. project_id goes into the query as given, and size
            // is added only when non-empty.
            string requestParams = "";

            //Is the REST API Client Ready?
            if (!ValidRESTConfig(useAuthToken:true, useCompanyID:true)) 
                return false;
        
            //Check API Parameters
            if (string.IsNullOrEmpty(output_file)) {
                this.mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_INVALID_CALL_PARAMETERS;
                return false;                
            }
        
            //Generate the required call timestamp and signature for authentication
            string timestamp = this.GetUNIXEpochTimestamp().ToString();

            //Add API Key
            requestParams += "api_key=" + HttpUtility.UrlEncode(this.mAPIKey);
            //Add Timestamp
            requestParams += "&timestamp=" + HttpUtility.UrlEncode(timestamp);
            //Add Sig
            requestParams += "&sig=" + HttpUtility.UrlEncode(this.GenerateAPISignature(timestamp));
            //Add Pretty bool
            requestParams += "&pretty=" + Convert.ToInt32(this.mPrettyResponse).ToString();
            //Add Auth Token
            requestParams += "&auth_token="+HttpUtility.UrlEncode(this.mAuthToken);
            //Add Company ID
            requestParams += "&company_id="+HttpUtility.UrlEncode(this.mCompanyID).ToString();
            //Add Project ID
            requestParams += "&project_id="+HttpUtility.UrlEncode(project_id);
            //Add Size
            if (!string.IsNullOrEmpty (size))
                requestParams += "&size=" + HttpUtility.UrlEncode(size.ToString());

            //Execute the call
            MakeAPICall ("project/v1/thumbnail", requestParams, GlueHTTPConstants.HTTP_GET, GlueHTTPConstants.HTTP_BINARY, false, null);
            // Only a 200 status counts as success. Any other status returns false before anything
            // is written to disk.
            if (this.mHttpStatusCode != HttpStatusCode.OK) {
                this.mAPISuccess = false;
                return false;
            }

            // A write failure is turned into a false return, with the exception text appended to
            // ERROR_UNABLE_TO_WRITE_FILE after " - ".
            try {
                //Write thumbnail to disk
                this.mAPISuccess = WriteBufferToDisk(output_file, this.mHttpResponseBodyBinary, true);
            }catch(Exception ex){
                this.mAPISuccess = false;
                this.mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_UNABLE_TO_WRITE_FILE + " - "+ex.Message;
            }
                        
            // The result of WriteBufferToDisk, or false from the catch, is both stored in
            // mAPISuccess and returned.
            return(this.mAPISuccess);
            
        }






        //######################
        //######################
        //### Project Create ###
        public project_info_response_v1 project_create(string project_name, string cmic_company_code="", string cmic_project_code="", 
            string cw_project_code="", string start_date="", string end_date="", string company_guid="", Int64 value_number=0, string value_currency="", string nwVersion="Nwd2015")
        {               
            // When company_guid is given it is sent instead of company_id, never alongside it. The
            // optional codes and dates are always sent, as empty values when not supplied.
            string requestParams = "";
            // Stays null on every early return, so null means the call failed, the input was
            // rejected, or the body could not be parsed.
            project_info_response_v1 response = null;

            //Is the REST API Client Ready?
            if (!ValidRESTConfig(useAuthToken:true, useCompanyID:true)) 
                return response;
        
            //Check API Parameters
            if (string.IsNullOrEmpty (project_name)) {
                this.mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_INVALID_CALL_PARAMETERS;
                return response;                
            }
        
            //Generate the required call timestamp and signature for authentication
            string timestamp = this.GetUNIXEpochTimestamp().ToString(CultureInfo.InvariantCulture);

            //Add API Key
            requestParams += "api_key=" + HttpUtility.UrlEncode(this.mAPIKey);
            //Add Timestamp
            requestParams += "&timestamp=" + HttpUtility.UrlEncode(timestamp);
            //Add Sig
            requestParams += "&sig=" + HttpUtility.UrlEncode(this.GenerateAPISignature(timestamp));
            //Add Pretty bool
            requestParams += "&pretty=" + Convert.ToInt32(this.mPrettyResponse).ToString(CultureInfo.InvariantCulture);
            //Add Auth Token 
            requestParams += "&auth_token="+HttpUtility.UrlEncode(this.mAuthToken);
            //Add Company ID or GUID - Optional
            if (string.IsNullOrEmpty (company_guid))
                requestParams += "&company_id="+HttpUtility.UrlEncode(this.mCompanyID);
            else
                requestParams += "&company_guid="+HttpUtility.UrlEncode(company_guid);

            //Add Project Name
            requestParams += "&project_name="+HttpUtility.UrlEncode(project_name);
            //Add CMIC Company Code - Optional
            requestParams += "&cmic_company_code="+HttpUtility.UrlEncode(cmic_company_code);
            //Add CMIC Project Code - Optional
            requestParams += "&cmic_project_code="+HttpUtility.UrlEncode(cmic_project_code);
            //Add CW Project Code - Optional
            requestParams += "&cw_project_code="+HttpUtility.UrlEncode(cw_project_code);                
            //Add Start Date - Optional
            requestParams += "&start_date="+HttpUtility.UrlEncode(start_date);
            //Add End Date - Optional
            requestParams += "&end_date="+HttpUtility.UrlEncode(end_date);
            
            //Add Building Value [number] and Currency - Optional
            if (value_number>0) {
                // value_number and value_currency are sent only together, and only when
                // value_number is above zero. Zero or a negative number omits both.
                requestParams += "&value_number="+HttpUtility.UrlEncode(value_number.ToString());
                requestParams += "&value_currency="+HttpUtility.UrlEncode(value_currency);
            }
            
            //Add Navisworks Version              
            requestParams += "&navisworks_version="+HttpUtility.UrlEncode(nwVersion);                
        
            //Make the Call
            MakeAPICall ("project/v1/create", requestParams, GlueHTTPConstants.HTTP_POST, GlueHTTPConstants.JSON, false, null);
            // Any status other than 200 returns null with mAPISuccess false.
            if (this.mHttpStatusCode != HttpStatusCode.OK) {
                this.mAPISuccess = false;
                return response;
            }

            // A 200 with an empty body returns null with ERROR_EMPTY_RESPONSE.
            if (string.IsNullOrEmpty (this.mHttpResponseBody)) {
                this.mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_EMPTY_RESPONSE;
                return response;
            }

            try{
                //Deserialize and return entity
                JavaScriptSerializer jSer = new JavaScriptSerializer ();
                response = jSer.Deserialize<project_info_response_v1> (this.mHttpResponseBody);
                // mAPISuccess becomes true only after deserialization completes without throwing.
                this.mAPISuccess = true;
            }catch(Exception ex){
                this.mAPISuccess = false;
                // A body that does not deserialize leaves response null and puts the parser's
                // message after ERROR_PARSE.
                this.mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_PARSE + ex.Message;
            }
            return response;
            
        }






        //######################
        //######################
        //### Project Delete ###
        public project_delete_response_v1 project_delete(string project_id)

        {               
            // Follows the same pattern as project_create: signed query string, POST, a 200 check,
            // an empty-body check, then deserialization.
            string requestParams = "";
            project_delete_response_v1 response = null;
            
            //Is the REST API Client Ready?
            if (!ValidRESTConfig(useAuthToken:true, useCompanyID:true)) 
                return response;
        
            //Check API Parameters
            if (string.IsNullOrEmpty (project_id)) {
                this.mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_INVALID_CALL_PARAMETERS;
                return response;                
            }
        
            //Generate the required call timestamp and signature for authentication
            string timestamp = this.GetUNIXEpochTimestamp().ToString();

            //Add API Key
            requestParams += "api_key=" + HttpUtility.UrlEncode(this.mAPIKey);
            //Add Timestamp
            requestParams += "&timestamp=" + HttpUtility.UrlEncode(timestamp);
            //Add Sig
            requestParams += "&sig=" + HttpUtility.UrlEncode(this.GenerateAPISignature(timestamp));
            //Add Pretty bool
            requestParams += "&pretty=" + Convert.ToInt32(this.mPrettyResponse).ToString();
            //Add Auth Token 
            requestParams += "&auth_token="+HttpUtility.UrlEncode(this.mAuthToken).ToString();
            //Add Company ID 
            requestParams += "&company_id="+HttpUtility.UrlEncode(this.mCompanyID).ToString();
            //Add Project to Delete
            requestParams += "&project_id="+HttpUtility.UrlEncode(project_id);
        
            //Make the Call
            MakeAPICall ("project/v1/delete", requestParams, GlueHTTPConstants.HTTP_POST, GlueHTTPConstants.JSON, false, null);
            // Only a 200 counts. The empty-body and parse checks below apply only after it.
            if (this.mHttpStatusCode != HttpStatusCode.OK) {
                this.mAPISuccess = false;
                return response;
            }

            if (string.IsNullOrEmpty (this.mHttpResponseBody)) {
                this.mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_EMPTY_RESPONSE;
                return response;
            }

            try{
                //Deserialize and return entity
                JavaScriptSerializer jSer = new JavaScriptSerializer ();
                response = jSer.Deserialize<project_delete_response_v1> (this.mHttpResponseBody);
                this.mAPISuccess = true;
            }catch(Exception ex){
                this.mAPISuccess = false;
                this.mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_PARSE + ex.Message;
            }
            return response;
            
        }









        //############################
        //############################
        //### Project Folder Create ###
        public project_folder_create_response_v1 project_folder_create(string project_id, string folder_name, string parent_folder_id="")
        {               
            // parent_folder_id is always sent, as an empty value when the caller gives none.
            string requestParams = "";
            project_folder_create_response_v1 response = null;

            //Is the REST API Client Ready?
            if (!ValidRESTConfig(useAuthToken:true, useCompanyID:true)) 
                return response;
        
            //Check API Parameters
            if (string.IsNullOrEmpty (project_id) || string.IsNullOrEmpty (folder_name)) {
                this.mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_INVALID_CALL_PARAMETERS;
                return response;                
            }
        
            //Generate the required call timestamp and signature for authentication
            string timestamp = this.GetUNIXEpochTimestamp().ToString();

            //Add API Key
            requestParams += "api_key=" + HttpUtility.UrlEncode(this.mAPIKey);
            //Add Timestamp
            requestParams += "&timestamp=" + HttpUtility.UrlEncode(timestamp);
            //Add Sig
            requestParams += "&sig=" + HttpUtility.UrlEncode(this.GenerateAPISignature(timestamp));
            //Add Pretty bool
            requestParams += "&pretty=" + Convert.ToInt32(this.mPrettyResponse).ToString();
            //Add Auth Token 
            requestParams += "&auth_token="+HttpUtility.UrlEncode(this.mAuthToken).ToString();
            //Add Company ID 
            requestParams += "&company_id="+HttpUtility.UrlEncode(this.mCompanyID).ToString();
            //Add Project ID
            requestParams += "&project_id="+HttpUtility.UrlEncode(project_id);
            //Add folder name
            requestParams += "&folder_name="+HttpUtility.UrlEncode(folder_name);
            //Add (Optional - Default / Root ) Parent Folder
            requestParams += "&parent_folder_id="+HttpUtility.UrlEncode(parent_folder_id);
        
            //Make the Call
            MakeAPICall ("project/v1/folder/create", requestParams, GlueHTTPConstants.HTTP_POST, GlueHTTPConstants.JSON, false, null);
            // Any status other than 200 returns null with mAPISuccess false.
            if (this.mHttpStatusCode != HttpStatusCode.OK) {
                this.mAPISuccess = false;
                return response;
            }

            if (string.IsNullOrEmpty (this.mHttpResponseBody)) {
                this.mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_EMPTY_RESPONSE;
                return response;
            }

            try{
                //Deserialize and return entity
                JavaScriptSerializer jSer = new JavaScriptSerializer ();
                response = jSer.Deserialize<project_folder_create_response_v1> (this.mHttpResponseBody);
                this.mAPISuccess = true;
            }catch(Exception ex){
                this.mAPISuccess = false;
                this.mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_PARSE + ex.Message;
            }
            return response;
            
        }







        //############################
        //############################
        //### Project Folder Delete ###
        public project_folder_delete_response_v1 project_folder_delete(string project_id, string folder_id)
        {               
            // Both project_id and folder_id must be non-empty before anything is sent.
            string requestParams = "";
            project_folder_delete_response_v1 response = null;

            //Is the REST API Client Ready?
            if (!ValidRESTConfig(useAuthToken:true, useCompanyID:true)) 
                return response;
        
            //Check API Parameters
            if (string.IsNullOrEmpty (project_id) || string.IsNullOrEmpty (folder_id)) {
                this.mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_INVALID_CALL_PARAMETERS;
                return response;                
            }
        
            //Generate the required call timestamp and signature for authentication
            string timestamp = this.GetUNIXEpochTimestamp().ToString();

            //Add API Key
            requestParams += "api_key=" + HttpUtility.UrlEncode(this.mAPIKey);
            //Add Timestamp
            requestParams += "&timestamp=" + HttpUtility.UrlEncode(timestamp);
            //Add Sig
            requestParams += "&sig=" + HttpUtility.UrlEncode(this.GenerateAPISignature(timestamp));
            //Add Pretty bool
            requestParams += "&pretty=" + Convert.ToInt32(this.mPrettyResponse).ToString();
            //Add Auth Token 
            requestParams += "&auth_token="+HttpUtility.UrlEncode(this.mAuthToken).ToString();
            //Add Company ID 
            requestParams += "&company_id="+HttpUtility.UrlEncode(this.mCompanyID).ToString();
            //Add Project ID
            requestParams += "&project_id="+HttpUtility.UrlEncode(project_id);
            //Add folder to delete
            requestParams += "&folder_id="+HttpUtility.UrlEncode(folder_id);
        
            //Make the Call
            MakeAPICall ("project/v1/folder/delete", requestParams, GlueHTTPConstants.HTTP_POST, GlueHTTPConstants.JSON, false, null);
            if (this.mHttpStatusCode != HttpStatusCode.OK) {
                this.mAPISuccess = false;
                return response;
            }

            if (string.IsNullOrEmpty (this.mHttpResponseBody)) {
                this.mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_EMPTY_RESPONSE;
                return response;
            }

            try{
                //Deserialize and return entity
                JavaScriptSerializer jSer = new JavaScriptSerializer ();
                response = jSer.Deserialize<project_folder_delete_response_v1> (this.mHttpResponseBody);
                this.mAPISuccess = true;
            }catch(Exception ex){
                this.mAPISuccess = false;
                this.mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_PARSE + ex.Message;
            }
            return response;
            
        }








        //############################
        //############################
        //### Project Folder Rename ###
        public project_folder_rename_response_v1 project_folder_rename(string project_id, string folder_id, string new_folder_name)
        {               
            // All three identifiers must be non-empty before anything is sent.
            string requestParams = "";
            project_folder_rename_response_v1 response = null;

            //Is the REST API Client Ready?
            if (!ValidRESTConfig(useAuthToken:true, useCompanyID:true)) 
                return response;
        
            //Check API Parameters
            if (string.IsNullOrEmpty (project_id) || string.IsNullOrEmpty (folder_id)|| string.IsNullOrEmpty (new_folder_name)) {
                this.mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_INVALID_CALL_PARAMETERS;
                return response;                
            }
        
            //Generate the required call timestamp and signature for authentication
            string timestamp = this.GetUNIXEpochTimestamp().ToString();

            //Add API Key
            requestParams += "api_key=" + HttpUtility.UrlEncode(this.mAPIKey);
            //Add Timestamp
            requestParams += "&timestamp=" + HttpUtility.UrlEncode(timestamp);
            //Add Sig
            requestParams += "&sig=" + HttpUtility.UrlEncode(this.GenerateAPISignature(timestamp));
            //Add Pretty bool
            requestParams += "&pretty=" + Convert.ToInt32(this.mPrettyResponse).ToString();
            //Add Auth Token 
            requestParams += "&auth_token="+HttpUtility.UrlEncode(this.mAuthToken).ToString();
            //Add Company ID 
            requestParams += "&company_id="+HttpUtility.UrlEncode(this.mCompanyID).ToString();
            //Add Project ID
            requestParams += "&project_id="+HttpUtility.UrlEncode(project_id);
            //Add folder to rename
            requestParams += "&folder_id="+HttpUtility.UrlEncode(folder_id);
            //Add new folder name
            requestParams += "&new_folder_name="+HttpUtility.UrlEncode(new_folder_name);
        
            //Make the Call
            MakeAPICall ("project/v1/folder/rename", requestParams, GlueHTTPConstants.HTTP_POST, GlueHTTPConstants.JSON, false, null);
            if (this.mHttpStatusCode != HttpStatusCode.OK) {
                this.mAPISuccess = false;
                return response;
            }

            if (string.IsNullOrEmpty (this.mHttpResponseBody)) {
                this.mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_EMPTY_RESPONSE;
                return response;
            }

            try{
                //Deserialize and return entity
                JavaScriptSerializer jSer = new JavaScriptSerializer ();
                response = jSer.Deserialize<project_folder_rename_response_v1> (this.mHttpResponseBody);
                this.mAPISuccess = true;
            }catch(Exception ex){
                this.mAPISuccess = false;
                this.mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_PARSE + ex.Message;
            }
            return response;            
        }    








        //############################
        //############################
        //### Project Rename ###
        public project_rename_response_v1 project_rename(string project_id, string new_project_name)
        {               
            // project_id and new_project_name must both be non-empty before anything is sent.
            string requestParams = "";
            project_rename_response_v1 response = null;

            //Is the REST API Client Ready?
            if (!ValidRESTConfig(useAuthToken:true, useCompanyID:true)) 
                return response;
        
            //Check API Parameters
            if (string.IsNullOrEmpty (project_id) || string.IsNullOrEmpty (new_project_name)) {
                this.mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_INVALID_CALL_PARAMETERS;
                return response;                
            }
        
            //Generate the required call timestamp and signature for authentication
            string timestamp = this.GetUNIXEpochTimestamp().ToString();

            //Add API Key
            requestParams += "api_key=" + HttpUtility.UrlEncode(this.mAPIKey);
            //Add Timestamp
            requestParams += "&timestamp=" + HttpUtility.UrlEncode(timestamp);
            //Add Sig
            requestParams += "&sig=" + HttpUtility.UrlEncode(this.GenerateAPISignature(timestamp));
            //Add Pretty bool
            requestParams += "&pretty=" + Convert.ToInt32(this.mPrettyResponse).ToString();
            //Add Auth Token 
            requestParams += "&auth_token="+HttpUtility.UrlEncode(this.mAuthToken).ToString();
            //Add Company ID 
            requestParams += "&company_id="+HttpUtility.UrlEncode(this.mCompanyID).ToString();
            //Add Project to rename
            requestParams += "&project_id="+HttpUtility.UrlEncode(project_id);
            //Add new project name
            requestParams += "&new_project_name="+HttpUtility.UrlEncode(new_project_name);
        
            //Make the Call
            MakeAPICall ("project/v1/rename", requestParams, GlueHTTPConstants.HTTP_POST, GlueHTTPConstants.JSON, false, null);
            if (this.mHttpStatusCode != HttpStatusCode.OK) {
                this.mAPISuccess = false;
                return response;
            }

            if (string.IsNullOrEmpty (this.mHttpResponseBody)) {
                this.mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_EMPTY_RESPONSE;
                return response;
            }

            try{
                //Deserialize and return entity
                JavaScriptSerializer jSer = new JavaScriptSerializer ();
                response = jSer.Deserialize<project_rename_response_v1> (this.mHttpResponseBody);
                this.mAPISuccess = true;
            }catch(Exception ex){
                this.mAPISuccess = false;
                this.mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_PARSE + ex.Message;
            }
            return response;            
        }        











        //######################################
        //######################################
        //### Project Thumbnail Update/Delete ###
            
        public async Task<project_thumbnail_upload_response_v1> project_thumbnail_update(string project_id, string file_on_disk, bool delete=false)
        {                           
            //Do not allow thumbnail upload / delete while another is active
            if (this.mUploadRequest != null) {
                // Only one thumbnail upload or delete may run at a time. While mUploadRequest is
                // set, a second call is refused before any state is touched.
                this.mAPISuccess = false;
                this.mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_UPLOAD_ACTIVE;
                return null;
            }

            // Reset before validation, so even a call rejected below clears a cancel flag left by
            // an earlier upload.
            mCancelUpload = false;

            
            // One serializer is shared by the delete branch and the upload branch.
            project_thumbnail_upload_response_v1 response = null;    
            JavaScriptSerializer jSer = new JavaScriptSerializer ();

            //Is the REST API Client Ready?
            if (!ValidRESTConfig(useAuthToken:true, useCompanyID:true)) 
                return response;

            //Check API Parameters
            if (string.IsNullOrEmpty (project_id) || (string.IsNullOrEmpty (file_on_disk) && !delete)) {
                // file_on_disk is required only for an upload. A delete needs just project_id.
                this.mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_INVALID_CALL_PARAMETERS;
                return null;
            }



            // These common fields go to both branches. The chunk fields and the file part are
            // added per branch below.
            MultipartPostData pData = new MultipartPostData ();
            
            //Add Project ID
            pData.Params.Add(new PostDataParam("project_id", HttpUtility.UrlEncode(project_id), PostDataParamType.Field));
            

            //Generate the required call timestamp and signature for authentication
            string timestamp = this.GetUNIXEpochTimestamp().ToString();

            //Add API Key
            pData.Params.Add(new PostDataParam("api_key", HttpUtility.UrlEncode(this.mAPIKey), PostDataParamType.Field));
            //Add Timestamp
            pData.Params.Add(new PostDataParam("timestamp", HttpUtility.UrlEncode(timestamp), PostDataParamType.Field));
            //Add Sig
            pData.Params.Add(new PostDataParam("sig", HttpUtility.UrlEncode(this.GenerateAPISignature(timestamp)), PostDataParamType.Field));

            //Add Auth Token (Required for Post and Upload Commands)
            pData.Params.Add(new PostDataParam("auth_token", HttpUtility.UrlEncode(this.mAuthToken), PostDataParamType.Field));

            //Add Response Format
            pData.Params.Add(new PostDataParam("format", GlueHTTPConstants.JSON, PostDataParamType.Field));
            
            //Add Company ID (Required for Post and Upload Commands)
            pData.Params.Add(new PostDataParam("company_id", HttpUtility.UrlEncode(mCompanyID), PostDataParamType.Field));

            //Add Pretty bool
            pData.Params.Add(new PostDataParam("pretty", Convert.ToInt32(mPrettyResponse).ToString(), PostDataParamType.Field));

            //Is this a delete operation
            if (delete) {
                
                //Send 1 byte dummy file - delete = 1
                byte[] data = new byte[1];
                // A delete still goes through the multipart file endpoint, so it carries a
                // one-byte placeholder file under a fixed name along with the delete flag.
                data [0] = 0x1;

                //Add Delete flag
                pData.Params.Add(new PostDataParam("delete", "1", PostDataParamType.Field));
                
                //Add chunk number
                pData.Params.Add(new PostDataParam("chunk_number", "1", PostDataParamType.Field));
                //Add chunk total
                pData.Params.Add(new PostDataParam("chunk_total", "1", PostDataParamType.Field));
                
                //Add dummy file
                pData.Params.Add(new PostDataParam("chunk", "delete.jpg", data, PostDataParamType.File));
                
                //Execute the call
                if (await this.MakeFileMultipartPostAPICallAsync ("project/v1/thumbnail_upload", pData, "delete.jpg", null).ConfigureAwait(false) == false) {
                    this.mAPISuccess = false;
                    return null;
                }
                
                this.mAPISuccess = true;
                // mAPISuccess is set true before the reply is deserialized.
                return jSer.Deserialize<project_thumbnail_upload_response_v1> (this.mHttpResponseBody);
            }
            
            // File existence and size are checked only for an upload, after the delete branch has
            // already returned.
            if (!File.Exists (file_on_disk)) {
                this.mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_THUMBNAIL_DOES_NOT_EXIST;
                return null;
            }

            //Check thumbnail max size
            FileInfo fInfo = new FileInfo (file_on_disk);
            // The thumbnail must be between 1 byte and THUMBNAIL_MAX_SIZE bytes. Larger files get
            // their own error, and empty files get the generic parameter error.
            if (fInfo.Length > THUMBNAIL_MAX_SIZE) {
                this.mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_THUMBNAIL_TOO_LARGE;
                return null;
            }
            if (fInfo.Length == 0) {
                this.mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_INVALID_CALL_PARAMETERS;
                return null;
            }


            // Timing starts only after validation, so rejected calls never set mExecutionTime.
            DateTime startTime = DateTime.Now;           

            //UPLOAD THE FILE
            this.mUploadTotalSize = new FileInfo (file_on_disk).Length;
            Int64 sentCounter = 0;
            this.mCurrentOffset = 0;                    
            
            //There should be 1 chunk only
            Int32 chunk_number = 1;
            // Once the size checks above pass, the length lies between 1 and THUMBNAIL_MAX_SIZE,
            // so this gives 0 full chunks plus 1 for the remainder, which is 1. A file of exactly
            // THUMBNAIL_MAX_SIZE gives 1 plus 0.
            Int32 chunk_total = (Int32)(this.mUploadTotalSize / THUMBNAIL_MAX_SIZE);
            if (this.mUploadTotalSize % THUMBNAIL_MAX_SIZE > 0)
                chunk_total++;

            if (chunk_total > 1) {
                this.mLastError = GlueRESTAPIClient.Properties.Resources.ERROR_THUMBNAIL_TOO_LARGE;
                return null;
            }


            //Parse out the filename from the path
            string fileNameOnly = Path.GetFileName (file_on_disk);

            //Start sending chunks
            for(Int64 i = 0; i < mUploadTotalSize; i+=THUMBNAIL_MAX_SIZE)
            {
                //Determine Chunk Size
                Int64 byteRemaining = this.mUploadTotalSize - sentCounter;
                Int64 bytesToSend = 0;
                if (byteRemaining > THUMBNAIL_MAX_SIZE)
                    bytesToSend = THUMBNAIL_MAX_SIZE;
                else
                    bytesToSend = byteRemaining;

                
                //Read the chunk from disk
                byte[] uploadBuffer = readFileChunkToBuffer (file_on_disk, this.mCurrentOffset, bytesToSend);
                // A failed read returns null before the request is sent.
                if (uploadBuffer == null) {
                    this.mAPISuccess = false;
                    return null;
                }


                //Add Chunk Number
                pData.Params.Add(new PostDataParam("chunk_number", chunk_number.ToString(), PostDataParamType.Field));
                //Add Chunk Total
                pData.Params.Add(new PostDataParam("chunk_total", chunk_total.ToString(), PostDataParamType.Field));

                //Add Chunk (actual thumbnail data)
                pData.Params.Add(new PostDataParam("chunk", HttpUtility.UrlEncode(fileNameOnly), uploadBuffer, PostDataParamType.File));
                

                //This is a very important line!
                //This is the call that will upload a slice of file to Autodesk BIM360 Glue.
                if (await this.MakeFileMultipartPostAPICallAsync ("project/v1/thumbnail_upload", pData, fileNameOnly, null).ConfigureAwait(false) == false) {
                    // A failed post returns null with mAPISuccess false.
                    this.mAPISuccess = false;
                    return null;
                }


                //Increment Offset
                this.mCurrentOffset += bytesToSend;
                //Increment Sent Byte Counter
                sentCounter += bytesToSend;
                //Increment Chunk Number
                chunk_number++;
            }

            
            //Deserialize Response 
            response = jSer.Deserialize<project_thumbnail_upload_response_v1> (this.mHttpResponseBody);
            // Success is set from the post alone. The reply body is deserialized as received.
            this.mAPISuccess = true;
                            
            //Add some informational data for the user
            this.mExecutionTime = (float)(DateTime.Now - startTime).TotalSeconds;
            
            return response;              

        }







        //##########################
        //##########################
        //### Project Thumbnail URL ###
        public string project_thumbnail_url(string project_id, string size="")
        {
            // Builds a signed URL without contacting the server. size is added only when
            // non-empty, and project_id is not checked.
            string url = "";

            //Is the REST API Client Ready?
            if (!ValidRESTConfig(useAuthToken:true, useCompanyID:true)) 
                return "";
        
            //Generate the required call timestamp and signature for authentication
            string timestamp = this.GetUNIXEpochTimestamp().ToString();

            //Add API Key
            url += "api_key=" + HttpUtility.UrlEncode(this.mAPIKey);
            //Add Timestamp
            url += "&timestamp=" + HttpUtility.UrlEncode(timestamp);
            //Add Sig
            url += "&sig=" + HttpUtility.UrlEncode(this.GenerateAPISignature(timestamp));
            //Add Pretty bool
            url += "&pretty=" + Convert.ToInt32(this.mPrettyResponse).ToString();
            //Add Auth Token 
            url += "&auth_token="+HttpUtility.UrlEncode(this.mAuthToken).ToString();
            //Add Company ID 
            url += "&company_id="+HttpUtility.UrlEncode(this.mCompanyID).ToString();
            //Add Project ID
            url += "&project_id="+HttpUtility.UrlEncode(project_id);
            //Add Size
            if (!string.IsNullOrEmpty (size))
                url += "&size=" + HttpUtility.UrlEncode(size.ToString());

            //Generate the final URL and return it to the user
            string urlBase = this.mURLBase;
            // Adds a trailing slash only when missing, so the path is joined with exactly one
            // separator. mURLBase must be non-empty for Substring(Length-1).
            if (this.mURLBase.Substring(this.mURLBase.Length-1) != "/")
                urlBase = urlBase + "/";

            // The query string is attached after the fixed path "project/v1/thumbnail?".
            return (urlBase + "project/v1/thumbnail?" + url);                            
        }









    }
}
