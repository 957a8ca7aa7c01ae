// Part of the SQL Server stand-in (see README): runs T-SQL batches, stored procedures and scalar
// functions for one client session on its SQLite connection: statements are parsed with
// ScriptDom, control statements (SET, DECLARE, IF, transactions, DDL) are carried out here and
// the rest is translated and handed to SQLite.
using Microsoft.Data.Sqlite;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace SqlServerStandIn;

/// <summary>
/// Each batch or routine body is walked statement by statement against a per-call Context holding
/// the token stream, the variables and the outcome. Session settings, transactions, declarations
/// and control flow change executor state directly, while queries and DML are rendered to SQLite
/// text with variables bound as named parameters. Scalar user functions found in an expression are
/// run first, and their results are stored as extra variables. RETURN unwinds as a ReturnSignal
/// exception, and any other exception becomes one error result that ends the call. Procedures copy
/// their output parameters back into the caller's argument map after the body finishes.
/// </summary>
public sealed class Variable
{
    public SqlType Type { get; set; }
    public object Value { get; set; }
    public bool IsOutput { get; set; }
}

public sealed class SqlError
{
    public int Number { get; init; }
    public string Message { get; init; }
}

public sealed class StatementResult
{
    public List<ResultColumn> Columns { get; init; }
    public List<object[]> Rows { get; init; } = new();
    public long RowCount { get; set; }
    public ushort Command { get; init; } = 0xC1;
    public bool HasCount { get; set; } = true;
    public SqlError Error { get; init; }
}

public sealed class BatchOutcome
{
    public List<StatementResult> Results { get; } = new();
    public int ReturnStatus { get; set; }
    public bool Failed => Results.Any(r => r.Error != null);
}

public sealed class SqlErrorException : Exception
{
    public int Number { get; }

    public SqlErrorException(int number, string message) : base(message) => Number = number;
}

public sealed class Executor
{
    private readonly Engine _engine;
    private readonly SqliteConnection _connection;
    private bool _noCount;
    private bool _sqliteTransaction;

    public bool InTransaction { get; private set; }

    public Executor(Engine engine, SqliteConnection connection)
    {
        _engine = engine;
        _connection = connection;
    }

    private Catalog Catalog => _engine.Catalog;

    private sealed class ReturnSignal : Exception
    {
        public int Status { get; init; }
    }

    private sealed class Context
    {
        public IList<TSqlParserToken> Tokens;
        public Dictionary<string, Variable> Variables;
        public BatchOutcome Outcome;

        public IReadOnlyDictionary<string, SqlType> VariableTypes => Variables.ToDictionary(v => v.Key, v => v.Value.Type);
    }

    public BatchOutcome ExecuteBatch(string sql, Dictionary<string, Variable> variables)
    {
        var outcome = new BatchOutcome();
        var script = (TSqlScript)new TSql160Parser(true).Parse(new StringReader(sql), out var errors);
        if (errors.Count > 0)
        {
            // Only the first parse error is reported, always as number 102 with the parser's
            // message inside the quotes, whereas SQL Server names the offending token and uses
            // other error numbers for some syntax errors.
            outcome.Results.Add(new StatementResult { Error = new SqlError { Number = 102, Message = $"Incorrect syntax near '{errors[0].Message}' (line {errors[0].Line})." } });
            return outcome;
        }
        var context = new Context { Tokens = script.ScriptTokenStream, Variables = variables, Outcome = outcome };
        try
        {
            foreach (var batch in script.Batches)
                foreach (var statement in batch.Statements)
                    Execute(statement, context);
        }
        catch (ReturnSignal signal)
        {
            outcome.ReturnStatus = signal.Status;
        }
        catch (Exception ex)
        {
            outcome.Results.Add(new StatementResult { Error = ToError(ex) });
        }
        return outcome;
    }

    public BatchOutcome ExecuteProcedure(RoutineInfo procedure, Dictionary<string, Variable> arguments)
    {
        var outcome = new BatchOutcome();
        var context = new Context { Tokens = procedure.Tokens, Variables = new Dictionary<string, Variable>(), Outcome = outcome };
        try
        {
            BindParameters(procedure, arguments, context);
            try
            {
                Execute(procedure.Body, context);
            }
            catch (ReturnSignal signal)
            {
                outcome.ReturnStatus = signal.Status;
            }
            foreach (var (name, argument) in arguments.Where(a => a.Value.IsOutput))
                if (context.Variables.TryGetValue(name, out var variable))
                    argument.Value = variable.Value;
        }
        catch (Exception ex)
        {
            outcome.Results.Add(new StatementResult { Error = ToError(ex) });
        }
        return outcome;
    }

