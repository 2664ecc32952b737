/*
 * Runs one command-line round trip against the Glue REST API: sign in, create a project named
 * after the current local time, upload a model file while printing its progress, list the
 * project's models, download the model beside the original, then sign out. The same client object
 * makes every call, and ids flow forward: the project id from create feeds upload and list, and
 * the model id from upload feeds download. The first failing step stops the run through Fail with
 * exit code 1; too few arguments give 2, and success gives 0.
 */
using System;
using System.IO;
using Autodesk.Bim360.Glue.Entities;
using Autodesk.Glue;

namespace GlueExample
{
    /// <summary>
    /// Signs in to Glue, creates a project, uploads a model into it, lists the project's models,
    /// downloads the model back next to the original and signs out.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Seven positional arguments: args[0..3] configure the client, args[4] and args[5]
            // sign in, and args[6] is the model file; extra arguments are ignored.
            if (args.Length < 7)
            {
                Console.Error.WriteLine("usage: mono GlueExample.exe <url_base> <api_key> <api_secret> <company_id> <login_name> <password> <model_file>");
                return 2;
            }

            GlueRESTAPI glue = new GlueRESTAPI(args[0], args[1], args[2], args[3]);
            // An absolute path makes GetDirectoryName below return a real directory even when a
            // bare file name is given.
            string modelFile = Path.GetFullPath(args[6]);

            security_login_response_v1 login = glue.security_login(args[4], args[5]);
            if (login == null)
                return Fail(glue, "Sign in");
            Console.WriteLine("Signed in as " + login.login_name + " (user " + login.user_id + ")");

            project_info_response_v1 project = glue.project_create("Example " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            if (project == null)
                return Fail(glue, "Create project");
            Console.WriteLine("Created project " + project.project_name + ": " + project.project_id);

            // Result blocks until the asynchronous upload has finished.
            model_upload_response_v1 model = glue.model_upload(project.project_id, "", modelFile,
                (type, percent) => Console.WriteLine("  upload " + percent + "%")).Result;
            // A null answer and a false APISuccess both count as failure.
            if (model == null || !glue.APISuccess)
                return Fail(glue, "Upload model");
            Console.WriteLine("Uploaded model " + model.model_name + ": " + model.model_id + ", MD5 " + model.md5_checksum);

            model_list_response_v1 list = glue.model_list(project.project_id);
            if (list == null)
                return Fail(glue, "List models");
            Console.WriteLine("Models of the project (" + list.total_result_size + "):");
            foreach (model_info_response_v2 item in list.model_list)
                Console.WriteLine("  " + item.model_name + "  " + item.model_id + "  " + item.file_size + " bytes");

            // For example, /data/house.nwd downloads to /data/house.downloaded.nwd, so the
            // original file is not overwritten.
            string downloaded = Path.Combine(Path.GetDirectoryName(modelFile),
                Path.GetFileNameWithoutExtension(modelFile) + ".downloaded" + Path.GetExtension(modelFile));
            if (glue.model_download(model.model_id, output_file: downloaded) == null)
                return Fail(glue, "Download model");
            Console.WriteLine("Downloaded the model to " + downloaded);

            if (glue.security_logout() == null)
                return Fail(glue, "Sign out");
            Console.WriteLine("Signed out");
            return 0;
        }

        /// <summary>
        /// Prints the failed step with the client's LastError and returns exit code 1.
        /// </summary>
        private static int Fail(GlueRESTAPI glue, string step)
        {
            Console.Error.WriteLine(step + " failed: " + glue.LastError);
            return 1;
        }
    }
}
