using Domain.Entities;

namespace Application.Dtos
{
    /// <summary>
    /// A split request as it is recorded in the payment splitting table.
    /// </summary>
    public class PaymentSplittingDto : PaymentSplitting
    {
    }
}
