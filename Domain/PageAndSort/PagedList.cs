/*
 * Holds one page of results together with paging metadata, which is worked out from the total
 * count and page size given to the constructor.
 */
using System;
using System.Collections.Generic;

namespace Domain.PageAndSort
{
    public class PagedList<T> : List<T>
    {
        public int CurrentPage { get; set; }
        public int TotalPages { get; set; }
        public int PageSize { get; set; }
        public int TotalCount { get; set; }

        public bool hasPrevious => (CurrentPage > 1);
        public bool hasNext => (CurrentPage < TotalPages);

        public PagedList(List<T> items, int count, int pageNumber, int pagesize)
        {

            TotalCount = count;
            PageSize = pagesize;
            CurrentPage = pageNumber;
            // Rounds up so a partial last page counts: 101 items at size 10 give 10.1, so 11
            // pages, and hasNext is false on page 11.
            TotalPages = (int)Math.Ceiling(count / (double)pagesize);
            AddRange(items);



        }
    }
}
