/*
 * Carries the page number, page size, sort column and sort direction a caller asks for.
 */
namespace Domain.PageAndSort
{
    public class PagingRequestModel
    {
        private const int maxPageSize = 50;
        public int PageNumber { get; set; }
        private int pageSize;
        public int PageSize
        {
            get => pageSize;
            // Values above 50 become 50, so 200 is stored as 50; values of 50 or less, including
            // zero, are kept as given.
            set => pageSize = (value > maxPageSize) ? maxPageSize : value;
        }
        public string Orderby { get; set; }
        public string Direction { get; set; }
    }
}
