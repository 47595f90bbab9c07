/*
 * Holds a user's name, display name and email, with one static CurrentUser shared across the
 * application domain. The same file declares the ControlType enum, whose members carry explicit
 * numeric codes.
 */
using System;

namespace MIBERA.Workflow.WorkflowDocument
{
    [Serializable]
    public class User:DocumentBase.IUser
    {
        /// <summary>
        /// Shared by every caller in the process. The getter creates an empty User on first read,
        /// and setting null makes the next read create a new one.
        /// </summary>
        private static User _currentUser = null;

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
            set
            {
                _currentUser = value;
            }
        }
        #region fields
        private string _userName;
        private string _displayedName;
        private string _email;
        #endregion

        public string UserName
        {
            get
            {
                return _userName;
            }
            set
            {
                _userName = value;
            }
        }

        public string DisplayedName
        {
            get
            {
                return _displayedName;
            }
            set
            {
                _displayedName = value;
            }
        }

        public string Email
        {
            get
            {
                return _email;
            }
            set
            {
                _email = value;
            }
        }

        /// <summary>
        /// Returns DisplayedName, which is null until it is assigned.
        /// </summary>
        public override string ToString()
        {
            return DisplayedName;
        }
    }

    /// <summary>
    /// The values are explicit and non-contiguous (5, 6 and 8–15 are unused), so any stored codes
    /// must match these numbers. Casting an unlisted int gives an unnamed value without an error.
    /// </summary>
    public enum ControlType
    {
        TextBoxOnly=1, 
        CheckBoxList=2, 
        DropDownList=3, 
        RadioButtonList=4,
        AutoSuggestTextBox = 7,
        TextBox=16,
        CheckBox=17,
        TimeSelector=18,
        SuggestTextBox = 19,
        gui_formbuilder_sub_formautocompletecontrol_uc_ascx = 20,
        PageList=21,
        GridView=22
    }
}