    private void BindParameters(RoutineInfo routine, Dictionary<string, Variable> arguments, Context context)
    {
        foreach (var parameter in routine.Parameters)
        {
            var name = parameter.VariableName.Value.ToLowerInvariant();
            var type = Catalog.TypeOf(parameter.DataType);
            object value = null;
            if (arguments.TryGetValue(name, out var argument))
                value = argument.Value;
            else if (parameter.Value != null)
                value = Evaluate(parameter.Value, context, type);
            context.Variables[name] = new Variable { Type = type, Value = type.FromSqlite(SqlType.ToSqlite(value)) };
        }
    }

    private object CallFunction(RoutineInfo function, List<object> arguments)
    {
        var context = new Context { Tokens = function.Tokens, Variables = new Dictionary<string, Variable>(), Outcome = new BatchOutcome() };
        BindParameters(function, function.Parameters.Select((p, i) => (p, i))
            .ToDictionary(x => x.p.VariableName.Value.ToLowerInvariant(), x => new Variable { Value = x.i < arguments.Count ? arguments[x.i] : null }), context);
        try
        {
            Execute(function.Body, context);
        }
        catch (ReturnSignal)
        {
        }
        return context.Variables.TryGetValue("@__return", out var result) ? result.Value : null;
    }

    // ---- transactions -------------------------------------------------------------------------

    public void BeginTransaction() => InTransaction = true;

    public void Commit()
    {
        if (_sqliteTransaction)
            Run("COMMIT");
        _sqliteTransaction = false;
        InTransaction = false;
    }

    public void Rollback()
    {
        if (_sqliteTransaction)
            Run("ROLLBACK");
        _sqliteTransaction = false;
        InTransaction = false;
    }

    /// <summary>
    /// Rolls back to the savepoint of that name, or the whole transaction when no name is given.
    /// </summary>
    public void RollbackTo(string savepoint)
    {
        if (string.IsNullOrEmpty(savepoint))
            Rollback();
        else if (_sqliteTransaction)
            Run($"ROLLBACK TO [{savepoint}]");
    }

    public void Reset()
    {
        Rollback();
        _noCount = false;
    }

    /// <summary>
    /// The SQLite transaction starts with the first write, so reads before it see the latest
    /// committed data, as READ COMMITTED does.
    /// </summary>
    private void BeforeWrite()
    {
        if (InTransaction && !_sqliteTransaction)
        {
            Run("BEGIN IMMEDIATE");
            _sqliteTransaction = true;
        }
    }

    private void Run(string sql)
    {
        using var command = _connection.CreateCommand();
        command.CommandText = sql;
        command.ExecuteNonQuery();
    }

    // ---- statements -----------------------------------------------------------------------------

