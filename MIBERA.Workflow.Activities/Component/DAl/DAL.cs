/*
 * Wraps Oracle stored procedures for the workflow engine: employee and manager lookups, absence
 * and resignation checks, replacement resolution, group membership, transaction log writes,
 * activity queries and a delay-queue insert. Every public method builds its own connection and
 * stored-procedure command, adds its parameters, runs the call and hands back one of four shapes.
 * These are an open OracleDataReader, a filled DataTable, a value read from an output parameter,
 * or nothing for the writes. Several methods choose between the PKG_Employees and
 * PKG_Employees_Core packages by reading the WebsiteConfig flags at call time. ODP.NET binds
 * parameters by position unless BindByName is set, and this code never sets it, so the order of
 * the Add calls must match each procedure's parameter order.
 */
using Oracle.DataAccess.Client;
using Oracle.DataAccess.Types;
using System;
using MIBERA.Workflow.WorkflowDocument;
using System.Data;

namespace Component.DAl
{
    /// <summary>
    /// One instance can serve many calls. Most methods park their connection, command, adapter and
    /// last parameter in the fields below, and each call replaces whatever the previous call left
    /// there.
    /// </summary>
    public class DAL
    {
        /// <summary>
        /// Read once, when the instance is constructed. bIsEmployeeAbsent, bIsEmployeeResigned,
        /// sGetReplacementEmp and InsertDelayQueue read DatabaseConfig again at call time instead
        /// of using this field.
        /// </summary>
        private string _ConnectionString = MIBERA.Workflow.Configuration.DatabaseConfig.WorkflowDBConnectionString;

        /// <summary>
        /// These fields hold only the objects of the most recent call that assigns them.
        /// GetEmployeeInfo, AddTransaction, DeleteWFLTransaction and InsertDelayQueue declare
        /// locals instead, so they leave these fields as they were.
        /// </summary>
        private OracleConnection _conConnection = null;
        private OracleCommand _cmdCommand = null;
        private OracleDataReader _dtrDataReader = null;
        private OracleDataAdapter _dataAdapter = null;
        private OracleParameter _RefCursor = null;
        private OracleParameter _ErrMsg = null;
        private OracleParameter _Emp = null;
        private OracleParameter _ID = null;

        #region Employee

        /// <summary>
        /// Returns a reader that is still open over the procedure's cursor. The caller owns it and
        /// must close or dispose it, because that is the only thing that closes the connection
        /// opened here. HRIntegrated picks the full package, otherwise the core package is used.
        /// </summary>
        public OracleDataReader EMPLOYEE_NAME()
        {


            _conConnection = new OracleConnection();
            _cmdCommand = new OracleCommand();



            _conConnection.ConnectionString = _ConnectionString;

            _cmdCommand.Connection = _conConnection;
            _cmdCommand.CommandType = CommandType.StoredProcedure;

            if (MIBERA.Workflow.Configuration.WebsiteConfig.HRIntegrated)
            {
                _cmdCommand.CommandText = "PKG_Employees.Select_Employee";
            }
            else
            {
                _cmdCommand.CommandText = "PKG_Employees_core.Select_Employee";
            }





            // The procedure's result set arrives through this ref cursor output. It is the only
            // parameter, so positional binding puts it first.
            _RefCursor = _cmdCommand.Parameters.Add("RefSelect", OracleDbType.RefCursor);
            _RefCursor.Direction = ParameterDirection.Output;
            _RefCursor.Value = null;

            _conConnection.Open();
            // CloseConnection ties the connection's lifetime to the reader. The field keeps a
            // reference to it, but a later call replaces the field without closing the earlier
            // reader.
            _dtrDataReader = _cmdCommand.ExecuteReader(CommandBehavior.CloseConnection);

            return _dtrDataReader;
        }


        /// <summary>
        /// Returns an open reader of the employees holding the given position id. The caller must
        /// close it to release the connection.
        /// </summary>
        public OracleDataReader EMPLOYEE_POSITION(int Position_ID)
        {


            _conConnection = new OracleConnection();
            _cmdCommand = new OracleCommand();



            _conConnection.ConnectionString = _ConnectionString;

            _cmdCommand.Connection = _conConnection;
            _cmdCommand.CommandType = CommandType.StoredProcedure;


            // HRStructure is checked before HRIntegrated and wins over it. With both true the call
            // goes to dbp_ActivityEmpPos_HR. With only HRIntegrated true it goes to
            // PKG_Employees.Select_Employee_Position. With neither it goes to the core package.
            if (MIBERA.Workflow.Configuration.WebsiteConfig.HRStructure)
            {
                _cmdCommand.CommandText = "PKG_Employees.dbp_ActivityEmpPos_HR";
            }
            else
            {
                if (MIBERA.Workflow.Configuration.WebsiteConfig.HRIntegrated)
                {

                    _cmdCommand.CommandText = "PKG_Employees.Select_Employee_Position";
                }
                else
                {
                    _cmdCommand.CommandText = "PKG_Employees_Core.Select_Employee_Position";
                }
            }


            // The _RefCursor field first holds this input parameter and is then pointed at the
            // cursor. The position id must stay first so positional binding delivers it to the
            // procedure's first argument.
            _RefCursor = _cmdCommand.Parameters.Add("P_HRS_POS_ID", OracleDbType.Int32);
            _RefCursor.Direction = ParameterDirection.Input;
            _RefCursor.Value = Position_ID;

            _RefCursor = _cmdCommand.Parameters.Add("RefSelect", OracleDbType.RefCursor);
            _RefCursor.Direction = ParameterDirection.Output;
            _RefCursor.Value = null;

            _conConnection.Open();
            _dtrDataReader = _cmdCommand.ExecuteReader(CommandBehavior.CloseConnection);

            return _dtrDataReader;
        }

