// Part of the SQL Server stand-in (see README): works out the T-SQL type of each result column and
// expression from the declared column types, the variables and the T-SQL typing rules, so that the
// client reads every column with its exact type.
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace SqlServerStandIn;

public sealed record ResultColumn(string Name, SqlType Type);

public sealed class Typer
{
    private readonly Catalog _catalog;
    private readonly IReadOnlyDictionary<string, SqlType> _variables;

    public Typer(Catalog catalog, IReadOnlyDictionary<string, SqlType> variables)
    {
        _catalog = catalog;
        _variables = variables;
    }

    private sealed class Source
    {
        public string Alias;
        public List<ResultColumn> Columns;
    }

    private sealed class Scope
    {
        public readonly List<Source> Sources = new();
        public Scope Outer;
    }

    public List<ResultColumn> Columns(QueryExpression query) => Columns(query, null);

    private List<ResultColumn> Columns(QueryExpression query, Scope outer)
    {
        switch (query)
        {
            case QueryParenthesisExpression parenthesis:
                return Columns(parenthesis.QueryExpression, outer);
            case BinaryQueryExpression binary:
                var first = Columns(binary.FirstQueryExpression, outer);
                var second = Columns(binary.SecondQueryExpression, outer);
                return first.Select((c, i) => c with { Type = c.Type ?? (i < second.Count ? second[i].Type : null) }).ToList();
            case QuerySpecification specification:
                var scope = ScopeOf(specification.FromClause, outer);
                var columns = new List<ResultColumn>();
                foreach (var element in specification.SelectElements)
                {
                    switch (element)
                    {
                        case SelectScalarExpression scalar:
                            columns.Add(new ResultColumn(scalar.ColumnName?.Value ?? (scalar.Expression as ColumnReferenceExpression)?.MultiPartIdentifier.Identifiers.Last().Value ?? "",
                                Expression(scalar.Expression, scope)));
                            break;
                        case SelectStarExpression star:
                            var qualifier = star.Qualifier?.Identifiers.Last().Value;
                            foreach (var source in scope.Sources.Where(s => qualifier == null || s.Alias.Equals(qualifier, StringComparison.OrdinalIgnoreCase)))
                                columns.AddRange(source.Columns);
                            break;
                    }
                }
                return columns;
        }
        return new List<ResultColumn>();
    }

    private Scope ScopeOf(FromClause from, Scope outer)
    {
        var scope = new Scope { Outer = outer };
        if (from != null)
            foreach (var reference in from.TableReferences)
                AddSources(reference, scope);
        return scope;
    }

    private void AddSources(TableReference reference, Scope scope)
    {
        switch (reference)
        {
            case NamedTableReference named:
                var table = _catalog.Table(named.SchemaObject);
                scope.Sources.Add(new Source
                {
                    Alias = named.Alias?.Value ?? named.SchemaObject.BaseIdentifier.Value,
                    Columns = table?.Columns.Select(c => new ResultColumn(c.Name, c.Type)).ToList() ?? new List<ResultColumn>()
                });
                break;
            case JoinTableReference join:
                AddSources(join.FirstTableReference, scope);
                AddSources(join.SecondTableReference, scope);
                break;
            case JoinParenthesisTableReference parenthesis:
                AddSources(parenthesis.Join, scope);
                break;
            case QueryDerivedTable derived:
                var derivedColumns = Columns(derived.QueryExpression, scope.Outer);
                if (derived.Columns.Count > 0)
                    derivedColumns = derivedColumns.Select((c, i) => i < derived.Columns.Count ? c with { Name = derived.Columns[i].Value } : c).ToList();
                scope.Sources.Add(new Source { Alias = derived.Alias?.Value ?? "", Columns = derivedColumns });
                break;
            case InlineDerivedTable inline:
                var firstRow = inline.RowValues.FirstOrDefault()?.ColumnValues ?? new List<ScalarExpression>();
                scope.Sources.Add(new Source
                {
                    Alias = inline.Alias?.Value ?? "",
                    Columns = inline.Columns.Select((c, i) => new ResultColumn(c.Value, i < firstRow.Count ? Expression(firstRow[i], scope) : null)).ToList()
                });
                break;
        }
    }

    public SqlType Expression(ScalarExpression expression) => Expression(expression, new Scope());

    public SqlType Expression(ScalarExpression expression, TableInfo table)
    {
        var scope = new Scope();
        scope.Sources.Add(new Source { Alias = table.Name, Columns = table.Columns.Where(c => c.Type != null).Select(c => new ResultColumn(c.Name, c.Type)).ToList() });
        return Expression(expression, scope);
    }

