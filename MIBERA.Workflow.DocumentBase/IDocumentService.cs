/*
 * Contract between a host and Windows Workflow Foundation. It is marked ExternalDataExchange so
 * the runtime can route the three Raise...Event events into workflow instances, each carrying
 * ExternalDocumentEventArgs keyed by the workflow Guid. The remaining events use
 * DocumentEventArguments and report document lifecycle changes and errors to listeners, and
 * NotifyHost takes the same argument type. The methods pair each document operation with an
 * approval user and a workflow Guid.
 */
using System;
using System.Workflow.Activities;

namespace MIBERA.Workflow.DocumentBase
{
    [ExternalDataExchange]
    public interface IDocumentService
    {
        event EventHandler<ExternalDocumentEventArgs> RaiseApproveDocumentWorkflowEvent;
        event EventHandler<ExternalDocumentEventArgs> RaiseRejectDocumentWorkflowEvent;
        event EventHandler<ExternalDocumentEventArgs> RaiseAssignDocumentWorkflowEvent;

        /// <summary>
        /// Their argument type does not derive from ExternalDataEventArgs, so workflows cannot
        /// receive these through HandleExternalEventActivity.
        /// </summary>
        event EventHandler<DocumentEventArguments> OnCreated;
        event EventHandler<DocumentEventArguments> OnUpdated;
        event EventHandler<DocumentEventArguments> OnArchived;
        event EventHandler<DocumentEventArguments> OnDeleted;
        event EventHandler<DocumentEventArguments> OnSentToWorkflow;
        event EventHandler<DocumentEventArguments> OnApproved;
        event EventHandler<DocumentEventArguments> OnRejected;
        event EventHandler<DocumentEventArguments> OnError;

        void CreateDocument(IDocument document);
        void UpdateDocument(IDocument document);
        void ArchiveDocument(IDocument document);
        void DeleteDocument(IDocument document);
        void CreateInWorkflowDocumentForUser(IDocument document, string approvalUser, Guid workflowId);
        void UpdateWFDocumentForAnotherUser(IDocument document, string approvalUser, Guid workflowId);
        void ApproveDocumentWorkflow(IDocument document, string approvalUser, Guid workflowId);
        void RejectDocumentWorkflow(IDocument document, string approvalUser, Guid workflowId);
        void AssignDocumentWorkflow(IDocument document, string approvalUser, Guid workflowId);
        void NotifyHost(object sender, DocumentEventArguments arg);
    }
}
