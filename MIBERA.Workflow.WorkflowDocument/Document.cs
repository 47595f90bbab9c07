/*
 * Holds one workflow document's data, and also declares DocumentParameters, which pairs a control
 * id and value with a ControlType. The constructor gives Document its defaults.
 * SqlDocumentDataAccess.MakeDocument then overwrites only the columns a database row carries.
 * Every other field keeps its default or whatever a caller sets. The == and != operators decide
 * identity by ID alone, so two separate objects that share an ID count as the same document.
 */
using System;

namespace MIBERA.Workflow.WorkflowDocument
{   
    /// <summary>
    /// The [Serializable] attribute covers every field below, and each field is a string, int,
    /// bool, DateTime, nullable int or enum. Any new field must also be serializable, or runtime
    /// serialization of the whole object throws.
    /// </summary>
    [Serializable]
    public class Document : MIBERA.Workflow.DocumentBase.IDocument
    {
        #region Fields
        /// <summary>
        /// Starts at -1. CreateDocumentRecord and UpdateDocumentRecord replace it with the stored
        /// id. Because == compares only this value, two unsaved documents (both -1) compare equal.
        /// </summary>
        private int _id;
        private string _description;
        private string _title;
        private string _depositor;
        private MIBERA.Workflow.DocumentBase.Category _category;
        private MIBERA.Workflow.DocumentBase.Status _status;
        private DateTime _createdDate;
        private DateTime _lastUpdatedDate;
        private string _note;
        private string _workflowId;
        /// <summary>
        /// Defaults to -1 in the constructor; nothing in MakeDocument reads it from a row, so
        /// loaded documents keep -1 unless a caller sets it.
        /// </summary>
        private int _workflowObjectId;
        private string _workflowObjectValue;
        private MIBERA.Workflow.DocumentBase.ReadStatus _ReadStatus;
        private string _ActivityName;
        private bool _AllowFormEdit;
        private bool _NeedsAction;
        private string _RefNo;
        private string _UserName;
        private string _Document_Action_Title;
        /// <summary>
        /// Not set in the constructor, so it starts at the CLR default 0.
        /// </summary>
        private int _transaction_id;
        /// <summary>
        /// Nullable and not set in the constructor, so it stays null until a caller assigns it.
        /// </summary>
        private int? _WFL_DOC_ID;
        #endregion

        #region Properties

        public int Transaction_ID
        {
            get { return _transaction_id; }
            set { _transaction_id = value; }
        }

        /// <summary>
        /// Not initialised in the constructor. It stays null, unlike most string fields here, which
        /// start as string.Empty.
        /// </summary>
        private string _initiator;
        public string Initiator
        {
            get { return _initiator; }
            set { _initiator = value; }
        }

