using System.Threading;
using System.Threading.Tasks;

namespace Application.Interfaces.Webhook
{
    /// <summary>
    /// Delivers webhook outbox messages to their subscribers.
    /// </summary>
    public interface IWebhookDispatcher
    {
        Task ProcessOutboxDispatchedAsync(CancellationToken cancellationToken);
        Task ImmediateDispatchedAsync<T>(string eventType, T payLoad, CancellationToken cancellationToken);
    }
}