    private SqlType Expression(ScalarExpression expression, Scope scope)
    {
        switch (expression)
        {
            case ColumnReferenceExpression column:
                return Resolve(column, scope);
            case IntegerLiteral integer:
                return long.TryParse(integer.Value, out var n) && n is >= int.MinValue and <= int.MaxValue ? SqlType.Int : SqlType.BigInt;
            case NumericLiteral numeric:
                var digits = numeric.Value.Replace("-", "");
                var point = digits.IndexOf('.');
                return SqlType.Decimal(Math.Max(digits.Length - 1, 1), point < 0 ? 0 : digits.Length - point - 1);
            case RealLiteral:
                return SqlType.Float;
            case MoneyLiteral:
                return SqlType.Decimal(19, 4);
            case StringLiteral:
                // String literals are typed nvarchar(max) here, unlike SQL Server, which types
                // 'abc' as varchar(3) and N'abc' as nvarchar(3).
                return SqlType.NVarCharMax;
            case BinaryLiteral:
                return SqlType.VarBinaryMax;
            case NullLiteral:
                return null;
            case VariableReference variable:
                return _variables.GetValueOrDefault(variable.Name.ToLowerInvariant());
            case GlobalVariableExpression:
                return SqlType.Int;
            case CastCall cast:
                return Catalog.TypeOf(cast.DataType);
            case ConvertCall convert:
                return Catalog.TypeOf(convert.DataType);
            case TryCastCall tryCast:
                return Catalog.TypeOf(tryCast.DataType);
            case TryConvertCall tryConvert:
                return Catalog.TypeOf(tryConvert.DataType);
            case ParenthesisExpression parenthesis:
                return Expression(parenthesis.Expression, scope);
            case UnaryExpression unary:
                return Expression(unary.Expression, scope);
            case ScalarSubquery subquery:
                return Columns(subquery.QueryExpression, scope).FirstOrDefault()?.Type;
            case CoalesceExpression coalesce:
                return coalesce.Expressions.Select(e => Expression(e, scope)).FirstOrDefault(t => t != null);
            case NullIfExpression nullIf:
                return Expression(nullIf.FirstExpression, scope);
            case IIfCall iif:
                return Expression(iif.ThenExpression, scope) ?? Expression(iif.ElseExpression, scope);
            case SearchedCaseExpression searched:
                return searched.WhenClauses.Select(w => Expression(w.ThenExpression, scope)).FirstOrDefault(t => t != null) ?? Expression(searched.ElseExpression, scope);
            case SimpleCaseExpression simple:
                return simple.WhenClauses.Select(w => Expression(w.ThenExpression, scope)).FirstOrDefault(t => t != null) ?? Expression(simple.ElseExpression, scope);
            case BinaryExpression binary:
                return Arithmetic(Expression(binary.FirstExpression, scope), Expression(binary.SecondExpression, scope));
            case FunctionCall call:
                return Function(call, scope);
        }
        return null;
    }

    private SqlType Function(FunctionCall call, Scope scope)
    {
        if (call.CallTarget is MultiPartIdentifierCallTarget target)
            return _catalog.Function(target.MultiPartIdentifier.Identifiers.Last().Value, call.FunctionName.Value)?.ReturnType;
        SqlType Argument(int i) => i < call.Parameters.Count ? Expression(call.Parameters[i], scope) : null;
        switch (call.FunctionName.Value.ToUpperInvariant())
        {
            // LEN and DATALENGTH are always int here, unlike SQL Server, which returns bigint for
            // varchar(max), nvarchar(max) and varbinary(max) arguments.
            case "COUNT": case "LEN": case "CHARINDEX": case "DATEDIFF": case "DATEPART": case "YEAR": case "MONTH": case "DAY": case "DATALENGTH":
                return SqlType.Int;
            case "COUNT_BIG": case "ROW_NUMBER": case "RANK": case "DENSE_RANK":
                return SqlType.BigInt;
            case "SUM":
                var sum = Argument(0);
                // A smallint or tinyint argument keeps its own type here, unlike SQL Server, where
                // SUM of either returns int.
                return sum?.Name == "decimal" ? SqlType.Decimal(38, sum.Scale) : sum;
            case "AVG": case "MIN": case "MAX": case "ABS": case "ROUND": case "FLOOR": case "CEILING":
                return Argument(0);
            case "ISNULL":
                return Argument(0) ?? Argument(1);
            case "DATEADD":
                return Argument(2);
            // GETDATE, GETUTCDATE and EOMONTH are typed datetime2 here, unlike SQL Server, where
            // the first two return datetime and EOMONTH returns date.
            case "GETDATE": case "GETUTCDATE": case "SYSDATETIME": case "SYSUTCDATETIME": case "EOMONTH":
                return SqlType.DateTime2;
            case "NEWID":
                return SqlType.UniqueIdentifier;
            case "UPPER": case "LOWER": case "LTRIM": case "RTRIM": case "TRIM": case "SUBSTRING": case "REPLACE": case "LEFT": case "RIGHT": case "CONCAT": case "STR":
                // These are typed nvarchar(max) whatever the argument, unlike SQL Server, where
                // UPPER, LOWER, the trims, SUBSTRING and REPLACE follow the argument's type and
                // STR returns varchar.
                return SqlType.NVarCharMax;
        }
        return null;
    }

    private static SqlType Arithmetic(SqlType left, SqlType right)
    {
        if (left == null || right == null)
            return left ?? right;
        if (left.IsString || right.IsString)
            return SqlType.NVarCharMax;
        if (left.IsDateTime)
            return left;
        if (left.IsApproximate || right.IsApproximate)
            return SqlType.Float;
        if (left.IsExactNumeric || right.IsExactNumeric)
            return SqlType.Decimal(38, Math.Max(left.IsExactNumeric ? left.Scale : 0, right.IsExactNumeric ? right.Scale : 0));
        return left.Name == "bigint" || right.Name == "bigint" ? SqlType.BigInt : SqlType.Int;
    }

    private static SqlType Resolve(ColumnReferenceExpression column, Scope scope)
    {
        var identifiers = column.MultiPartIdentifier?.Identifiers;
        if (identifiers == null || identifiers.Count == 0)
            return null;
        var name = identifiers.Last().Value;
        var qualifier = identifiers.Count > 1 ? identifiers[^2].Value : null;
        for (var current = scope; current != null; current = current.Outer)
        {
            foreach (var source in current.Sources.Where(s => qualifier == null || s.Alias.Equals(qualifier, StringComparison.OrdinalIgnoreCase)))
            {
                var match = source.Columns.FirstOrDefault(c => c.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
                if (match != null)
                    return match.Type;
            }
        }
        return null;
    }
}
