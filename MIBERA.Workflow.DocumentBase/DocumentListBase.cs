/*
 * Abstract, serializable List of IDocument that adds no members of its own.
 */
using System;
using System.Collections.Generic;
using MIBERA.Workflow.DocumentBase;

namespace MIBERA.Workflow.DocumentBase
{
    [Serializable]
    public abstract class DocumentListBase : List<IDocument>
    {
    }
}
