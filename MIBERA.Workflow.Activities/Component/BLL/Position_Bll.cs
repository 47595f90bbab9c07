/*
 * Holds a position's numeric ID and its description text in POSITION, which POSITION_COLLECTION
 * fills from the ID and DESCRIPTION columns; the int constructor sets only the ID.
 */
using Oracle.DataAccess.Client;

/// <summary>
/// Summary description for Position_Bll
/// </summary>
/// 
namespace Component.BLL
{
    public class Position_Bll
    {
        private int _ID;
        public int ID
        {
            get { return _ID; }
            set { _ID = value; }
        }
        private string _POSITION;

        public string POSITION
        {
            get { return _POSITION; }
            set { _POSITION = value; }
        }


      
        private string _ErrMsg;

        public Position_Bll()
        {
        }
        public Position_Bll(int ID)
        {
            this._ID = ID;
        }

       
    }
}
