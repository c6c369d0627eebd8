using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using JalsaVan.Interfaces;
using Newtonsoft.Json;

namespace JalsaVan.Services
{
    public class RestClient : IRestClient
    {
        public static RestClient Instance { get; } = new RestClient();

        readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        public async Task<T> GetAsync<T>(string url, bool isShowLoader = true, bool applyEncryption = true, bool isLoadingAllowed = true)
        {
            using var response = await client.GetAsync(url);
            return await ReadAsync<T>(response);
        }

        public async Task<T> PostAsync<T>(string url, object body, bool isShowLoader = true, bool applyEncryption = true)
        {
            using var content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            using var response = await client.PostAsync(url, content);
            return await ReadAsync<T>(response);
        }

        async Task<T> ReadAsync<T>(HttpResponseMessage response)
        {
            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                return default;
            }
            response.EnsureSuccessStatusCode();
            return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
        }
    }
}
