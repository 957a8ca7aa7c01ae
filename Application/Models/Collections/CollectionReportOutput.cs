/*
 * Response side of a payment notification: the merchant code with one result per report, each
 * result adding a payment reference to the inherited status fields.
 */
namespace Application.Models.Collections;

using Application.PaymentNotificationResponses;
using System.Text.Json.Serialization;

public class CollectionReportOutput
{
    public CollectionReportOutput()
    {
        CollectionReports = new List<CollectionReportResponse>();
    }
    public string MerchantCode { get; set; }
    public List<CollectionReportResponse> CollectionReports { get; set; }
}

public class CollectionReportResponse : GalriNoResponseStatusDto
{
    public string PaymentRefNumber { get; set; }
    /// <summary>
    /// These flags stay on the object for code to read but never appear in serialized output.
    /// </summary>
    [JsonIgnore]
    public bool IsFreshPayment { get; set; }
    [JsonIgnore]
    public bool IsWithHoldingTax { get; set; }
}
