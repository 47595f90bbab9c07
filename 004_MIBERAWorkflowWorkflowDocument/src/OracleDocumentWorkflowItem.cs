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
            // Setting a value before the first read does not stop the load; a later get overwrites
            // it with the database value.
            set { _status = value; }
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
            set { _workflowID = value; }
        }
        
        #endregion

        /// <summary>
        /// Copies both fields from a freshly fetched item, so that item's own lazy load is never
        /// triggered.
        /// </summary>
        private void LoadWorkflow()
        {
            OracleDocumentWorkflowItem wf = OracleDocumentDataAccess.GetWorkflowItem(this.Document.ID);
            
            _status = wf._status;
            _workflowID = wf._workflowID;
            isLoaded = true;
        }
    }
}
