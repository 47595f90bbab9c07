// Stand-in for ODP.NET (Oracle.DataAccess.Client, Oracle.DataAccess.Types): the members the project calls,
// handed on to PostgreSQL through Npgsql (see Common.cs). Parameters bind by position, as ODP.NET does
// unless BindByName is set.
using System;
using System.Data;
using System.Data.Common;
using Npgsql;
using OracleStub;

namespace Oracle.DataAccess.Types
{
    /// <summary>The callers import this namespace but use none of its types.</summary>
    internal static class NamespaceAnchor { }
}

namespace Oracle.DataAccess.Client
{
    public enum OracleDbType
    {
        BFile = 101, Blob = 102, Byte = 103, Char = 104, Clob = 105, Date = 106, Decimal = 107, Double = 108,
        Long = 109, LongRaw = 110, Int16 = 111, Int32 = 112, Int64 = 113, IntervalDS = 114, IntervalYM = 115,
        NClob = 116, NChar = 117, NVarchar2 = 119, Raw = 120, RefCursor = 121, Single = 122, TimeStamp = 123,
        TimeStampLTZ = 124, TimeStampTZ = 125, Varchar2 = 126, BinaryFloat = 133,
    }

    public sealed class OracleConnection : OraConnectionBase
    {
        public OracleConnection() { }
        public OracleConnection(string connectionString) { ConnectionString = connectionString; }
        public new OracleCommand CreateCommand() { return new OracleCommand { Connection = this }; }
        protected override DbCommand CreateDbCommand() { return CreateCommand(); }
    }

    public sealed class OracleCommand : OraCommandBase
    {
        readonly OracleParameterCollection parameters = new OracleParameterCollection();
        public OracleCommand() { }
        public OracleCommand(string commandText) { CommandText = commandText; }
        public OracleCommand(string commandText, OracleConnection connection) { CommandText = commandText; Connection = connection; }
        public new OracleConnection Connection { get { return (OracleConnection)DbConnection; } set { DbConnection = value; } }
        public new OracleParameterCollection Parameters { get { return parameters; } }
        public new OracleDataReader ExecuteReader() { return (OracleDataReader)ExecuteDbDataReader(CommandBehavior.Default); }
        public new OracleDataReader ExecuteReader(CommandBehavior behavior) { return (OracleDataReader)ExecuteDbDataReader(behavior); }
        protected override DbParameter CreateDbParameter() { return new OracleParameter(); }
        internal override OraParameterCollectionBase ParamList { get { return parameters; } }
        /// <summary>
        /// Always positional here. ODP.NET has a public settable BindByName that switches to name
        /// binding, and this class offers no way to turn it on.
        /// </summary>
        internal override bool BindByName { get { return false; } }
        internal override DbDataReader MakeReader(DataTable[] tables, OraConnectionBase closeOnClose) { return new OracleDataReader(tables, closeOnClose); }
    }

    public sealed class OracleParameter : OraParameterBase
    {
        OracleDbType? type;
        public OracleParameter() { }
        public OracleParameter(string parameterName, OracleDbType type) { ParameterName = parameterName; this.type = type; }
        public OracleParameter(string parameterName, object value) { ParameterName = parameterName; Value = value; }

        /// <summary>When not set, inferred from the value as ODP.NET does (Varchar2 for null and strings).</summary>
        public OracleDbType OracleDbType
        {
            get
            {
                if (type.HasValue) return type.Value;
                object v = Value;
                if (v is short) return OracleDbType.Int16;
                if (v is int) return OracleDbType.Int32;
                if (v is long) return OracleDbType.Int64;
                if (v is decimal) return OracleDbType.Decimal;
                if (v is double) return OracleDbType.Double;
                if (v is float) return OracleDbType.Single;
                if (v is byte) return OracleDbType.Byte;
                if (v is DateTime) return OracleDbType.TimeStamp;
                if (v is byte[]) return OracleDbType.Raw;
                return OracleDbType.Varchar2;
            }
            set { type = value; }
        }

