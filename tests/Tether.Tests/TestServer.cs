/*
 * Shares one local Web API server across all tests and gives each test its own folders, accounts
 * and app database. Url starts the server on first use under a lock; NewDevice, SignInSocial and
 * the DataLogic calls in the tests all reach it through that address. With parallelization turned
 * off for the assembly, tests run one at a time over the app's shared static user data and
 * database.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Net.Http;
using Newtonsoft.Json;
using Tether;
using me.lanrovia;
using me.lanrovia.tether;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tether.Tests
{
    // Starts the replacement Tether Web API once on a free local port and gives each test a fresh local database.
    static class TestServer
    {
        static readonly object locker = new object();
        static string url;
        /// <summary>
        /// Counts the emails made in this run; combined with the random part, it keeps each address
        /// distinct.
        /// </summary>
        static int count;

        public static string Url
        {
            get
            {
                lock (locker)
                {
                    if (url == null)
                    {
                        // Binding to port 0 asks the OS for a free port, which is read and then
                        // released so the server can take it.
                        var listener = new TcpListener(IPAddress.Loopback, 0);
                        listener.Start();
                        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
                        listener.Stop();
                        url = "http://127.0.0.1:" + port + "/";
                        // The server keeps its state in a file in a new folder and gets the URL
                        // without the trailing slash, while Url keeps the slash for callers.
                        TetherApi.Server.Start(url.TrimEnd('/'), Path.Combine(NewFolder(), "state.json"));
                    }
                    return url;
                }
            }
        }

        public static string NewFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "tether-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        // Points the app's data layer at the server and a new SQLite file, signed out.
        public static void NewDevice()
        {
            // Reading Url here starts the server if no test has done so yet; clearing the token
            // and the user ID leaves the app signed out.
            clsUserMetaData.strUrlPath = Url;
            clsUserMetaData.strAccessToken = null;
            clsUserMetaData.iServerUserID = 0;
            // A new database path on each call means no data carries over from the previous
            // device.
            me.lanrovia.tether.DB.DB.DbPath = Path.Combine(NewFolder(), "Tether.db");
            clsStaticFunctions.db = new me.lanrovia.tether.DB.DB();
        }

        public static string NewEmail()
        {
            // The third call, for example, gives "user3." plus the first six hex digits of a new
            // GUID, then the fixed domain.
            return "user" + (++count) + "." + Guid.NewGuid().ToString("N").Substring(0, 6) + "@tether.example";
        }

        // Social sign-up then token login, as EditProfile does; leaves clsUserMetaData signed in.
        public static TokenModel SignInSocial()
        {
            string email = NewEmail();
            // The random social ID also serves as the password for the login that follows.
            var model = new RegisterSocialBindingModel { Email = email, ExternalSocialId = Guid.NewGuid().ToString("N"), FirstName = "Test", Gender = "M", RegisterType = 2 };
            Assert.Equal(HttpStatusCode.OK, DataLogic.RegisterSocial(model).StatusCode);
            HttpResponseMessage login = DataLogic.Login(model.Email, model.ExternalSocialId);
            Assert.Equal(HttpStatusCode.OK, login.StatusCode);
            TokenModel token = JsonConvert.DeserializeObject<TokenModel>(login.Content.ReadAsStringAsync().Result);
            // Sets the signed-in user that later DataLogic calls use.
            clsUserMetaData.iServerUserID = token.userId;
            clsUserMetaData.strAccessToken = token.access_token;
            return token;
        }

        public static T Read<T>(HttpResponseMessage response)
        {
            // Fails the test on any status other than OK before parsing the body as JSON into T.
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            return JsonConvert.DeserializeObject<T>(response.Content.ReadAsStringAsync().Result);
        }
    }
}
