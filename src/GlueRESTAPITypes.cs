/*
 * Builds the body of a multipart/form-data request, alongside the constants and enums used by Glue
 * REST calls. Callers add PostDataParam entries to MultipartPostData.Params, then call
 * ToMultipartBody with a boundary that the request's Content-Type must also name. Each part is
 * written as a delimiter line, a Content-Disposition header, a blank line, then the content, and a
 * closing delimiter ends the body.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Autodesk.Glue
{
    /// <summary>
    /// HTTP methods and answer formats of the Glue REST API calls.
    /// </summary>
    internal static class GlueHTTPConstants
    {
        public const String HTTP_GET = "GET";
        public const String HTTP_POST = "POST";
        public const String HTTP_HEAD = "HEAD";
        public const String JSON = "json";
        public const String HTTP_BINARY = "binary";
    }

    /// <summary>
    /// Message types handed to an upload callback.
    /// </summary>
    public static class GlueCallbackTypeConstants
    {
        public const String PROGRESS = "progress";
    }

    /// <summary>
    /// Glue user types (see GlueRESTAPI.USER_TYPE_TAGS for their tags).
    /// </summary>
    public enum GlueUserTypes
    {
        Full = 0
    }

    internal enum PostDataParamType
    {
        Field,
        File
    }

    /// <summary>
    /// One part of a multipart/form-data request: a field, or a file with its name and bytes.
    /// </summary>
    internal class PostDataParam
    {
        public String Name { get; set; }
        public String Value { get; set; }
        public String FileName { get; set; }
        public byte[] Data { get; set; }
        public PostDataParamType Type { get; set; }

        /// <summary>
        /// Field constructor: FileName and Data stay null, so it should be used only with Field,
        /// since ToMultipartBody reads Data.Length for File parts.
        /// </summary>
        public PostDataParam(String name, String value, PostDataParamType type)
        {
            Name = name;
            Value = value;
            Type = type;
        }

        /// <summary>
        /// File constructor: Value stays null, and data must be non-null for ToMultipartBody to
        /// write it.
        /// </summary>
        public PostDataParam(String name, String fileName, byte[] data, PostDataParamType type)
        {
            Name = name;
            FileName = fileName;
            Data = data;
            Type = type;
        }
    }

    /// <summary>
    /// The parts of a multipart/form-data request.
    /// </summary>
    internal class MultipartPostData
    {
        public List<PostDataParam> Params { get; set; }

        public MultipartPostData()
        {
            Params = new List<PostDataParam>();
        }

        public byte[] ToMultipartBody(String boundary)
        {
            using (MemoryStream body = new MemoryStream())
            {
                foreach (PostDataParam param in Params)
                {
                    // With boundary "b" and name "x" this gives --b, CRLF, then
                    // Content-Disposition: form-data; name="x".
                    String header = "--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + param.Name + "\"";
                    if (param.Type == PostDataParamType.File)
                    {
                        header += "; filename=\"" + param.FileName + "\"\r\nContent-Type: application/octet-stream";
                    }
                    // The empty line (CRLF CRLF) separates the part's headers from its content.
                    Write(body, header + "\r\n\r\n");

                    if (param.Type == PostDataParamType.File)
                    {
                        body.Write(param.Data, 0, param.Data.Length);
                    }
                    else
                    {
                        Write(body, param.Value);
                    }
                    // This CRLF ends the content, so the next delimiter starts on its own line.
                    Write(body, "\r\n");
                }
                // The trailing "--" marks the final delimiter; with no Params the body is only
                // this line.
                Write(body, "--" + boundary + "--\r\n");
                return body.ToArray();
            }
        }

        private static void Write(Stream stream, String text)
        {
            // A null text, such as a Field part's null Value, is written as nothing.
            byte[] bytes = Encoding.UTF8.GetBytes(text ?? "");
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
