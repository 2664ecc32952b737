// A stand-in for the BIM 360 Glue service: one HttpListener on a loopback port that reads the calls of the
// Glue REST API, checks their signature, company and token, and answers them from the in-memory store.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using Newtonsoft.Json;

namespace GlueStandIn
{
    /// <summary>
    /// A refused call: its HTTP status and message.
    /// </summary>
    public class GlueException : Exception
    {
        public int Status { get; private set; }

        public GlueException(int status, string message) : base(message)
        {
            Status = status;
        }
    }

    /// <summary>
    /// A binary answer, with the file name that Content-Disposition carries.
    /// </summary>
    public class FileAnswer
    {
        public byte[] Bytes;
        public string FileName;
        public string ContentType = "application/octet-stream";
    }

    /// <summary>
    /// A call as the stand-in reads it: its arguments (query, form or multipart fields), body and uploaded file.
    /// </summary>
    public class GlueRequest
    {
        public string Call;
        public NameValueCollection Args;
        public byte[] Body;
        public byte[] File;
        public string FileName;
        public User User;

        public string this[string name]
        {
            get { return Args[name] ?? ""; }
        }

        public bool Flag(string name)
        {
            return this[name] == "1" || this[name].Equals("true", StringComparison.OrdinalIgnoreCase);
        }

        public int Int(string name, int fallback)
        {
            int value;
            return int.TryParse(this[name], out value) ? value : fallback;
        }
    }

    public partial class GlueStandInServer : IDisposable
    {
        private readonly HttpListener mListener = new HttpListener();
        private readonly Dictionary<string, Func<GlueRequest, object>> mCalls = new Dictionary<string, Func<GlueRequest, object>>();
        private readonly Dictionary<string, List<byte[]>> mUploads = new Dictionary<string, List<byte[]>>();
        private readonly GlueStore mStore;
        private readonly DateTime mStarted = DateTime.UtcNow;
        private long mRequestCount;
        private Thread mThread;

        public string UrlBase { get; private set; }

        public GlueStandInServer(int port, string seedFile)
        {
            mStore = GlueStore.Load(seedFile);
            UrlBase = "http://127.0.0.1:" + port + "/";
            mListener.Prefixes.Add(UrlBase);

            RegisterSecurityCalls();
            RegisterUserCalls();
            RegisterProjectCalls();
            RegisterModelCalls();
            RegisterContentCalls();
            RegisterActionCalls();
        }

        public void Start()
        {
            mListener.Start();
            mThread = new Thread(Serve) { IsBackground = true };
            mThread.Start();
        }

        public void Dispose()
        {
            if (mListener.IsListening)
                mListener.Stop();
            mListener.Close();
        }

        public static string Md5Hex(byte[] bytes)
        {
            using (MD5 md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(bytes).Select(b => b.ToString("x2")));
        }

        private void Serve()
        {
            while (mListener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = mListener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                Handle(context);
            }
        }

        private void Handle(HttpListenerContext context)
        {
            HttpListenerResponse response = context.Response;
            try
            {
                mRequestCount++;
                GlueRequest request = ReadRequest(context.Request);

                Func<GlueRequest, object> call;
                if (!mCalls.TryGetValue(request.Call, out call))
                    throw new GlueException(404, "Unknown call: " + request.Call);

                Authorize(request);
                WriteAnswer(context.Request, response, request, call(request));
            }
            catch (GlueException ex)
            {
                WriteError(response, ex.Status, ex.Message);
            }
            catch (Exception ex)
            {
                WriteError(response, 500, ex.Message);
            }
            finally
            {
                try { response.Close(); } catch (Exception) { }
            }
        }

        private static GlueRequest ReadRequest(HttpListenerRequest http)
        {
            string call = http.Url.AbsolutePath.Trim('/');
            if (call.EndsWith(".json"))
                call = call.Substring(0, call.Length - ".json".Length);

            GlueRequest request = new GlueRequest { Call = call, Args = HttpUtility.ParseQueryString(http.Url.Query) };

            byte[] body;
            using (MemoryStream buffer = new MemoryStream())
            {
                http.InputStream.CopyTo(buffer);
                body = buffer.ToArray();
            }

            string contentType = http.ContentType ?? "";
            if (contentType.StartsWith("application/x-www-form-urlencoded"))
                request.Args.Add(HttpUtility.ParseQueryString(Encoding.UTF8.GetString(body)));
            else if (contentType.StartsWith("multipart/form-data"))
                ReadMultipart(request, body, contentType.Substring(contentType.IndexOf("boundary=") + "boundary=".Length));
            else
                request.Body = body;
            return request;
        }

