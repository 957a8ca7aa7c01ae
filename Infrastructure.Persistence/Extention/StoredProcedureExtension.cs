/*
 * Returns the schema-qualified stored procedure name for the collection report.
 */
namespace Infrastructure.Persistence.Extention;

public static class StoredProcedureExtension
    {

    public static string GetAutoCollectionReportDetails_SP()
    {
        return $"[Collection].[GetAutoCollectionReportDetails]";
    }
 }
