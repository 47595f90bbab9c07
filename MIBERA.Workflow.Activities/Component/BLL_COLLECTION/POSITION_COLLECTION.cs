/*
 * Fills the collection with Position_Bll items from Position_DAL's reader. POSITION gets the
 * reader inside a using block, and FillList maps each row's ID and DESCRIPTION columns, replacing
 * the old items only when rows exist.
 */
using Component.BLL;
using Component.DAl;
/// <summary>
/// Summary description for POSITION_COLLECTION
/// </summary>

namespace Component.BLL_COLLECTION
{
    public class POSITION_COLLECTION : CollectionBase<Component.BLL.Position_Bll>
    {
        public POSITION_COLLECTION()
        {

        }

         public void POSITION()
        {
            Component.DAl.Position_DAL t = new Component.DAl.Position_DAL();
            // Calling POSITION again reloads the list. If FillList throws partway, the using block
            // still closes the reader, but the rows added before the failure stay in the
            // collection.
            using (Oracle.DataAccess.Client.OracleDataReader reader = t.Position()) FillList(reader);
        }

         private void FillList(Oracle.DataAccess.Client.OracleDataReader dtrDataReader)
         {
             // An empty result keeps the previous items; the caller closes the reader either way.
             if (dtrDataReader.HasRows)
             {
                 Clear();
                 while (dtrDataReader.Read())
                 {
                     Component.BLL.Position_Bll Pos = new Component.BLL.Position_Bll();
                     Pos.ID = GetIntValue(dtrDataReader["ID"]);
                     Pos.POSITION = GetStringValue(dtrDataReader["DESCRIPTION"]);
                     Add(Pos);
                 }
                 dtrDataReader.Close();
                 dtrDataReader.Dispose();
             }
         }
    }
}