        public int ID
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }

        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
            }
        }

        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                _description = value;
            }
        }

        public string WorkflowId
        {
            get
            {
                return _workflowId;
            }
            set
            {
                _workflowId = value;
            }
        }

        public string Depositor
        {
            get
            {
                return _depositor;
            }
            set
            {
                _depositor = value;
            }
        }

        public MIBERA.Workflow.DocumentBase.Category Category
        {
            get
            {
                return _category;
            }
            set
            {
                _category = value;
            }
        }

        public MIBERA.Workflow.DocumentBase.Status Status
        {
            get
            {
                return _status;
            }
            set
            {
                _status = value;
            }
        }

        public DateTime CreatedDate
        {
            get
            {
                return _createdDate;
            }
            set
            {
                _createdDate = value;
            }
        }

        public DateTime LastUpdatedDate
        {
            get
            {
                return _lastUpdatedDate;
            }
            set
            {
                _lastUpdatedDate = value;
            }
        }

        public string Note
        {
            get
            {
                return _note;
            }
            set
            {
                _note = value;
            }
        }

        public int WorkflowObjectId
        {
            get
            {
                return _workflowObjectId;
            }
            set
            {
                _workflowObjectId = value;
            }
        }

        public string WorkflowObjectValue
        {
            get
            {
                return _workflowObjectValue;
            }
            set
            {
                _workflowObjectValue = value;
            }
        }

        public MIBERA.Workflow.DocumentBase.ReadStatus ReadStatus
        {
            get
            {
                return _ReadStatus;
            }
            set
            {
                _ReadStatus = value;
            }
        }

        public string ActivityName
        {
            get
            {
                return _ActivityName;
            }
            set
            {
                _ActivityName = value;
            }
        }

        public bool AllowFormEdit
        {
            get
            {
                return _AllowFormEdit;
            }
            set
            {
                _AllowFormEdit = value;
            }
        }

        public bool NeedsAction
        {
            get
            {
                return _NeedsAction;
            }
            set
            {
                _NeedsAction = value;
            }
        }

        public string RefNo
        {
            get
            {
                return _RefNo;
            }
            set
            {
                _RefNo = value;
            }
        }

        public int? WFL_DOC_ID
        {
            get
            {
                return _WFL_DOC_ID;
            }
            set
            {
                _WFL_DOC_ID = value;
            }
        }
        #endregion

        /// <summary>
        /// The property keeps this lower-case spelling, so callers and any binding must use
        /// user_name exactly.
        /// </summary>
        public string user_name
        {
            get { return _UserName; }
            set { _UserName = value; }
        }
        public string Document_Action_Title
        {
            get { return _Document_Action_Title; }
            set { _Document_Action_Title = value; }
        }

        /// <summary>
        /// Sets sentinel and empty defaults so most string properties never read as null. The
        /// exceptions are RefNo, Initiator and the nullable id, which keep their CLR defaults
        /// (null); Transaction_ID stays 0. Category starts as General, ReadStatus as UnRead and
        /// NeedsAction as true until a caller or MakeDocument changes them.
        /// </summary>
        public Document()
        {
            _id = -1;
            _description = string.Empty;
            _title = string.Empty;
            _depositor = string.Empty;
            _category = DocumentBase.Category.General;
            // New documents start Open until the database returns the stored status.
            _status = DocumentBase.Status.Open;
            _note = string.Empty;
            _workflowId = string.Empty;
            _workflowObjectId = -1;
            _workflowObjectValue = string.Empty;
            // Both dates take local time from two separate DateTime.Now calls, so they can differ
            // by a few ticks. MakeDocument replaces both with the stored values.
            _createdDate = DateTime.Now;
            _lastUpdatedDate = DateTime.Now;
            _ReadStatus = DocumentBase.ReadStatus.UnRead;
            _ActivityName = string.Empty;
            _AllowFormEdit = false;
            _NeedsAction = true;
            _UserName = string.Empty;
            _Document_Action_Title = string.Empty;
        }

        /// <summary>
        /// Example: id 5 with title "Leave" still open gives "5, Leave, Open".
        /// </summary>
        public override string ToString()
        {
            // Status is formatted by its enum member name, not its number.
            return string.Format("{0}, {1}, {2}", this.ID, this.Title, this.Status);
        }
        
        /// <summary>
        /// Two nulls are equal, and exactly one null is unequal. Otherwise only ID decides: objects
        /// with ID 5 and different titles give true, while IDs 5 and 6 give false even if every
        /// other field matches.
        /// </summary>
        public static bool operator==(Document documentA, Document documentB)
        {
            // ReferenceEquals is used instead of == so the null checks do not call this operator
            // again and recurse.
            if (Object.ReferenceEquals(documentA, null) && 
                Object.ReferenceEquals(documentB, null)) return true;
            else if (Object.ReferenceEquals(documentA, null) ||
                Object.ReferenceEquals(documentB, null)) return false;
            else if (documentA.ID == documentB.ID) return true;
            else return false;
        }
        /// <summary>
        /// Each branch returns the opposite of the matching branch in ==, so the two operators
        /// always disagree for the same pair.
        /// </summary>
        public static bool operator !=(Document documentA, Document documentB)
        {
            if (Object.ReferenceEquals(documentA, null) &&
                Object.ReferenceEquals(documentB, null)) return false;
            else if (Object.ReferenceEquals(documentA, null) ||
                Object.ReferenceEquals(documentB, null)) return true;
            else if (documentA.ID == documentB.ID) return false;
            else return true;
        }
    }
    /// <summary>
    /// A serializable holder with no constructor defaults. Both strings start null, and
    /// Control_Type starts at 0, which is not a named ControlType member because that enum begins
    /// at 1.
    /// </summary>
    [Serializable]
    public class DocumentParameters
    {
        private string _ControlId;
        private string _ControlValue;
        private ControlType _ControlType;

        public string Control_Id
        {
            get { return _ControlId; }
            set { _ControlId = value; }
        }
        public string Control_Value
        {
            get { return _ControlValue; }
            set { _ControlValue = value; }
        }
        public ControlType Control_Type
        {
            get { return _ControlType; }
            set { _ControlType = value; }
        }
    }
}
