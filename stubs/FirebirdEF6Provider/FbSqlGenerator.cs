// Stand-in for the Entity Framework 6 provider for Firebird, written from the project's callers.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Globalization;
using System.Linq;
using System.Text;
using FirebirdSql.Data.FirebirdClient;

namespace FirebirdEF6Provider
{
    // A row in scope: member name -> SQL text (string) or nested row (Sym).
    internal sealed class Sym : List<KeyValuePair<string, object>>
    {
        public object Get(string n) => this.First(kv => kv.Key == n).Value;
        public void Add(string n, object v) => Add(new KeyValuePair<string, object>(n, v));
    }

    // One SELECT being built; Out is what a row of it is, in terms of its FROM items.
    internal sealed class Sel
    {
        public string From, First, Skip;
        public object Out;
        public bool Projected, Grouped, Distinct, IsJoin;
        public List<string> Where = new List<string>(), GroupBy = new List<string>();
        public List<(string E, bool Desc)> OrderBy = new List<(string E, bool Desc)>();
        public bool Limited => First != null || Skip != null;
    }

    internal sealed class FbSqlGenerator
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        static readonly Dictionary<string, string> Canonical = new Dictionary<string, string>
        {
            ["ToUpper"] = "UPPER({0})", ["ToLower"] = "LOWER({0})", ["Trim"] = "TRIM({0})", ["LTrim"] = "TRIM(LEADING FROM {0})",
            ["RTrim"] = "TRIM(TRAILING FROM {0})", ["Length"] = "CHAR_LENGTH({0})", ["Substring"] = "SUBSTRING({0} FROM {1} FOR {2})",
            ["IndexOf"] = "POSITION({0} IN {1})", ["Concat"] = "({0} || {1})", ["Replace"] = "REPLACE({0}, {1}, {2})",
            ["Left"] = "LEFT({0}, {1})", ["Right"] = "RIGHT({0}, {1})", ["Year"] = "EXTRACT(YEAR FROM {0})",
            ["Month"] = "EXTRACT(MONTH FROM {0})", ["Day"] = "EXTRACT(DAY FROM {0})", ["Hour"] = "EXTRACT(HOUR FROM {0})",
            ["Minute"] = "EXTRACT(MINUTE FROM {0})", ["Second"] = "EXTRACT(SECOND FROM {0})", ["CurrentDateTime"] = "CURRENT_TIMESTAMP",
            ["TruncateTime"] = "CAST(CAST({0} AS DATE) AS TIMESTAMP)", ["AddDays"] = "DATEADD(DAY, {1}, {0})", ["DiffDays"] = "DATEDIFF(DAY, {0}, {1})",
        };
        readonly Dictionary<string, object> vars = new Dictionary<string, object>();
        readonly bool dml;
        int aliases;
        public readonly List<FbParameter> Parameters = new List<FbParameter>();

        public FbSqlGenerator(bool dml) { this.dml = dml; }

        internal static string Q(string id) => "\"" + id.Replace("\"", "\"\"") + "\"";

        public string Query(DbExpression e) => Sub(e, true);

        // ---- DML and procedures
        public string Dml(DbModificationCommandTree t)
        {
            var set = ((DbScanExpression)t.Target.Expression).Target;
            var table = Q(set.Table ?? set.Name);
            vars[t.Target.VariableName] = Row(set.ElementType, "");
            if (t is DbInsertCommandTree i)
            {
                var c = i.SetClauses.Cast<DbSetClause>().ToList();
                return "INSERT INTO " + table + (c.Count == 0 ? " DEFAULT VALUES" : " (" + string.Join(", ", c.Select(s => Val(s.Property)))
                    + ") VALUES (" + string.Join(", ", c.Select(s => Val(s.Value))) + ")") + Returning(i.Returning);
            }
            if (t is DbUpdateCommandTree u)
            {
                var sets = u.SetClauses.Cast<DbSetClause>().Select(s => Val(s.Property) + " = " + Val(s.Value)).ToList();
                if (sets.Count == 0) sets.Add(Q(set.ElementType.KeyMembers[0].Name) + " = " + Q(set.ElementType.KeyMembers[0].Name));
                return "UPDATE " + table + " SET " + string.Join(", ", sets) + " WHERE " + Pred(u.Predicate) + Returning(u.Returning);
            }
            return "DELETE FROM " + table + " WHERE " + Pred(((DbDeleteCommandTree)t).Predicate);
        }

