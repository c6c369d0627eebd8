/*
 * Sends GET and POST calls and turns the JSON answer into the requested type with Newtonsoft. Both
 * calls go through ReadAsync. There, a 401 publishes AutoLogout when an event aggregator is set
 * and returns default(T), any other failing status throws, and a success is deserialized from the
 * body.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using JalsaVan.Interfaces;
using JalsaVan.Models;
using Newtonsoft.Json;
using Prism.Events;

namespace JalsaVan.Services
{
    public class RestClient : IRestClient
    {
        /// <summary>
        /// The one shared instance; EventAggregator must be assigned on it before a 401 can raise
        /// AutoLogout.
        /// </summary>
        public static RestClient Instance { get; } = new RestClient();

        /// <summary>Told when the server refuses the session's card or token.</summary>
        public IEventAggregator EventAggregator { get; set; }

        /// <summary>
        /// Without a base address, each url must be absolute; a call that runs longer than 30
        /// seconds ends in a TaskCanceledException.
        /// </summary>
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
                EventAggregator?.GetEvent<AutoLogout>().Publish();
                return default;
            }
            response.EnsureSuccessStatusCode();
            return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
        }
    }
}
