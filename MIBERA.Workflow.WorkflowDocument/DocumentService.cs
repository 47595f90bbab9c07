/*
 * Turns approve, reject and assign decisions on a workflow item into events for whatever host code
 * subscribes. Each Raise method wraps the item's WorkflowID, its Document and the acting user name
 * (plus, in one assign overload, attachments and a comment) in an ExternalDocumentEventArgs and
 * raises the matching event synchronously, with this instance as sender. Every other
 * IDocumentService member throws NotSupportedException, and this class never raises the On*
 * document events. Callers can use this type only to signal workflow decisions, not to store or
 * change documents.
 */
using System;

using MIBERA.Workflow.DocumentBase;

namespace MIBERA.Workflow.WorkflowDocument
{
    [Serializable()]
    public class DocumentService : IDocumentService
    {
        #region IDocumentService Members

        /// <summary>
        /// Raised by RaiseApproveDocumentWorkflow; a subscriber receives the workflow id, document
        /// and approving user in the args.
        /// </summary>
        public event EventHandler<ExternalDocumentEventArgs> RaiseApproveDocumentWorkflowEvent;

        public event EventHandler<ExternalDocumentEventArgs> RaiseRejectDocumentWorkflowEvent;

        public void RaiseApproveDocumentWorkflow(IDocumentWorkflowItem wfItem, string sUserName)
        {
            
            // The args are built before the subscriber check, so WorkflowID is read even when
            // nobody listens; for an OracleDocumentWorkflowItem that first read can trigger its
            // database load.
            ExternalDocumentEventArgs args = new ExternalDocumentEventArgs(wfItem.WorkflowID, wfItem.Document, sUserName);

            // With no subscribers the event field is null, and invoking it would throw
            // NullReferenceException, so the call is skipped.
            if (RaiseApproveDocumentWorkflowEvent != null)
            {
                RaiseApproveDocumentWorkflowEvent(this, args);
            }
        }

        public void RaiseRejectDocumentWorkflow(IDocumentWorkflowItem wfItem, string sUserName)
        {

            ExternalDocumentEventArgs args = new ExternalDocumentEventArgs(wfItem.WorkflowID, wfItem.Document, sUserName);

            if (RaiseRejectDocumentWorkflowEvent != null)
            {
                RaiseRejectDocumentWorkflowEvent(this, args);
            }
        }

        public event EventHandler<ExternalDocumentEventArgs> RaiseAssignDocumentWorkflowEvent;

        /// <summary>
        /// Both assign overloads raise the same RaiseAssignDocumentWorkflowEvent; subscribers tell
        /// them apart only by whether the args carry attachments and a comment.
        /// </summary>
        public void RaiseAssignDocumentWorkflow(IDocumentWorkflowItem wfItem, string sUserName)
        {

            ExternalDocumentEventArgs args = new ExternalDocumentEventArgs(wfItem.WorkflowID, wfItem.Document, sUserName);

            if (RaiseAssignDocumentWorkflowEvent != null)
            {
                RaiseAssignDocumentWorkflowEvent(this, args);
            }
        }

        public void RaiseAssignDocumentWorkflow(IDocumentWorkflowItem wfItem, string sUserName, string sCommentd, string Attachments)
        {

            // The constructor takes attachments before the comment, the reverse of this method's
            // parameter order.
            ExternalDocumentEventArgs args = new ExternalDocumentEventArgs(wfItem.WorkflowID, wfItem.Document, sUserName,Attachments,sCommentd);

            if (RaiseAssignDocumentWorkflowEvent != null)
            {
                RaiseAssignDocumentWorkflowEvent(this, args);
            }
        }

        /// <summary>
        /// These document lifecycle events exist only to satisfy the interface; nothing in this
        /// class raises them.
        /// </summary>
        public event EventHandler<DocumentEventArguments> OnCreated;

        public event EventHandler<DocumentEventArguments> OnUpdated;

        public event EventHandler<DocumentEventArguments> OnArchived;

        public event EventHandler<DocumentEventArguments> OnDeleted;

        public event EventHandler<DocumentEventArguments> OnSentToWorkflow;

        public event EventHandler<DocumentEventArguments> OnApproved;

        public event EventHandler<DocumentEventArguments> OnRejected;

        public event EventHandler<DocumentEventArguments> OnError;

        /// <summary>
        /// Each of these document and workflow operations throws NotSupportedException, so callers
        /// must go through the Raise methods instead.
        /// </summary>
        public void CreateDocument(IDocument document)
        {
            throw new System.NotSupportedException();
        }

        public void UpdateDocument(IDocument document)
        {
            throw new System.NotSupportedException();
        }

        public void ArchiveDocument(IDocument document)
        {
            throw new System.NotSupportedException();
        }

        public void DeleteDocument(IDocument document)
        {
            throw new System.NotSupportedException();
        }

        public void CreateInWorkflowDocumentForUser(IDocument document, string approvalUser, Guid workflowId)
        {
            throw new System.NotSupportedException();
        }

        public void UpdateWFDocumentForAnotherUser(IDocument document, string approvalUser, Guid workflowId)
        {
            throw new System.NotSupportedException();
        }

        public void ApproveDocumentWorkflow(IDocument document, string approvalUser, Guid workflowId)
        {
            throw new System.NotSupportedException();
        }

        public void RejectDocumentWorkflow(IDocument document, string approvalUser, Guid workflowId)
        {
            throw new System.NotSupportedException();
        }

        public void NotifyHost(object sender, DocumentEventArguments arg)
        {
            throw new System.NotSupportedException();
        }

        public void AssignDocumentWorkflow(IDocument document, string approvalUser, Guid workflowId)
        {
            throw new System.NotSupportedException();
        }

        #endregion
    }
}
