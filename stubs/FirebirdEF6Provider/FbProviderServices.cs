// Stand-in for the Entity Framework 6 provider for Firebird, written from the project's callers.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Entity.Core;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Linq;
using System.Xml;
using FirebirdSql.Data.FirebirdClient;

namespace FirebirdEF6Provider
{
    public sealed class FbProviderServices : DbProviderServices
    {
        public static readonly FbProviderServices Instance = new FbProviderServices();
        static readonly FbProviderManifest Manifest = new FbProviderManifest();

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
        {
            var g = new FbSqlGenerator(commandTree is DbModificationCommandTree);
            string sql;
            if (commandTree is DbQueryCommandTree q) sql = g.Query(q.Query);
            else if (commandTree is DbModificationCommandTree m) sql = g.Dml(m);
            else if (commandTree is DbFunctionCommandTree f) sql = FbSqlGenerator.Procedure(f.EdmFunction);
            else throw new NotSupportedException("Firebird provider: " + commandTree.GetType().Name);
            return new FbCommandDefinition(sql, commandTree.Parameters.Select(p => FbSqlGenerator.Param(p.Key, p.Value, null)).Concat(g.Parameters).ToList());
        }

        /// <summary>
        /// In this stub, the connection is ignored and the token is always "3.0". The Firebird
        /// provider instead derives the token from the server version it reads over the connection.
        /// </summary>
        protected override string GetDbProviderManifestToken(DbConnection connection) => "3.0";

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken) => Manifest;

        protected override void SetDbParameterValue(DbParameter parameter, TypeUsage parameterType, object value)
            => parameter.Value = value is bool b ? (short)(b ? 1 : 0) : value ?? DBNull.Value;
    }

    internal sealed class FbCommandDefinition : DbCommandDefinition
    {
        readonly string sql;
        readonly List<FbParameter> parameters;

        public FbCommandDefinition(string sql, List<FbParameter> parameters) { this.sql = sql; this.parameters = parameters; }

        public override DbCommand CreateCommand()
        {
            var c = new FbCommand(sql);
            foreach (var p in parameters) c.Parameters.Add(new FbParameter { ParameterName = p.ParameterName, Value = p.Value, DbType = p.DbType });
            return c;
        }
    }

    public sealed class FbProviderManifest : DbXmlEnabledProviderManifest
    {
        public FbProviderManifest()
            : base(XmlReader.Create(typeof(FbProviderManifest).Assembly.GetManifestResourceStream("FirebirdEF6Provider.ProviderManifest.xml"))) { }

        /// <summary>
        /// In this stub, every information type throws. The Firebird provider instead returns
        /// readers for the store schema definition and mapping, which the Entity Framework schema
        /// tooling reads.
        /// </summary>
        protected override XmlReader GetDbInformation(string informationType)
            => throw new ProviderIncompatibleException("Firebird provider: no " + informationType);

        public override TypeUsage GetEdmType(TypeUsage storeType)
        {
            var name = storeType.EdmType.Name.ToLowerInvariant();
            var edm = PrimitiveType.GetEdmPrimitiveType(((PrimitiveType)storeType.EdmType).PrimitiveTypeKind);
            return Usage(name, edm, storeType);
        }

        public override TypeUsage GetStoreType(TypeUsage edmType)
        {
            var kind = ((PrimitiveType)edmType.EdmType).PrimitiveTypeKind;
            var n = FbSqlGenerator.Facet(edmType, "MaxLength");
            var name = kind != PrimitiveTypeKind.String ? StoreName(kind)
                : FbSqlGenerator.Facet(edmType, "FixedLength") == 1 ? "char" : n == null || n > 8191 ? "clob" : "varchar";
            return Usage(name, StoreTypeNameToStorePrimitiveType[name], edmType);
        }

        static TypeUsage Usage(string name, PrimitiveType t, TypeUsage facets)
        {
            var n = FbSqlGenerator.Facet(facets, "MaxLength");
            switch (name)
            {
                case "varchar":
                case "char":
                    return n == null ? TypeUsage.CreateStringTypeUsage(t, true, name == "char") : TypeUsage.CreateStringTypeUsage(t, true, name == "char", n.Value);
                case "decimal":
                case "numeric":
                    return TypeUsage.CreateDecimalTypeUsage(t, (byte)(FbSqlGenerator.Facet(facets, "Precision") ?? 18), (byte)(FbSqlGenerator.Facet(facets, "Scale") ?? 4));
                case "clob":
                    return t.NamespaceName == "Edm" ? TypeUsage.CreateStringTypeUsage(t, true, false) : TypeUsage.CreateDefaultTypeUsage(t);
                default:
                    return TypeUsage.CreateDefaultTypeUsage(t);
            }
        }

        internal static string StoreName(PrimitiveTypeKind kind)
        {
            switch (kind)
            {
                case PrimitiveTypeKind.Boolean: case PrimitiveTypeKind.Byte: case PrimitiveTypeKind.SByte: case PrimitiveTypeKind.Int16: return "smallint";
                case PrimitiveTypeKind.Int32: return "int";
                case PrimitiveTypeKind.Int64: return "bigint";
                case PrimitiveTypeKind.Decimal: return "decimal";
                case PrimitiveTypeKind.DateTime: return "timestamp";
                case PrimitiveTypeKind.Time: return "time";
                case PrimitiveTypeKind.Binary: return "blob";
                case PrimitiveTypeKind.Double: return "double";
                case PrimitiveTypeKind.Single: return "float";
                case PrimitiveTypeKind.String: return "varchar";
                default: throw new NotSupportedException("Firebird provider: type " + kind);
            }
        }

        public override bool SupportsEscapingLikeArgument(out char escapeCharacter) { escapeCharacter = '\\'; return true; }

        public override string EscapeLikeArgument(string argument) => FbSqlGenerator.EscapeLike(argument);

        public override bool SupportsInExpression() => true;
    }
}
