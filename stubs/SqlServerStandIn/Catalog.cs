// Part of the SQL Server stand-in (see README): what the scripts declared, i.e. the schemas, the
// tables with their T-SQL column types, and the stored procedures and scalar functions kept as
// parsed T-SQL to run when they are called.
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace SqlServerStandIn;

public sealed class ColumnInfo
{
    public string Name { get; init; }
    public SqlType Type { get; set; }
    public bool IsIdentity { get; init; }
    public bool IsRowId { get; set; }
}

public sealed class TableInfo
{
    public string Schema { get; init; }
    public string Name { get; init; }
    public List<ColumnInfo> Columns { get; } = new();

    public ColumnInfo Column(string name) => Columns.FirstOrDefault(c => c.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
}

public sealed class RoutineInfo
{
    public string Name { get; init; }
    public IList<ProcedureParameter> Parameters { get; init; }
    public StatementList Body { get; init; }
    public IList<TSqlParserToken> Tokens { get; init; }
    public SqlType ReturnType { get; init; }
}

public sealed class Catalog
{
    private readonly Dictionary<string, TableInfo> _tables = new(StringComparer.OrdinalIgnoreCase);
    private readonly Dictionary<string, RoutineInfo> _procedures = new(StringComparer.OrdinalIgnoreCase);
    private readonly Dictionary<string, RoutineInfo> _functions = new(StringComparer.OrdinalIgnoreCase);

    public List<string> Schemas { get; } = new();

    public static string Key(string schema, string name) => $"{schema ?? "dbo"}.{name}";

    public void AddTable(TableInfo table) => _tables[Key(table.Schema, table.Name)] = table;

    public TableInfo Table(string schema, string name)
    {
        if (_tables.TryGetValue(Key(schema, name), out var table))
            return table;
        // An unqualified name falls back to the first table of that name in any schema, while SQL
        // Server looks only in the caller's default schema.
        return schema == null ? _tables.Values.FirstOrDefault(t => t.Name.Equals(name, StringComparison.OrdinalIgnoreCase)) : null;
    }

    public TableInfo Table(SchemaObjectName name) => name == null ? null : Table(name.SchemaIdentifier?.Value, name.BaseIdentifier.Value);

    public void AddProcedure(RoutineInfo procedure) => _procedures[procedure.Name] = procedure;

    public RoutineInfo Procedure(string name) => _procedures.GetValueOrDefault(NormalizeName(name));

    public void AddFunction(RoutineInfo function) => _functions[function.Name] = function;

    public RoutineInfo Function(string schema, string name) => _functions.GetValueOrDefault(Key(schema, name));

    /// <summary>
    /// "[Collection].[UpdateAutoPaymentDetails]" and "Collection.UpdateAutoPaymentDetails" both give
    /// "Collection.UpdateAutoPaymentDetails"; an unqualified name is in dbo.
    /// </summary>
    public static string NormalizeName(string name)
    {
        var parts = name.Split('.').Select(p => p.Trim().Trim('[', ']')).ToArray();
        // A three- or four-part name keeps only its last two parts, so the database and server are
        // ignored, unlike in SQL Server.
        return parts.Length == 1 ? Key(null, parts[0]) : Key(parts[^2], parts[^1]);
    }

    public static SqlType TypeOf(DataTypeReference reference)
    {
        // Types such as xml or a user-defined type become nvarchar(max) here, whereas SQL Server
        // keeps their own type.
        if (reference is not SqlDataTypeReference sql)
            return SqlType.NVarCharMax;
        var name = sql.SqlDataTypeOption.ToString().ToLowerInvariant() switch
        {
            "nvarchar" or "varchar" or "nchar" or "char" or "ntext" or "text" => sql.SqlDataTypeOption.ToString().ToLowerInvariant(),
            "datetime2" => "datetime2",
            var other => other
        };
        var parameters = sql.Parameters.Select(p => p.Value).ToList();
        int Number(int i, int fallback) => i < parameters.Count && int.TryParse(parameters[i], out var n) ? n : fallback;
        return name switch
        {
            "decimal" or "numeric" => SqlType.Decimal(Number(0, 18), Number(1, 0)),
            "money" => SqlType.Decimal(19, 4),
            "smallmoney" => SqlType.Decimal(10, 4),
            "nvarchar" or "varchar" or "nchar" or "char" or "varbinary" or "binary" =>
                new SqlType(name, parameters.Count > 0 && parameters[0].Equals("max", StringComparison.OrdinalIgnoreCase) ? -1 : Number(0, 1)),
            "ntext" or "text" => new SqlType(name, -1),
            "image" => SqlType.VarBinaryMax,
            _ => new SqlType(name)
        };
    }
}
