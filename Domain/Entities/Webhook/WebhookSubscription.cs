/*
 * Entity mapped to Webhooks.Subscription that records a named client endpoint URL for one event
 * type.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Entities.Webhook;

[Table("Subscription", Schema = "Webhooks")]
public class WebhookSubscription
{
    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    [Required]
    public Guid Id { get; set; }
    [Required]
    public string EventType { get; set; }
    [Required]
    public string DestinationUrl { get; set; }
    [Required]
    public string EndPointName { get; set; }
    [Required]
    public string ClientName { get; set; }

    /// <summary>
    /// Defaults to false unless set explicitly.
    /// </summary>
    public bool IsActive { get; set; }
    /// <summary>
    /// Takes UTC time at object construction.
    /// </summary>
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;

}
