/*
 * Plain error record with a numeric code and three text fields; Responses<TData> carries it.
 */
namespace Application
{
    public class Error
    {
        public int Code { get; set; }
        public string Name { get; set; }
        public string Message { get; set; }
        public string DebugMessage { get; set; }
    }
}
