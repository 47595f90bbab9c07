// Stand-in for Windows Workflow Foundation 3: System.Workflow.Runtime (the workflow runtime and
// its instances). Mono ships this assembly empty. Workflows run synchronously on the caller's thread.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Workflow.Activities;
using System.Workflow.ComponentModel;

namespace System.Workflow.Runtime
{
    public class WorkflowEventArgs : EventArgs
    {
        internal WorkflowEventArgs(WorkflowInstance instance) { WorkflowInstance = instance; }
        public WorkflowInstance WorkflowInstance { get; private set; }
    }

    public class WorkflowCompletedEventArgs : WorkflowEventArgs
    {
        internal WorkflowCompletedEventArgs(WorkflowInstance instance) : base(instance) { }
    }

    public class WorkflowTerminatedEventArgs : WorkflowEventArgs
    {
        internal WorkflowTerminatedEventArgs(WorkflowInstance instance, Exception exception) : base(instance) { Exception = exception; }
        public Exception Exception { get; private set; }
    }

    /// <summary>Hosts workflows: holds services, creates instances and reports how they end.</summary>
    public class WorkflowRuntime : IServiceProvider
    {
        private readonly List<object> services = new List<object>();
        private readonly Dictionary<Guid, WorkflowInstance> instances = new Dictionary<Guid, WorkflowInstance>();

        public event EventHandler<WorkflowCompletedEventArgs> WorkflowCompleted;
        public event EventHandler<WorkflowTerminatedEventArgs> WorkflowTerminated;

        public bool IsStarted { get; private set; }

        public void AddService(object service)
        {
            if (service == null) throw new ArgumentNullException("service");
            services.Add(service);
            ExternalDataExchangeService exchange = service as ExternalDataExchangeService;
            if (exchange != null) exchange.Runtime = this;
        }

        /// <summary>
        /// A type that more than one added service matches gives the first one added in this stub,
        /// whereas WF3's WorkflowRuntime throws InvalidOperationException.
        /// </summary>
        public object GetService(Type serviceType)
        {
            foreach (object service in services)
                if (serviceType.IsInstanceOfType(service)) return service;
            return null;
        }

        public T GetService<T>() { return (T)GetService(typeof(T)); }

        /// <summary>
        /// Only sets the flag in this stub; WF3's StartRuntime also starts the runtime services
        /// added to it and raises the Started event.
        /// </summary>
        public void StartRuntime() { IsStarted = true; }

        /// <summary>
        /// Creates the workflow object of workflowType, sets its public properties from namedArgumentValues
        /// and returns the (not yet started) instance.
        /// </summary>
        public WorkflowInstance CreateWorkflow(Type workflowType, Dictionary<string, object> namedArgumentValues)
        {
            if (!IsStarted) StartRuntime();
            Activity root = (Activity)Activator.CreateInstance(workflowType);
            if (namedArgumentValues != null)
                foreach (KeyValuePair<string, object> pair in namedArgumentValues)
                {
                    PropertyInfo property = workflowType.GetProperty(pair.Key, BindingFlags.Public | BindingFlags.Instance);
                    if (property == null || !property.CanWrite)
                        throw new ArgumentException("Workflow type " + workflowType.FullName + " has no settable public property " + pair.Key, "namedArgumentValues");
                    property.SetValue(root, pair.Value, null);
                }
            WorkflowInstance instance = new WorkflowInstance(this, root);
            lock (instances) instances.Add(instance.InstanceId, instance);
            return instance;
        }

        /// <summary>The running instance with that id, or null.</summary>
        public WorkflowInstance GetWorkflow(Guid instanceId)
        {
            WorkflowInstance instance;
            lock (instances) instances.TryGetValue(instanceId, out instance);
            // An unknown or ended id gives null in this stub; WF3 does not return null here but
            // throws InvalidOperationException.
            return instance;
        }

