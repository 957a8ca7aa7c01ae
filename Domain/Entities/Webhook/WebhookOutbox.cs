/*
 * Entity, mapped by data annotations to Webhooks.OutboxMessages, for one queued webhook delivery,
 * holding target URL and payload with retry, status and response fields.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Entities.Webhook;

[Table("OutboxMessages", Schema = "Webhooks")]
public class WebhookOutbox
{
    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    [Required]
    public Guid Id { get; set; }

    [Required]
    public string DestinationUrl { get; set; }
    [Required]
    public string Payload {  get; set; }
    public int RetryCount { get; set; }
    /// <summary>
    /// These nullable fields let a row be stored before any response is recorded.
    /// </summary>
    public int? ResponseStatusCode { get; set; }
    public string? ResponseJson { get; set; }

    public OutboxStatus Status { get; set; }
    public OutboxAction Action { get; set; }
    public bool? Success { get; set; }
    public DateTime? NextAttemptTime { get; set; }
    public string ErrorMessage { get; set; }
    /// <summary>
    /// Takes the UTC time when the object is constructed, not when the row is saved.
    /// </summary>
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
    public string EventType {  get; set; }
    public string EntityIdentifier { get; set; }
    /// <summary>
    /// Stored as a plain Guid, with no navigation property in this class.
    /// </summary>
    [Required]
    public Guid WebhookSubscriptionId { get; set; }

}
