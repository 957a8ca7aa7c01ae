/*
 * Builds the folder and file name under which a receipt's barcode image is stored.
 */
using System.IO;

namespace Infrastructure.Shared.Helpers
{
    /// <summary>
    /// File locations of receipt barcodes.
    /// </summary>
    public static class GeneralUtilities
    {
        public static string GetReceiptBarcodePath(string barcodePath) =>
            barcodePath.EndsWith('/') ? barcodePath : barcodePath + "/";

        /// <summary>
        /// Drops characters the file system rejects, so "AB/12" gives "AB12.png".
        /// </summary>
        public static string GetBarcodeFileName(string paymentRefNumber) =>
            string.Concat(paymentRefNumber.Split(Path.GetInvalidFileNameChars())) + ".png";
    }
}
