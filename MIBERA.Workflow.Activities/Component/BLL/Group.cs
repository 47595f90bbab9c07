/*
 * Holds one group's numeric ID and name as a plain data object; the group collection loader
 * creates one per query row and fills both properties.
 */
namespace Component.BLL
{
    public class Group
    {
        #region DECLERATION
        private int id;
        private string name;

        private string errMsg;
        #endregion

        #region PROPERTIES
        public int ID
        {
            get { return id; }
            set { id = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        #endregion

        #region DEFAULT CONSTRUCTOR
        /// <summary>
        /// A new group starts with ID -1, the same value the loader stores when a row's ID column
        /// is null.
        /// </summary>
        public Group()
        {
            id = -1;
            name = string.Empty;
            errMsg = string.Empty;
        }

        public Group(int ID)
        {
            id = ID;
            name = string.Empty;
            errMsg = string.Empty;
        }

        #endregion


    }
}