    private void Execute(TSqlStatement statement, Context context)
    {
        switch (statement)
        {
            case PredicateSetStatement set:
                // Only NOCOUNT is acted on. Other SET options such as ANSI_NULLS or
                // QUOTED_IDENTIFIER are accepted and ignored here, unlike SQL Server, which
                // applies them to the session.
                if (set.Options.HasFlag(SetOptions.NoCount))
                    _noCount = set.IsOn;
                return;
            // These statements are accepted with no effect: the isolation level is not changed,
            // PRINT sends no message and USE does not switch database, all of which SQL Server
            // does.
            case SetTransactionIsolationLevelStatement or PrintStatement or SetCommandStatement or UseStatement:
                return;
            // BEGIN TRANSACTION only sets a flag and keeps no nesting count, so the first COMMIT
            // ends the whole transaction. SQL Server counts nested BEGINs in @@TRANCOUNT and
            // commits only when that count falls to zero.
            case BeginTransactionStatement:
                BeginTransaction();
                return;
            case CommitTransactionStatement:
                Commit();
                return;
            case RollbackTransactionStatement rollback:
                RollbackTo(rollback.Name?.Value);
                return;
            case SaveTransactionStatement save:
                BeforeWrite();
                Run($"SAVEPOINT [{save.Name.Value}]");
                return;
            case CreateSchemaStatement schema:
                _engine.CreateSchema(_connection, schema.Name.Value);
                return;
            case CreateTableStatement table:
                CreateTable(table, context);
                return;
            case CreateIndexStatement index:
                var table2 = index.OnName;
                Run($"CREATE {(index.Unique ? "UNIQUE " : "")}INDEX [{(table2.SchemaIdentifier?.Value is { } s && s != "dbo" ? s : "main")}].[{index.Name.Value}] ON [{table2.BaseIdentifier.Value}] ("
                    + string.Join(", ", index.Columns.Select(c => "[" + c.Column.MultiPartIdentifier.Identifiers.Last().Value + "]")) + ")");
                return;
            case CreateProcedureStatement procedure:
                Catalog.AddProcedure(new RoutineInfo
                {
                    Name = Catalog.NormalizeName(string.Join(".", procedure.ProcedureReference.Name.Identifiers.Select(i => i.Value))),
                    Parameters = procedure.Parameters,
                    Body = procedure.StatementList,
                    Tokens = context.Tokens
                });
                return;
            case CreateFunctionStatement function:
                Catalog.AddFunction(new RoutineInfo
                {
                    Name = Catalog.Key(function.Name.SchemaIdentifier?.Value, function.Name.BaseIdentifier.Value),
                    Parameters = function.Parameters,
                    Body = function.StatementList,
                    Tokens = context.Tokens,
                    ReturnType = Catalog.TypeOf(((ScalarFunctionReturnType)function.ReturnType).DataType)
                });
                return;
            // ALTER TABLE ... ADD is accepted and does nothing here, so the added columns or
            // constraints are never created, whereas SQL Server adds them.
            case AlterTableAddTableElementStatement:
                return;
            case DeclareVariableStatement declare:
                foreach (var element in declare.Declarations)
                {
                    var type = Catalog.TypeOf(element.DataType);
                    context.Variables[element.VariableName.Value.ToLowerInvariant()] = new Variable
                    {
                        Type = type,
                        Value = element.Value == null ? null : Evaluate(element.Value, context, type)
                    };
                }
                return;
            case SetVariableStatement setVariable:
                var target = Target(setVariable.Variable, context);
                target.Value = Evaluate(setVariable.Expression, context, target.Type);
                return;
            case BeginEndBlockStatement block:
                Execute(block.StatementList, context);
                return;
            case IfStatement condition:
                if (Condition(condition.Predicate, context))
                    Execute(condition.ThenStatement, context);
                else if (condition.ElseStatement != null)
                    Execute(condition.ElseStatement, context);
                return;
            case ReturnStatement ret:
                if (ret.Expression != null)
                {
                    var value = Evaluate(ret.Expression, context, SqlType.NVarCharMax);
                    context.Variables["@__return"] = new Variable { Value = value };
                    throw new ReturnSignal { Status = int.TryParse(value as string, out var status) ? status : 0 };
                }
                throw new ReturnSignal();
            case SelectStatement select:
                if (select.QueryExpression is QuerySpecification spec && spec.SelectElements.All(e => e is SelectSetVariable))
                    AssignFromSelect(spec, context);
                else
                    Query(select, context, new Typer(Catalog, context.VariableTypes).Columns(select.QueryExpression), 0xC1, false);
                return;
            case InsertStatement insert:
                Dml(insert, insert.InsertSpecification.OutputClause, insert.InsertSpecification.Target, 0xC3, context, t => InjectIdentity(insert.InsertSpecification, t));
                return;
            case UpdateStatement update:
                Dml(update, update.UpdateSpecification.OutputClause, update.UpdateSpecification.Target, 0xC5, context, null);
                return;
            case DeleteStatement delete:
                Dml(delete, delete.DeleteSpecification.OutputClause, delete.DeleteSpecification.Target, 0xC4, context, null);
                return;
            case MergeStatement merge:
                Merge(merge, context);
                return;
            case ExecuteStatement execute when execute.ExecuteSpecification.ExecutableEntity is ExecutableProcedureReference reference:
                var called = Catalog.Procedure(string.Join(".", reference.ProcedureReference.ProcedureReference.Name.Identifiers.Select(i => i.Value)))
                    ?? throw new SqlErrorException(2812, $"Could not find stored procedure '{reference.ProcedureReference.ProcedureReference.Name.BaseIdentifier.Value}'.");
                var arguments = reference.Parameters.Select((p, i) => (Name: p.Variable?.Name.ToLowerInvariant() ?? called.Parameters[i].VariableName.Value.ToLowerInvariant(), p))
                    .ToDictionary(x => x.Name, x => new Variable { Value = Evaluate(x.p.ParameterValue, context, SqlType.NVarCharMax) });
                var inner = ExecuteProcedure(called, arguments);
                context.Outcome.Results.AddRange(inner.Results);
                if (inner.Failed)
                    throw new SqlErrorException(inner.Results.First(r => r.Error != null).Error.Number, inner.Results.First(r => r.Error != null).Error.Message);
                return;
        }
        throw new SqlErrorException(40000, $"The SQL Server stand-in does not run {statement.GetType().Name}.");
    }

