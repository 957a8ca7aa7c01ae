/*
 * Value-type request for a PaymentDetails list by reference; being a struct, it is copied whenever
 * it is passed.
 */
using Application.Models;
using Application.Wrappers;
using MediatR;
using System.Collections.Generic;

namespace Application.Queries
{
    public struct VerifyPaymentQuery : IRequestWrapper<List<PaymentDetails>>
    {
        public string PaymentRefNo { get; set; }
    }
}
