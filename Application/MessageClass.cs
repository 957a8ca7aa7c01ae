/*
 * Status envelope with a single string payload; unlike ApiResponse, success here means StatusId
 * equals 1, not 200.
 */
namespace Application
{
    public class MessageClass
    {
        public int StatusId { get; set; }
        public string StatusMessage { get; set; }
        public string RecordResponseObject { get; set; }
        public bool IsSuccessful
        {
            get { return StatusId == 1; }
        }
    }
}
