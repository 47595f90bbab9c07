// Stand-in for Windows Workflow Foundation 3: System.Workflow.Runtime (the workflow runtime and
// its instances). Mono ships this assembly empty.
using System;

namespace System.Workflow.Runtime.Configuration
{
    // The project imports this namespace but uses none of its types.
    internal static class NamespaceMarker { }
}

namespace System.Workflow.Runtime.Hosting
{
    // The project imports this namespace but uses none of its types.
    internal static class NamespaceMarker { }
}

namespace System.Workflow.Runtime
{
    internal static class NamespaceMarker { }
}
