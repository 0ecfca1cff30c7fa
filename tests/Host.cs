using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Net.Http;
using System.Text;

// The classes share the seeded clients and their open carts, so they run one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Lanlanix.Tests
{
    // Calls the services as a client does, at the base URL that run.sh gives.
    static class Host
    {
        static readonly HttpClient client = new HttpClient { BaseAddress = new Uri(Environment.GetEnvironmentVariable("LANLANIX_BASE_URL") + "/") };

        public static string GetText(string path)
        {
            return client.GetStringAsync(path).Result;
        }

        // Sends the request with its headers given as name, value pairs
        static HttpResponseMessage Send(HttpRequestMessage request, string[] headers)
        {
            for (int i = 0; i < headers.Length; i += 2)
                request.Headers.Add(headers[i], headers[i + 1]);
            return client.SendAsync(request).Result;
        }

        public static JObject Get(string path, params string[] headers)
        {
            return JObject.Parse(Send(new HttpRequestMessage(HttpMethod.Get, path), headers).Content.ReadAsStringAsync().Result);
        }

        public static HttpResponseMessage Post(string path, string json, params string[] headers)
        {
            return Send(new HttpRequestMessage(HttpMethod.Post, path) { Content = new StringContent(json, Encoding.UTF8, "application/json") }, headers);
        }

        public static JObject PostJson(string path, string json, params string[] headers)
        {
            return JObject.Parse(Post(path, json, headers).Content.ReadAsStringAsync().Result);
        }

        // The usertoken header of the signed-in client
        public static string[] TokenOf(object idClient)
        {
            return new[] { "usertoken", Lanlanix.BLCart.Setting.Encryption.GenerateToken(idClient.ToString()) };
        }

        // The payload of a ResponseObject, which the services send as a JSON text
        public static JToken Payload(JObject response)
        {
            return JToken.Parse((string)response["Parameters"]);
        }

        public static string[] Names(JObject response, string member = "Name")
        {
            return Payload(response).Select(t => (string)t[member]).ToArray();
        }

        public static string Code(JObject response)
        {
            return (string)response["Messages"][0];
        }
    }
}
