/*
 * Holds the values that Program binds from the configuration section with Configure, and that
 * Program also reads once at start-up to get DefaultConnection from the base class.
 */
using System.Collections.Generic;
using Application.Enums;
using Application.Models;

namespace Infrastructure.Shared.Helpers
{
    /// <summary>
    /// The "AppSettings" configuration section: the shared settings of AppSetting plus those the
    /// infrastructure reads.
    /// </summary>
    public class AppSettings : AppSetting
    {
        public string BarcodeUrl { get; set; }
        public string BarcodePath { get; set; }
        /// <summary>
        /// A list setting left out of configuration stays null rather than empty.
        /// </summary>
        public List<string> UssdMerchantCodes { get; set; }
        public List<string> UssdChannelCodes { get; set; }
        public string ReceiptPrefixValue { get; set; }
        public string WithholdingRevenueCodes { get; set; }
        public string SwitchApiKey { get; set; }
        /// <summary>
        /// Bound from a list of objects whose property names match those of ErrorCode.
        /// </summary>
        public List<ErrorCode> CommonResponses { get; set; }
        /// <summary>
        /// Nullable, so a missing timeout stays null, whereas BatchSize and WebHookMaxRetryAttempts
        /// below fall back to 0.
        /// </summary>
        public int? MyDatabaseTimeoutSetting { get; set; }
        public int BatchSize { get; set; }
        public int WebHookMaxRetryAttempts { get; set; }
        public string VISServiceUrl { get; set; }
        public string VISBearer { get; set; }
        public string VISNotificationRequire { get; set; }
        public string RoadWorthenessRevenueCode { get; set; }
        public string AutoRegServiceBaseUrl { get; set; }
        public string AutoRegStateCode { get; set; }
        public string AutoRegMerchantCode { get; set; }
        public string AutoRegPasskey { get; set; }
        public string AutoRegSourceName { get; set; }
        public string AutoRegAgencyCode { get; set; }
        public string AutoRegAgencyName { get; set; }
        public string AutoRegPaymentNotificationRequire { get; set; }
    }
}