        /// <summary>
        /// Returns an open reader describing the manager of the given employee, optionally narrowed
        /// by position. The caller must close it to release the connection.
        /// </summary>
        public OracleDataReader EMPLOYEE_MANAGER(string employee, int? PositionID)
        {


            _conConnection = new OracleConnection();
            _cmdCommand = new OracleCommand();



            _conConnection.ConnectionString = _ConnectionString;

            _cmdCommand.Connection = _conConnection;
            _cmdCommand.CommandType = CommandType.StoredProcedure;

            // The nesting differs from EMPLOYEE_POSITION. Here HRIntegrated is tested first and
            // HRStructure only matters inside it. With HRIntegrated false and HRStructure true,
            // the core Get_Employee_Manager is called.
            if (MIBERA.Workflow.Configuration.WebsiteConfig.HRIntegrated)
            {
                if(MIBERA.Workflow.Configuration.WebsiteConfig.HRStructure)
                   _cmdCommand.CommandText = "PKG_Employees.Get_Employee_Manager_HR";
                else
                    _cmdCommand.CommandText = "PKG_Employees.Get_Employee_Manager";
                    
            }
            else
            {

                _cmdCommand.CommandText = "PKG_Employees_core.Get_Employee_Manager";
                    
            }


            OracleParameter OP = _cmdCommand.Parameters.Add("P_Employee", OracleDbType.Varchar2);
            OP.Direction = ParameterDirection.Input;
            OP.Value = employee;

            OracleParameter OP_POS = _cmdCommand.Parameters.Add("P_POSITION", OracleDbType.Varchar2);
            OP_POS.Direction = ParameterDirection.Input;
            // A missing position id is sent as DBNull, so the procedure receives SQL NULL rather
            // than zero. The boxed int goes into a parameter declared as Varchar2.
            OP_POS.Value = PositionID.HasValue ? PositionID.Value : (object)DBNull.Value;

            _RefCursor = _cmdCommand.Parameters.Add("RefSelect", OracleDbType.RefCursor);
            _RefCursor.Direction = ParameterDirection.Output;
            _RefCursor.Value = null;

            _conConnection.Open();
            _dtrDataReader = _cmdCommand.ExecuteReader(CommandBehavior.CloseConnection);

            return _dtrDataReader;
        }



        /// <summary>
        /// Loads the column rows registered for one workflow object name into a DataTable. An
        /// unknown name gives whatever the procedure's cursor returns, typically an empty table.
        /// </summary>
        public DataTable LoadByName(string OBJECT_NAME)
        {
            DataTable dt = new DataTable();
            _conConnection = new OracleConnection();
            _cmdCommand = new OracleCommand();
            _dataAdapter = new OracleDataAdapter();
            _conConnection.ConnectionString = _ConnectionString;

            _cmdCommand.Connection = _conConnection;
            _cmdCommand.CommandType = CommandType.StoredProcedure;
            _cmdCommand.CommandText = "dbpkg_wfl_objects.WFL_COLUMNS_LOAD_BY_OBJNAME";

            OracleParameter OP = _cmdCommand.Parameters.Add("P_OBJECT_NAME", OracleDbType.Varchar2);
            OP.Direction = ParameterDirection.Input;
            OP.Value = OBJECT_NAME;

            _RefCursor = _cmdCommand.Parameters.Add("P_REF_CURSOR", OracleDbType.RefCursor);
            _RefCursor.Direction = ParameterDirection.Output;
            _RefCursor.Value = null;

            // The connection is opened explicitly, so Fill leaves it open and the finally block is
            // what closes it, even when Fill throws.
            try
            {
                _conConnection.Open();

                _dataAdapter.SelectCommand = _cmdCommand;
                _dataAdapter.Fill(dt);
            }
            finally
            {
                _conConnection.Close();
            }
            return dt;
        }

        /// <summary>
        /// Same open, Fill and close pattern as LoadByName, with the cursor as the only parameter.
        /// It returns every workflow object row.
        /// </summary>
        public DataTable WFLObjectsLoadAll()
        {
            DataTable dt = new DataTable();
            _conConnection = new OracleConnection();
            _cmdCommand = new OracleCommand();
            _dataAdapter = new OracleDataAdapter();
            _conConnection.ConnectionString = _ConnectionString;

            _cmdCommand.Connection = _conConnection;
            _cmdCommand.CommandType = CommandType.StoredProcedure;
            _cmdCommand.CommandText = "dbpkg_wfl_objects.WFL_OBJECTS_LOAD_All";

            _RefCursor = _cmdCommand.Parameters.Add("P_REF_CURSOR", OracleDbType.RefCursor);
            _RefCursor.Direction = ParameterDirection.Output;
            _RefCursor.Value = null;

            try
            {
                _conConnection.Open();

                _dataAdapter.SelectCommand = _cmdCommand;
                _dataAdapter.Fill(dt);
            }
            finally
            {
                _conConnection.Close();
            }
            return dt;
        }

        #endregion Employee