        internal void OnEnded(WorkflowInstance instance, Exception exception)
        {
            lock (instances) instances.Remove(instance.InstanceId);
            if (exception == null)
            {
                if (WorkflowCompleted != null) WorkflowCompleted(this, new WorkflowCompletedEventArgs(instance));
            }
            else if (WorkflowTerminated != null) WorkflowTerminated(this, new WorkflowTerminatedEventArgs(instance, exception));
        }
    }

    /// <summary>
    /// One run of a workflow. A sequence runs its children in order; an activity whose Execute returns
    /// Executing makes it wait until that activity is closed (an external event delivered to it);
    /// Faulting or an exception terminates the workflow.
    /// </summary>
    public sealed class WorkflowInstance
    {
        private readonly Activity root;

        internal WorkflowInstance(WorkflowRuntime runtime, Activity root)
        {
            WorkflowRuntime = runtime;
            this.root = root;
            root.instanceId = Guid.NewGuid();
        }

        public Guid InstanceId { get { return root.instanceId; } }
        public WorkflowRuntime WorkflowRuntime { get; private set; }

        /// <summary>The root activity of this instance.</summary>
        public Activity GetWorkflowDefinition() { return root; }

        public void Start()
        {
            if (root.status != null) throw new InvalidOperationException("Workflow instance " + InstanceId + " has already been started.");
            SetRuntimeMode(root);
            // Runs the workflow on the caller's thread, so WorkflowCompleted or WorkflowTerminated
            // is already raised when Start returns unless an activity waits; WF3's default
            // scheduler runs it on a pool thread and Start returns at once.
            Continue(null);
        }

        /// <summary>Runs on from where the workflow waits, after running deliver (if any) on it.</summary>
        internal void Continue(Action deliver)
        {
            ActivityExecutionStatus status;
            try
            {
                if (deliver != null) deliver();
                status = Run(root);
            }
            catch (Exception ex)
            {
                root.status = ActivityExecutionStatus.Closed;
                WorkflowRuntime.OnEnded(this, ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex);
                return;
            }
            if (status == ActivityExecutionStatus.Closed) WorkflowRuntime.OnEnded(this, null);
        }

        private static ActivityExecutionStatus Run(Activity activity)
        {
            if (activity.status == ActivityExecutionStatus.Closed) return ActivityExecutionStatus.Closed;
            SequentialWorkflowActivity sequence = activity as SequentialWorkflowActivity;
            if (sequence != null)
            {
                activity.status = ActivityExecutionStatus.Executing;
                foreach (Activity child in sequence.Activities)
                {
                    ActivityExecutionStatus childStatus = Run(child);
                    if (childStatus != ActivityExecutionStatus.Closed) return childStatus;
                }
            }
            else if (activity.status == null)
            {
                ActivityExecutionStatus status = activity.Execute(new ActivityExecutionContext());
                if (status == ActivityExecutionStatus.Faulting)
                    throw new InvalidOperationException("Activity '" + activity.QualifiedName + "' returned Faulting.");
                activity.status = status;
                if (status == ActivityExecutionStatus.Executing) return status;
            }
            else return activity.status.Value;
            activity.status = ActivityExecutionStatus.Closed;
            return ActivityExecutionStatus.Closed;
        }

        /// <summary>The activity of this instance waiting (Executing) that matches, or null.</summary>
        internal Activity FindWaiting(Predicate<Activity> match)
        {
            return FindWaiting(root, match);
        }

        private static Activity FindWaiting(Activity activity, Predicate<Activity> match)
        {
            if (activity.status == ActivityExecutionStatus.Executing && match(activity)) return activity;
            CompositeActivity composite = activity as CompositeActivity;
            if (composite != null)
                foreach (Activity child in composite.Activities)
                {
                    Activity found = FindWaiting(child, match);
                    if (found != null) return found;
                }
            return null;
        }

        private static void SetRuntimeMode(Activity activity)
        {
            activity.designMode = false;
            CompositeActivity composite = activity as CompositeActivity;
            if (composite != null)
                foreach (Activity child in composite.Activities) SetRuntimeMode(child);
        }
    }
}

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
