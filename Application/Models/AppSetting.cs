/*
 * Flat settings holder in which every property is a string and stays null until set, so any flag
 * or URL held here must be parsed by whoever reads it.
 */
using Microsoft.AspNetCore.Http;

namespace Application.Models
{
    public class AppSetting
    {
        public string ServiceBaseUrl { get; set; }
        public string DefaultConnection { get; set; }
        public string BarcodeServiceUrl { get; set; }
        public string DisplayName { get; set; }
        public string MerchantCode { get; set; }
        public string CollectionProvider { get; set; }
        public string RegistrationProvider { get; set; }
        /// <summary>
        /// Held as text, not a bool; readers compare or parse the string themselves.
        /// </summary>
        public string ReceiptTemplateRequired { get; set; }
        public string StateName { get; set; }
        public string StateUrl { get; set; }
        public string VerificationStatement { get; set; }
        public string StateLogoUrl { get; set; }
        public string ReceiptSignatureImg { get; set; }

    }
}
