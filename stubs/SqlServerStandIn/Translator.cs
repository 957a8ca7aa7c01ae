// Part of the SQL Server stand-in (see README): rewrites one T-SQL statement into the SQLite SQL
// that does the same work. It edits the statement's own tokens where T-SQL and SQLite differ (TOP,
// OFFSET ... FETCH, OUTPUT, N'' literals, CAST/CONVERT, string +, dbo, table hints, T-SQL
// functions) and leaves the rest of the text as it was sent.
using System.Text;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace SqlServerStandIn;

public sealed record FunctionCallValue(string Variable, RoutineInfo Function, List<string> Arguments);

public sealed class Translator
{
    private readonly IList<TSqlParserToken> _tokens;
    private readonly Catalog _catalog;
    private readonly Typer _typer;
    private readonly Dictionary<int, (int End, Func<string> Text)> _edits = new();
    private readonly Dictionary<int, List<Func<string>>> _appends = new();
    private readonly HashSet<TSqlFragment> _collected = new();

    public HashSet<string> Variables { get; } = new();
    public List<FunctionCallValue> FunctionCalls { get; } = new();

    public Translator(IList<TSqlParserToken> tokens, Catalog catalog, Typer typer)
    {
        _tokens = tokens;
        _catalog = catalog;
        _typer = typer;
    }

    public string Render(TSqlFragment fragment)
    {
        Collect(fragment);
        return Render(fragment.FirstTokenIndex, fragment.LastTokenIndex);
    }

    /// <summary>
    /// The fragment's text with its DML OUTPUT clause moved to a RETURNING clause at its end.
    /// </summary>
    public string RenderDml(TSqlStatement statement, OutputClause output, Action<Translator> extraEdits = null)
    {
        Collect(statement);
        var end = LastCodeToken(statement);
        if (output != null)
        {
            Replace(output.FirstTokenIndex, output.LastTokenIndex, () => "");
            Append(end, () => " RETURNING " + string.Join(", ", output.SelectColumns.Select(RenderOutputColumn)));
        }
        extraEdits?.Invoke(this);
        return Render(statement.FirstTokenIndex, end);
    }

    public string RenderOutputColumn(SelectElement element)
    {
        if (element is SelectScalarExpression { Expression: ColumnReferenceExpression column } scalar
            && column.MultiPartIdentifier.Identifiers.Count == 2
            && column.MultiPartIdentifier.Identifiers[0].Value.ToUpperInvariant() is "INSERTED" or "DELETED")
            return Quote(column.MultiPartIdentifier.Identifiers[1].Value) + (scalar.ColumnName != null ? " AS " + Quote(scalar.ColumnName.Value) : "");
        return Render(element);
    }

    public static string Quote(string identifier) => "[" + identifier + "]";

    public int LastCodeToken(TSqlFragment fragment)
    {
        var end = fragment.LastTokenIndex;
        while (end > fragment.FirstTokenIndex && _tokens[end].TokenType is TSqlTokenType.Semicolon or TSqlTokenType.WhiteSpace)
            end--;
        return end;
    }

    public void Replace(int start, int end, Func<string> text) => _edits[start] = (end, text);

    public void Append(int after, Func<string> text)
    {
        if (!_appends.TryGetValue(after, out var list))
            _appends[after] = list = new List<Func<string>>();
        list.Add(text);
    }

    public string Render(int start, int end)
    {
        var sql = new StringBuilder();
        for (var i = start; i <= end; i++)
        {
            if (_edits.TryGetValue(i, out var edit) && edit.End <= end)
            {
                sql.Append(edit.Text());
                for (var j = i; j <= edit.End; j++)
                    AppendAfter(sql, j, i, edit.End);
                i = edit.End;
                continue;
            }
            var token = _tokens[i];
            switch (token.TokenType)
            {
                case TSqlTokenType.UnicodeStringLiteral:
                    sql.Append(token.Text.Substring(1));
                    break;
                case TSqlTokenType.Variable:
                    var name = token.Text.ToLowerInvariant();
                    Variables.Add(name);
                    sql.Append(name);
                    break;
                default:
                    sql.Append(token.Text);
                    break;
            }
            AppendAfter(sql, i, i, i);
        }
        return sql.ToString();
    }

