using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace TheInventoryManager.Utility
{
    /// <summary>
    /// One HttpClient per web call. Paths are relative to BaseAddress, which the host sets
    /// (TIM_SERVER) and which must end with '/'. The token goes as "Authorization: Bearer".
    /// </summary>
    public class HttpClientFactory : IDisposable
    {
        public static string BaseAddress { get; set; }

        public HttpClient client { get; }

        public HttpClientFactory(object handler, object options, string token)
        {
            client = new HttpClient { BaseAddress = new Uri(BaseAddress), Timeout = TimeSpan.FromSeconds(App.RequestTimeOut) };
            if (!string.IsNullOrEmpty(token))
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
        }

        public Task<HttpResponseMessage> GetAsync(string relativeUrl)
        {
            return client.GetAsync(relativeUrl);
        }

        public Task<HttpResponseMessage> PostAsync(string relativeUrl, string json)
        {
            return client.PostAsync(relativeUrl, new StringContent(json, Encoding.UTF8, "application/json"));
        }

        public void Dispose()
        {
            client.Dispose();
        }
    }
}
