using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace Infrastructure.Shared.ApiNegotiator
{
    /// <summary>
    /// JSON POST through the program's HttpClient factory. A bearer token and extra headers are
    /// sent when given; the JSON answer is read whatever its status, and an empty answer gives
    /// default.
    /// </summary>
    public class GenericHttpClientHandlerService : IGenericHttpClientHandlerService
    {
        private readonly IHttpClientFactory _httpClientFactory;

        public GenericHttpClientHandlerService(IHttpClientFactory httpClientFactory)
        {
            _httpClientFactory = httpClientFactory;
        }

        public async Task<TResponse> PostAsync<TRequest, TResponse>(string url, TRequest request, string bearerToken = null, IDictionary<string, string> headers = null)
        {
            using var httpClient = _httpClientFactory.CreateClient();
            using var message = new HttpRequestMessage(HttpMethod.Post, url) { Content = JsonContent.Create(request) };
            if (!string.IsNullOrEmpty(bearerToken))
                message.Headers.Authorization = new AuthenticationHeaderValue("Bearer", bearerToken);
            foreach (var header in headers ?? new Dictionary<string, string>())
                message.Headers.TryAddWithoutValidation(header.Key, header.Value);

            using var response = await httpClient.SendAsync(message);
            if (response.Content.Headers.ContentLength == 0)
                return default;
            return await response.Content.ReadFromJsonAsync<TResponse>();
        }
    }
}
