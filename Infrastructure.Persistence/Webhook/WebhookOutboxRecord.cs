/*
 * Carries one webhook event with an untyped object payload, as an immutable record whose
 * properties are set only during initialization.
 */
namespace Infrastructure.Persistence.Webhook
{
    public record WebhookOutboxRecord
    {
        public string Id { get; init; }
        public object Payload { get; init; }
        public string Timestamp { get; init; }
        public string EventType { get; init; }

        public override string ToString()
        {
            // Doubled braces print literal braces, and a null Payload prints as empty text.
            return $"{{ id = {Id}, payload = {Payload}, eventType = {EventType}, Timestamp = {Timestamp} }}";
        }
    }
}
