using System.Configuration;
using System.Data;
using System.Reflection;
using MIBERA.Workflow.Configuration;
using Npgsql;

namespace MIBERA.Tests
{
    /// <summary>
    /// Lets a test add the rows it needs to the workflow database and read back what the code
    /// wrote, over the connection the settings name. Values go in as parameters @p0, @p1, ...
    /// </summary>
    static class Db
    {
        static Db()
        {
            // Mono's System.Web, once loaded, puts its own configuration system in place of the
            // application's, and outside the default AppDomain (xunit's test domain) that one
            // finds no appSettings. Load it once here and put the test assembly's back.
            FieldInfo configSystem = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static);
            object own = configSystem.GetValue(null);
            System.Web.HttpUtility.UrlEncode("a b");
            configSystem.SetValue(null, own);
        }

        static NpgsqlCommand Command(NpgsqlConnection conn, string sql, object[] args)
        {
            NpgsqlCommand cmd = new NpgsqlCommand(sql, conn);
            for (int i = 0; i < args.Length; i++)
                cmd.Parameters.AddWithValue("p" + i, args[i] ?? System.DBNull.Value);
            return cmd;
        }

        static NpgsqlConnection Open()
        {
            NpgsqlConnection conn = new NpgsqlConnection(OracleStub.OraConnectionBase.ToNpgsql(DatabaseConfig.WorkflowDBConnectionString));
            conn.Open();
            return conn;
        }

        public static int Exec(string sql, params object[] args)
        {
            using (NpgsqlConnection conn = Open())
                return Command(conn, sql, args).ExecuteNonQuery();
        }

        public static object Scalar(string sql, params object[] args)
        {
            using (NpgsqlConnection conn = Open())
                return Command(conn, sql, args).ExecuteScalar();
        }

        public static DataTable Table(string sql, params object[] args)
        {
            using (NpgsqlConnection conn = Open())
            {
                DataTable table = new DataTable();
                table.Load(Command(conn, sql, args).ExecuteReader());
                return table;
            }
        }
    }
}
