/*
 * Request body holding the raw string to encode as a barcode.
 */
namespace Application.Dtos
{
    public class BarCodeRequest
    {
        public string rawString { get; set; }
    }
}
