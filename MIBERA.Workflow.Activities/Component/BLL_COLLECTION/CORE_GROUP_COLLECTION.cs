/*
 * Loads groups into a typed list and passes group and group-user queries through to the data
 * access layer. GetCoreGruops streams the groups query through FillList, which replaces the list
 * contents with one Group per row. The other methods each create a fresh DAL and return its
 * DataTable unchanged, without reading or changing the list.
 */
using Component.DAl;
using Component.BLL;
using System.Data;

namespace Component.BLL_COLLECTION
{
    public class CORE_GROUP_COLLECTION : CollectionBase<Component.BLL.Group>
    {

        public CORE_GROUP_COLLECTION()
        {

        }
        public void GetCoreGruops()
        {
            DAL objDataAccess = new DAL();
            // The using block disposes the reader even when FillList skips an empty result or
            // throws partway through the rows.
            using (Oracle.DataAccess.Client.OracleDataReader reader = objDataAccess.GetGroups()) FillList(reader);
        }
        public DataTable dtGetAllGroups()
        {
            DAL objDataAccess = new DAL();
            return objDataAccess.dtGetGroups();

        }
        public DataTable dtGetGroup_users(int groupID)
        {
            DAL objDataAccess = new DAL();
            return objDataAccess.dtGetGroup_users(groupID);
        }

        public DataTable GetGroupUsers(int groupID)
        {
            DAL objDataAccess = new DAL();
            return objDataAccess.GetGroupUsers(groupID);
        }
        /// <summary>
        /// The extra flag is passed to the data layer unchanged; this class does not interpret it.
        /// </summary>
        public DataTable GetGroupUsers(int groupID, int nIsHRIntegrated)
        {
            DAL objDataAccess = new DAL();
            return objDataAccess.GetGroupUsers(groupID, nIsHRIntegrated);
        }
        /// <summary>
        /// Each row must carry ID and NAME columns. The list is cleared only when the reader has
        /// rows, so an empty result leaves earlier items in place. The caller closes the reader.
        /// </summary>
        private void FillList(Oracle.DataAccess.Client.OracleDataReader dtrDataReader)
        {
            if (dtrDataReader.HasRows)
            {
                Clear();
                while (dtrDataReader.Read())
                {
                    Component.BLL.Group g = new Component.BLL.Group();
                    // A null ID column becomes -1 and a null NAME becomes an empty string, through
                    // the base class helpers.
                    g.ID = GetIntValue(dtrDataReader["ID"]);
                    g.Name = GetStringValue(dtrDataReader["NAME"]);

                    Add(g);
                }
                dtrDataReader.Close();
                dtrDataReader.Dispose();
            }
        }

    }
}