        string Returning(DbExpression r) => r == null ? "" : " RETURNING " + string.Join(", ", ((Sym)Obj(r)).Select(kv => (string)kv.Value
            + ((string)kv.Value == Q(kv.Key) ? "" : " AS " + Q(kv.Key))));

        public static string Procedure(EdmFunction f)
        {
            var name = f.MetadataProperties.TryGetValue("StoreFunctionNameAttribute", false, out var m) && m.Value is string s ? s : f.Name;
            return "EXECUTE PROCEDURE " + Q(name) + (f.Parameters.Count == 0 ? "" : " (" + string.Join(", ", f.Parameters.Select(p => "@" + p.Name)) + ")");
        }

        internal static FbParameter Param(string name, TypeUsage t, object v)
        {
            var p = new FbParameter { ParameterName = name, Value = v is bool b ? (short)(b ? 1 : 0) : v ?? DBNull.Value };
            switch (Kind(t))
            {
                case PrimitiveTypeKind.Boolean: case PrimitiveTypeKind.Byte: case PrimitiveTypeKind.Int16: p.DbType = DbType.Int16; break;
                case PrimitiveTypeKind.Int32: p.DbType = DbType.Int32; break;
                case PrimitiveTypeKind.Int64: p.DbType = DbType.Int64; break;
                case PrimitiveTypeKind.Decimal: p.DbType = DbType.Decimal; break;
                case PrimitiveTypeKind.Double: p.DbType = DbType.Double; break;
                case PrimitiveTypeKind.Single: p.DbType = DbType.Single; break;
                case PrimitiveTypeKind.DateTime: p.DbType = DbType.DateTime; break;
                case PrimitiveTypeKind.Time: p.DbType = DbType.Time; break;
                case PrimitiveTypeKind.Binary: p.DbType = DbType.Binary; break;
                case PrimitiveTypeKind.Guid: p.DbType = DbType.Guid; break;
                default: p.DbType = DbType.String; break;
            }
            return p;
        }

        // ---- relational expressions
        string NewAlias() => "T" + ++aliases;

        static Sym Row(EntityTypeBase t, string prefix)
        {
            var r = new Sym();
            foreach (var p in t.Members.OfType<EdmProperty>()) r.Add(p.Name, prefix + Q(p.Name));
            return r;
        }

        Sel Bind(DbExpressionBinding b, Func<Sel, bool> nest)
        {
            var s = Rel(b.Expression);
            if (nest(s)) s = Nest(s);
            vars[b.VariableName] = s.Out;
            return s;
        }

