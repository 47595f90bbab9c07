// Stand-in for the Oracle client libraries (ODP.NET and System.Data.OracleClient): the machinery both
// namespaces share. Every call is handed on to PostgreSQL through Npgsql: an Oracle package PKG is a
// schema, PKG.PROC is `CALL pkg.proc(...)` run in a transaction, ref-cursor OUT parameters are fetched
// with FETCH ALL in that transaction and become the result sets.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Text;
using Npgsql;
using NpgsqlTypes;

namespace OracleStub
{
    /// <summary>How a parameter's value is converted on the way in and out.</summary>
    internal enum ValueKind { Int16, Int32, Int64, Decimal, Single, Double, String, Date, Binary, Cursor }

    public abstract class OraConnectionBase : DbConnection
    {
        string oracleString = "";
        internal readonly NpgsqlConnection Pg = new NpgsqlConnection();

        /// <summary>The Oracle-form string (Data Source=host:port/database;User ID=..;Password=..).</summary>
        public override string ConnectionString
        {
            get { return oracleString; }
            set { Pg.ConnectionString = ToNpgsql(value ?? ""); oracleString = value ?? ""; }
        }

        /// <summary>Translates Data Source (host[:port][/database]), User ID and Password; other keys are Oracle's own and dropped.</summary>
        public static string ToNpgsql(string oracle)
        {
            var src = new DbConnectionStringBuilder { ConnectionString = oracle };
            var pg = new NpgsqlConnectionStringBuilder();
            object v;
            // Data Source is always read as [//]host[:port][/database]. The Oracle providers also
            // resolve TNS aliases and full connect descriptors, which this parsing would take as a
            // host name or misread.
            if (src.TryGetValue("Data Source", out v))
            {
                string s = Convert.ToString(v).Trim();
                if (s.StartsWith("//")) s = s.Substring(2);
                int slash = s.IndexOf('/');
                string hostPort = slash < 0 ? s : s.Substring(0, slash);
                if (slash >= 0) pg.Database = s.Substring(slash + 1);
                int colon = hostPort.LastIndexOf(':');
                pg.Host = colon < 0 ? hostPort : hostPort.Substring(0, colon);
                if (colon >= 0) pg.Port = int.Parse(hostPort.Substring(colon + 1), CultureInfo.InvariantCulture);
            }
            if (src.TryGetValue("User ID", out v)) pg.Username = Convert.ToString(v);
            if (src.TryGetValue("Password", out v)) pg.Password = Convert.ToString(v);
            return pg.ConnectionString;
        }

