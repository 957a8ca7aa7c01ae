/*
 * Converters between the status entity types: each builds a new object and copies Status,
 * StatusCode and StatusMessage, so the extra fields of ResponseStatusEntity are never carried
 * across.
 */
namespace Application.PaymentNotificationResponses
{
    public static class ResponseEntityExtensions
    {
        /// <summary>
        /// The only overload that also copies ResponseObject, because source and result share the
        /// payload type TPrimary.
        /// </summary>
        public static GalriNoResponseStatusEntity<TPrimary> ToGalriNoResponseStatusEntity<TPrimary>(this ResponseStatusEntity<TPrimary> responseStatus)
        {
            return new GalriNoResponseStatusEntity<TPrimary>
            {
                Status = responseStatus.Status,
                StatusCode = responseStatus.StatusCode,
                StatusMessage = responseStatus.StatusMessage,
                ResponseObject = responseStatus.ResponseObject
            };
        }

        /// <summary>
        /// The source's ResponseObject is typed string and is not copied, so the result's
        /// ResponseObject stays default(TPrimary), for example null for a reference type.
        /// </summary>
        public static GalriNoResponseStatusEntity<TPrimary> ToGalriNoResponseStatusEntity<TPrimary>(this ResponseStatusEntity responseStatus)
        {
            return new GalriNoResponseStatusEntity<TPrimary>
            {
                Status = responseStatus.Status,
                StatusCode = responseStatus.StatusCode,
                StatusMessage = responseStatus.StatusMessage
            };
        }

        /// <summary>
        /// Produces a typed entity with only the three status fields set; ErrorCodeEnum,
        /// EntityResult and the rest keep their defaults.
        /// </summary>
        public static ResponseStatusEntity<TPrimary> ToResponseStatusEntity<TPrimary>(this ResponseStatusEntity responseStatus)
        {
            return new ResponseStatusEntity<TPrimary>
            {
                Status = responseStatus.Status,
                StatusCode = responseStatus.StatusCode,
                StatusMessage = responseStatus.StatusMessage
            };
        }
        
    }
}