        Sel Rel(DbExpression e)
        {
            Sel s;
            switch (e.ExpressionKind)
            {
                case DbExpressionKind.Scan:
                    var set = ((DbScanExpression)e).Target;
                    var a = NewAlias();
                    return new Sel { From = (set.DefiningQuery != null ? "(" + set.DefiningQuery + ")" : Q(set.Table ?? set.Name)) + " AS " + Q(a), Out = Row(set.ElementType, Q(a) + ".") };
                case DbExpressionKind.Filter:
                    var f = (DbFilterExpression)e;
                    s = Bind(f.Input, x => x.Grouped || x.Distinct || x.Limited);
                    s.Where.Add(Pred(f.Predicate));
                    return s;
                case DbExpressionKind.Project:
                    var p = (DbProjectExpression)e;
                    s = Bind(p.Input, x => x.Distinct);
                    s.Out = Obj(p.Projection);
                    s.Projected = true;
                    return s;
                case DbExpressionKind.Sort:
                    var o = (DbSortExpression)e;
                    s = Bind(o.Input, x => x.Distinct || x.Limited);
                    s.OrderBy = Keys(o.SortOrder);
                    return s;
                case DbExpressionKind.Skip:
                    var k = (DbSkipExpression)e;
                    s = Bind(k.Input, x => x.Distinct || x.Limited);
                    s.OrderBy = Keys(k.SortOrder);
                    s.Skip = Val(k.Count);
                    return s;
                case DbExpressionKind.Limit:
                    s = Rel(((DbLimitExpression)e).Argument);
                    if (s.First != null) s = Nest(s);
                    s.First = Val(((DbLimitExpression)e).Limit);
                    return s;
                case DbExpressionKind.Distinct:
                    s = Rel(((DbDistinctExpression)e).Argument);
                    if (s.Limited) s = Nest(s);
                    s.OrderBy.Clear();
                    s.Distinct = true;
                    return s;
                case DbExpressionKind.GroupBy:
                    return GroupBy((DbGroupByExpression)e);
                case DbExpressionKind.InnerJoin:
                case DbExpressionKind.LeftOuterJoin:
                case DbExpressionKind.FullOuterJoin:
                    var j = (DbJoinExpression)e;
                    return Join(new[] { j.Left, j.Right }, e.ExpressionKind == DbExpressionKind.InnerJoin ? "INNER JOIN"
                        : e.ExpressionKind == DbExpressionKind.LeftOuterJoin ? "LEFT OUTER JOIN" : "FULL OUTER JOIN", j.JoinCondition);
                case DbExpressionKind.CrossJoin:
                    return Join(((DbCrossJoinExpression)e).Inputs, "CROSS JOIN", null);
                case DbExpressionKind.CrossApply:
                case DbExpressionKind.OuterApply:
                    return Apply((DbApplyExpression)e, e.ExpressionKind == DbExpressionKind.OuterApply);
                case DbExpressionKind.UnionAll:
                    var u = (DbUnionAllExpression)e;
                    return Union(new[] { u.Left, u.Right });
                case DbExpressionKind.NewInstance:
                    var args = ((DbNewInstanceExpression)e).Arguments;
                    if (args.Count == 1) return new Sel { From = "RDB$DATABASE", Out = Obj(args[0]), Projected = true };
                    return Union(args);
                default:
                    throw new NotSupportedException("Firebird provider: query shape " + e.ExpressionKind);
            }
        }

        // Wraps s as a derived table; its ORDER BY moves out (and stays inside too when FIRST/SKIP need it).
        Sel Nest(Sel s)
        {
            var a = NewAlias();
            var cols = new List<(string E, string A)>();
            var r = new Sel { Out = Flatten(s.Out, a, cols, "C") };
            foreach (var o in s.OrderBy)
            {
                var i = cols.FindIndex(c => c.E == o.E);
                if (i < 0) { cols.Add((o.E, "O" + cols.Count)); i = cols.Count - 1; }
                r.OrderBy.Add((Q(a) + "." + Q(cols[i].A), o.Desc));
            }
            if (!s.Limited) s.OrderBy.Clear();
            r.From = "(" + Render(s, cols) + ") AS " + Q(a);
            return r;
        }

        static object Flatten(object o, string table, List<(string E, string A)> cols, string name)
        {
            if (o is Sym y)
            {
                var r = new Sym();
                foreach (var kv in y) r.Add(kv.Key, Flatten(kv.Value, table, cols, kv.Key));
                return r;
            }
            var a = name;
            for (var i = 1; cols.Exists(c => c.A == a); i++) a = name + i;
            cols.Add(((string)o, a));
            return table == null ? null : Q(table) + "." + Q(a);
        }

