// Stand-in for System.Data.OracleClient: the members the project calls, handed on to PostgreSQL through
// Npgsql (see Common.cs). Parameters bind by name, as System.Data.OracleClient does.
using System;
using System.Data;
using System.Data.Common;
using OracleStub;

namespace System.Data.OracleClient
{
    public enum OracleType { Clob = 4, Cursor = 5, DateTime = 6, NClob = 12, Number = 13, NVarChar = 14, VarChar = 22 }

    public sealed class OracleConnection : OraConnectionBase
    {
        public OracleConnection() { }
        public OracleConnection(string connectionString) { ConnectionString = connectionString; }
        protected override DbCommand CreateDbCommand() { return new OracleCommand { Connection = this }; }
    }

    public sealed class OracleCommand : OraCommandBase
    {
        readonly OracleParameterCollection parameters = new OracleParameterCollection();
        public OracleCommand() { }
        public OracleCommand(string commandText, OracleConnection connection) { CommandText = commandText; Connection = connection; }
        public new OracleConnection Connection { get { return (OracleConnection)DbConnection; } set { DbConnection = value; } }
        public new OracleParameterCollection Parameters { get { return parameters; } }
        public new OracleDataReader ExecuteReader() { return (OracleDataReader)ExecuteDbDataReader(CommandBehavior.Default); }
        protected override DbParameter CreateDbParameter() { return new OracleParameter(); }
        internal override OraParameterCollectionBase ParamList { get { return parameters; } }
        internal override bool BindByName { get { return true; } }
        internal override DbDataReader MakeReader(DataTable[] tables, OraConnectionBase closeOnClose) { return new OracleDataReader(tables, closeOnClose); }
    }

    public sealed class OracleParameter : OraParameterBase
    {
        OracleType? type;
        public OracleParameter() { }
        public OracleParameter(string name, OracleType oracleType) { ParameterName = name; type = oracleType; }

        /// <summary>When not set, inferred from the value: numbers are Number, DateTime is DateTime, the rest VarChar.</summary>
        public OracleType OracleType
        {
            get
            {
                if (type.HasValue) return type.Value;
                object v = Value;
                if (v is short || v is int || v is long || v is decimal || v is double || v is float || v is byte) return OracleType.Number;
                if (v is DateTime) return OracleType.DateTime;
                return OracleType.VarChar;
            }
            set { type = value; }
        }

        public override DbType DbType
        {
            get
            {
                switch (OracleType)
                {
                    case OracleType.Number: return DbType.VarNumeric;
                    case OracleType.DateTime: return DbType.DateTime;
                    case OracleType.Cursor: return DbType.Object;
                    case OracleType.NVarChar: case OracleType.NClob: return DbType.String;
                    default: return DbType.AnsiString;
                }
            }
            set
            {
                switch (value)
                {
                    case DbType.Byte: case DbType.Int16: case DbType.Int32: case DbType.Int64: case DbType.Decimal:
                    case DbType.VarNumeric: case DbType.Currency: case DbType.Double: case DbType.Single:
                        type = OracleType.Number; break;
                    case DbType.Date: case DbType.DateTime: case DbType.DateTime2: case DbType.DateTimeOffset: type = OracleType.DateTime; break;
                    case DbType.String: case DbType.StringFixedLength: type = OracleType.NVarChar; break;
                    default: type = OracleType.VarChar; break;
                }
            }
        }
        public override void ResetDbType() { type = null; }

        internal override ValueKind Kind
        {
            get
            {
                switch (OracleType)
                {
                    case OracleType.Number: return ValueKind.Decimal;
                    case OracleType.DateTime: return ValueKind.Date;
                    case OracleType.Cursor: return ValueKind.Cursor;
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
        /// <summary>
        /// Adds the parameter without checking it for null or for membership in another collection,
        /// unlike System.Data.OracleClient, whose Add throws in both cases.
        /// </summary>
        public OracleParameter Add(OracleParameter value) { Items.Add(value); return value; }
    }

    public sealed class OracleDataReader : OraDataReaderBase
    {
        internal OracleDataReader(DataTable[] tables, OraConnectionBase closeOnClose) : base(tables, closeOnClose) { }
    }

    public sealed class OracleDataAdapter : DbDataAdapter
    {
        public OracleDataAdapter() { }
        public new OracleCommand SelectCommand { get { return (OracleCommand)base.SelectCommand; } set { base.SelectCommand = value; } }
    }

    public sealed class OracleConnectionStringBuilder : DbConnectionStringBuilder
    {
        public OracleConnectionStringBuilder(string connectionString) { ConnectionString = connectionString; }
        public string UserID { get { object v; return TryGetValue("User ID", out v) ? Convert.ToString(v) : ""; } }
    }
}