    private void Execute(StatementList list, Context context)
    {
        foreach (var statement in list.Statements)
            Execute(statement, context);
    }

    private static Variable Target(VariableReference reference, Context context) =>
        context.Variables.TryGetValue(reference.Name.ToLowerInvariant(), out var variable)
            ? variable
            : throw new SqlErrorException(137, $"Must declare the scalar variable \"{reference.Name}\".");

    // ---- evaluation -------------------------------------------------------------------------------

    private object Evaluate(ScalarExpression expression, Context context, SqlType type)
    {
        var translator = NewTranslator(context);
        var sql = "SELECT " + translator.Render(expression);
        var value = Scalar(sql, translator, context);
        return (type ?? new Typer(Catalog, context.VariableTypes).Expression(expression) ?? SqlType.ForValue(value)).FromSqlite(value);
    }

    private bool Condition(BooleanExpression predicate, Context context)
    {
        var translator = NewTranslator(context);
        var sql = "SELECT CASE WHEN " + translator.Render(predicate) + " THEN 1 ELSE 0 END";
        return Convert.ToInt64(Scalar(sql, translator, context)) == 1;
    }

    private object Scalar(string sql, Translator translator, Context context)
    {
        using var command = Command(sql, translator, context);
        var value = command.ExecuteScalar();
        return value is DBNull ? null : value;
    }

    private void AssignFromSelect(QuerySpecification spec, Context context)
    {
        var translator = NewTranslator(context);
        var assignments = spec.SelectElements.Cast<SelectSetVariable>().ToList();
        foreach (var assignment in assignments)
            translator.Replace(assignment.FirstTokenIndex, assignment.LastTokenIndex, () => translator.Render(assignment.Expression.FirstTokenIndex, assignment.Expression.LastTokenIndex));
        var sql = translator.Render(spec);
        using var command = Command(sql, translator, context);
        using var reader = command.ExecuteReader();
        while (reader.Read())
            for (var i = 0; i < assignments.Count; i++)
            {
                var target = Target(assignments[i].Variable, context);
                target.Value = target.Type.FromSqlite(reader.GetValue(i));
            }
    }

    private Translator NewTranslator(Context context) => new(context.Tokens, Catalog, new Typer(Catalog, context.VariableTypes));

    private SqliteCommand Command(string sql, Translator translator, Context context)
    {
        foreach (var call in translator.FunctionCalls)
        {
            var arguments = call.Arguments.Select((a, i) =>
            {
                using var argument = Bind("SELECT " + a, translator.Variables, context);
                var value = argument.ExecuteScalar();
                return i < call.Function.Parameters.Count ? Catalog.TypeOf(call.Function.Parameters[i].DataType).FromSqlite(value) : value;
            }).ToList();
            var name = call.Variable.ToLowerInvariant();
            context.Variables[name] = new Variable { Type = call.Function.ReturnType, Value = CallFunction(call.Function, arguments) };
            translator.Variables.Add(name);
        }
        return Bind(sql, translator.Variables, context);
    }

    private SqliteCommand Bind(string sql, IEnumerable<string> variables, Context context)
    {
        var command = _connection.CreateCommand();
        command.CommandText = sql;
        foreach (var name in variables)
        {
            if (!context.Variables.TryGetValue(name, out var variable))
                throw new SqlErrorException(137, $"Must declare the scalar variable \"{name}\".");
            command.Parameters.AddWithValue(name, SqlType.ToSqlite(variable.Value));
        }
        return command;
    }

    // ---- queries and DML ----------------------------------------------------------------------------