        static string Render(Sel s, List<(string E, string A)> cols)
        {
            var sb = new StringBuilder("SELECT ");
            if (s.First != null) sb.Append("FIRST (").Append(s.First).Append(") ");
            if (s.Skip != null) sb.Append("SKIP (").Append(s.Skip).Append(") ");
            if (s.Distinct) sb.Append("DISTINCT ");
            sb.Append(string.Join(", ", cols.Select(c => c.E + " AS " + Q(c.A)))).Append(" FROM ").Append(s.From);
            if (s.Where.Count > 0) sb.Append(" WHERE ").Append(string.Join(" AND ", s.Where));
            if (s.GroupBy.Count > 0) sb.Append(" GROUP BY ").Append(string.Join(", ", s.GroupBy));
            if (s.OrderBy.Count > 0) sb.Append(" ORDER BY ").Append(string.Join(", ", s.OrderBy.Select(o => o.E + (o.Desc ? " DESC" : " ASC"))));
            return sb.ToString();
        }

        string Sub(DbExpression e, bool keepOrder)
        {
            var s = Rel(e);
            if (s.OrderBy.Count > 0 && !keepOrder && !s.Limited) s.OrderBy.Clear();
            var cols = new List<(string E, string A)>();
            Flatten(s.Out, null, cols, "C");
            return Render(s, cols);
        }

        // A constant ORDER BY / GROUP BY item would be read by Firebird as a column position.
        static bool IsConst(string t) => t.All(c => char.IsDigit(c) || c == '-' || c == '(' || c == ')' || c == '.');

        List<(string E, bool Desc)> Keys(IList<DbSortClause> k) => k.Select(c => (E: Val(c.Expression), Desc: !c.Ascending)).Where(c => !IsConst(c.E)).ToList();

        Sel GroupBy(DbGroupByExpression g)
        {
            var s = Rel(g.Input.Expression);
            if (s.Projected || s.Distinct || s.Limited) s = Nest(s);
            s.OrderBy.Clear();
            vars[g.Input.VariableName] = vars[g.Input.GroupVariableName] = s.Out;
            var props = ((RowType)((CollectionType)g.ResultType.EdmType).TypeUsage.EdmType).Properties;
            var o = new Sym();
            var i = 0;
            foreach (var k in g.Keys)
            {
                var t = Val(k);
                if (!IsConst(t)) s.GroupBy.Add(t);
                o.Add(props[i++].Name, t);
            }
            foreach (DbFunctionAggregate a in g.Aggregates)
            {
                var n = a.Function.Name == "BigCount" ? "COUNT" : a.Function.Name.ToUpperInvariant();
                o.Add(props[i++].Name, n + "(" + (a.Distinct ? "DISTINCT " : "") + (a.Arguments.Count == 0 ? "*" : Val(a.Arguments[0])) + ")");
            }
            s.Out = o;
            s.Projected = s.Grouped = true;
            return s;
        }

        Sel Join(IList<DbExpressionBinding> inputs, string kind, DbExpression condition)
        {
            var o = new Sym();
            var sb = new StringBuilder();
            for (var i = 0; i < inputs.Count; i++)
            {
                var s = Rel(inputs[i].Expression);
                if (s.Projected || s.Distinct || s.Limited || s.Where.Count > 0 || (i > 0 && s.IsJoin)) s = Nest(s);
                sb.Append(i == 0 ? "" : " " + kind + " ").Append(s.From);
                vars[inputs[i].VariableName] = s.Out;
                o.Add(inputs[i].VariableName, s.Out);
            }
            if (condition != null) sb.Append(" ON ").Append(Pred(condition));
            return new Sel { From = sb.ToString(), Out = o, IsJoin = true };
        }

