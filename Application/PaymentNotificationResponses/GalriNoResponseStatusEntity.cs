/*
 * Concrete form of GalriNoResponseStatus with no members of its own, so the hierarchy can be
 * instantiated.
 */
namespace Application.PaymentNotificationResponses
{
    public class GalriNoResponseStatusEntity<TPrimary> : GalriNoResponseStatus<TPrimary>
    {
    }
}