    private void Query(TSqlStatement statement, Context context, List<ResultColumn> columns, ushort command, bool write, string sql = null, Translator translator = null)
    {
        translator ??= NewTranslator(context);
        sql ??= translator.Render(statement);
        if (write)
            BeforeWrite();
        using var sqlite = Command(sql, translator, context);
        using var reader = sqlite.ExecuteReader();
        var rows = new List<object[]>();
        while (reader.Read())
        {
            var row = new object[reader.FieldCount];
            reader.GetValues(row);
            rows.Add(row);
        }
        var hasResultSet = reader.FieldCount > 0 && (command == 0xC1 || rows.Count > 0 || columns.Count > 0);
        var resultColumns = new List<ResultColumn>();
        for (var i = 0; i < reader.FieldCount; i++)
        {
            var type = i < columns.Count ? columns[i].Type : null;
            type ??= SqlType.ForValue(rows.Select(r => r[i]).FirstOrDefault(v => v is not DBNull));
            var name = i < columns.Count ? columns[i].Name : reader.GetName(i);
            resultColumns.Add(new ResultColumn(name.Length > 128 ? "" : name, type));
        }
        var result = new StatementResult
        {
            Columns = hasResultSet ? resultColumns : null,
            Command = command,
            HasCount = !_noCount,
            RowCount = command == 0xC1 ? rows.Count : Math.Max(reader.RecordsAffected, rows.Count)
        };
        if (hasResultSet)
            result.Rows.AddRange(rows.Select(r => r.Select((v, i) => resultColumns[i].Type.FromSqlite(v)).ToArray()));
        context.Outcome.Results.Add(result);
    }

    private void Dml(TSqlStatement statement, OutputClause output, TableReference target, ushort command, Context context, Action<Translator> extraEdits)
    {
        var translator = NewTranslator(context);
        var sql = translator.RenderDml(statement, output, extraEdits);
        var columns = new List<ResultColumn>();
        if (output != null)
        {
            var table = Catalog.Table((target as NamedTableReference)?.SchemaObject);
            var typer = new Typer(Catalog, context.VariableTypes);
            foreach (var element in output.SelectColumns.Cast<SelectScalarExpression>())
            {
                var column = element.Expression as ColumnReferenceExpression;
                var name = element.ColumnName?.Value ?? column?.MultiPartIdentifier.Identifiers.Last().Value ?? "";
                columns.Add(new ResultColumn(name, column != null ? table?.Column(name)?.Type : typer.Expression(element.Expression)));
            }
        }
        Query(statement, context, columns, command, true, sql, translator);
    }

    private void InjectIdentity(InsertSpecification insert, Translator translator)
    {
        var table = Catalog.Table((insert.Target as NamedTableReference)?.SchemaObject);
        // Identity values come from MAX plus an offset, so the declared seed and increment are
        // ignored, and values freed by deleting the highest rows are handed out again. SQL Server
        // keeps a running identity counter that does not go back after deletes.
        var identity = table?.Columns.FirstOrDefault(c => c.IsIdentity && !c.IsRowId);
        if (identity == null || insert.Columns.Count == 0 || insert.Columns.Any(c => c.MultiPartIdentifier.Identifiers.Last().Value.Equals(identity.Name, StringComparison.OrdinalIgnoreCase)))
            return;
        translator.Append(insert.Columns.Last().LastTokenIndex, () => $", [{identity.Name}]");
        if (insert.InsertSource is ValuesInsertSource values)
            for (var i = 0; i < values.RowValues.Count; i++)
            {
                var offset = i + 1;
                translator.Append(values.RowValues[i].ColumnValues.Last().LastTokenIndex, () => ", " + NextIdentity(table, identity, offset));
            }
    }

    /// <summary>
    /// The next value of an identity column that is not the rowid; the offset keeps the rows of
    /// one multi-row INSERT apart.
    /// </summary>
    private static string NextIdentity(TableInfo table, ColumnInfo identity, int offset = 1) =>
        $"(SELECT IFNULL(MAX([{identity.Name}]), 0) + {offset} FROM [{(table.Schema == "dbo" ? "main" : table.Schema)}].[{table.Name}])";