        // Firebird 3 has no LATERAL: APPLY over [Project](Filter(x, p)) becomes [LEFT OUTER] JOIN x ON p;
        // APPLY over Limit 1 (FirstOrDefault) gives each column as a correlated subquery.
        Sel Apply(DbApplyExpression ap, bool outer)
        {
            var r = ap.Apply.Expression;
            var proj = r as DbProjectExpression;
            if (proj != null) r = proj.Input.Expression;
            if (r is DbFilterExpression f)
            {
                var s = Join(new[] { ap.Input, f.Input }, outer ? "LEFT OUTER JOIN" : "INNER JOIN", f.Predicate);
                var o = (Sym)s.Out;
                var v = o[1].Value;
                if (proj != null)
                {
                    vars[proj.Input.VariableName] = v;
                    v = Obj(proj.Projection);
                    var c = Pred(f.Predicate);
                    if (outer) v = Map(v, x => "CASE WHEN " + c + " THEN " + x + " END");
                }
                o[1] = new KeyValuePair<string, object>(ap.Apply.VariableName, v);
                return s;
            }
            if (ap.Apply.Expression is DbLimitExpression l && l.Limit is DbConstantExpression one && Convert.ToInt64(one.Value) == 1)
            {
                var s = Join(new[] { ap.Input }, null, null);
                var rs = Rel(l);
                ((Sym)s.Out).Add(ap.Apply.VariableName, Map(rs.Out, x => "(" + Render(rs, new List<(string E, string A)> { (x, "C") }) + ")"));
                if (!outer) s.Where.Add("EXISTS (" + Render(rs, new List<(string E, string A)> { ("1", "C") }) + ")");
                return s;
            }
            throw new NotSupportedException("Firebird provider: APPLY over " + r.ExpressionKind);
        }

        static object Map(object o, Func<string, string> f)
        {
            if (!(o is Sym y)) return f((string)o);
            var r = new Sym();
            foreach (var kv in y) r.Add(kv.Key, Map(kv.Value, f));
            return r;
        }

        Sel Union(IEnumerable<DbExpression> parts)
        {
            var a = NewAlias();
            object o = null;
            var sels = new List<(Sel S, List<(string E, string A)> Cols)>();
            foreach (var e in parts)
            {
                var s = e.ResultType.EdmType is CollectionType ? Rel(e) : new Sel { From = "RDB$DATABASE", Out = Obj(e) };
                if (s.OrderBy.Count > 0 && s.Limited) s = Nest(s);
                s.OrderBy.Clear();
                var cols = new List<(string E, string A)>();
                var r = Flatten(s.Out, a, cols, "C");
                o = o ?? r;
                sels.Add((s, cols));
            }
            // A typed NULL (DATE column vs TIMESTAMP null) breaks UNION: leave NULL untyped where another member gives the type.
            for (var i = 0; i < sels[0].Cols.Count; i++)
                if (sels.Any(x => !x.Cols[i].E.StartsWith("CAST(NULL AS ")))
                    foreach (var x in sels) if (x.Cols[i].E.StartsWith("CAST(NULL AS ")) x.Cols[i] = ("NULL", x.Cols[i].A);
            return new Sel { From = "(" + string.Join(" UNION ALL ", sels.Select(x => Render(x.S, x.Cols))) + ") AS " + Q(a), Out = o };
        }

        // ---- scalar expressions
        object Obj(DbExpression e)
        {
            if (e.ExpressionKind == DbExpressionKind.NewInstance && e.ResultType.EdmType is StructuralType t)
            {
                var r = new Sym();
                var args = ((DbNewInstanceExpression)e).Arguments;
                for (var i = 0; i < args.Count; i++) r.Add(t.Members[i].Name, Obj(args[i]));
                return r;
            }
            if (e is DbVariableReferenceExpression v) return vars[v.VariableName];
            if (e is DbPropertyExpression p) return ((Sym)Obj(p.Instance)).Get(p.Property.Name);
            return Val(e);
        }

        static PrimitiveTypeKind Kind(TypeUsage t) => ((PrimitiveType)t.EdmType).PrimitiveTypeKind;

        internal static int? Facet(TypeUsage t, string name)
            => t.Facets.TryGetValue(name, false, out var f) && f.Value != null && !f.IsUnbounded ? Convert.ToInt32(f.Value, Inv) : (int?)null;

        static string SqlType(TypeUsage t)
        {
            var name = t.EdmType.NamespaceName == "Edm" ? FbProviderManifest.StoreName(Kind(t)) : t.EdmType.Name.ToLowerInvariant();
            switch (name)
            {
                case "varchar": case "char": return name.ToUpperInvariant() + "(" + Math.Min(Facet(t, "MaxLength") ?? 8191, 8191) + ")";
                case "decimal": case "numeric": return "DECIMAL(" + Math.Min(Facet(t, "Precision") ?? 18, 18) + ", " + (Facet(t, "Scale") ?? 4) + ")";
                case "int": return "INTEGER";
                case "double": return "DOUBLE PRECISION";
                case "clob": return "BLOB SUB_TYPE TEXT";
                case "blob": return "BLOB SUB_TYPE 0";
                default: return name.ToUpperInvariant();
            }
        }

