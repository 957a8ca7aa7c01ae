/*
 * Deletes stored general log rows and restriction-validation log rows over a connection string the
 * caller supplies, answering with a MessageClass.
 */
using System.Threading.Tasks;

namespace Application.LogsCleanUp
{
    /// <summary>
    /// Removes old log rows.
    /// </summary>
    public interface ICleanEventLogs
    {
        Task<MessageClass> DeletePreviousLogsAsync(string connectionString);
        Task<MessageClass> DeleteCollectionRestrictionValidationLogsAsync(string connectionString);
    }
}
