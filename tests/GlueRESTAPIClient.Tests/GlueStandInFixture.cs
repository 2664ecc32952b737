/*
 * Starts one GlueStandInServer for the whole test collection and hands tests the values it was
 * seeded with. The constructor makes a unique temporary folder, writes a seed.json holding the
 * company, API key pair, two users and one project with one model, then picks a free loopback port
 * and starts the server there. UrlBase feeds every client NewClient builds, and the constants let
 * tests log in and find seeded items. TempFile places the tests' own files in the same folder,
 * which Dispose deletes after stopping the server.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Autodesk.Glue;
using GlueStandIn;
using Newtonsoft.Json;
using Xunit;

namespace GlueRESTAPIClient.Tests
{
    /// <summary>
    /// Starts the Glue stand-in on a free loopback port with a seed the tests write.
    /// </summary>
    public class GlueStandInFixture : IDisposable
    {
        /// <summary>
        /// These constants must match the seed written below: clients are built from API_KEY,
        /// API_SECRET and COMPANY_ID, and SignedInClient logs in with LOGIN_NAME and PASSWORD.
        /// </summary>
        public const string API_KEY = "test-api-key";
        public const string API_SECRET = "test-api-secret";
        public const string COMPANY_ID = "3f6c2a9e-8b1d-4e7f-a2c5-9d0e4b6f1a83";
        public const string USER_ID = "7a2e9c4b-1f6d-4a8e-b3c7-5e0d2f9a6b14";
        public const string LOGIN_NAME = "tester";
        public const string PASSWORD = "tester-password";
        public const string ACCESS_KEY = "tester-access-key";
        public const string ACCESS_SECRET = "tester-access-secret";
        public const string BEARER_TOKEN = "tester-bearer-token";
        /// <summary>
        /// The second user has no access key pair and is not in the seeded project's user_ids;
        /// tests send notices to this user.
        /// </summary>
        public const string OTHER_USER_ID = "d4f8a1c6-2e9b-4d3a-8f7c-0b5e9a2d6c13";
        public const string PROJECT_ID = "9c1d5e8a-3b7f-4c2e-a6d9-1f4b8e2c7a50";
        public const string MODEL_ID = "4e8b2d6f-9a3c-4f1e-b7d2-6c0a5e9f3b81";

        private readonly GlueStandInServer mServer;

        public string UrlBase { get; private set; }
        public string Folder { get; private set; }

        public GlueStandInFixture()
        {
            // A GUID keeps each fixture's folder apart, so runs do not read each other's seed or
            // files.
            Folder = Path.Combine(Path.GetTempPath(), "glue-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);

            // The anonymous objects give the JSON its property names. Tests rely on this text:
            // Seeded Project in the roster export, Markup A, the Pipes set with objects 1/2 and
            // 1/3 in that order, the clash test version id and the Structure.nwc dependency.
            var seed = new
            {
                company = new { company_id = COMPANY_ID, company_name = "Test Company" },
                api_key = API_KEY,
                api_secret = API_SECRET,
                users = new object[]
                {
                    new { user_id = USER_ID, login_name = LOGIN_NAME, password = PASSWORD, email = "tester@example.com", access_key = ACCESS_KEY, access_secret = ACCESS_SECRET, bearer_token = BEARER_TOKEN },
                    new { user_id = OTHER_USER_ID, login_name = "colleague", password = "colleague-password", email = "colleague@example.com" }
                },
                projects = new[]
                {
                    new
                    {
                        project_id = PROJECT_ID,
                        project_name = "Seeded Project",
                        user_ids = new[] { USER_ID },
                        models = new[]
                        {
                            new
                            {
                                model_id = MODEL_ID,
                                model_name = "Seeded.nwd",
                                content = "seeded model",
                                markups = new[] { new { name = "Markup A", text = "Check this beam" } },
                                sets = new[] { new { name = "Pipes", objects = new object[] { new { path_id = "1/2", name = "Pipe 1" }, new { path_id = "1/3", name = "Pipe 2" } } } },
                                clash_tests = new[] { new { clash_test_version_id = "b2c4d6e8-0a1b-4c3d-8e5f-7a9b1c3d5e7f", results = new[] { new { name = "Pipe 1 x Beam", status = "new" } } } },
                                dependencies = new[] { new { file_name = "Structure.nwc" } }
                            }
                        }
                    }
                }
            };
            string seedFile = Path.Combine(Folder, "seed.json");
            File.WriteAllText(seedFile, JsonConvert.SerializeObject(seed));

            // Port 0 lets the system pick a free port; the probe is stopped again so the server
            // can bind that port itself.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            mServer = new GlueStandInServer(port, seedFile);
            mServer.Start();
            UrlBase = mServer.UrlBase;
        }

        /// <summary>
        /// The secret can be overridden to build a client whose key pair does not match the seed.
        /// </summary>
        public GlueRESTAPI NewClient(string secret = API_SECRET)
        {
            return new GlueRESTAPI(UrlBase, API_KEY, secret, COMPANY_ID);
        }

        /// <summary>
        /// Fails the calling test at once if login answers null, so every test gets a client that
        /// is already logged in.
        /// </summary>
        public GlueRESTAPI SignedInClient()
        {
            GlueRESTAPI client = NewClient();
            Assert.NotNull(client.security_login(LOGIN_NAME, PASSWORD));
            return client;
        }

        // The number of calls the stand-in has answered, read through the client itself
        public long RequestCount()
        {
            return NewClient().system_status().request_count;
        }

        public string TempFile(string name)
        {
            return Path.Combine(Folder, name);
        }

        public void Dispose()
        {
            // Disposing the server and then deleting the folder recursively removes the seed and
            // every file made through TempFile.
            mServer.Dispose();
            Directory.Delete(Folder, true);
        }
    }

    /// <summary>
    /// xUnit creates one GlueStandInFixture for all classes marked with the Glue collection, passes
    /// it to their constructors and disposes it after the last of them.
    /// </summary>
    [CollectionDefinition("Glue")]
    public class GlueCollection : ICollectionFixture<GlueStandInFixture>
    {
    }
}
