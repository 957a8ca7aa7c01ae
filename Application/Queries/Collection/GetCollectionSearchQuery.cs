/*
 * Request object that carries collection search filters and declares a list of
 * CollectionSearchResponseDto as its response type; it holds values only and contains no logic.
 */
using System;
using System.Collections.Generic;
using Application.Dtos;
using Application.Wrappers;

namespace Application.Queries.Collection;

public class GetCollectionSearchQuery : IRequestWrapper<List<CollectionSearchResponseDto>>
{
    /// <summary>
    /// The date properties are non-nullable, so an unset date reads as DateTime.MinValue rather
    /// than null.
    /// </summary>
    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
    public string PayerName { get; set; }
    /// <summary>
    /// No initializer creates these lists, so any filter list left unset stays null rather than
    /// empty.
    /// </summary>
    public List<string> RevenueCodes { get; set; }
    public List<string> PaymentMethods { get; set; }
    public List<string> Channels { get; set; }
    public List<string> Providers { get; set; }
    public string PayTransactionId { get; set; }
}
