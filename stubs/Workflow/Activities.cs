// Stand-in for Windows Workflow Foundation 3: System.Workflow.Activities (sequential workflow,
// HandleExternalEventActivity, external data exchange). Mono ships this assembly empty.
using System;
using System.Reflection;
using System.Workflow.ComponentModel;
using System.Workflow.Runtime;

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

    /// <summary>
    /// Added to a WorkflowRuntime; takes services whose interfaces carry [ExternalDataExchange] and
    /// delivers each event they raise (with ExternalDataEventArgs) to the HandleExternalEventActivity
    /// of the instance e.InstanceId that waits for that interface and event name.
    /// </summary>
    public class ExternalDataExchangeService
    {
        internal WorkflowRuntime Runtime { get; set; }

        public virtual void AddService(object service)
        {
            if (service == null) throw new ArgumentNullException("service");
            foreach (Type interfaceType in service.GetType().GetInterfaces())
            {
                if (!interfaceType.IsDefined(typeof(ExternalDataExchangeAttribute), false)) continue;
                foreach (EventInfo eventInfo in interfaceType.GetEvents())
                {
                    ParameterInfo[] parameters = eventInfo.EventHandlerType.GetMethod("Invoke").GetParameters();
                    if (parameters.Length != 2 || !typeof(ExternalDataEventArgs).IsAssignableFrom(parameters[1].ParameterType)) continue;
                    EventRoute route = new EventRoute(this, interfaceType, eventInfo.Name);
                    eventInfo.AddEventHandler(service, Delegate.CreateDelegate(eventInfo.EventHandlerType, route, typeof(EventRoute).GetMethod("Deliver")));
                }
            }
        }

        private void Deliver(Type interfaceType, string eventName, object sender, ExternalDataEventArgs e)
        {
            WorkflowInstance instance = Runtime == null ? null : Runtime.GetWorkflow(e.InstanceId);
            HandleExternalEventActivity waiting = instance == null ? null : (HandleExternalEventActivity)instance.FindWaiting(delegate (Activity a)
            {
                HandleExternalEventActivity h = a as HandleExternalEventActivity;
                return h != null && h.InterfaceType == interfaceType && h.EventName == eventName;
            });
            if (waiting == null)
                throw new InvalidOperationException("Event " + interfaceType.Name + "." + eventName + " could not be delivered: no workflow instance " + e.InstanceId + " waits for it.");
            instance.Continue(delegate
            {
                waiting.OnInvoked(sender, e);
                waiting.status = ActivityExecutionStatus.Closed;
            });
        }

        private sealed class EventRoute
        {
            private readonly ExternalDataExchangeService owner;
            private readonly Type interfaceType;
            private readonly string eventName;

            internal EventRoute(ExternalDataExchangeService owner, Type interfaceType, string eventName)
            {
                this.owner = owner;
                this.interfaceType = interfaceType;
                this.eventName = eventName;
            }

            public void Deliver(object sender, ExternalDataEventArgs e) { owner.Deliver(interfaceType, eventName, sender, e); }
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
