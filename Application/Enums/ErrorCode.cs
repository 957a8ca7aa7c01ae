namespace Application.Enums
{
    /// <summary>
    /// Status code and text of one ErrorCodeEnum value; "00" is success.
    /// </summary>
    public class ErrorCode
    {
        public string StatusCode { get; set; }
        public string StatusDescription { get; set; }
    }
}
