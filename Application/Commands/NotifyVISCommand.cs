/*
 * Carries one transaction reference in a request typed IRequestWrapper<VISResponse>.
 */
using Application.Models.RoadTaxesRequests;
using Application.Wrappers;

namespace Application.Commands
{
    public class NotifyVISCommand : IRequestWrapper<VISResponse>
    {
        public string TransactionRefNo { get; set; }
    }
}
