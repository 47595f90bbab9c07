/*
 * Loads lists of employees into this collection of User objects. Each public method creates a DAL
 * object and asks it for a reader: all employee names, the employees of one position, or a manager
 * query that takes an employee string and an optional position ID. It then passes that reader to
 * FillList inside a using block, so the reader is closed afterwards. FillList replaces the items
 * only when the reader has rows, and the HRIntegrated setting decides which columns it reads.
 */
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
            using (OracleDataReader reader = d.EMPLOYEE_NAME()) FillList(reader);
        }

        public void EMP_POS(int pos)
        {
            Component.DAl.DAL d = new Component.DAl.DAL();
            using (OracleDataReader reader = d.EMPLOYEE_POSITION(pos)) FillList(reader);
        }

        public void EMP_MNGR(String EMP, int? PositionID)
        {
            Component.DAl.DAL d = new Component.DAl.DAL();
            // A null PositionID is passed to EMPLOYEE_MANAGER unchanged.
            using (OracleDataReader reader = d.EMPLOYEE_MANAGER(EMP, PositionID)) FillList(reader);
        }

        private void FillList(OracleDataReader dtrDataReader)
        {
            // With no rows the existing items stay; the callers close the reader either way,
            // also when a column lookup throws.
            if (dtrDataReader.HasRows)
            {
                this.Clear();

                // Only the integrated branch reads HRS_EMP_ID into ID. The other branch never
                // assigns ID, so those rows must not depend on an ID being set here.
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

                dtrDataReader.Close();
                dtrDataReader.Dispose();
            }
        }

        
    }
}