        public override string Database { get { return Pg.Database; } }
        public override string DataSource { get { return Pg.Host; } }
        public override string ServerVersion { get { return Pg.ServerVersion; } }
        public override ConnectionState State { get { return Pg.State; } }
        public override void Open() { Pg.Open(); }
        public override void Close() { Pg.Close(); }
        public override void ChangeDatabase(string databaseName) { Pg.ChangeDatabase(databaseName); }
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) { throw new NotSupportedException("The stand-in runs each procedure call in its own transaction."); }
        protected override void Dispose(bool disposing) { if (disposing) Pg.Dispose(); base.Dispose(disposing); }
    }

    public abstract class OraParameterBase : DbParameter
    {
        string name = "";
        ParameterDirection direction = ParameterDirection.Input;
        public override string ParameterName { get { return name; } set { name = value ?? ""; } }
        public override ParameterDirection Direction { get { return direction; } set { direction = value; } }
        public override object Value { get; set; }
        public override int Size { get; set; }
        public override bool IsNullable { get; set; }
        public override string SourceColumn { get; set; } = "";
        public override bool SourceColumnNullMapping { get; set; }
        public override DataRowVersion SourceVersion { get; set; } = DataRowVersion.Current;

        internal abstract ValueKind Kind { get; }
        internal bool IsOut { get { return direction != ParameterDirection.Input; } }

        /// <summary>The value as the text of an untyped literal, so PostgreSQL coerces it to the argument's declared type.</summary>
        internal object ToPg()
        {
            object v = Value;
            if (v == null || v is DBNull) return DBNull.Value;
            var inv = CultureInfo.InvariantCulture;
            switch (Kind)
            {
                case ValueKind.Int16: case ValueKind.Int32: case ValueKind.Int64:
                    if (!(v is string)) return Convert.ToInt64(v, inv).ToString(inv);
                    break;
                case ValueKind.Decimal: case ValueKind.Single: case ValueKind.Double:
                    if (v is Enum || v is bool) return Convert.ToInt64(v, inv).ToString(inv);
                    break;
            }
            if (v is DateTime) return ((DateTime)v).ToString("yyyy-MM-dd HH:mm:ss.FFFFFFF", inv);
            var bytes = v as byte[];
            if (bytes != null) return "\\x" + BitConverter.ToString(bytes).Replace("-", "");
            var f = v as IFormattable;
            return f != null ? f.ToString(null, inv) : v.ToString();
        }

        /// <summary>An OUT value from PostgreSQL converted to the .NET type of the parameter's Oracle type.</summary>
        internal object FromPg(object v)
        {
            if (v == null || v is DBNull) return DBNull.Value;
            var inv = CultureInfo.InvariantCulture;
            switch (Kind)
            {
                case ValueKind.Int16: return Convert.ToInt16(v, inv);
                case ValueKind.Int32: return Convert.ToInt32(v, inv);
                case ValueKind.Int64: return Convert.ToInt64(v, inv);
                case ValueKind.Decimal: return Convert.ToDecimal(v, inv);
                case ValueKind.Single: return Convert.ToSingle(v, inv);
                case ValueKind.Double: return Convert.ToDouble(v, inv);
                case ValueKind.String: return Convert.ToString(v, inv);
                case ValueKind.Date: return Convert.ToDateTime(v, inv);
                default: return v;
            }
        }
    }

    public abstract class OraParameterCollectionBase : DbParameterCollection
    {
        internal readonly List<OraParameterBase> Items = new List<OraParameterBase>();

        public override int Count { get { return Items.Count; } }
        public override object SyncRoot { get { return ((ICollection)Items).SyncRoot; } }
        public override bool IsFixedSize { get { return false; } }
        public override bool IsReadOnly { get { return false; } }
        public override bool IsSynchronized { get { return false; } }
        public override int Add(object value) { Items.Add((OraParameterBase)value); return Items.Count - 1; }
        public override void AddRange(Array values) { foreach (object v in values) Add(v); }
        public override void Clear() { Items.Clear(); }
        public override bool Contains(object value) { return Items.Contains(value as OraParameterBase); }
        public override bool Contains(string value) { return IndexOf(value) >= 0; }
        public override void CopyTo(Array array, int index) { ((ICollection)Items).CopyTo(array, index); }
        public override IEnumerator GetEnumerator() { return Items.GetEnumerator(); }
        public override int IndexOf(object value) { return Items.IndexOf(value as OraParameterBase); }
        /// <summary>Oracle parameter names are matched without regard to case.</summary>
        public override int IndexOf(string parameterName)
        {
            return Items.FindIndex(p => string.Equals(p.ParameterName, parameterName, StringComparison.OrdinalIgnoreCase));
        }
        public override void Insert(int index, object value) { Items.Insert(index, (OraParameterBase)value); }
        public override void Remove(object value) { Items.Remove(value as OraParameterBase); }
        public override void RemoveAt(int index) { Items.RemoveAt(index); }
        public override void RemoveAt(string parameterName) { Items.RemoveAt(Find(parameterName)); }
        protected override DbParameter GetParameter(int index) { return Items[index]; }
        protected override DbParameter GetParameter(string parameterName) { return Items[Find(parameterName)]; }
        protected override void SetParameter(int index, DbParameter value) { Items[index] = (OraParameterBase)value; }
        protected override void SetParameter(string parameterName, DbParameter value) { Items[Find(parameterName)] = (OraParameterBase)value; }
        int Find(string parameterName)
        {
            int i = IndexOf(parameterName);
            if (i < 0) throw new IndexOutOfRangeException("Parameter '" + parameterName + "' not found.");
            return i;
        }
    }

    public abstract class OraCommandBase : DbCommand
    {
        string text = "";
        public override string CommandText { get { return text; } set { text = value ?? ""; } }
        public override int CommandTimeout { get; set; } = 30;
        public override CommandType CommandType { get; set; } = CommandType.Text;
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        protected override DbConnection DbConnection { get; set; }
        protected override DbTransaction DbTransaction { get; set; }
        protected override DbParameterCollection DbParameterCollection { get { return ParamList; } }

        internal abstract OraParameterCollectionBase ParamList { get; }
        /// <summary>ODP.NET binds by position, System.Data.OracleClient by name.</summary>
        internal abstract bool BindByName { get; }
        internal abstract DbDataReader MakeReader(DataTable[] tables, OraConnectionBase closeOnClose);
        internal NpgsqlConnection Pg { get { return ((OraConnectionBase)DbConnection).Pg; } }

        public override void Cancel() { throw new NotSupportedException(); }
        public override void Prepare() { throw new NotSupportedException(); }

        public override int ExecuteNonQuery()
        {
            if (CommandType == CommandType.StoredProcedure) { RunProcedure(false); return -1; }
            using (var c = TextCommand()) return c.ExecuteNonQuery();
        }

        public override object ExecuteScalar()
        {
            if (CommandType != CommandType.StoredProcedure)
                using (var c = TextCommand()) return c.ExecuteScalar();
            var tables = RunProcedure(true);
            return tables.Length > 0 && tables[0].Rows.Count > 0 && tables[0].Columns.Count > 0 ? tables[0].Rows[0][0] : null;
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            DataTable[] tables;
            if (CommandType == CommandType.StoredProcedure) tables = RunProcedure(true);
            else using (var c = TextCommand()) using (var r = c.ExecuteReader()) tables = Load(r).ToArray();
            if (tables.Length == 0) tables = new[] { new DataTable() };
            return MakeReader(tables, (behavior & CommandBehavior.CloseConnection) != 0 ? (OraConnectionBase)DbConnection : null);
        }

        /// <summary>Text goes as given; Oracle bind variables (:name) become Npgsql parameters of the same name.</summary>
        NpgsqlCommand TextCommand()
        {
            var c = new NpgsqlCommand(CommandText, Pg) { CommandTimeout = CommandTimeout };
            foreach (var p in ParamList.Items)
                c.Parameters.Add(new NpgsqlParameter(p.ParameterName.TrimStart(':', '@'), NpgsqlDbType.Unknown) { Value = p.ToPg() });
            return c;
        }

        static string Quote(string identifier) { return "\"" + identifier.Replace("\"", "\"\"") + "\""; }

        /// <summary>
        /// `PKG.PROC` -> `CALL "pkg"."proc"(@p0, ...)` (`PROC` -> `CALL public."proc"(...)`) (or `"name" => @p0` when bound by name) in a transaction;
        /// OUT values go back into the parameters, and each ref cursor is fetched in full when asked for.
        /// </summary>
        DataTable[] RunProcedure(bool fetchCursors)
        {
            var sql = new StringBuilder("CALL ");
            string[] parts = CommandText.Trim().Split('.');
            if (parts.Length == 1) sql.Append("public.");
            for (int i = 0; i < parts.Length; i++) sql.Append(i > 0 ? "." : "").Append(Quote(parts[i].Trim().ToLowerInvariant()));
            sql.Append('(');
            var call = new NpgsqlCommand { Connection = Pg, CommandTimeout = CommandTimeout };
            var outs = new List<OraParameterBase>();
            int n = 0;
            foreach (var p in ParamList.Items)
            {
                if (n > 0) sql.Append(", ");
                if (BindByName) sql.Append(Quote(p.ParameterName.Trim().TrimStart(':').ToLowerInvariant())).Append(" => ");
                sql.Append("@p").Append(n);
                bool sendsValue = p.Direction == ParameterDirection.Input || p.Direction == ParameterDirection.InputOutput;
                // Cursors go typed as refcursor (which also tells overloads apart), every other value untyped.
                var type = p.Kind == ValueKind.Cursor ? NpgsqlDbType.Refcursor : NpgsqlDbType.Unknown;
                call.Parameters.Add(new NpgsqlParameter("p" + n, type) { Value = sendsValue ? p.ToPg() : DBNull.Value });
                if (p.IsOut) outs.Add(p);
                n++;
            }
            call.CommandText = sql.Append(')').ToString();

            var tables = new List<DataTable>();
            using (call)
            using (var tx = Pg.BeginTransaction())
            {
                call.Transaction = tx;
                object[] row = null;
                var names = new List<string>();
                using (var r = call.ExecuteReader())
                {
                    for (int i = 0; i < r.FieldCount; i++) names.Add(r.GetName(i));
                    if (r.FieldCount > 0 && r.Read()) { row = new object[r.FieldCount]; r.GetValues(row); }
                }
                var cursors = new List<object>();
                for (int k = 0; k < outs.Count; k++)
                {
                    var p = outs[k];
                    int col = BindByName ? names.FindIndex(s => string.Equals(s, p.ParameterName.Trim().TrimStart(':'), StringComparison.OrdinalIgnoreCase)) : k;
                    object v = row != null && col >= 0 && col < row.Length ? row[col] : DBNull.Value;
                    if (p.Kind == ValueKind.Cursor) cursors.Add(v);
                    else p.Value = p.FromPg(v);
                }
                if (fetchCursors)
                    for (int k = 0; k < cursors.Count; k++)
                    {
                        if (cursors[k] is DBNull) throw new InvalidOperationException("The ref cursor of " + CommandText + " was not opened by the procedure.");
                        using (var f = new NpgsqlCommand("FETCH ALL FROM " + Quote((string)cursors[k]), Pg, tx) { CommandTimeout = CommandTimeout })
                        using (var r = f.ExecuteReader())
                            tables.AddRange(Load(r));
                    }
                tx.Commit();
            }
            return tables.ToArray();
        }

        /// <summary>Reads every result set into DataTables with PostgreSQL's column names (duplicates numbered as the data adapter does).</summary>
        static List<DataTable> Load(DbDataReader r)
        {
            var tables = new List<DataTable>();
            do
            {
                if (r.FieldCount == 0) continue;
                var t = new DataTable();
                for (int i = 0; i < r.FieldCount; i++)
                {
                    string name = r.GetName(i), unique = name;
                    for (int k = 1; t.Columns.Contains(unique); k++) unique = name + k;
                    t.Columns.Add(unique, r.GetFieldType(i));
                }
                var values = new object[r.FieldCount];
                t.BeginLoadData();
                while (r.Read()) { r.GetValues(values); t.LoadDataRow(values, true); }
                t.EndLoadData();
                tables.Add(t);
            } while (r.NextResult());
            return tables;
        }
    }

    /// <summary>A reader over the fetched result sets; column names are matched without regard to case.</summary>
    public abstract class OraDataReaderBase : DbDataReader
    {
        readonly DataTableReader r;
        readonly OraConnectionBase closeOnClose;
        internal OraDataReaderBase(DataTable[] tables, OraConnectionBase closeOnClose) { r = new DataTableReader(tables); this.closeOnClose = closeOnClose; }

        public override int Depth { get { return 0; } }
        public override int FieldCount { get { return r.FieldCount; } }
        public override bool HasRows { get { return r.HasRows; } }
        public override bool IsClosed { get { return r.IsClosed; } }
        public override int RecordsAffected { get { return -1; } }
        public override object this[int ordinal] { get { return r.GetValue(ordinal); } }
        public override object this[string name] { get { return r.GetValue(GetOrdinal(name)); } }
        public override int GetOrdinal(string name)
        {
            for (int i = 0; i < r.FieldCount; i++) if (r.GetName(i) == name) return i;
            for (int i = 0; i < r.FieldCount; i++) if (string.Equals(r.GetName(i), name, StringComparison.OrdinalIgnoreCase)) return i;
            throw new IndexOutOfRangeException("Column '" + name + "' not found.");
        }
        public override bool Read() { return r.Read(); }
        public override bool NextResult() { return r.NextResult(); }
        public override void Close()
        {
            if (r.IsClosed) return;
            r.Close();
            if (closeOnClose != null) closeOnClose.Close();
        }
        protected override void Dispose(bool disposing) { if (disposing) Close(); base.Dispose(disposing); }
        public override DataTable GetSchemaTable() { return r.GetSchemaTable(); }
        public override string GetName(int ordinal) { return r.GetName(ordinal); }
        public override string GetDataTypeName(int ordinal) { return r.GetDataTypeName(ordinal); }
        public override Type GetFieldType(int ordinal) { return r.GetFieldType(ordinal); }
        public override object GetValue(int ordinal) { return r.GetValue(ordinal); }
        public override int GetValues(object[] values) { return r.GetValues(values); }
        public override bool IsDBNull(int ordinal) { return r.IsDBNull(ordinal); }
        public override bool GetBoolean(int ordinal) { return r.GetBoolean(ordinal); }
        public override byte GetByte(int ordinal) { return r.GetByte(ordinal); }
        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) { return r.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length); }
        public override char GetChar(int ordinal) { return r.GetChar(ordinal); }
        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) { return r.GetChars(ordinal, dataOffset, buffer, bufferOffset, length); }
        public override DateTime GetDateTime(int ordinal) { return r.GetDateTime(ordinal); }
        public override decimal GetDecimal(int ordinal) { return r.GetDecimal(ordinal); }
        public override double GetDouble(int ordinal) { return r.GetDouble(ordinal); }
        public override float GetFloat(int ordinal) { return r.GetFloat(ordinal); }
        public override Guid GetGuid(int ordinal) { return r.GetGuid(ordinal); }
        public override short GetInt16(int ordinal) { return r.GetInt16(ordinal); }
        public override int GetInt32(int ordinal) { return r.GetInt32(ordinal); }
        public override long GetInt64(int ordinal) { return r.GetInt64(ordinal); }
        public override string GetString(int ordinal) { return r.GetString(ordinal); }
        public override IEnumerator GetEnumerator() { return new DbEnumerator(this, false); }
    }
}