    /// <summary>
    /// The MERGE EF Core sends for four or more inserts: each VALUES row is inserted on its own and
    /// the OUTPUT rows are gathered into one result.
    /// </summary>
    private void Merge(MergeStatement merge, Context context)
    {
        var spec = merge.MergeSpecification;
        var source = spec.TableReference as InlineDerivedTable;
        var insert = spec.ActionClauses.Select(a => a.Action).OfType<InsertMergeAction>().SingleOrDefault();
        if (source == null || insert == null || spec.ActionClauses.Count != 1)
            throw new SqlErrorException(40000, "The SQL Server stand-in runs only MERGE ... USING (VALUES ...) ... WHEN NOT MATCHED THEN INSERT.");
        var targetName = ((NamedTableReference)spec.Target).SchemaObject;
        var table = Catalog.Table(targetName);
        var translator = NewTranslator(context);
        var typer = new Typer(Catalog, context.VariableTypes);
        var sourceColumns = source.Columns.Select(c => c.Value).ToList();
        var rows = new List<object[]>();
        List<ResultColumn> columns = null;
        long count = 0;
        BeforeWrite();
        foreach (var row in source.RowValues)
        {
            string ValueOf(ScalarExpression expression)
            {
                if (expression is ColumnReferenceExpression reference && reference.MultiPartIdentifier.Identifiers.Count == 2
                    && reference.MultiPartIdentifier.Identifiers[0].Value.Equals(source.Alias.Value, StringComparison.OrdinalIgnoreCase))
                {
                    var index = sourceColumns.FindIndex(c => c.Equals(reference.MultiPartIdentifier.Identifiers[1].Value, StringComparison.OrdinalIgnoreCase));
                    return translator.Render(row.ColumnValues[index]);
                }
                return translator.Render(expression);
            }
            var names = insert.Columns.Select(c => "[" + c.MultiPartIdentifier.Identifiers.Last().Value + "]").ToList();
            var values = ((ValuesInsertSource)insert.Source).RowValues[0].ColumnValues.Select(ValueOf).ToList();
            var identity = table?.Columns.FirstOrDefault(c => c.IsIdentity && !c.IsRowId && !names.Contains("[" + c.Name + "]", StringComparer.OrdinalIgnoreCase));
            if (identity != null)
            {
                names.Add($"[{identity.Name}]");
                values.Add(NextIdentity(table, identity));
            }
            var returning = spec.OutputClause == null ? "" : " RETURNING " + string.Join(", ", spec.OutputClause.SelectColumns.Select(c =>
                c is SelectScalarExpression { Expression: ColumnReferenceExpression r } && r.MultiPartIdentifier.Identifiers.Count == 2
                && r.MultiPartIdentifier.Identifiers[0].Value.Equals(source.Alias.Value, StringComparison.OrdinalIgnoreCase)
                    ? ValueOf(r) : translator.RenderOutputColumn(c)));
            var sql = $"INSERT INTO [{(table?.Schema is null or "dbo" ? "main" : table.Schema)}].[{targetName.BaseIdentifier.Value}] ({string.Join(", ", names)}) VALUES ({string.Join(", ", values)}){returning}";
            columns ??= spec.OutputClause?.SelectColumns.Cast<SelectScalarExpression>().Select(c =>
            {
                var reference = (ColumnReferenceExpression)c.Expression;
                var name = reference.MultiPartIdentifier.Identifiers.Last().Value;
                return reference.MultiPartIdentifier.Identifiers[0].Value.Equals(source.Alias.Value, StringComparison.OrdinalIgnoreCase)
                    ? new ResultColumn(name, typer.Expression(row.ColumnValues[sourceColumns.FindIndex(s => s.Equals(name, StringComparison.OrdinalIgnoreCase))]) ?? SqlType.Int)
                    : new ResultColumn(name, table?.Column(name)?.Type);
            }).ToList() ?? new List<ResultColumn>();
            using var command = Command(sql, translator, context);
            using var reader = command.ExecuteReader();
            while (reader.Read())
            {
                var values2 = new object[reader.FieldCount];
                reader.GetValues(values2);
                rows.Add(values2.Select((v, i) => (columns[i].Type ?? SqlType.ForValue(v)).FromSqlite(v)).ToArray());
            }
            count++;
        }
        var result = new StatementResult { Columns = spec.OutputClause == null ? null : columns, Command = 0xC3, RowCount = count, HasCount = !_noCount };
        result.Rows.AddRange(rows);
        context.Outcome.Results.Add(result);
    }

    // ---- DDL ------------------------------------------------------------------------------------------

