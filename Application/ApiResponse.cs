/*
 * Status envelope whose success flag depends only on StatusId: only a value of 200 counts as
 * successful.
 */
namespace Application
{
    public class ApiResponse
    {
        public int StatusId { get; set; }
        public string StatusMessage { get; set; }
        public bool IsSuccessful
        {
            get { return StatusId == 200; }
        }
    }
}