        /// <summary>
        /// Tells whether the user is absent, returning true only when the IS_ABSENT output equals
        /// 1.
        /// </summary>
        public bool bIsEmployeeAbsent(DateTime sDate, string sEmpUserName)
        {
            _conConnection = new OracleConnection();
            _cmdCommand = new OracleCommand();
            _conConnection.ConnectionString = MIBERA.Workflow.Configuration.DatabaseConfig.WorkflowDBConnectionString;

            _cmdCommand.Connection = _conConnection;
            _cmdCommand.CommandType = CommandType.StoredProcedure;
            OracleParameter P_P;
            // With AbsentEmployeesFromHR on, the date-aware procedure is called with the username
            // and sDate, and HRIntegrated then picks the package. With it off, the undated
            // IS_EMPLOYEE_ABSENT is called and sDate is not sent at all.
            if (MIBERA.Workflow.Configuration.WebsiteConfig.AbsentEmployeesFromHR)
            {
                if (MIBERA.Workflow.Configuration.WebsiteConfig.HRIntegrated)
                    _cmdCommand.CommandText = "PKG_Employees.IS_EMPLOYEE_ABSENT_AT_DATE";
                else
                    _cmdCommand.CommandText = "PKG_EMPLOYEES_CORE.IS_EMPLOYEE_ABSENT_AT_DATE";


                P_P = new OracleParameter("P_USERNAME", OracleDbType.Varchar2);
                P_P.Direction = ParameterDirection.Input;
                P_P.Value = sEmpUserName;
                _cmdCommand.Parameters.Add(P_P);


                P_P = new OracleParameter("P_DATE", OracleDbType.Date);
                P_P.Direction = ParameterDirection.Input;
                P_P.Value = sDate;
                _cmdCommand.Parameters.Add(P_P);
            }
            else
            {

              
                // This branch binds only the username, so the IS_ABSENT output becomes the second
                // positional parameter instead of the third.
                _cmdCommand.CommandText = "PKG_Employees.IS_EMPLOYEE_ABSENT";
                P_P = new OracleParameter("P_USERNAME", OracleDbType.Varchar2);
                P_P.Direction = ParameterDirection.Input;
                P_P.Value = sEmpUserName;
                _cmdCommand.Parameters.Add(P_P);

            }

            

            
            // Added after both branches so it is always the last parameter, whichever procedure
            // was chosen.
            OracleParameter P_RESULT = new OracleParameter("IS_ABSENT", OracleDbType.Int32);
            P_RESULT.Direction = ParameterDirection.Output;
            P_RESULT.Value = null;
            _cmdCommand.Parameters.Add(P_RESULT);

            try
            {
                _conConnection.Open();
                // ExecuteNonQuery is what fills P_RESULT.Value. No cursor is involved, so nothing
                // stays open after this call.
                _cmdCommand.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // The State check keeps Close from running on a connection that never opened, for
                // example when Open itself threw.
                if (_conConnection.State != ConnectionState.Closed)
                {
                    _conConnection.Close();
                }
            }

            // For example, an output of 1 gives true, 0 or 2 gives false, and a procedure that
            // leaves the output NULL also gives false. IsNull is checked first because
            // Convert.ToInt32 of a provider null's text would throw.
            return !IsNull(P_RESULT.Value) ? (Convert.ToInt32(P_RESULT.Value.ToString()) == 1) : false;
        }

        /// <summary>
        /// Looks up the user's status through an Int32 output. Either HRIntegrated or HRStructure
        /// routes the call to PKG_Employees; only when both are off does it go to the core package.
        /// </summary>
        public bool bIsEmployeeResigned(string sEmpUserName)
        {
            _conConnection = new OracleConnection();
            _cmdCommand = new OracleCommand();
            _conConnection.ConnectionString = MIBERA.Workflow.Configuration.DatabaseConfig.WorkflowDBConnectionString;
            _cmdCommand.Connection = _conConnection;
            _cmdCommand.CommandType = CommandType.StoredProcedure;


            if (MIBERA.Workflow.Configuration.WebsiteConfig.HRIntegrated || MIBERA.Workflow.Configuration.WebsiteConfig.HRStructure)
            {
                _cmdCommand.CommandText = "PKG_Employees.DBP_IsEmpResigned";
            }
            else
            {
                _cmdCommand.CommandText = "PKG_Employees_Core.DBP_IsEmpResigned";
            }

            OracleParameter P_P = new OracleParameter("P_USERNAME", OracleDbType.Varchar2);
            P_P.Direction = ParameterDirection.Input;
            P_P.Value = sEmpUserName;
            _cmdCommand.Parameters.Add(P_P);

            // The output must follow P_USERNAME, because binding is positional and the procedure
            // reads its arguments in that order.
            OracleParameter P_RESULT = new OracleParameter("P_RESULT", OracleDbType.Int32);
            P_RESULT.Direction = ParameterDirection.Output;
            P_RESULT.Value = null;
            _cmdCommand.Parameters.Add(P_RESULT);

            try
            {
                _conConnection.Open();
                _cmdCommand.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (_conConnection.State != ConnectionState.Closed)
                {
                    _conConnection.Close();
                }
            }

            // Only a status of 3 means resigned; NULL gives false.
            return !IsNull(P_RESULT.Value) ? (Convert.ToInt32(P_RESULT.Value.ToString()) == 3) : false;
        }

        /// <summary>
        /// True for an output the procedure left NULL: DBNull, or the provider's own null value
        /// (OracleDecimal.Null, OracleString.Null), whose text is "null".
        /// </summary>
        private static bool IsNull(object value)
        {
            // The null reference test runs first, so the cast to INullable only happens on a real
            // object. The output-reading methods call this before Convert.ToInt32 or ToString.
            return value == null || value == DBNull.Value || (value is System.Data.SqlTypes.INullable && ((System.Data.SqlTypes.INullable)value).IsNull);
        }

