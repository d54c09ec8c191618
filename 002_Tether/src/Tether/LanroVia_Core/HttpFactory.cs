/*
 * Returns a new HttpClient on every call; nothing is cached or shared between callers.
 */
using System.Net.Http;

namespace Tether
{
    public class HttpFactory
    {
        public HttpClient GetHttpClient()
        {
            return new HttpClient();
        }
    }
}
