/*
 * Adds query helpers that sort by a member named at runtime, cut out one page, and page while also
 * reporting the total row count. ApplySort checks a requested column against
 * CollectionReportDetails before it calls OrderByDynamic, so unknown names never reach the
 * expression builder.
 */
using Domain.PageAndSort;
using Application.Dtos;
using System.Linq.Expressions;
using System.Reflection;



namespace Infrastructure.Persistence.Extention;

public static class OrderWithSortExpression
{
    public static IQueryable<T> OrderByDynamic<T>
        (this IQueryable<T> query, string orderByMember, string direction)
    {
        var queryElementTypeParam = Expression.Parameter(typeof(T));
        var memberAccess = Expression.PropertyOrField(queryElementTypeParam, orderByMember);
        var keySelector = Expression.Lambda(memberAccess, queryElementTypeParam);
        // Builds a call to Queryable.OrderBy or OrderByDescending, typed on T and the member's
        // type, with the lambda quoted, so the provider can translate the sort; only the exact
        // string "asc" sorts ascending.
        var orderBy = Expression.Call(typeof(Queryable),
            direction=="asc"?"OrderBy":"OrderByDescending",
            new[] { typeof(T), memberAccess.Type },
            query.Expression, Expression.Quote(keySelector));
        return query.Provider.CreateQuery<T>(orderBy);
    }

    public static IQueryable<TModel> Paging<TModel>(this IQueryable<TModel> query, int pageSize = 10, int pageNumber = 1) where TModel : class
    {
        if (pageSize <= 0 || pageNumber <= 0)
            return query;

        // Page 3 of size 10 skips 20 rows and takes 10; a non-positive size or page number returns
        // the query unpaged.
        return query.Skip((pageNumber - 1) * pageSize).Take(pageSize);
    }

    public static PagedList<TModel> Pagings<TModel>(this IQueryable<TModel> query, int pageSize = 10, int pageNumber = 1) where TModel : class
    {
        // The unpaged query is counted, so PagedList gets the total row count along with the
        // current page.
        var count = query.Count();
        var result = new PagedList<TModel>(
            (pageSize > 0 && pageNumber > 0 ? query.Skip((pageNumber - 1) * pageSize).Take(pageSize) : query).ToList(),
            count,
            pageNumber,
            pageSize
           );

        return result;
    }


    public static IQueryable<CollectionReportDetails> ApplySort(IQueryable<CollectionReportDetails> invoices, string orderbystring)
    {
        if (string.IsNullOrWhiteSpace(orderbystring))
        {
            invoices = invoices.OrderBy(x => x.PayerName);
            return invoices;
        }

        // The name is matched against public properties whatever its case; an unknown name
        // falls back to PayerName as well.
        var propertyInfos = typeof(CollectionReportDetails).GetProperty(orderbystring, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
        if (propertyInfos == null)
            return invoices.OrderBy(x => x.PayerName);

        return invoices.OrderByDynamic(propertyInfos.Name, "asc");
    }
}