        /// <summary>
        /// Returns the username of the replacement for an employee from a given date. It returns an
        /// empty string when the cursor yields no rows.
        /// </summary>
        public string sGetReplacementEmp(string sEmpUserName, DateTime dtFrom)
        {
            DataTable dt = new DataTable();
            _conConnection = new OracleConnection();
            _cmdCommand = new OracleCommand();
            _dataAdapter = new OracleDataAdapter();
            _conConnection.ConnectionString = MIBERA.Workflow.Configuration.DatabaseConfig.WorkflowDBConnectionString;
            _cmdCommand.Connection = _conConnection;
            _cmdCommand.CommandType = CommandType.StoredProcedure;

            OracleParameter P_P;
            // The two procedures name their first input differently, EMPNAME versus P_USERNAME,
            // but binding is positional, so only the order matters. Both branches receive
            // sEmpUserName first.
            if (MIBERA.Workflow.Configuration.WebsiteConfig.AbsentEmployeesFromHR)
            {
                _cmdCommand.CommandText = "PKG_Employees.DBP_GETREPEMPBYNAME";
                P_P = new OracleParameter("EMPNAME", OracleDbType.Varchar2);
                P_P.Direction = ParameterDirection.Input;
                P_P.Value = sEmpUserName;
                _cmdCommand.Parameters.Add(P_P);

            }
            else
            {
                _cmdCommand.CommandText = "PKG_Employees.DBP_GET_EMPLOYEE_REPLACMENT";

                P_P = new OracleParameter("P_USERNAME", OracleDbType.Varchar2);
                P_P.Direction = ParameterDirection.Input;
                P_P.Value = sEmpUserName;
                _cmdCommand.Parameters.Add(P_P);

            }

    
            // P_FROM is added after the branch so it is the second parameter in both cases,
            // followed by the cursor output.
            P_P = new OracleParameter("P_FROM", OracleDbType.Date);
            P_P.Direction = ParameterDirection.Input;
            P_P.Value = dtFrom;
            _cmdCommand.Parameters.Add(P_P);

            OracleParameter P_RESULT = new OracleParameter("p_ref_cur", OracleDbType.RefCursor);
            P_RESULT.Direction = ParameterDirection.Output;
            P_RESULT.Value = null;
            _cmdCommand.Parameters.Add(P_RESULT);

            _dataAdapter.SelectCommand = _cmdCommand;
            // No Open call precedes Fill here, so the adapter opens the connection itself and
            // closes it again when it finishes.
            _dataAdapter.Fill(dt);
            // Only the first row counts, even when several come back. A DBNull in USERNAME turns
            // into an empty string through ToString, and a missing USERNAME column throws an
            // ArgumentException.
            if (dt.Rows.Count > 0)
            {
                return dt.Rows[0]["USERNAME"].ToString();
            }
            else
                return string.Empty;
        }



        

        /// <summary>
        /// Returns the subordinates of the given employee id. It always calls the core package,
        /// whatever the HR flags say.
        /// </summary>
        public DataTable GetSubordinates(int EMP_ID)
        {
            DataTable dt = new DataTable();
            _conConnection = new OracleConnection();
            _cmdCommand = new OracleCommand();
            _dataAdapter = new OracleDataAdapter();
            _conConnection.ConnectionString = _ConnectionString;

            _cmdCommand.Connection = _conConnection;
            _cmdCommand.CommandType = CommandType.StoredProcedure;
           _cmdCommand.CommandText = "PKG_Employees_core.DBP_GETSUBORDINATES";

            OracleParameter P_P = _cmdCommand.Parameters.Add("P_EMP_ID", OracleDbType.Int32);
            P_P.Direction = ParameterDirection.Input;
            P_P.Value = EMP_ID;

            _RefCursor = _cmdCommand.Parameters.Add("P_REF_CURSOR", OracleDbType.RefCursor);
            _RefCursor.Direction = ParameterDirection.Output;
            _RefCursor.Value = null;

            try
            {
                _conConnection.Open();

                _dataAdapter.SelectCommand = _cmdCommand;
                _dataAdapter.Fill(dt);
            }
            finally
            {
                _conConnection.Close();
            }
            return dt;
        }

        #region Group

        #region Get

        /// <summary>
        /// Returns an open reader over all groups. It uses the same procedure as dtGetGroups, but
        /// the caller must close the reader to release the connection.
        /// </summary>
        public OracleDataReader GetGroups()
        {


            _conConnection = new OracleConnection();
            _cmdCommand = new OracleCommand();

            _conConnection.ConnectionString = _ConnectionString;

            _cmdCommand.Connection = _conConnection;
            _cmdCommand.CommandType = CommandType.StoredProcedure;
            _cmdCommand.CommandText = "PKG_Employees.Get_Groups";

            _RefCursor = _cmdCommand.Parameters.Add("P_REF_CUR", OracleDbType.RefCursor);
            _RefCursor.Direction = ParameterDirection.Output;
            _RefCursor.Value = null;

            _conConnection.Open();
            _dtrDataReader = _cmdCommand.ExecuteReader(CommandBehavior.CloseConnection);

            return _dtrDataReader;
        }

        /// <summary>
        /// Materialises the same Get_Groups cursor into a DataTable. The connection is closed
        /// before returning, so the caller has nothing to dispose.
        /// </summary>
        public DataTable dtGetGroups()
        {
            _conConnection = new OracleConnection();
            _cmdCommand = new OracleCommand();
            _dataAdapter = new OracleDataAdapter();
            DataTable dt = new DataTable();
            _conConnection.ConnectionString = _ConnectionString;

            _cmdCommand.Connection = _conConnection;
            _cmdCommand.CommandType = CommandType.StoredProcedure;
            _cmdCommand.CommandText = "PKG_Employees.Get_Groups";

            _RefCursor = _cmdCommand.Parameters.Add("P_REF_CUR", OracleDbType.RefCursor);
            _RefCursor.Direction = ParameterDirection.Output;
            _RefCursor.Value = null;

            try
            {
                _conConnection.Open();

                _dataAdapter.SelectCommand = _cmdCommand;
                _dataAdapter.Fill(dt);
            }
            finally
            {
                _conConnection.Close();
            }
            return dt;
        }

        /// <summary>
        /// Lists the users of one group through dbp_get_group_users, with the group id bound first
        /// and the cursor second.
        /// </summary>
        public DataTable dtGetGroup_users(int groupID)
        {
            _conConnection = new OracleConnection();
            _cmdCommand = new OracleCommand();
            _dataAdapter = new OracleDataAdapter();
            DataTable dt = new DataTable();
            _conConnection.ConnectionString = _ConnectionString;

            _cmdCommand.Connection = _conConnection;
            _cmdCommand.CommandType = CommandType.StoredProcedure;
            _cmdCommand.CommandText = "PKG_Employees.dbp_get_group_users";
            _RefCursor = _cmdCommand.Parameters.Add("p_groupID", OracleDbType.Int32);
            _RefCursor.Direction = ParameterDirection.Input;
            _RefCursor.Value = groupID;

            _RefCursor = _cmdCommand.Parameters.Add("P_REF_CUR", OracleDbType.RefCursor);
            _RefCursor.Direction = ParameterDirection.Output;
            _RefCursor.Value = null;

            try
            {
                _conConnection.Open();

                _dataAdapter.SelectCommand = _cmdCommand;
                _dataAdapter.Fill(dt);
            }
            finally
            {
                _conConnection.Close();
            }
            return dt;
        }