        // The library URL-encodes field values and file names: decode them
        private static void ReadMultipart(GlueRequest request, byte[] body, string boundary)
        {
            byte[] delimiter = Encoding.ASCII.GetBytes("--" + boundary);
            byte[] headerEnd = Encoding.ASCII.GetBytes("\r\n\r\n");
            int position = IndexOf(body, delimiter, 0);

            while (position >= 0 && position + delimiter.Length + 2 <= body.Length && body[position + delimiter.Length] != '-')
            {
                int headerStart = position + delimiter.Length + 2;
                int dataStart = IndexOf(body, headerEnd, headerStart) + headerEnd.Length;
                int next = IndexOf(body, delimiter, dataStart);
                string headers = Encoding.UTF8.GetString(body, headerStart, dataStart - headerEnd.Length - headerStart);
                byte[] data = new byte[next - 2 - dataStart];
                Array.Copy(body, dataStart, data, 0, data.Length);

                Match fileName = Regex.Match(headers, "filename=\"([^\"]*)\"");
                if (fileName.Success)
                {
                    request.File = data;
                    request.FileName = HttpUtility.UrlDecode(fileName.Groups[1].Value);
                }
                else
                {
                    request.Args[Regex.Match(headers, "\\bname=\"([^\"]*)\"").Groups[1].Value] = HttpUtility.UrlDecode(Encoding.UTF8.GetString(data));
                }
                position = next;
            }
        }