        internal static string EscapeLike(string s) => s.Replace("\\", "\\\\").Replace("%", "\\%").Replace("_", "\\_");

        static string Lit(object v)
        {
            switch (v)
            {
                case string s: return "'" + s.Replace("'", "''") + "'";
                case bool b: return b ? "1" : "0";
                case DateTime d: return "TIMESTAMP '" + d.ToString("yyyy-MM-dd HH:mm:ss.ffff", Inv) + "'";
                case TimeSpan t: return "TIME '" + new DateTime(t.Ticks).ToString("HH:mm:ss.ffff", Inv) + "'";
                case byte[] b: return "X'" + BitConverter.ToString(b).Replace("-", "") + "'";
                case double d: return "CAST(" + d.ToString("R", Inv) + " AS DOUBLE PRECISION)";
                case float f: return "CAST(" + f.ToString("R", Inv) + " AS FLOAT)";
                default:
                    var n = Convert.ToString(v, Inv);
                    return n.StartsWith("-") ? "(" + n + ")" : n;
            }
        }

        static bool IsBoolFunction(DbExpression e) => e is DbFunctionExpression f && f.Function.NamespaceName == "Edm"
            && (f.Function.Name == "Contains" || f.Function.Name == "StartsWith" || f.Function.Name == "EndsWith");

        string Val(DbExpression e)
        {
            switch (e.ExpressionKind)
            {
                case DbExpressionKind.Constant:
                    var value = ((DbConstantExpression)e).Value;
                    if (!dml) return Lit(value);
                    Parameters.Add(Param("p" + Parameters.Count, e.ResultType, value));
                    return "@p" + (Parameters.Count - 1);
                case DbExpressionKind.Null:
                    return dml ? "NULL" : "CAST(NULL AS " + SqlType(e.ResultType) + ")";
                case DbExpressionKind.ParameterReference:
                    var n = "@" + ((DbParameterReferenceExpression)e).ParameterName;
                    return dml || Kind(e.ResultType) == PrimitiveTypeKind.Decimal || Kind(e.ResultType) == PrimitiveTypeKind.Binary ? n : "CAST(" + n + " AS " + SqlType(e.ResultType) + ")";
                case DbExpressionKind.VariableReference:
                case DbExpressionKind.Property:
                    return (string)Obj(e);
                case DbExpressionKind.Plus: return Binary(e, " + ");
                case DbExpressionKind.Minus: return Binary(e, " - ");
                case DbExpressionKind.Multiply: return Binary(e, " * ");
                case DbExpressionKind.Divide: return Binary(e, " / ");
                case DbExpressionKind.Modulo: return "MOD(" + string.Join(", ", ((DbArithmeticExpression)e).Arguments.Select(Val)) + ")";
                case DbExpressionKind.UnaryMinus: return "(-" + Val(((DbArithmeticExpression)e).Arguments[0]) + ")";
                case DbExpressionKind.Cast: return "CAST(" + Val(((DbCastExpression)e).Argument) + " AS " + SqlType(e.ResultType) + ")";
                case DbExpressionKind.Element: return "(" + Sub(((DbElementExpression)e).Argument, false) + ")";
                case DbExpressionKind.Case:
                    var c = (DbCaseExpression)e;
                    if (c.When.Count == 1 && c.When[0] is DbIsNullExpression isNull && Val(isNull.Argument) == Val(c.Else))
                        return "COALESCE(" + Val(c.Else) + ", " + Val(c.Then[0]) + ")";
                    var sb = new StringBuilder("CASE");
                    for (var i = 0; i < c.When.Count; i++) sb.Append(" WHEN ").Append(Pred(c.When[i])).Append(" THEN ").Append(Val(c.Then[i]));
                    return sb.Append(" ELSE ").Append(Val(c.Else)).Append(" END").ToString();
                case DbExpressionKind.Function when !IsBoolFunction(e):
                    var fn = (DbFunctionExpression)e;
                    var a = fn.Arguments.Select(Val).ToArray();
                    if (fn.Function.NamespaceName == "Edm" && Canonical.TryGetValue(fn.Function.Name, out var template)) return string.Format(template, a);
                    return fn.Function.Name.ToUpperInvariant() + "(" + string.Join(", ", a) + ")";
                default:
                    return "CASE WHEN " + Pred(e) + " THEN 1 ELSE 0 END";
            }
        }

