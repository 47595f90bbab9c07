/*
 * Runs one of two position-listing stored procedures in PKG_Employees and returns an open reader
 * over the output ref cursor. As with the department lookup, the connection stays open until the
 * caller closes the returned reader.
 */
using Oracle.DataAccess.Client;
using System.Data;
using MIBERA.Workflow.Configuration;
namespace Component.DAl
{
    public class Position_DAL
    {

        OracleConnection _conConnection;
        OracleCommand _cmdCommand;
        OracleDataReader _dtrDataReader;
        OracleParameter _RefCursor;
        OracleParameter _ErrMsg;
        OracleParameter _Position;
        OracleParameter _ID;

        string _ConnectionString = DatabaseConfig.WorkflowDBConnectionString;

        public OracleDataReader Position()
        {
            _conConnection = new OracleConnection();
            _cmdCommand = new OracleCommand();

            _conConnection.ConnectionString = _ConnectionString;
            _cmdCommand.Connection = _conConnection;
            _cmdCommand.CommandType = CommandType.StoredProcedure;

            // When HRStructure is set in the website configuration, the _HR procedure is used.
            // Both procedures are called with the same single ref cursor parameter and no inputs.
            if (WebsiteConfig.HRStructure)
            {
                _cmdCommand.CommandText = "PKG_Employees.Select_Position_HR";
            }
            else
            {
                _cmdCommand.CommandText = "PKG_Employees.Select_Position";
            }

            _RefCursor = _cmdCommand.Parameters.Add("RefSelect", OracleDbType.RefCursor);
            _RefCursor.Direction = ParameterDirection.Output;
            _RefCursor.Value = null;

            _conConnection.Open();
            // CloseConnection ties the connection to the reader's lifetime.
            _dtrDataReader = _cmdCommand.ExecuteReader(CommandBehavior.CloseConnection);

            return _dtrDataReader;
        }
    }
}