    private void AppendAfter(StringBuilder sql, int token, int editStart, int editEnd)
    {
        if (_appends.TryGetValue(token, out var list) && (token == editEnd || token < editStart))
            foreach (var text in list)
                sql.Append(text());
    }

    private void Collect(TSqlFragment fragment)
    {
        if (_collected.Add(fragment))
            fragment.Accept(new EditCollector(this));
    }

    /// <summary>
    /// The style argument of CONVERT and TRY_CONVERT is never read, unlike SQL Server, which uses
    /// it to pick the date or number format of the result.
    /// </summary>
    private string Conversion(DataTypeReference target, ScalarExpression value)
    {
        var type = Catalog.TypeOf(target);
        if (type.Name == "bit" && value is IntegerLiteral literal)
            return literal.Value;
        var inner = Render(value.FirstTokenIndex, value.LastTokenIndex);
        return type.Name switch
        {
            "bit" => $"__bit({inner})",
            "int" or "bigint" or "smallint" or "tinyint" => $"__int({inner})",
            "decimal" or "numeric" => $"__decimal({inner}, {type.Scale})",
            "float" or "real" => $"__float({inner})",
            "date" => $"__date({inner})",
            "datetime" or "datetime2" or "smalldatetime" or "datetimeoffset" => $"__datetime({inner})",
            "uniqueidentifier" => $"__guid({inner})",
            _ when type.IsString => $"__text({inner}, {type.Length})",
            _ => inner
        };
    }

    private static readonly Dictionary<string, string> FunctionNames = new(StringComparer.OrdinalIgnoreCase)
    {
        ["ISNULL"] = "IFNULL",
        ["LEFT"] = "__left",
        ["RIGHT"] = "__right",
        ["COUNT_BIG"] = "COUNT",
        ["SUBSTRING"] = "substr"
    };

    private static readonly HashSet<string> DatePartFunctions = new(StringComparer.OrdinalIgnoreCase) { "DATEADD", "DATEDIFF", "DATEPART", "DATENAME" };

    private sealed class EditCollector : TSqlFragmentVisitor
    {
        private readonly Translator _t;

        public EditCollector(Translator translator) => _t = translator;

        public override void Visit(SchemaObjectName node)
        {
            if (node.SchemaIdentifier != null && node.SchemaIdentifier.Value.Equals("dbo", StringComparison.OrdinalIgnoreCase))
                _t.Replace(node.SchemaIdentifier.FirstTokenIndex, node.SchemaIdentifier.LastTokenIndex, () => "main");
        }

        public override void Visit(QuerySpecification node)
        {
            if (node.TopRowFilter != null)
            {
                // PERCENT and WITH TIES are dropped with the rest of TOP, so TOP (10) PERCENT
                // yields LIMIT 10, unlike SQL Server, which returns ten percent of the rows.
                var top = node.TopRowFilter;
                _t.Replace(top.FirstTokenIndex, top.LastTokenIndex, () => "");
                _t.Append(node.LastTokenIndex, () => " LIMIT " + _t.Render(top.Expression.FirstTokenIndex, top.Expression.LastTokenIndex));
            }
            if (node.OffsetClause != null)
            {
                var offset = node.OffsetClause;
                _t.Replace(offset.FirstTokenIndex, offset.LastTokenIndex, () =>
                    "LIMIT " + (offset.FetchExpression == null ? "-1" : _t.Render(offset.FetchExpression.FirstTokenIndex, offset.FetchExpression.LastTokenIndex))
                    + " OFFSET " + _t.Render(offset.OffsetExpression.FirstTokenIndex, offset.OffsetExpression.LastTokenIndex));
            }
        }

