// Part of the SQL Server stand-in (see README): the SQLite side. Each database a login names is a
// folder of SQLite files, one per T-SQL schema, ATTACHed under the schema's name (dbo is the main
// file), copied from the template that the start-up scripts built. Every connection gets the T-SQL
// functions the translated SQL calls.
using System.Globalization;
using Microsoft.Data.Sqlite;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace SqlServerStandIn;

public sealed class Engine : IDisposable
{
    private readonly string _root;
    private readonly object _lock = new();

    public Catalog Catalog { get; } = new();

    public Engine(IEnumerable<string> scripts)
    {
        _root = Path.Combine(Path.GetTempPath(), "sqlserver-standin-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(_root, "template"));
        using var connection = Open("template");
        var executor = new Executor(this, connection);
        foreach (var script in scripts)
        {
            var outcome = executor.ExecuteBatch(File.ReadAllText(script), new Dictionary<string, Variable>());
            var error = outcome.Results.FirstOrDefault(r => r.Error != null)?.Error;
            if (error != null)
                throw new InvalidOperationException($"{script}: {error.Message}");
        }
    }

    /// <summary>
    /// A new SQLite connection to the database, made from the template when it does not exist yet.
    /// </summary>
    public SqliteConnection OpenDatabase(string database)
    {
        lock (_lock)
        {
            var folder = Path.Combine(_root, "db-" + string.Concat(database.ToLowerInvariant().Split(Path.GetInvalidFileNameChars())));
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
                foreach (var file in Directory.GetFiles(Path.Combine(_root, "template"), "*.db"))
                    File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
            }
            return Open(Path.GetFileName(folder));
        }
    }

    private SqliteConnection Open(string folder)
    {
        var connection = new SqliteConnection(new SqliteConnectionStringBuilder
        {
            DataSource = Path.Combine(_root, folder, "main.db"),
            Pooling = false
        }.ToString());
        connection.Open();
        Run(connection, "PRAGMA journal_mode=WAL; PRAGMA busy_timeout=20000;");
        foreach (var schema in Catalog.Schemas)
            Attach(connection, schema);
        RegisterFunctions(connection);
        return connection;
    }

    public void CreateSchema(SqliteConnection connection, string schema)
    {
        if (schema.Equals("dbo", StringComparison.OrdinalIgnoreCase) || Catalog.Schemas.Contains(schema, StringComparer.OrdinalIgnoreCase))
            return;
        Catalog.Schemas.Add(schema);
        Attach(connection, schema);
    }

    private void Attach(SqliteConnection connection, string schema)
    {
        var file = Path.Combine(Path.GetDirectoryName(connection.DataSource)!, schema + ".db");
        using var command = connection.CreateCommand();
        command.CommandText = $"ATTACH DATABASE $file AS [{schema}]; PRAGMA [{schema}].journal_mode=WAL;";
        command.Parameters.AddWithValue("$file", file);
        command.ExecuteNonQuery();
    }

    private static void Run(SqliteConnection connection, string sql)
    {
        using var command = connection.CreateCommand();
        command.CommandText = sql;
        command.ExecuteNonQuery();
    }

    private static string Canonical(DateTime value) => value.ToString(SqlType.DateTimeFormat, CultureInfo.InvariantCulture);

    private static DateTime? Date(object value) => value is null or DBNull ? null : SqlType.ParseDateTime(value);