        /// <summary>
        /// Calls Get_GroupUsers with only the group id and the cursor. It is the two-parameter form
        /// of the call.
        /// </summary>
        public DataTable GetGroupUsers(int GroupID)
        {
            _conConnection = new OracleConnection();
            _cmdCommand = new OracleCommand();
            _dataAdapter = new OracleDataAdapter();
            DataTable dt = new DataTable();

            _conConnection.ConnectionString = _ConnectionString;

            _cmdCommand.Connection = _conConnection;
            _cmdCommand.CommandType = CommandType.StoredProcedure;
            _cmdCommand.CommandText = "PKG_Employees.Get_GroupUsers";

            _RefCursor = _cmdCommand.Parameters.Add("P_ID", OracleDbType.Int32);
            _RefCursor.Direction = ParameterDirection.Input;
            _RefCursor.Value = GroupID;

            _RefCursor = _cmdCommand.Parameters.Add("P_REF_CUR", OracleDbType.RefCursor);
            _RefCursor.Direction = ParameterDirection.Output;
            _RefCursor.Value = null;

            try
            {
                _conConnection.Open();

                _dataAdapter.SelectCommand = _cmdCommand;
                _dataAdapter.Fill(dt);
            }
            finally
            {
                _conConnection.Close();
            }
            return dt;
        }

        /// <summary>
        /// Calls the same Get_GroupUsers name as the one-argument overload, but sends three
        /// parameters.
        /// </summary>
        public DataTable GetGroupUsers(int GroupID, int nIsHRIntegrated)
        {
            _conConnection = new OracleConnection();
            _cmdCommand = new OracleCommand();
            _dataAdapter = new OracleDataAdapter();
            DataTable dt = new DataTable();

            _conConnection.ConnectionString = _ConnectionString;

            _cmdCommand.Connection = _conConnection;
            _cmdCommand.CommandType = CommandType.StoredProcedure;
            _cmdCommand.CommandText = "PKG_Employees.Get_GroupUsers";

            _RefCursor = _cmdCommand.Parameters.Add("P_ID", OracleDbType.Int32);
            _RefCursor.Direction = ParameterDirection.Input;
            _RefCursor.Value = GroupID;

            // The extra flag sits between the group id and the cursor. Its position is fixed by
            // positional binding, and the caller supplies the int rather than it being taken from
            // WebsiteConfig.
            _RefCursor = _cmdCommand.Parameters.Add("P_IsHRIntegrated", OracleDbType.Int32);
            _RefCursor.Direction = ParameterDirection.Input;
            _RefCursor.Value = nIsHRIntegrated;

            _RefCursor = _cmdCommand.Parameters.Add("P_REF_CUR", OracleDbType.RefCursor);
            _RefCursor.Direction = ParameterDirection.Output;
            _RefCursor.Value = null;

            try
            {
                _conConnection.Open();

                _dataAdapter.SelectCommand = _cmdCommand;
                _dataAdapter.Fill(dt);
            }
            finally
            {
                _conConnection.Close();
            }
            return dt;
        }
        #endregion Get

        #endregion Group


        /// <summary>
        /// Fetches one employee's details by username. It declares local connection, command and
        /// adapter variables that hide the fields of the same names, so the instance fields are
        /// left untouched.
        /// </summary>
        public DataTable GetEmployeeInfo(string userName)
        {
            DataTable dt = new DataTable();
            OracleConnection _conConnection = new OracleConnection();
            OracleCommand _cmdCommand = new OracleCommand();
            OracleDataAdapter _dataAdapter = new OracleDataAdapter();

            _conConnection.ConnectionString = _ConnectionString;

            _cmdCommand.Connection = _conConnection;
            _cmdCommand.CommandType = CommandType.StoredProcedure;

            // The package is chosen by HRIntegrated alone; HRStructure plays no part here.
            if (MIBERA.Workflow.Configuration.WebsiteConfig.HRIntegrated)
            {
                _cmdCommand.CommandText = "PKG_Employees.DBP_GETEMP_INFO";
            }
            else
            {

                _cmdCommand.CommandText = "PKG_Employees_Core.DBP_GETEMP_INFO";
            }


            OracleParameter oracleParameterUN = new OracleParameter("P_USERNAME", OracleDbType.Varchar2);
            oracleParameterUN.Direction = ParameterDirection.Input;
            // The username is upper-cased before binding, so "jdoe" and "JDoe" both arrive as
            // "JDOE". A null userName throws here, before any database work.
            oracleParameterUN.Value = userName.ToUpper();
            _cmdCommand.Parameters.Add(oracleParameterUN);

            OracleParameter oracleParameterEmpID = new OracleParameter("P_EmployeeID", OracleDbType.Int32);
            oracleParameterEmpID.Direction = ParameterDirection.Input;
            // The employee id input is sent as -1 on every call; only the username varies.
            oracleParameterEmpID.Value = -1;
            _cmdCommand.Parameters.Add(oracleParameterEmpID);


            OracleParameter oracleParameterRC = new OracleParameter("p_ref_cur", OracleDbType.RefCursor);
            oracleParameterRC.Direction = ParameterDirection.Output;
            oracleParameterRC.Value = null;
            _cmdCommand.Parameters.Add(oracleParameterRC);

            _dataAdapter.SelectCommand = _cmdCommand;
            // Fill opens and closes the connection on its own because it was never opened
            // explicitly.
            _dataAdapter.Fill(dt);
            return dt;
        }

        #region Transaction

