/*
 * Shape of a barcode service reply: a success flag, a message, an error list and data holding a QR
 * image URL and a base64 image.
 */
using System.Collections.Generic;

namespace Application.Dtos
{
    public class BarcodeResponseData
    {
        public string qrImageUrl { get; set; }
        public string base64QrImage { get; set; }
    }

    public class BarcodeResponse
    {
        public bool succeeded { get; set; }
        public string message { get; set; }
        public List<string> errors { get; set; }
        public BarcodeResponseData data { get; set; }
    }
}
