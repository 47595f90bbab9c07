using System;

using MIBERA.Workflow.DocumentBase;

namespace MIBERA.Workflow.WorkflowDocument
{
    [Serializable()]
    public class OracleDocumentWorkflowItem : IDocumentWorkflowItem 
    {
        IDocument _document;
        Guid _workflowID;
        Status _status;

        private bool isLoaded = false;
        // A value set before the first read is kept when the other one is loaded.
        private bool isStatusSet, isWorkflowIDSet;

        public OracleDocumentWorkflowItem(IDocument document)
        {
            _document = document;
        }

        #region IDocumentWorkflowItem Members

        public MIBERA.Workflow.DocumentBase.IDocument Document
        {
            get { return _document; }
        }

        /// <summary>
        /// The first read of Status or WorkflowID loads both values together, so one query fills
        /// them.
        /// </summary>
        public MIBERA.Workflow.DocumentBase.Status Status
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
            set { _status = value; isStatusSet = true; }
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
            set { _workflowID = value; isWorkflowIDSet = true; }
        }
        
        #endregion

        /// <summary>
        /// Copies the fields not set already from a freshly fetched item, so that item's own lazy
        /// load is never triggered.
        /// </summary>
        private void LoadWorkflow()
        {
            OracleDocumentWorkflowItem wf = OracleDocumentDataAccess.GetWorkflowItem(this.Document.ID);
            
            if (!isStatusSet) _status = wf._status;
            if (!isWorkflowIDSet) _workflowID = wf._workflowID;
            isLoaded = true;
        }
    }
}
