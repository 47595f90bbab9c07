/*
 * Serializable holder for a user's name, display name and email, with one static CurrentUser per
 * application domain that EmployeeActivity fills when an employee is picked.
 */
using System;
using MIBERA.Workflow.DocumentBase;

namespace MIBERA.Workflow.Activities
{
    [Serializable]
    public class User : IUser
    {
        private static User _currentUser;
        private string _userName;
        private string _displayedName;
        private string _email;

        /// <summary>
        /// Created empty on first read; assigning null makes the next read create a fresh empty
        /// user.
        /// </summary>
        public static User CurrentUser
        {
            get
            {
                if (_currentUser == null)
                {
                    _currentUser = new User();
                }
                return _currentUser;
            }
            set { _currentUser = value; }
        }

        public string UserName
        {
            get { return _userName; }
            set { _userName = value; }
        }

        public string DisplayedName
        {
            get { return _displayedName; }
            set { _displayedName = value; }
        }

        public string Email
        {
            get { return _email; }
            set { _email = value; }
        }

        /// <summary>
        /// Returns DisplayedName, which is null until it is set.
        /// </summary>
        public override string ToString()
        {
            return DisplayedName;
        }
    }
}
