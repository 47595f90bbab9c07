// Stand-in for Windows Workflow Foundation 3: System.Workflow.Activities (sequential workflow,
// HandleExternalEventActivity, external data exchange). Mono ships this assembly empty.
using System;
using System.Workflow.ComponentModel;

namespace System.Workflow.Activities
{
    [AttributeUsage(AttributeTargets.Interface, AllowMultiple = false)]
    public sealed class ExternalDataExchangeAttribute : Attribute
    {
    }

    /// <summary>Arguments of an event raised into a workflow instance; InstanceId names the instance.</summary>
    [Serializable]
    public class ExternalDataEventArgs : EventArgs
    {
        public ExternalDataEventArgs(Guid instanceId) { InstanceId = instanceId; }
        public Guid InstanceId { get; set; }
    }

    /// <summary>Waits for the event EventName of InterfaceType, raised through the ExternalDataExchangeService.</summary>
    public class HandleExternalEventActivity : Activity
    {
        public virtual string EventName { get; set; }
        public virtual Type InterfaceType { get; set; }
        public event EventHandler<ExternalDataEventArgs> Invoked;

        protected internal override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            return ActivityExecutionStatus.Executing;
        }

        internal void OnInvoked(object sender, ExternalDataEventArgs e)
        {
            if (Invoked != null) Invoked(sender, e);
        }
    }

    /// <summary>The root of a workflow that runs its child activities one after another.</summary>
    public class SequentialWorkflowActivity : CompositeActivity
    {
    }
}

namespace System.Workflow.Activities.Rules
{
    // The project imports this namespace but uses none of its types.
    internal static class NamespaceMarker { }
}
