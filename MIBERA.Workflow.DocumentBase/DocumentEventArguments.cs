/*
 * Event data naming a document and, optionally, the operation performed on it and an exception.
 * The document is fixed at construction, while the operation name and exception stay settable
 * afterwards.
 */
using System;

namespace MIBERA.Workflow.DocumentBase
{
    [Serializable]
    public class DocumentEventArguments:EventArgs
    {
        private string _operationName;
        private Exception _exception;
        private IDocument _document;

        public Exception Exception
        {
            set { _exception = value; }
            get { return _exception; }
        }

        public string OperationName
        {
            set { _operationName = value; }
            get { return _operationName; }
        }

        public IDocument Document
        {
            get { return _document; }
        }

        /// <summary>
        /// Leaves OperationName and Exception null until they are set.
        /// </summary>
        public DocumentEventArguments(IDocument document)
        {
            _document = document;
        }

        public DocumentEventArguments(IDocument document, string operationName)
        {
            _document = document;
            _operationName = operationName;
        }
    }
}