        public override void Visit(NamedTableReference node)
        {
            if (node.TableHints.Count > 0)
            {
                // Table hints such as NOLOCK are cut from the text and have no effect here, unlike
                // SQL Server, which applies them.
                var start = (node.Alias ?? (TSqlFragment)node.SchemaObject).LastTokenIndex + 1;
                _t.Replace(start, node.LastTokenIndex, () => "");
            }
        }

        public override void Visit(CastCall node) => _t.Replace(node.FirstTokenIndex, node.LastTokenIndex, () => _t.Conversion(node.DataType, node.Parameter));

        public override void Visit(TryCastCall node) => _t.Replace(node.FirstTokenIndex, node.LastTokenIndex, () => _t.Conversion(node.DataType, node.Parameter));

        public override void Visit(ConvertCall node) => _t.Replace(node.FirstTokenIndex, node.LastTokenIndex, () => _t.Conversion(node.DataType, node.Parameter));

        public override void Visit(TryConvertCall node) => _t.Replace(node.FirstTokenIndex, node.LastTokenIndex, () => _t.Conversion(node.DataType, node.Parameter));

        public override void Visit(GlobalVariableExpression node)
        {
            // @@TRANCOUNT always gives 0 and any global variable not listed gives NULL, unlike SQL
            // Server, which reports the open transaction count and each variable's own value.
            var text = node.Name.ToUpperInvariant() switch
            {
                "@@ROWCOUNT" => "changes()",
                "@@IDENTITY" => "last_insert_rowid()",
                "@@TRANCOUNT" => "0",
                _ => "NULL"
            };
            _t.Replace(node.FirstTokenIndex, node.LastTokenIndex, () => text);
        }

        public override void Visit(FunctionCall node)
        {
            if (node.CallTarget is MultiPartIdentifierCallTarget target)
            {
                var function = _t._catalog.Function(target.MultiPartIdentifier.Identifiers.Last().Value, node.FunctionName.Value);
                if (function != null)
                {
                    var variable = "@__fn" + _t.FunctionCalls.Count;
                    var call = new FunctionCallValue(variable, function, null);
                    _t.FunctionCalls.Add(call);
                    _t.Replace(node.FirstTokenIndex, node.LastTokenIndex, () =>
                    {
                        _t.FunctionCalls[_t.FunctionCalls.IndexOf(call)] = call with
                        {
                            Arguments = node.Parameters.Select(p => _t.Render(p.FirstTokenIndex, p.LastTokenIndex)).ToList()
                        };
                        return variable;
                    });
                }
                return;
            }
            if (FunctionNames.TryGetValue(node.FunctionName.Value, out var name))
                _t.Replace(node.FunctionName.FirstTokenIndex, node.FunctionName.LastTokenIndex, () => name);
            if (DatePartFunctions.Contains(node.FunctionName.Value) && node.Parameters.Count > 0 && node.Parameters[0] is IdentifierLiteral part)
                _t.Replace(part.FirstTokenIndex, part.LastTokenIndex, () => "'" + part.Value + "'");
        }

        public override void Visit(BinaryExpression node)
        {
            if (node.BinaryExpressionType != BinaryExpressionType.Add)
                return;
            var left = _t._typer.Expression(node.FirstExpression);
            var right = _t._typer.Expression(node.SecondExpression);
            if (left?.IsString != true && right?.IsString != true && node.FirstExpression is not StringLiteral && node.SecondExpression is not StringLiteral)
                return;
            for (var i = node.FirstExpression.LastTokenIndex + 1; i < node.SecondExpression.FirstTokenIndex; i++)
                if (_t._tokens[i].TokenType == TSqlTokenType.Plus)
                    _t.Replace(i, i, () => "||");
        }
    }
}