    private static void RegisterFunctions(SqliteConnection c)
    {
        c.CreateFunction("GETDATE", () => Canonical(DateTime.Now));
        c.CreateFunction("SYSDATETIME", () => Canonical(DateTime.Now));
        c.CreateFunction("GETUTCDATE", () => Canonical(DateTime.UtcNow));
        c.CreateFunction("SYSUTCDATETIME", () => Canonical(DateTime.UtcNow));
        // Gives lowercase text, while SQL Server shows a uniqueidentifier in uppercase when it is
        // converted to a string.
        c.CreateFunction("NEWID", () => Guid.NewGuid().ToString("D"));
        c.CreateFunction("LEN", (object v) => v is null or DBNull ? null : (long?)Convert.ToString(v, CultureInfo.InvariantCulture)!.TrimEnd().Length, true);
        // Counts two bytes per character for every string, while SQL Server gives one byte per
        // character for varchar and char.
        c.CreateFunction("DATALENGTH", (object v) => v is null or DBNull ? null : (long?)(v is byte[] b ? b.Length : Convert.ToString(v, CultureInfo.InvariantCulture)!.Length * 2), true);
        c.CreateFunction("CHARINDEX", (string find, string text) => find == null || text == null ? null : (long?)(text.IndexOf(find, StringComparison.OrdinalIgnoreCase) + 1), true);
        c.CreateFunction("__left", (string text, long n) => text?[..(int)Math.Min(n, text.Length)], true);
        c.CreateFunction("__right", (string text, long n) => text?[^(int)Math.Min(n, text.Length)..], true);
        // Returns a float here, while SQL Server's FLOOR and CEILING keep the type of their
        // argument, such as decimal.
        c.CreateFunction("FLOOR", (double? v) => v.HasValue ? Math.Floor(v.Value) : (double?)null, true);
        c.CreateFunction("CEILING", (double? v) => v.HasValue ? Math.Ceiling(v.Value) : (double?)null, true);
        c.CreateFunction("YEAR", (object d) => Date(d)?.Year, true);
        c.CreateFunction("MONTH", (object d) => Date(d)?.Month, true);
        c.CreateFunction("DAY", (object d) => Date(d)?.Day, true);
        c.CreateFunction("EOMONTH", (object d) => Date(d) is { } day ? Canonical(new DateTime(day.Year, day.Month, DateTime.DaysInMonth(day.Year, day.Month))) : null, true);
        c.CreateFunction("DATEPART", (string part, object d) => Date(d) is { } day ? DatePart(part, day) : (long?)null, true);
        c.CreateFunction("DATEADD", (string part, long n, object d) => Date(d) is { } day ? Canonical(DateAdd(part, n, day)) : null, true);
        c.CreateFunction("DATEDIFF", (string part, object a, object b) => Date(a) is { } from && Date(b) is { } to ? DateDiff(part, from, to) : (long?)null, true);
        c.CreateFunction("__bit", (object v) => v is null or DBNull ? null : (long?)((bool)SqlType.Bit.FromSqlite(v) ? 1 : 0), true);
        c.CreateFunction("__int", (object v) => v is null or DBNull ? null : (long?)Math.Truncate(Convert.ToDouble(v is string s ? s.Trim() : v, CultureInfo.InvariantCulture)), true);
        c.CreateFunction("__decimal", (object v, long scale) => v is null or DBNull ? null : (double?)Math.Round(Convert.ToDouble(v, CultureInfo.InvariantCulture), (int)scale, MidpointRounding.AwayFromZero), true);
        c.CreateFunction("__float", (object v) => v is null or DBNull ? null : (double?)Convert.ToDouble(v, CultureInfo.InvariantCulture), true);
        c.CreateFunction("__datetime", (object v) => Date(v) is { } d ? Canonical(d) : null, true);
        c.CreateFunction("__date", (object v) => Date(v) is { } d ? Canonical(d.Date) : null, true);
        c.CreateFunction("__guid", (object v) => v is null or DBNull ? null : Guid.Parse(v.ToString()).ToString("D"), true);
        c.CreateFunction("__text", (object v, long length) =>
        {
            var text = v is null or DBNull ? null : SqlType.NVarCharMax.FromSqlite(v) as string;
            return text != null && length > 0 && text.Length > length ? text[..(int)length] : text;
        }, true);
    }

    /// <summary>
    /// Parts such as week and millisecond throw here, though SQL Server accepts them.
    /// </summary>
    private static long DatePart(string part, DateTime d) => part.ToLowerInvariant() switch
    {
        "year" or "yyyy" or "yy" => d.Year,
        "month" or "mm" or "m" => d.Month,
        "day" or "dd" or "d" => d.Day,
        "dayofyear" or "dy" => d.DayOfYear,
        "weekday" or "dw" => (int)d.DayOfWeek + 1,
        "hour" or "hh" => d.Hour,
        "minute" or "mi" or "n" => d.Minute,
        "second" or "ss" or "s" => d.Second,
        "quarter" or "qq" or "q" => (d.Month - 1) / 3 + 1,
        _ => throw new InvalidOperationException($"'{part}' is not a recognized datepart option.")
    };

    /// <summary>
    /// Quarter throws here, though SQL Server's DATEADD accepts it.
    /// </summary>
    private static DateTime DateAdd(string part, long n, DateTime d) => part.ToLowerInvariant() switch
    {
        "year" or "yyyy" or "yy" => d.AddYears((int)n),
        "month" or "mm" or "m" => d.AddMonths((int)n),
        "day" or "dd" or "d" or "dayofyear" or "dy" or "weekday" or "dw" => d.AddDays(n),
        "week" or "wk" or "ww" => d.AddDays(7 * n),
        "hour" or "hh" => d.AddHours(n),
        "minute" or "mi" or "n" => d.AddMinutes(n),
        "second" or "ss" or "s" => d.AddSeconds(n),
        "millisecond" or "ms" => d.AddMilliseconds(n),
        _ => throw new InvalidOperationException($"'{part}' is not a recognized dateadd option.")
    };

    /// <summary>
    /// Hour, minute and second count whole elapsed units, so 10:59 to 11:01 gives 0 hours here,
    /// where SQL Server counts the boundaries crossed and gives 1; week, quarter and millisecond
    /// throw here but not in SQL Server.
    /// </summary>
    private static long DateDiff(string part, DateTime a, DateTime b) => part.ToLowerInvariant() switch
    {
        "year" or "yyyy" or "yy" => b.Year - a.Year,
        "month" or "mm" or "m" => (b.Year - a.Year) * 12 + b.Month - a.Month,
        "day" or "dd" or "d" => (long)(b.Date - a.Date).TotalDays,
        "hour" or "hh" => (long)(b - a).TotalHours,
        "minute" or "mi" or "n" => (long)(b - a).TotalMinutes,
        "second" or "ss" or "s" => (long)(b - a).TotalSeconds,
        _ => throw new InvalidOperationException($"'{part}' is not a recognized datediff option.")
    };

    public void Dispose()
    {
        SqliteConnection.ClearAllPools();
        try { Directory.Delete(_root, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
    }
}