        string Binary(DbExpression e, string op) => "(" + string.Join(op, ((DbArithmeticExpression)e).Arguments.Select(Val)) + ")";

        string Compare(DbExpression e, string op) => Val(((DbBinaryExpression)e).Left) + op + Val(((DbBinaryExpression)e).Right);

        string Pred(DbExpression e)
        {
            switch (e.ExpressionKind)
            {
                case DbExpressionKind.Equals: return Compare(e, " = ");
                case DbExpressionKind.NotEquals: return Compare(e, " <> ");
                case DbExpressionKind.LessThan: return Compare(e, " < ");
                case DbExpressionKind.LessThanOrEquals: return Compare(e, " <= ");
                case DbExpressionKind.GreaterThan: return Compare(e, " > ");
                case DbExpressionKind.GreaterThanOrEquals: return Compare(e, " >= ");
                case DbExpressionKind.And: return "(" + Pred(((DbBinaryExpression)e).Left) + " AND " + Pred(((DbBinaryExpression)e).Right) + ")";
                case DbExpressionKind.Or: return "(" + Pred(((DbBinaryExpression)e).Left) + " OR " + Pred(((DbBinaryExpression)e).Right) + ")";
                case DbExpressionKind.Not when ((DbNotExpression)e).Argument is DbIsEmptyExpression x: return "EXISTS (" + Sub(x.Argument, false) + ")";
                case DbExpressionKind.Not: return "NOT (" + Pred(((DbNotExpression)e).Argument) + ")";
                case DbExpressionKind.IsNull: return Val(((DbIsNullExpression)e).Argument) + " IS NULL";
                case DbExpressionKind.IsEmpty: return "NOT EXISTS (" + Sub(((DbIsEmptyExpression)e).Argument, false) + ")";
                case DbExpressionKind.Like:
                    var l = (DbLikeExpression)e;
                    return Val(l.Argument) + " LIKE " + Val(l.Pattern) + (l.Escape.ExpressionKind == DbExpressionKind.Null ? "" : " ESCAPE " + Val(l.Escape));
                case DbExpressionKind.In:
                    var @in = (DbInExpression)e;
                    return @in.List.Count == 0 ? "1 = 0" : Val(@in.Item) + " IN (" + string.Join(", ", @in.List.Select(Val)) + ")";
                case DbExpressionKind.Constant when ((DbConstantExpression)e).Value is bool b:
                    return b ? "1 = 1" : "1 = 0";
                case DbExpressionKind.Function when IsBoolFunction(e):
                    var f = (DbFunctionExpression)e;
                    var s = Val(f.Arguments[0]);
                    var name = f.Function.Name;
                    if (f.Arguments[1] is DbConstantExpression pc && !dml)
                        return s + " LIKE " + Lit((name == "StartsWith" ? "" : "%") + EscapeLike((string)pc.Value) + (name == "EndsWith" ? "" : "%")) + " ESCAPE '\\'";
                    var p = Val(f.Arguments[1]);
                    return name == "Contains" ? "POSITION(" + p + " IN " + s + ") > 0" : name == "StartsWith" ? s + " STARTING WITH " + p : "RIGHT(" + s + ", CHAR_LENGTH(" + p + ")) = " + p;
                default:
                    return Val(e) + " = 1";
            }
        }
    }
}
