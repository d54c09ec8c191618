/*
 * Sends the app's HTTP requests to the backend and returns the raw HttpResponseMessage to the
 * caller. Each public method takes an absolute URL and gets an HttpClient from HttpFactory. It
 * then sets a 120-second timeout and blocks on Task.Run(...).Result until the response arrives.
 * Get, Post, Put and Delete add a bearer Authorization header, read from
 * clsUserMetaData.strAccessToken at the moment of the call; Register, RegisterSocial and Login
 * send none. Bodies are JSON through JsonMediaTypeFormatter, except Login, which posts a
 * form-encoded body, and a non-success status code comes back as an ordinary response rather than
 * an exception.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Net.Http.Formatting;
using System.Net;

namespace Tether
{
    public class ApiServiceHandler
    {
        /// <summary>
        /// Created in the constructor; DataLogic builds a new handler for every request, so each
        /// request also gets its own HttpFactory.
        /// </summary>
        private readonly HttpFactory _httpFactory;

        public ApiServiceHandler()
        {
            _httpFactory = new HttpFactory();
        }

        public HttpResponseMessage Get(string queryString) // don't change the signiture
        {
            try
            {
                HttpResponseMessage responseResult;
                // GetAsync by default waits until the body is buffered, so the returned response
                // can still be read after the using block disposes the client.
                using(var client = _httpFactory.GetHttpClient())
                {
                    // The 120-second limit covers the whole request; when it runs out the task is
                    // cancelled and the failure surfaces through .Result.
                    client.Timeout = TimeSpan.FromSeconds(120);
                    client.BaseAddress = new Uri(queryString);
                    // The token is read from the shared static on every call, so whatever value is
                    // stored right then is what gets sent.
                    client.DefaultRequestHeaders.Authorization =
                            new AuthenticationHeaderValue("bearer", clsUserMetaData.strAccessToken);

                    // .Result blocks the calling thread until the request finishes; a failure
                    // arrives wrapped in an AggregateException, which the catch below passes on.
                    responseResult = Task.Run(() => client.GetAsync(new Uri(queryString))).Result;
                }
                return responseResult;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Serialises model as JSON through ObjectContent&lt;T&gt;. DataLogic often passes a null
        /// object here when every value it needs is already in the URL.
        /// </summary>
        public HttpResponseMessage Post<T>(string queryString, T model)
        {
            MediaTypeFormatter jsonFormatter = new JsonMediaTypeFormatter();
            HttpClient client = _httpFactory.GetHttpClient();
            client.Timeout = TimeSpan.FromSeconds(120);
            client.BaseAddress = new Uri(queryString);
            client.DefaultRequestHeaders.Authorization =
                    new AuthenticationHeaderValue("bearer", clsUserMetaData.strAccessToken);

            // Same blocking pattern as Get but with no try block, so an AggregateException goes
            // straight to the caller.
            return Task.Run(() => client.PostAsync(new Uri(queryString), new ObjectContent<T>(model, jsonFormatter))).Result;
        }

        /// <summary>
        /// Same flow as Post but sends a PUT.
        /// </summary>
        public HttpResponseMessage Put<T>(string queryString, T model)
        {
            MediaTypeFormatter jsonFormatter = new JsonMediaTypeFormatter();
            HttpClient client = _httpFactory.GetHttpClient();
            client.Timeout = TimeSpan.FromSeconds(120);
            client.BaseAddress = new Uri(queryString);
            client.DefaultRequestHeaders.Authorization =
                    new AuthenticationHeaderValue("bearer", clsUserMetaData.strAccessToken);

            return Task.Run(() => client.PutAsync(new Uri(queryString), new ObjectContent<T>(model, jsonFormatter))).Result;
        }

        /// <summary>
        /// Authenticated DELETE with no body.
        /// </summary>
        public HttpResponseMessage Delete(string queryString) // don't change the signiture
        {
            HttpClient httpClient = _httpFactory.GetHttpClient();
            httpClient.Timeout = TimeSpan.FromSeconds(120);
            httpClient.BaseAddress = new Uri(queryString);
            httpClient.DefaultRequestHeaders.Authorization =
                    new AuthenticationHeaderValue("bearer", clsUserMetaData.strAccessToken);
            return Task.Run(() => httpClient.DeleteAsync(new Uri(queryString))).Result;
        }

        /// <summary>
        /// Works like Post&lt;RegisterModel&gt; except that no Authorization header is set, so it
        /// needs no stored token.
        /// </summary>
        public HttpResponseMessage Register(string queryString, RegisterModel model) // don't change the signiture
        {
            MediaTypeFormatter jsonFormatter = new JsonMediaTypeFormatter();
            HttpResponseMessage responseResult;
            using(var client = _httpFactory.GetHttpClient())
            {    client.Timeout = TimeSpan.FromSeconds(120);
                client.BaseAddress = new Uri(queryString);
                responseResult = Task.Run(() => client.PostAsync(new Uri(queryString), new ObjectContent<RegisterModel>(model, jsonFormatter))).Result;
            }
            return responseResult;
        }

        /// <summary>
        /// Same as Register for the social binding model: JSON body, no bearer header.
        /// </summary>
        public HttpResponseMessage RegisterSocial(string queryString, RegisterSocialBindingModel model) // don't change the signiture
        {
            MediaTypeFormatter jsonFormatter = new JsonMediaTypeFormatter();
            HttpClient client = _httpFactory.GetHttpClient();
            client.Timeout = TimeSpan.FromSeconds(120);
            client.BaseAddress = new Uri(queryString);
            return Task.Run(() => client.PostAsync(new Uri(queryString), new ObjectContent<RegisterSocialBindingModel>(model, jsonFormatter))).Result;
        }

        /// <summary>
        /// Posts the credentials as application/x-www-form-urlencoded rather than JSON, the body
        /// format of an OAuth2 password-grant token request.
        /// </summary>
        public HttpResponseMessage Login(string queryString, LoginModel model)
        {
            HttpClient client = _httpFactory.GetHttpClient();
            client.Timeout = TimeSpan.FromSeconds(120);
            client.BaseAddress = new Uri(queryString);

            // The keys must be exactly grant_type, username and password. FormUrlEncodedContent
            // escapes each value, so a password "a&b" is sent as "a%26b" and cannot split into a
            // second field.
            var pairs =
                new Dictionary<string, string>
                {
                    { "grant_type", model.grant_type },
                    { "username", model.UserName },
                    { "password", model.Password }
                };

            var loginContent = new FormUrlEncodedContent(pairs);

            return Task.Run(() => client.PostAsync(new Uri(queryString), loginContent)).Result;
        }
    }
}
