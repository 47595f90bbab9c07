using System;
using MIBERA.Workflow.DocumentBase;

namespace MIBERA.Workflow.WorkflowDocument
{
    /// <summary>
    /// Workflow state of one document, read from the database on first use.
    /// </summary>
    [Serializable]
    public class SqlDocumentWorkflowItem:DocumentBase.IDocumentWorkflowItem
    {
        /// <summary>
        /// A Status or WorkflowID read before anything sets it triggers a query for the document's
        /// single workflow row.
        /// </summary>
        private IDocument _document;

        private Guid _workflowID;
        private Status _status;
        private bool isLoaded = false;
        public SqlDocumentWorkflowItem(IDocument document)
        {
            _document = document;
        }


        public IDocument Document
        {
            get
            {
                return _document;
            }
        }

        /// <summary>
        /// The setter does not mark the item loaded, so the first get can still replace a value
        /// that was set.
        /// </summary>
        public Status Status
        {
            get
            {
                if (!isLoaded)
                {
                    LoadWorkflow();
                    isLoaded = true;
                }
                return _status;
            }
            set
            {
                _status = value;
            }
        }

        public Guid WorkflowID
        {
            get
            {
                if (!isLoaded)
                {
                    LoadWorkflow();
                    isLoaded = true;
                }
                return _workflowID;
            }
            set
            {
                _workflowID = value;
            }
        }

        /// <summary>
        /// Creates a second item only to copy its fields. MakeDocumentWorkflow sets them through
        /// the setters, so that item makes no further query.
        /// </summary>
        private void LoadWorkflow()
        {
            SqlDocumentWorkflowItem childItem= SqlDocumentDataAccess.GetWorkflowItem(this.Document.ID);
            _status= childItem._status;
            _workflowID = childItem._workflowID;
            isLoaded = true;
        }



    }
}
