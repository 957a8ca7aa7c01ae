/*
 * Carries one webhook event whose payload keeps its type T, as an immutable record whose
 * properties are set only during initialization.
 */
namespace Infrastructure.Persistence.Webhook
{
    public record WebhookPayload<T>
    {
        public string Id { get; init; }
        public T Payload { get; init; }
        public string Timestamp { get; init; }
        public string EventType { get; init; }

        public override string ToString()
        {
            // Payload is rendered through its own ToString, so nested records print their own
            // fields here.
            return $"{{ id = {Id}, payload = {Payload}, eventType = {EventType}, Timestamp = {Timestamp} }}";
        }
    }
}