    private void CreateTable(CreateTableStatement statement, Context context)
    {
        var schema = statement.SchemaObjectName.SchemaIdentifier?.Value ?? "dbo";
        var table = new TableInfo { Schema = schema, Name = statement.SchemaObjectName.BaseIdentifier.Value };
        var definition = statement.Definition;
        var primaryKey = definition.TableConstraints.OfType<UniqueConstraintDefinition>().FirstOrDefault(u => u.IsPrimaryKey)?.Columns
            .Select(c => c.Column.MultiPartIdentifier.Identifiers.Last().Value).ToList()
            ?? definition.ColumnDefinitions.Where(c => c.Constraints.OfType<UniqueConstraintDefinition>().Any(u => u.IsPrimaryKey)).Select(c => c.ColumnIdentifier.Value).ToList();
        var translator = NewTranslator(context);
        var lines = new List<string>();
        foreach (var column in definition.ColumnDefinitions)
        {
            var name = column.ColumnIdentifier.Value;
            if (column.ComputedColumnExpression != null)
            {
                var computedType = new Typer(Catalog, context.VariableTypes).Expression(column.ComputedColumnExpression, table) ?? SqlType.NVarCharMax;
                table.Columns.Add(new ColumnInfo { Name = name, Type = computedType });
                lines.Add($"[{name}] {computedType.SqliteDeclaration} GENERATED ALWAYS AS ({translator.Render(column.ComputedColumnExpression)}) VIRTUAL");
                continue;
            }
            var type = Catalog.TypeOf(column.DataType);
            var info = new ColumnInfo { Name = name, Type = type, IsIdentity = column.IdentityOptions != null };
            table.Columns.Add(info);
            var line = $"[{name}] {type.SqliteDeclaration}";
            if (info.IsIdentity && type.IsInteger && primaryKey.Count == 1 && primaryKey[0].Equals(name, StringComparison.OrdinalIgnoreCase))
            {
                info.IsRowId = true;
                line = $"[{name}] INTEGER PRIMARY KEY";
            }
            if (type.IsString)
                line += " COLLATE NOCASE";
            if (column.Constraints.OfType<NullableConstraintDefinition>().Any(n => !n.Nullable) || primaryKey.Contains(name, StringComparer.OrdinalIgnoreCase))
                line += " NOT NULL";
            if (column.DefaultConstraint != null)
                line += $" DEFAULT ({translator.Render(column.DefaultConstraint.Expression)})";
            lines.Add(line);
        }
        if (primaryKey.Count > 0 && !table.Columns.Any(c => c.IsRowId))
            lines.Add("PRIMARY KEY (" + string.Join(", ", primaryKey.Select(k => $"[{k}]")) + ")");
        foreach (var unique in definition.TableConstraints.OfType<UniqueConstraintDefinition>().Where(u => !u.IsPrimaryKey))
            lines.Add("UNIQUE (" + string.Join(", ", unique.Columns.Select(c => $"[{c.Column.MultiPartIdentifier.Identifiers.Last().Value}]")) + ")");
        Run($"CREATE TABLE [{(schema == "dbo" ? "main" : schema)}].[{table.Name}] (\n    {string.Join(",\n    ", lines)}\n)");
        Catalog.AddTable(table);
    }

    // ---- errors -----------------------------------------------------------------------------------------

    public static SqlError ToError(Exception ex)
    {
        switch (ex)
        {
            case SqlErrorException sql:
                return new SqlError { Number = sql.Number, Message = sql.Message };
            case SqliteException sqlite:
                var message = sqlite.Message;
                // Every SQLite UNIQUE failure, whether from a primary key, a UNIQUE constraint or
                // a unique index, comes out as 2627, whereas SQL Server reports a duplicate in a
                // unique index as 2601.
                if (message.Contains("UNIQUE constraint failed"))
                    return new SqlError { Number = 2627, Message = $"Violation of PRIMARY KEY constraint. Cannot insert duplicate key. ({message})" };
                if (message.Contains("NOT NULL constraint failed"))
                    return new SqlError { Number = 515, Message = $"Cannot insert the value NULL into column. ({message})" };
                if (message.Contains("no such table"))
                    return new SqlError { Number = 208, Message = $"Invalid object name. ({message})" };
                if (message.Contains("no such column"))
                    return new SqlError { Number = 207, Message = $"Invalid column name. ({message})" };
                if (message.Contains("database is locked"))
                    return new SqlError { Number = 1222, Message = $"Lock request time out period exceeded. ({message})" };
                return new SqlError { Number = 50000, Message = message };
        }
        return new SqlError { Number = 50000, Message = ex.Message };
    }
}
