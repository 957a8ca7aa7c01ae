using System.Collections.Generic;
using System.Threading.Tasks;

namespace Infrastructure.Shared.ApiNegotiator
{
    /// <summary>
    /// Posts a request body as JSON to an outside service and reads its JSON answer.
    /// </summary>
    public interface IGenericHttpClientHandlerService
    {
        Task<TResponse> PostAsync<TRequest, TResponse>(string url, TRequest request, string bearerToken = null, IDictionary<string, string> headers = null);
    }
}