        public override DbType DbType
        {
            get
            {
                switch (OracleDbType)
                {
                    case OracleDbType.Byte: return DbType.Byte;
                    case OracleDbType.Int16: return DbType.Int16;
                    case OracleDbType.Int32: return DbType.Int32;
                    case OracleDbType.Int64: case OracleDbType.IntervalYM: return DbType.Int64;
                    case OracleDbType.Decimal: return DbType.Decimal;
                    case OracleDbType.Double: return DbType.Double;
                    case OracleDbType.Single: case OracleDbType.BinaryFloat: return DbType.Single;
                    case OracleDbType.Date: return DbType.Date;
                    case OracleDbType.TimeStamp: case OracleDbType.TimeStampLTZ: case OracleDbType.TimeStampTZ: return DbType.DateTime;
                    case OracleDbType.IntervalDS: return DbType.Object;
                    case OracleDbType.Char: case OracleDbType.NChar: return DbType.StringFixedLength;
                    case OracleDbType.Blob: case OracleDbType.BFile: case OracleDbType.Raw: case OracleDbType.LongRaw: return DbType.Binary;
                    case OracleDbType.RefCursor: return DbType.Object;
                    default: return DbType.String;
                }
            }
            set
            {
                switch (value)
                {
                    case DbType.Byte: type = OracleDbType.Byte; break;
                    case DbType.Int16: type = OracleDbType.Int16; break;
                    case DbType.Int32: type = OracleDbType.Int32; break;
                    case DbType.Int64: type = OracleDbType.Int64; break;
                    case DbType.Decimal: case DbType.VarNumeric: case DbType.Currency: type = OracleDbType.Decimal; break;
                    case DbType.Double: type = OracleDbType.Double; break;
                    case DbType.Single: type = OracleDbType.Single; break;
                    case DbType.Date: type = OracleDbType.Date; break;
                    case DbType.DateTime: case DbType.DateTime2: case DbType.DateTimeOffset: type = OracleDbType.TimeStamp; break;
                    case DbType.StringFixedLength: case DbType.AnsiStringFixedLength: type = OracleDbType.Char; break;
                    case DbType.Binary: type = OracleDbType.Raw; break;
                    default: type = OracleDbType.Varchar2; break;
                }
            }
        }
        public override void ResetDbType() { type = null; }

        /// <summary>
        /// Through this kind, output values come back as plain .NET types such as int or string.
        /// ODP.NET instead puts Oracle types such as OracleDecimal or OracleString into the Value
        /// of an output parameter.
        /// </summary>
        internal override ValueKind Kind
        {
            get
            {
                switch (OracleDbType)
                {
                    case OracleDbType.Byte: case OracleDbType.Int16: return ValueKind.Int16;
                    case OracleDbType.Int32: return ValueKind.Int32;
                    case OracleDbType.Int64: return ValueKind.Int64;
                    case OracleDbType.Decimal: return ValueKind.Decimal;
                    case OracleDbType.Double: return ValueKind.Double;
                    case OracleDbType.Single: case OracleDbType.BinaryFloat: return ValueKind.Single;
                    case OracleDbType.Date: case OracleDbType.TimeStamp: case OracleDbType.TimeStampLTZ: case OracleDbType.TimeStampTZ: return ValueKind.Date;
                    case OracleDbType.Blob: case OracleDbType.BFile: case OracleDbType.Raw: case OracleDbType.LongRaw: return ValueKind.Binary;
                    case OracleDbType.RefCursor: return ValueKind.Cursor;
                    default: return ValueKind.String;
                }
            }
        }
    }

    public sealed class OracleParameterCollection : OraParameterCollectionBase
    {
        internal OracleParameterCollection() { }
        public new OracleParameter this[int index] { get { return (OracleParameter)GetParameter(index); } set { SetParameter(index, value); } }
        public new OracleParameter this[string parameterName] { get { return (OracleParameter)GetParameter(parameterName); } set { SetParameter(parameterName, value); } }
        public OracleParameter Add(OracleParameter parameter) { Items.Add(parameter); return parameter; }
        public OracleParameter Add(string name, OracleDbType dbType) { return Add(new OracleParameter(name, dbType)); }
        public OracleParameter Add(string name, OracleDbType dbType, int size) { return Add(new OracleParameter(name, dbType) { Size = size }); }
        public OracleParameter Add(string name, object val) { return Add(new OracleParameter(name, val)); }
    }

    public sealed class OracleDataReader : OraDataReaderBase
    {
        internal OracleDataReader(DataTable[] tables, OraConnectionBase closeOnClose) : base(tables, closeOnClose) { }
    }

    public sealed class OracleDataAdapter : DbDataAdapter
    {
        public OracleDataAdapter() { }
        public OracleDataAdapter(OracleCommand selectCommand) { SelectCommand = selectCommand; }
        public new OracleCommand SelectCommand { get { return (OracleCommand)base.SelectCommand; } set { base.SelectCommand = value; } }
    }