        /// <summary>
        /// Writes one transaction record for a workflow instance through
        /// DBPKG_USERSIDE.DBP_AddTrans. It uses local objects, so the instance fields keep whatever
        /// the last other call left in them.
        /// </summary>
        public void AddTransaction(string workflowId, string workflowName, 
                              string userName, DocumentStatus documentStatus,
                              string comments, string attachmentsFilesNames)
        {
            OracleConnection _conConnection = new OracleConnection();
            OracleCommand _cmdCommand = new OracleCommand();
            OracleDataAdapter _dataAdapter = new OracleDataAdapter();

            _conConnection.ConnectionString = _ConnectionString;

            _cmdCommand.Connection = _conConnection;
            _cmdCommand.CommandType = CommandType.StoredProcedure;

            _cmdCommand.Connection = _conConnection;
            _cmdCommand.CommandType = CommandType.StoredProcedure;
            _cmdCommand.CommandText = "DBPKG_USERSIDE.DBP_AddTrans";
            OracleParameter oracleParameterREQId = _cmdCommand.Parameters.Add("P_WFL_INSTANCE_ID", OracleDbType.Varchar2);
            oracleParameterREQId.Direction = ParameterDirection.Input;
            oracleParameterREQId.Value = workflowId;

            OracleParameter oracleParameterREQInstName = _cmdCommand.Parameters.Add("P_WFL_INSTANCE_NAME", OracleDbType.Varchar2);
            oracleParameterREQInstName.Direction = ParameterDirection.Input;
            oracleParameterREQInstName.Value = workflowName;

            OracleParameter oracleParameterUserName = _cmdCommand.Parameters.Add("P_USER_NAME", OracleDbType.Varchar2);
            oracleParameterUserName.Direction = ParameterDirection.Input;
            oracleParameterUserName.Value = userName;

            OracleParameter oracleParameterStatusName = _cmdCommand.Parameters.Add("P_STATUS", OracleDbType.Int32);
            oracleParameterStatusName.Direction = ParameterDirection.Input;
            // The enum is sent as its underlying int, so the stored value follows the numeric
            // values declared on DocumentStatus.
            oracleParameterStatusName.Value = (int)documentStatus;

            OracleParameter oracleParameateComments = _cmdCommand.Parameters.Add("P_COMMENTS", OracleDbType.Varchar2);
            oracleParameateComments.Direction = ParameterDirection.Input;
            oracleParameateComments.Value = comments;

            OracleParameter oracleParameterAttach = _cmdCommand.Parameters.Add("P_ATTACHMENTS", OracleDbType.Varchar2);
            oracleParameterAttach.Direction = ParameterDirection.Input;
            oracleParameterAttach.Value = attachmentsFilesNames;

            OracleParameter oracleParameateActionName = _cmdCommand.Parameters.Add("P_ACTION_TITLE", OracleDbType.Varchar2);
            oracleParameateActionName.Direction = ParameterDirection.Input;
            // The action title input is sent as an empty string on every call.
            oracleParameateActionName.Value = string.Empty;


            // P_ID is the last parameter and has Output direction. Its value stays on this local
            // parameter, and the method returns void.
            OracleParameter oracleParameterReqTransID = _cmdCommand.Parameters.Add("P_ID", OracleDbType.Int32);
            oracleParameterReqTransID.Direction = ParameterDirection.Output;
            oracleParameterReqTransID.Value = null;
 

            try
            {
                _conConnection.Open();
                _cmdCommand.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Closes the connection only if it reached an open state, so a failed Open does
                // not lead to a second error here.
                if (_conConnection != null && _conConnection.State != ConnectionState.Closed) _conConnection.Close();
            }
        }

        /// <summary>
        /// Deletes one transaction record by its numeric id. The id is the only parameter, and
        /// nothing is returned.
        /// </summary>
        public void DeleteWFLTransaction(int wflTrnsID)
        {

            OracleConnection _conConnection = new OracleConnection();
            OracleCommand _cmdCommand = new OracleCommand();

            _conConnection.ConnectionString = _ConnectionString;

            _cmdCommand.Connection = _conConnection;
            _cmdCommand.CommandType = CommandType.StoredProcedure;

            _cmdCommand.Connection = _conConnection;
            _cmdCommand.CommandType = CommandType.StoredProcedure;
            _cmdCommand.CommandText = "DBPKG_USERSIDE.DBP_DeleteWFLTrans";

            OracleParameter oracleParameterWFLTransID = _cmdCommand.Parameters.Add("P_ID", OracleDbType.Int32);
            oracleParameterWFLTransID.Direction = ParameterDirection.Input;
            oracleParameterWFLTransID.Value = wflTrnsID;

            try
            {
                _conConnection.Open();
                _cmdCommand.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (_conConnection != null && _conConnection.State != ConnectionState.Closed) _conConnection.Close();
            } 
        }

        #endregion Transaction

        #region Helper

        /// <summary>
        /// Returns the first MANAGER_USERNAME row that DBP_GET_MGR_FROM_TBL yields for the
        /// username. It returns an empty string when there are no rows.
        /// </summary>
        public string GetManagerFromTable(string username)
        {
            string Manager = string.Empty;

            DataTable dt = new DataTable();
            _conConnection = new OracleConnection();
            _cmdCommand = new OracleCommand();
            _dataAdapter = new OracleDataAdapter();

            _conConnection.ConnectionString = _ConnectionString;

            _cmdCommand.Connection = _conConnection;
            _cmdCommand.CommandType = CommandType.StoredProcedure;
            _cmdCommand.CommandText = "PKG_Employees.DBP_GET_MGR_FROM_TBL";

            OracleParameter OP = _cmdCommand.Parameters.Add("P_username", OracleDbType.Varchar2);
            OP.Direction = ParameterDirection.Input;
            OP.Value = username;

            _RefCursor = _cmdCommand.Parameters.Add("P_REF_CURSOR", OracleDbType.RefCursor);
            _RefCursor.Direction = ParameterDirection.Output;
            _RefCursor.Value = null;

            try
            {
                _conConnection.Open();

                _dataAdapter.SelectCommand = _cmdCommand;
                _dataAdapter.Fill(dt);
            }
            finally
            {
                _conConnection.Close();
            }

            // Only row zero is read. A DBNull manager value becomes an empty string through
            // ToString, so callers cannot tell "no row" from "null manager".
            if (dt.Rows.Count > 0)
            {
                Manager = dt.Rows[0]["MANAGER_USERNAME"].ToString();
            }

            return Manager;
        }



