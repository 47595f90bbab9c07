/*
 * Holds a department's numeric ID and name, which DEPARTMENT_COLLECTION fills from the ID and NAME
 * columns; the int constructor sets only the ID and leaves Department null.
 */
using Oracle.DataAccess.Client;


/// <summary>
/// Summary description for Department_Bll
/// </summary>
/// 
namespace Component.BLL
{
    public class Department_Bll
    {
        private int _ID;
        public int ID
        {
            get { return _ID; }
            set { _ID = value; }
        }
        private string _Department;

        public string Department
        {
            get { return _Department; }
            set { _Department = value; }
        }

        private string _ErrMsg;

        public Department_Bll()
        {
        }

        public Department_Bll(int ID)
        {
            this._ID = ID;

        }


    }
}