        private static int IndexOf(byte[] data, byte[] pattern, int start)
        {
            for (int i = start; i <= data.Length - pattern.Length; i++)
            {
                int j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j])
                    j++;
                if (j == pattern.Length)
                    return i;
            }
            return -1;
        }

        // Every call is signed with the API key; company_id and auth_token are checked where sent
        private void Authorize(GlueRequest request)
        {
            if (request["api_key"] != mStore.api_key)
                throw new GlueException(403, "Invalid api_key");

            string expected = Md5Hex(Encoding.UTF8.GetBytes(mStore.api_key + mStore.api_secret + request["timestamp"]));
            if (request["sig"] != expected)
                throw new GlueException(403, "Invalid signature");

            string company = request["company_id"] != "" ? request["company_id"] : request["company_guid"];
            // valid_company answers whether the company is known, so it is not refused for an unknown one
            if (company != "" && company != mStore.company.company_id && request.Call != "system/v1/valid_company")
                throw new GlueException(403, "Unknown company_id: " + company);

            string token = request["auth_token"];
            if (token != "")
            {
                User user;
                if (!mStore.sessions.TryGetValue(token, out user) || user.deleted || user.disabled)
                    throw new GlueException(401, "Invalid or expired auth_token");
                request.User = user;
            }
        }

        private static User Me(GlueRequest request)
        {
            if (request.User == null)
                throw new GlueException(401, "auth_token is required");
            return request.User;
        }

        private static string Required(GlueRequest request, string name)
        {
            if (request[name] == "")
                throw new GlueException(400, name + " is required");
            return request[name];
        }

        private static T Found<T>(T item, string what) where T : class
        {
            if (item == null)
                throw new GlueException(404, what + " not found");
            return item;
        }

        // Join upload chunks in order; the whole file once the last chunk arrived, else null
        private byte[] JoinChunks(GlueRequest request, string key)
        {
            int number = request.Int("chunk_number", 1);
            int total = request.Int("chunk_total", 1);
            if (request.File == null)
                throw new GlueException(400, "chunk is required");

            if (number == 1)
                mUploads[key] = new List<byte[]>();
            else if (!mUploads.ContainsKey(key) || mUploads[key].Count != number - 1)
                throw new GlueException(400, "Chunk " + number + " is out of order");

            mUploads[key].Add(request.File);
            if (number < total)
                return null;

            byte[] file = mUploads[key].SelectMany(chunk => chunk).ToArray();
            mUploads.Remove(key);
            return file;
        }

        // The paging fields and one page of a list
        private static Dictionary<string, object> Page<T>(GlueRequest request, string listName, IEnumerable<T> items)
        {
            List<T> all = items.ToList();
            int pageSize = request.Int("page_size", 0);
            int page = Math.Max(request.Int("page", 1), 1);
            if (pageSize <= 0)
            {
                pageSize = all.Count;
                page = 1;
            }

            return new Dictionary<string, object>
            {
                { "page", page },
                { "page_size", pageSize },
                { "total_result_size", all.Count },
                { "more_pages", page * pageSize < all.Count ? 1 : 0 },
                { listName, all.Skip((page - 1) * pageSize).Take(pageSize).ToList() }
            };
        }

        // A blank placeholder image (a white BMP of the asked size) for images the stand-in has no bytes for
        private static FileAnswer Placeholder(GlueRequest request)
        {
            int side = Math.Min(Math.Max(request.Int("size", 64), 1), 512);
            int row = (side * 3 + 3) / 4 * 4;
            byte[] image = new byte[54 + row * side];
            for (int i = 54; i < image.Length; i++)
                image[i] = 0xFF;

            BitConverter.GetBytes((short)0x4D42).CopyTo(image, 0);
            BitConverter.GetBytes(image.Length).CopyTo(image, 2);
            BitConverter.GetBytes(54).CopyTo(image, 10);
            BitConverter.GetBytes(40).CopyTo(image, 14);
            BitConverter.GetBytes(side).CopyTo(image, 18);
            BitConverter.GetBytes(side).CopyTo(image, 22);
            BitConverter.GetBytes((short)1).CopyTo(image, 26);
            BitConverter.GetBytes((short)24).CopyTo(image, 28);
            BitConverter.GetBytes(row * side).CopyTo(image, 34);
            return new FileAnswer { Bytes = image, ContentType = "image/bmp" };
        }

        private static void WriteAnswer(HttpListenerRequest http, HttpListenerResponse response, GlueRequest request, object answer)
        {
            FileAnswer file = answer as FileAnswer ?? new FileAnswer
            {
                Bytes = Encoding.UTF8.GetBytes(answer as string ?? JsonConvert.SerializeObject(answer)),
                ContentType = "application/json"
            };
            byte[] bytes = file.Bytes;

            if (request.Flag("stream_compression"))
            {
                using (MemoryStream zipped = new MemoryStream())
                {
                    using (GZipStream gzip = new GZipStream(zipped, CompressionMode.Compress))
                        gzip.Write(bytes, 0, bytes.Length);
                    bytes = zipped.ToArray();
                }
                response.AddHeader("Content-Encoding", "gzip");
            }

            Match range = Regex.Match(http.Headers["Range"] ?? "", "^bytes=(\\d+)-(\\d*)$");
            if (range.Success)
            {
                long start = long.Parse(range.Groups[1].Value);
                long end = range.Groups[2].Value == "" ? bytes.Length - 1 : Math.Min(long.Parse(range.Groups[2].Value), bytes.Length - 1);
                if (start > end)
                    throw new GlueException(416, "Range not satisfiable");
                response.StatusCode = 206;
                response.AddHeader("Content-Range", "bytes " + start + "-" + end + "/" + bytes.Length);
                bytes = bytes.Skip((int)start).Take((int)(end - start + 1)).ToArray();
            }

            if (file.FileName != null)
                response.AddHeader("Content-Disposition", "attachment; filename=\"" + file.FileName + "\"");
            response.ContentType = file.ContentType;
            response.ContentLength64 = bytes.Length;
            if (http.HttpMethod != "HEAD")
                response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        private static void WriteError(HttpListenerResponse response, int status, string message)
        {
            try
            {
                byte[] bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new { code = status, message = message }));
                response.StatusCode = status;
                response.ContentType = "application/json";
                response.ContentLength64 = bytes.Length;
                response.OutputStream.Write(bytes, 0, bytes.Length);
            }
            catch (Exception)
            {
                // The client went away
            }
        }
    }
}
