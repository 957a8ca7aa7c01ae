/*
 * Pairs a long revenue id with an int agency id.
 */
namespace Application.Models;

public class ModifyRevenueDetails
{
    public long RevenueId { get; set; }
    public int AgencyId { get; set; }
}
