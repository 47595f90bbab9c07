/*
 * Carries a document and its approval details to a Windows Workflow instance, which is identified
 * by the Guid passed to the ExternalDataEventArgs base. Each constructor fills a different subset
 * of fields. The rest keep their defaults: string fields that are not passed read as empty rather
 * than null, and the document and group stay null unless supplied. All properties are read-only,
 * so the values are fixed once the object is built.
 */
using System;
using System.Workflow.Activities;

namespace MIBERA.Workflow.DocumentBase
{
    /// <summary>
    /// Serializable because arguments raised into a workflow through ExternalDataExchange must be
    /// serializable.
    /// </summary>
    [Serializable]
    public class ExternalDocumentEventArgs : ExternalDataEventArgs
    {
        private IDocument _document = null;
        private string _approvalUsername = string.Empty;
        private string _attachments = string.Empty;
        private string _comments = string.Empty;
        private IGroup _approvalGroup = null;


        public IDocument Document
        {
            get
            {
                return _document;
            }
        }

        public string ApprovalUsername
        {
            get
            {
                return _approvalUsername;
            }
        }

        /// <summary>
        /// Returns the attachments value given to the five-argument constructor, and empty
        /// otherwise.
        /// </summary>
        public string Attatchments
        {
            get
            {
                return _attachments;
            }
        }

        public string Comments
        {
            get
            {
                return _comments;
            }
        }

        public IGroup ApprovalGroup
        {
            get
            {
                return _approvalGroup;
            }
        }

        public ExternalDocumentEventArgs(Guid workflowInstanceID)
            : base(workflowInstanceID)
        {
        }

        public ExternalDocumentEventArgs(Guid workflowInstanceID, IDocument document)
            : base(workflowInstanceID)
        {
            _document = document;
        }

        public ExternalDocumentEventArgs(Guid workflowInstanceID, IDocument document, string sApprovalUserName)
            : base(workflowInstanceID)
        {
            _document = document;
            _approvalUsername = sApprovalUserName;
        }

        public ExternalDocumentEventArgs(Guid workflowInstanceID, IDocument document, string sApprovalUserName, string sAttachments, string sComments)
            : base(workflowInstanceID)
        {
            _document = document;
            _approvalUsername = sApprovalUserName;
            _attachments = sAttachments;
            _comments = sComments;
        }

        /// <summary>
        /// Sets only the document and the approval group, so ApprovalUsername stays empty.
        /// </summary>
        public ExternalDocumentEventArgs(Guid workflowInstanceID, IDocument document,IGroup approval)
            : base(workflowInstanceID)
        {
            _document = document;
            _approvalGroup = approval;
        }
    }
}
