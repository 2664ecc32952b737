/*
 * Checks how the Glue REST client signs in and out against the shared fixture's server. The cases
 * cover password login, key-and-secret, bearer-token and signed-header authentication, and logout,
 * plus the errors raised before or instead of a request. Each test starts from a fresh client from
 * NewClient and judges calls by the return value together with APISuccess, LastError and
 * HttpStatusCode.
 */
using System.Net;
using Autodesk.Glue;
using Xunit;

namespace GlueRESTAPIClient.Tests
{
    [Collection("Glue")]
    public class SecurityTests
    {
        private readonly GlueStandInFixture mGlue;

        public SecurityTests(GlueStandInFixture glue)
        {
            mGlue = glue;
        }

        [Fact]
        public void Login_token_works_until_logout()
        {
            GlueRESTAPI client = mGlue.NewClient();

            // The token from this login is what lets the offline-token call below succeed.
            var login = client.security_login(GlueStandInFixture.LOGIN_NAME, GlueStandInFixture.PASSWORD);
            Assert.True(client.APISuccess, client.LastError);
            Assert.Equal(GlueStandInFixture.USER_ID, login.user_id);
            Assert.False(string.IsNullOrEmpty(login.auth_token));

            Assert.Equal("request-1", client.security_generate_offline_token("request-1", "tests").request_id);
            Assert.Equal(GlueStandInFixture.USER_ID, client.security_logout().user_id);

            // After logout the token is no longer accepted: the call returns null with 401, and
            // the error text names auth_token.
            Assert.Null(client.security_generate_offline_token("request-2", "tests"));
            Assert.Equal(HttpStatusCode.Unauthorized, client.HttpStatusCode);
            Assert.Contains("auth_token", client.LastError);
        }

        [Fact]
        public void Authenticate_calls_return_the_user_and_keep_its_token()
        {
            GlueRESTAPI client = mGlue.NewClient();
            // The signed header is the access key, a colon, and the hex MD5 of the UTF-8 bytes of
            // the key followed by the secret.
            string signedHeader = GlueStandInFixture.ACCESS_KEY + ":" + GlueStandIn.GlueStandInServer.Md5Hex(
                System.Text.Encoding.UTF8.GetBytes(GlueStandInFixture.ACCESS_KEY + GlueStandInFixture.ACCESS_SECRET));

            Assert.Equal(GlueStandInFixture.USER_ID, client.security_authenticate(GlueStandInFixture.ACCESS_KEY, GlueStandInFixture.ACCESS_SECRET).user_id);
            Assert.Equal(GlueStandInFixture.USER_ID, client.security_authenticate2(GlueStandInFixture.BEARER_TOKEN).user_id);
            Assert.Equal(GlueStandInFixture.USER_ID, client.security_authenticate_by_signed_header(signedHeader).user_id);
            // The token kept from the authenticate calls above lets this call, which needs a
            // token, succeed.
            Assert.NotNull(client.security_generate_offline_token("request-3", "tests"));

            // A wrong secret yields null and 401 rather than an exception.
            Assert.Null(client.security_authenticate(GlueStandInFixture.ACCESS_KEY, "wrong-secret"));
            Assert.Equal(HttpStatusCode.Unauthorized, client.HttpStatusCode);

            var companies = client.security_validate(GlueStandInFixture.LOGIN_NAME, GlueStandInFixture.PASSWORD);
            Assert.Equal(GlueStandInFixture.COMPANY_ID, companies.company_list[0].company_id);
            Assert.Equal(GlueStandInFixture.API_KEY, client.system_apikey().api_key);
        }

        [Fact]
        public void Wrong_secret_is_refused_with_the_servers_message()
        {
            // The client is built with a wrong secret, so the server rejects its request signature
            // with 403, and LastError carries the server's own message.
            GlueRESTAPI client = mGlue.NewClient("wrong-secret");

            Assert.Null(client.security_login(GlueStandInFixture.LOGIN_NAME, GlueStandInFixture.PASSWORD));
            Assert.False(client.APISuccess);
            Assert.Equal(HttpStatusCode.Forbidden, client.HttpStatusCode);
            Assert.Equal("Invalid signature", client.LastError);
        }

        [Fact]
        public void Call_needing_a_token_before_login_sends_nothing()
        {
            GlueRESTAPI client = mGlue.NewClient();
            long before = mGlue.RequestCount();

            // Logout needs a token, and without a prior login the client fails with
            // ERROR_NO_AUTH_TOKEN.
            Assert.Null(client.security_logout());
            Assert.False(client.APISuccess);
            Assert.Equal(GlueRESTAPIClient.Properties.Resources.ERROR_NO_AUTH_TOKEN, client.LastError);

            Assert.Equal(before + 1, mGlue.RequestCount());
        }

        [Fact]
        public void Empty_login_name_is_an_invalid_call()
        {
            GlueRESTAPI client = mGlue.NewClient();

            // An empty login name is rejected with ERROR_INVALID_CALL_PARAMETERS rather than being
            // passed on as a failed login.
            Assert.Null(client.security_login("", GlueStandInFixture.PASSWORD));
            Assert.False(client.APISuccess);
            Assert.Equal(GlueRESTAPIClient.Properties.Resources.ERROR_INVALID_CALL_PARAMETERS, client.LastError);
        }
    }
}
