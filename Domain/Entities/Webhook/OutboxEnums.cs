/*
 * Fixed-number codes for an outbox entry's requested action and processing state.
 */
namespace Domain.Entities.Webhook;

public enum OutboxAction
{
    New = 0,
    Update = 1,
    Resend = 2
}

public enum OutboxStatus
{
    Pending = 0,
    Processing = 1,
    Completed = 2,
    Failed = 3,
    Processed = 4
}
