/*
 * Paged request for a PDMSCollectionReportDto; page number, size, sort field and direction have no
 * validation attributes, so zeros and nulls pass through.
 */
using Application.Dtos;
using Application.Wrappers;
using MediatR;

namespace Application.Queries
{
    public class GetAllPaymentsWithPaginationQuery : IRequestWrapper<PDMSCollectionReportDto>
    {
        public int PageNumber { get; set; }
        public int PageSize { get; set; }
        public string Orderby { get; set; }
        public string Direction { get; set; }
    }

}
