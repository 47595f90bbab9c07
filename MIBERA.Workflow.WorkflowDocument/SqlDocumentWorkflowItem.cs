/*
 * Wraps a document with its workflow status and workflow instance id. Both values are loaded
 * together from the database on the first read of either property. A value assigned before that
 * first read survives the load, which fills only the value not yet assigned.
 */
using System;
using MIBERA.Workflow.DocumentBase;

namespace MIBERA.Workflow.WorkflowDocument
{
    [Serializable]
    public class SqlDocumentWorkflowItem:DocumentBase.IDocumentWorkflowItem
    {
        private IDocument _document;

        private Guid _workflowID;
        private Status _status;
        private bool isLoaded = false;
        // A value set before the first read is kept when the other one is loaded.
        private bool isStatusSet, isWorkflowIDSet;
        /// <summary>
        /// No query runs here; the database is hit only when a getter first runs.
        /// </summary>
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

        public Status Status
        {
            get
            {
                if (!isLoaded)
                {
                    LoadWorkflow();
                    // LoadWorkflow also sets isLoaded, so setting it here as well changes nothing.
                    isLoaded = true;
                }
                return _status;
            }
            set
            {
                _status = value;
                isStatusSet = true;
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
                isWorkflowIDSet = true;
            }
        }

        private void LoadWorkflow()
        {
            // Queries by the wrapped document's ID and throws InvalidOperationException unless
            // exactly one row matches. It reads the loaded item's fields directly, so that item's
            // own getters never trigger another load.
            SqlDocumentWorkflowItem loadedItem= SqlDocumentDataAccess.GetWorkflowItem(this.Document.ID);
            if (!isStatusSet) _status= loadedItem._status;
            if (!isWorkflowIDSet) _workflowID = loadedItem._workflowID;
            isLoaded = true;
        }



    }
}
