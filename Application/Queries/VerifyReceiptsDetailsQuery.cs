/*
 * Batch request holding ReceiptsDetailsRequest items, answered with a single
 * VerifyReceiptsDetailsResponse.
 */
using Application.Models;
using Application.Wrappers;
using System.Collections.Generic;

namespace Application.Queries
{
    public class VerifyReceiptsDetailsQuery : IRequestWrapper<VerifyReceiptsDetailsResponse>
    {
        public List<ReceiptsDetailsRequest> ReceiptsDetailsRequest { get; set; } 
    }
}
