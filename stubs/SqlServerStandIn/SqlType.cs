// Part of the SQL Server stand-in (see README): a T-SQL data type and the conversions between
// SQLite's stored values, .NET values and the canonical text forms the stand-in stores.
using System.Globalization;

namespace SqlServerStandIn;

public sealed record SqlType(string Name, int Length = 0, byte Precision = 0, byte Scale = 0)
{
    public const string DateTimeFormat = "yyyy-MM-dd HH:mm:ss.fffffff";

    public static readonly SqlType Int = new("int");
    public static readonly SqlType BigInt = new("bigint");
    public static readonly SqlType Bit = new("bit");
    public static readonly SqlType Float = new("float");
    public static readonly SqlType NVarCharMax = new("nvarchar", -1);
    public static readonly SqlType DateTime2 = new("datetime2");
    public static readonly SqlType UniqueIdentifier = new("uniqueidentifier");
    public static readonly SqlType VarBinaryMax = new("varbinary", -1);

    public static SqlType Decimal(int precision, int scale) => new("decimal", 0, (byte)precision, (byte)scale);

    public bool IsString => Name is "nvarchar" or "varchar" or "nchar" or "char" or "ntext" or "text" or "xml" or "sysname";
    public bool IsInteger => Name is "int" or "bigint" or "smallint" or "tinyint";
    public bool IsExactNumeric => Name is "decimal" or "numeric" or "money" or "smallmoney";
    public bool IsApproximate => Name is "float" or "real";
    public bool IsDateTime => Name is "datetime" or "datetime2" or "smalldatetime" or "date" or "datetimeoffset";
    public bool IsBinary => Name is "varbinary" or "binary" or "image" or "timestamp" or "rowversion";

    /// <summary>
    /// The declared type SQLite's table gets: its name keeps the type's affinity right.
    /// </summary>
    public string SqliteDeclaration => IsString ? "TEXT" : IsInteger || Name == "bit" ? "INTEGER" : IsApproximate ? "REAL" : IsBinary ? "BLOB" : Name.ToUpperInvariant();

    /// <summary>
    /// A .NET value as it is stored in SQLite: integers and booleans as integers, numbers as reals,
    /// dates as canonical text, GUIDs as lowercase text.
    /// </summary>
    public static object ToSqlite(object value) => value switch
    {
        null or DBNull => DBNull.Value,
        bool b => b ? 1L : 0L,
        byte or short or int or long => Convert.ToInt64(value),
        decimal d => (double)d,
        float or double => Convert.ToDouble(value),
        DateTime dt => dt.ToString(DateTimeFormat, CultureInfo.InvariantCulture),
        DateTimeOffset dto => dto.DateTime.ToString(DateTimeFormat, CultureInfo.InvariantCulture),
        TimeSpan ts => ts.ToString("c", CultureInfo.InvariantCulture),
        Guid g => g.ToString("D"),
        _ => value
    };

    /// <summary>
    /// A stored SQLite value read back as this type's .NET value.
    /// </summary>
    public object FromSqlite(object value)
    {
        if (value is null or DBNull)
            return null;
        var invariant = CultureInfo.InvariantCulture;
        switch (Name)
        {
            case "int": return Convert.ToInt32(ToNumber(value), invariant);
            case "bigint": return Convert.ToInt64(ToNumber(value), invariant);
            case "smallint": return Convert.ToInt16(ToNumber(value), invariant);
            case "tinyint": return Convert.ToByte(ToNumber(value), invariant);
            case "bit": return value is string s ? s is "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase) : Convert.ToDouble(value, invariant) != 0;
            case "decimal" or "numeric" or "money" or "smallmoney":
                return Math.Round(Convert.ToDecimal(ToNumber(value), invariant), Name.EndsWith("money") ? 4 : Scale, MidpointRounding.AwayFromZero);
            case "float" or "real": return Convert.ToDouble(ToNumber(value), invariant);
            case "datetime" or "datetime2" or "smalldatetime" or "date": return ParseDateTime(value);
            case "datetimeoffset": return value is string o && DateTimeOffset.TryParse(o, invariant, DateTimeStyles.AssumeUniversal, out var offset) ? offset : new DateTimeOffset(ParseDateTime(value), TimeSpan.Zero);
            case "time": return TimeSpan.Parse(value.ToString(), invariant);
            case "uniqueidentifier": return value is byte[] bytes ? new Guid(bytes) : Guid.Parse(value.ToString());
        }
        if (IsBinary)
            return value is byte[] ? value : System.Text.Encoding.UTF8.GetBytes(value.ToString());
        return value switch
        {
            double d => d.ToString("R", invariant),
            long l => l.ToString(invariant),
            byte[] b => Convert.ToBase64String(b),
            _ => value.ToString()
        };
    }

    public static DateTime ParseDateTime(object value)
    {
        var text = value.ToString();
        if (DateTime.TryParseExact(text, DateTimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out var exact))
            return exact;
        return DateTime.Parse(text, CultureInfo.InvariantCulture);
    }

    private static object ToNumber(object value) => value is string s ? decimal.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture) : value;

    /// <summary>
    /// The type the stand-in uses for a value that has no declared type.
    /// </summary>
    public static SqlType ForValue(object value) => value switch
    {
        long l => l is >= int.MinValue and <= int.MaxValue ? Int : BigInt,
        double => Float,
        byte[] => VarBinaryMax,
        _ => NVarCharMax
    };
}
