using Component.BLL;
using Component.DAl;
/// <summary>
/// Summary description for DEPARTMENT_COLLECTION
/// </summary>

namespace Component.BLL_COLLECTION
{
    public class DEPARTMENT_COLLECTION : CollectionBase<Component.BLL.Department_Bll>
    {
        public DEPARTMENT_COLLECTION()
        {
           
        }

         /// <summary>
         /// Loads every department returned by the data layer into this collection, replacing
         /// earlier contents when rows come back.
         /// </summary>
         public void DEPARTMENT()
        {
            Component.DAl.Department_DAL t = new Component.DAl.Department_DAL();
            using (Oracle.DataAccess.Client.OracleDataReader reader = t.Department()) FillList(reader);
        }

         private void FillList(Oracle.DataAccess.Client.OracleDataReader dtrDataReader)
         {
             // When the reader has no rows the collection keeps its old items; the caller closes
             // the reader either way.
             if (dtrDataReader.HasRows)
             {
                 // Clearing only after rows are known to exist means an empty result never wipes a
                 // previously loaded list.
                 Clear();
                 while (dtrDataReader.Read())
                 {
                     Component.BLL.Department_Bll Dept = new Component.BLL.Department_Bll();
                     Dept.ID = GetIntValue(dtrDataReader["ID"]);
                     Dept.Department = GetStringValue(dtrDataReader["NAME"]);
                     Add(Dept);
                 }
                 dtrDataReader.Close();
                 dtrDataReader.Dispose();
             }
         }
    }
}
