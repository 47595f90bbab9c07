namespace Component.BLL
{
    /// <summary>
    /// Plain data holder for an employee row, filled by EMP_COLLECTION from the EMPNAME,
    /// USERNAME, EMAIL and (when HR is integrated) HRS_EMP_ID columns.
    /// </summary>
    public class User
    {
        #region DECLERATION
        private int id;
        private string name;
        private string userName;
        private string email;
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

        public string UserName
        {
            get { return userName; }
            set { userName = value; }
        }

        public string Email
        {
            get { return email; }
            set { email = value; }
        }
        #endregion

        #region DEFAULT CONSTRUCTOR
        public User()
        {
            id = -1;
            name = string.Empty;
            userName = string.Empty;
            email = string.Empty;
        }
        #endregion
    }
}
