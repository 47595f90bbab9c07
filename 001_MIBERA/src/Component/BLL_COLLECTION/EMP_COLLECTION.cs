using System;
using Component.BLL;
using Component.DAl;
using Oracle.DataAccess.Client;
using System.Web;

using System.Web.UI;
/// <summary>
/// Summary description for EMP_COLLECTION
/// </summary>
/// 
namespace Component.BLL_COLLECTION
{
    public class EMP_COLLECTION : CollectionBase<Component.BLL.User>
    {
        public EMP_COLLECTION()
        {

        }

        public void EMP_NAME()
        {
            Component.DAl.DAL d = new Component.DAl.DAL();         
            FillList(d.EMPLOYEE_NAME()); 
        }

        /// <summary>
        /// Loads the employees the data layer returns for the given position id.
        /// </summary>
        public void EMP_POS(int pos)
        {
            Component.DAl.DAL d = new Component.DAl.DAL();
            FillList(d.EMPLOYEE_POSITION(pos));
        }

        /// <summary>
        /// PositionID may be null; it is passed through unchanged to the data layer.
        /// </summary>
        public void EMP_MNGR(String EMP, int? PositionID)
        {
            Component.DAl.DAL d = new Component.DAl.DAL();
            FillList(d.EMPLOYEE_MANAGER(EMP, PositionID));
        }

        private void FillList(OracleDataReader dtrDataReader)
        {
            // With no rows the existing items stay and the reader is left open; only a non-empty
            // read clears and closes.
            if (dtrDataReader.HasRows)
            {
                this.Clear();

                // When HR is integrated the query also returns HRS_EMP_ID, so ID is read only in
                // that mode; otherwise each User keeps its default ID.
                if (MIBERA.Workflow.Configuration.WebsiteConfig.HRIntegrated)
                {
                    while (dtrDataReader.Read())
                    {
                        Component.BLL.User Emp = new Component.BLL.User();

                        Emp.ID = GetIntValue(dtrDataReader["HRS_EMP_ID"]);
                        Emp.Name = GetStringValue(dtrDataReader["EMPNAME"]);
                        Emp.UserName = GetStringValue(dtrDataReader["USERNAME"]);
                        Emp.Email = GetStringValue(dtrDataReader["EMAIL"]);

                        Add(Emp);
                    }
                }
                else
                {
                    while (dtrDataReader.Read())
                    {
                        Component.BLL.User Emp = new Component.BLL.User();

                        Emp.Name = GetStringValue(dtrDataReader["EMPNAME"]);
                        Emp.UserName = GetStringValue(dtrDataReader["USERNAME"]);
                        Emp.Email = GetStringValue(dtrDataReader["EMAIL"]);

                        Add(Emp);
                    }
                } 

                // Close and Dispose run only after all rows are read; an exception from a column
                // lookup skips them.
                dtrDataReader.Close();
                dtrDataReader.Dispose();
            }
        }

        
    }
}
