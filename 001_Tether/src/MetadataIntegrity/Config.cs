/*
 * Shared settings and HTTP access for the metadata services. Get joins ServiceUrl with a path and
 * query, blocks until the response arrives, and returns the body, or throws on a non-success
 * status.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace MetadataIntegrity
{
    public static class Config
    {
        // MainActivity sets it from strings.xml "metadata_url".
        public static string ServiceUrl = "http://127.0.0.1:5080/";

        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };

        internal static string Get(string pathAndQuery)
        {
            // Task.Run starts the request off the caller's synchronization context, so blocking on
            // .Result does not wait on a context that is itself blocked.
            HttpResponseMessage response = Task.Run(() => client.GetAsync(ServiceUrl + pathAndQuery)).Result;
            response.EnsureSuccessStatusCode();
            return response.Content.ReadAsStringAsync().Result;
        }
    }
}