    public sealed class OracleConnectionStringBuilder : DbConnectionStringBuilder
    {
        public OracleConnectionStringBuilder(string connectionString) { ConnectionString = connectionString; }

        /// <summary>The keywords ODP.NET knows (Data Source, User Id, Password) read as "" when absent.</summary>
        public override object this[string keyword]
        {
            // Only these three keywords read as empty when missing. Any other absent keyword falls
            // to DbConnectionStringBuilder, which throws ArgumentException, while ODP.NET's
            // builder answers its own keywords with their defaults.
            get
            {
                object v;
                if (TryGetValue(keyword, out v)) return v;
                foreach (string known in new[] { "Data Source", "User Id", "Password" })
                    if (string.Equals(known, keyword, StringComparison.OrdinalIgnoreCase)) return "";
                return base[keyword];
            }
            set { base[keyword] = value; }
        }
    }

    public sealed class OracleCommandBuilder
    {
        /// <summary>
        /// Fills the command's parameters with the arguments of procedure `pkg.proc` (schema pkg, or public
        /// without a package) as PostgreSQL's catalog lists them, in argument order; INOUT and OUT arguments
        /// become Output. With overloads, the one with the most arguments is taken.
        /// </summary>
        public static void DeriveParameters(OracleCommand command)
        {
            if (command.CommandType != CommandType.StoredProcedure)
                throw new InvalidOperationException("DeriveParameters needs a command of type StoredProcedure.");
            string[] parts = command.CommandText.Trim().Split('.');
            string proc = parts[parts.Length - 1].Trim().ToLowerInvariant();
            string schema = parts.Length > 1 ? parts[parts.Length - 2].Trim().ToLowerInvariant() : "public";
            const string sql = @"SELECT a.name, a.mode, t.typname
FROM (SELECT p.proargnames, p.proargmodes::text[] AS modes, coalesce(p.proallargtypes, p.proargtypes::oid[]) AS types
      FROM pg_proc p JOIN pg_namespace n ON n.oid = p.pronamespace
      WHERE n.nspname = @schema AND p.proname = @proc AND p.prokind = 'p'
      ORDER BY p.pronargs DESC, p.oid LIMIT 1) p
LEFT JOIN LATERAL unnest(p.types, p.proargnames, p.modes) WITH ORDINALITY AS a(type, name, mode, n) ON true
LEFT JOIN pg_type t ON t.oid = a.type
ORDER BY a.n";
            bool found = false;
            command.Parameters.Clear();
            using (var c = new NpgsqlCommand(sql, command.Pg))
            {
                c.Parameters.AddWithValue("schema", schema);
                c.Parameters.AddWithValue("proc", proc);
                using (var r = c.ExecuteReader())
                    while (r.Read())
                    {
                        found = true;
                        if (r.IsDBNull(2)) continue;
                        string mode = r.IsDBNull(1) ? "i" : r.GetString(1);
                        if (mode == "t") continue;
                        var p = new OracleParameter((r.IsDBNull(0) ? "" : r.GetString(0)).ToUpperInvariant(), FromPgType(r.GetString(2)));
                        // IN OUT arguments come back as Output here, where ODP.NET sets
                        // InputOutput. As a result, RunProcedure sends no input value for them
                        // unless the caller changes the direction.
                        p.Direction = mode == "o" || mode == "b" ? ParameterDirection.Output : ParameterDirection.Input;
                        command.Parameters.Add(p);
                    }
            }
            if (!found) throw new InvalidOperationException("Procedure " + command.CommandText + " does not exist.");
        }

        static OracleDbType FromPgType(string pgType)
        {
            switch (pgType)
            {
                case "int2": return OracleDbType.Int16;
                case "int4": return OracleDbType.Int32;
                case "int8": return OracleDbType.Int64;
                case "numeric": return OracleDbType.Decimal;
                case "float4": return OracleDbType.Single;
                case "float8": return OracleDbType.Double;
                case "bpchar": return OracleDbType.Char;
                case "text": return OracleDbType.Clob;
                case "date": case "timestamp": return OracleDbType.Date;
                case "timestamptz": return OracleDbType.TimeStampTZ;
                case "interval": return OracleDbType.IntervalDS;
                case "bytea": return OracleDbType.Blob;
                case "refcursor": return OracleDbType.RefCursor;
                default: return OracleDbType.Varchar2;
            }
        }
    }
}