        /// <summary>
        /// Returns the cursor rows for a workflow instance and qualified activity name as they
        /// come, with no filtering or row selection in this method.
        /// </summary>
        public DataTable GetLastApprovaluserBeforeDBActivity(string WorkflowInstanceId, string QualifiedName)
        {
            DataTable dt = new DataTable();
            _conConnection = new OracleConnection();
            _cmdCommand = new OracleCommand();
            _dataAdapter = new OracleDataAdapter();

            _conConnection.ConnectionString = _ConnectionString;

            _cmdCommand.Connection = _conConnection;
            _cmdCommand.CommandType = CommandType.StoredProcedure;
            _cmdCommand.CommandText = "WORKFLOW_DOCUMENT_PKG.APROV_USR_BFR_DB_ACTVTY";

            OracleParameter OP = _cmdCommand.Parameters.Add("P_WORKFLOWINSTANCEID", OracleDbType.Varchar2);
            OP.Direction = ParameterDirection.Input;
            OP.Value = WorkflowInstanceId;

            OracleParameter OP1 = _cmdCommand.Parameters.Add("P_QUALIFIEDNAME", OracleDbType.Varchar2);
            OP1.Direction = ParameterDirection.Input;
            OP1.Value = QualifiedName;

            _RefCursor = _cmdCommand.Parameters.Add("P_REF_CUR", OracleDbType.RefCursor);
            _RefCursor.Direction = ParameterDirection.Output;
            _RefCursor.Value = null;

            try
            {
                _conConnection.Open();

                _dataAdapter.SelectCommand = _cmdCommand;
                _dataAdapter.Fill(dt);
            }
            finally
            {
                _conConnection.Close();
            }

            return dt;
        }

        /// <summary>
        /// Returns the current activity rows for a workflow instance. It calls a stand-alone
        /// procedure rather than a package member.
        /// </summary>
        public DataTable dtGetCurrentActivity(string sWorkflowGUID)
        {
            _conConnection = new OracleConnection();
            _cmdCommand = new OracleCommand();
            _dataAdapter = new OracleDataAdapter();

            _conConnection.ConnectionString = _ConnectionString;

            _cmdCommand.Connection = _conConnection;
            _cmdCommand.CommandType = CommandType.StoredProcedure;

            _cmdCommand.CommandText = "GET_CURRENT_ACTIVITY";

            OracleParameter oracleParameterWFID = _cmdCommand.Parameters.Add("P_DOCUMENT_WORKFLOW_ID", OracleDbType.Varchar2);
            oracleParameterWFID.Direction = ParameterDirection.Input;
            oracleParameterWFID.Value = sWorkflowGUID;

            OracleParameter oracleParameterACT = _cmdCommand.Parameters.Add("P_REFCURSOR", OracleDbType.RefCursor);
            oracleParameterACT.Direction = ParameterDirection.Output;
            oracleParameterACT.Value = null;

            _dataAdapter.SelectCommand = _cmdCommand;
            DataTable dt = new DataTable();
            try
            {
                _conConnection.Open();
                _dataAdapter.Fill(dt);
            }
            catch
            {
                // Any failure, whether in Open, binding or Fill, is swallowed and reported as a
                // null table. Callers must test for null, which the two methods below never
                // return.
                dt = null;
            }
            finally
            {
                if (_conConnection != null && _conConnection.State != ConnectionState.Closed) _conConnection.Close();
            }
            return dt;
        }

        /// <summary>
        /// Returns the status rows for one activity, named by qualified name, within a workflow
        /// instance.
        /// </summary>
        public DataTable dtGetUserActivity(string sWorkflowGUID, string sActivityName)
        {
            _conConnection = new OracleConnection();
            _cmdCommand = new OracleCommand();
            _dataAdapter = new OracleDataAdapter();

            _conConnection.ConnectionString = _ConnectionString;

            _cmdCommand.Connection = _conConnection;
            _cmdCommand.CommandType = CommandType.StoredProcedure;

            _cmdCommand.CommandText = "GET_USER_ACTIVITY_STATUS";

            OracleParameter oracleParameterWFID = _cmdCommand.Parameters.Add("P_DOCUMENT_WORKFLOW_ID", OracleDbType.Varchar2);
            oracleParameterWFID.Direction = ParameterDirection.Input;
            oracleParameterWFID.Value = sWorkflowGUID;

            OracleParameter oracleParameterQN = _cmdCommand.Parameters.Add("P_QUALIFIED_NAME", OracleDbType.Varchar2);
            oracleParameterQN.Direction = ParameterDirection.Input;
            oracleParameterQN.Value = sActivityName;

            OracleParameter oracleParameterACT = _cmdCommand.Parameters.Add("P_REFCURSOR", OracleDbType.RefCursor);
            oracleParameterACT.Direction = ParameterDirection.Output;
            oracleParameterACT.Value = null;

            _dataAdapter.SelectCommand = _cmdCommand;
            DataTable dt = new DataTable();
            try
            {
                _conConnection.Open();
                _dataAdapter.Fill(dt);
            }
            catch(Exception ex)
            {
                // Because the exception is rethrown, the null assignment never reaches a caller.
                // Callers get either a filled table or an exception.
                dt = null;
                throw ex;
            }
            finally
            {
                if (_conConnection != null && _conConnection.State != ConnectionState.Closed) _conConnection.Close();
            }
            return dt;
        }

