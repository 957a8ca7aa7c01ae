namespace Infrastructure.Shared.Helpers
{
    /// <summary>
    /// Method paths of the outside services, appended to their base URLs from AppSettings.
    /// </summary>
    public static class AppConstants
    {
        public const string AutoRegInvoiceMethod = "/api/autoreg/invoice";
        public const string AutoRegPaymentNotificationMethod = "/api/autoreg/payment-notification/";
        public const string VISServiceMethod = "/api/vis/payment-update";
        public const string ValidateInvoiceNoMethod = "/api/vis/validate-invoice-no";
    }
}