        /// <summary>
        /// Returns the activity rows that follow a given event order within a workflow instance.
        /// Failures propagate to the caller the same way as in dtGetUserActivity.
        /// </summary>
        public DataTable dtGetNextExecutingActivity(string sWorkflowGUID, int nEventOrder)
        {
            _conConnection = new OracleConnection();
            _cmdCommand = new OracleCommand();
            _dataAdapter = new OracleDataAdapter();
            _conConnection.ConnectionString = _ConnectionString;

            _cmdCommand.Connection = _conConnection;
            _cmdCommand.CommandType = CommandType.StoredProcedure;
            _cmdCommand.CommandText = "GET_NEXT_EXECUTING_ACTIVITY";

            OracleParameter oracleParameterWFID = _cmdCommand.Parameters.Add("P_DOCUMENT_WORKFLOW_ID", OracleDbType.Varchar2);
            oracleParameterWFID.Direction = ParameterDirection.Input;
            oracleParameterWFID.Value = sWorkflowGUID;

            OracleParameter oracleParameterEO = _cmdCommand.Parameters.Add("P_EVENT_ORDER", OracleDbType.Int32);
            oracleParameterEO.Direction = ParameterDirection.Input;
            // The event order is bound as the second input, between the workflow id and the
            // cursor.
            oracleParameterEO.Value = nEventOrder;

            OracleParameter oracleParameterACT = _cmdCommand.Parameters.Add("P_REFCURSOR", OracleDbType.RefCursor);
            oracleParameterACT.Direction = ParameterDirection.Output;
            oracleParameterACT.Value = null;

            _dataAdapter.SelectCommand = _cmdCommand;
            DataTable dt = new DataTable();
            try
            {
                _conConnection.Open();
                _dataAdapter.Fill(dt);
            }
            catch(Exception ex)
            {
                dt = null;
                throw ex;
            }
            finally
            {
                if (_conConnection != null && _conConnection.State != ConnectionState.Closed) _conConnection.Close();
            }
            return dt;
        }


        /// <summary>
        /// Queues a delayed activity through WORKFLOW_DOCUMENT_PKG.INSERT_DELAY_QUEUE. It uses only
        /// local objects and passes the connection string to the constructor instead of using the
        /// field.
        /// </summary>
        public void InsertDelayQueue(string p_WFL_INSTANCE_ID, string p_ACTIVITY_NAME, double p_DELAY_DURATION_MINUTES,
                                     string p_USERNAME, int p_DOCUMENT_ID)
        {
            OracleConnection oraConn = new OracleConnection(MIBERA.Workflow.Configuration.DatabaseConfig.WorkflowDBConnectionString);
            // The connection is opened before the command is built, and closed whatever
            // ExecuteNonQuery does.
            oraConn.Open();

            OracleCommand myCommand = new OracleCommand();
            myCommand.Connection = oraConn;
            myCommand.CommandType = CommandType.StoredProcedure;
            myCommand.CommandText = "WORKFLOW_DOCUMENT_PKG.INSERT_DELAY_QUEUE";


            OracleParameter param = new OracleParameter("P_WFL_INSTANCE_ID", OracleDbType.Varchar2);
            param.Direction = ParameterDirection.Input;
            param.Value =p_WFL_INSTANCE_ID;
            myCommand.Parameters.Add(param);

            param = new OracleParameter("P_ACTIVITY_NAME", OracleDbType.Varchar2);
            param.Direction = ParameterDirection.Input;
            param.Value =p_ACTIVITY_NAME;
            myCommand.Parameters.Add(param);

            // The minutes arrive as a double but are bound to an Int32-typed parameter in third
            // position.
            param = new OracleParameter("p_DELAY_DURATION_MINUTES", OracleDbType.Int32);
            param.Direction = ParameterDirection.Input;
            param.Value = p_DELAY_DURATION_MINUTES;
            myCommand.Parameters.Add(param);

            param = new OracleParameter("p_USERNAME", OracleDbType.Varchar2);
            param.Direction = ParameterDirection.Input;
            param.Value = p_USERNAME;
            myCommand.Parameters.Add(param);

            param = new OracleParameter("P_DOCUMENT_ID", OracleDbType.Int32);
            param.Direction = ParameterDirection.Input;
            param.Value = p_DOCUMENT_ID;
            myCommand.Parameters.Add(param);

            try
            {
                // No catch is present, so an error from the procedure reaches the caller
                // unchanged, after the finally block has closed the connection.
                myCommand.ExecuteNonQuery();
            }
            finally
            {
                oraConn.Close();
            }


        }

        /// <summary>
        /// Resolves who should act in place of a user for a document. It returns the user's own
        /// name when the procedure gives no replacement.
        /// </summary>
        public string GetResignedReplacement(string username, int document_id)
        {
            string response = string.Empty;
            _conConnection = new OracleConnection();
            _cmdCommand = new OracleCommand();

            _conConnection.ConnectionString = _ConnectionString;

            _cmdCommand.Connection = _conConnection;
            _cmdCommand.CommandType = CommandType.StoredProcedure;
            _cmdCommand.CommandText = "PKG_Employees.DBP_GET_RESIGNED_REPLACEMENT";

            OracleParameter OP = _cmdCommand.Parameters.Add("P_USERNAME", OracleDbType.Varchar2);
            OP.Direction = ParameterDirection.Input;
            OP.Value = username;

            OracleParameter OP2 = _cmdCommand.Parameters.Add("P_DOCUMENT_ID", OracleDbType.Int32);
            OP2.Direction = ParameterDirection.Input;
            OP2.Value = document_id;

            // A string output needs a buffer size, or the provider has nowhere to put the returned
            // text. Here up to 3000 characters can come back.
            OracleParameter OP3 = _cmdCommand.Parameters.Add("P_REPLACEMENET_USERNAME",
                OracleDbType.Varchar2, 3000);
            OP3.Direction = ParameterDirection.Output;
            OP3.Value = null;

            try
            {
                _conConnection.Open();

                _cmdCommand.ExecuteNonQuery();
            }
            finally
            {
                _conConnection.Close();
            }

            // Falls back to the input. For example, username "ALI" with a NULL or empty output
            // returns "ALI", while an output of "SARA" returns "SARA".
            if(!IsNull(OP3.Value) && !string.IsNullOrEmpty(OP3.Value.ToString()))
                response = OP3.Value.ToString();
            else
                response = username;


            return response;
        }




        #endregion Helper
    }


}
