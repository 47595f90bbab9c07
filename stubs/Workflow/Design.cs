// Stand-in for Windows Workflow Foundation 3: System.Workflow.ComponentModel.Design (activity
// designers, their layout/paint/change event arguments, designer-host UI service, toolbox item).
// Mono ships this assembly empty.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Reflection;
using System.Windows.Forms;

namespace System.Workflow.ComponentModel.Design
{
    /// <summary>
    /// Carries only the Graphics in this stub, whereas the WF3 class also hands the designer the
    /// clip rectangle and the designer and ambient themes, so designers built against this stub
    /// cannot read those.
    /// </summary>
    public class ActivityDesignerPaintEventArgs : EventArgs
    {
        public ActivityDesignerPaintEventArgs(Graphics graphics) { Graphics = graphics; }
        public Graphics Graphics { get; private set; }
    }

    public class ActivityDesignerLayoutEventArgs : EventArgs
    {
        public ActivityDesignerLayoutEventArgs(Graphics graphics) { Graphics = graphics; }
        public Graphics Graphics { get; private set; }
    }

    public class ActivityChangedEventArgs : EventArgs
    {
        public ActivityChangedEventArgs(Activity activity, MemberDescriptor member, object oldValue, object newValue)
        {
            Activity = activity;
            Member = member;
            OldValue = oldValue;
            NewValue = newValue;
        }

        public Activity Activity { get; private set; }
        public MemberDescriptor Member { get; private set; }
        public object OldValue { get; private set; }
        public object NewValue { get; private set; }
    }

    /// <summary>Converter for properties that may hold an ActivityBind.</summary>
    public class ActivityBindTypeConverter : TypeConverter
    {
    }

    [Serializable]
    public class ActivityToolboxItem : ToolboxItem
    {
        public ActivityToolboxItem() { }
    }

    /// <summary>An action a designer offers for an activity (shown by the host).</summary>
    public sealed class DesignerAction
    {
    }

    public interface IExtendedUIService
    {
        DialogResult AddWebReference(out Uri url, out Type proxyClass);
        Uri GetUrlForProxyClass(Type proxyClass);
        Type GetProxyClassForUrl(Uri url);
        void AddDesignerActions(DesignerAction[] actions);
        void RemoveDesignerActions();
        bool NavigateToProperty(string propName);
        ITypeDescriptorContext GetSelectedPropertyContext();
        void ShowToolsOptions();
        Dictionary<string, Type> GetXsdProjectItemsInfo();
        void AddAssemblyReference(AssemblyName assemblyName);
    }

    public class ActivityDesigner : IDesigner
    {
        private Activity activity;
        private Size size;
        internal IServiceProvider host;

        public Activity Activity { get { return activity; } }
        public virtual Point Location { get; set; }
        public virtual Size Size { get { return size; } set { size = value; } }
        public virtual Size MinimumSize { get { return new Size(90, 50); } }
        protected internal virtual bool EnableVisualResizing { get { return false; } }

        protected virtual void Initialize(Activity activity)
        {
            this.activity = activity;
        }

        protected virtual Size OnLayoutSize(ActivityDesignerLayoutEventArgs e)
        {
            return MinimumSize;
        }

        /// <summary>
        /// Draws nothing in this stub, unlike WF3, where ActivityDesigner paints the activity's own
        /// image, text and border; here WorkflowDesignHost.Paint draws the frame before calling
        /// this.
        /// </summary>
        protected virtual void OnPaint(ActivityDesignerPaintEventArgs e)
        {
        }

        protected virtual void PreFilterProperties(IDictionary properties)
        {
        }

        protected virtual void OnActivityChanged(ActivityChangedEventArgs e)
        {
        }

        /// <summary>A service of the host this designer was created by (e.g. IExtendedUIService), or null.</summary>
        protected object GetService(Type serviceType)
        {
            return host == null ? null : host.GetService(serviceType);
        }

        internal void DoInitialize(Activity activity) { Initialize(activity); }
        internal Size DoLayoutSize(ActivityDesignerLayoutEventArgs e) { return OnLayoutSize(e); }
        internal void DoPaint(ActivityDesignerPaintEventArgs e) { OnPaint(e); }
        internal void DoPreFilterProperties(IDictionary properties) { PreFilterProperties(properties); }
        internal void DoActivityChanged(ActivityChangedEventArgs e) { OnActivityChanged(e); }

        IComponent IDesigner.Component { get { return activity; } }
        DesignerVerbCollection IDesigner.Verbs { get { return new DesignerVerbCollection(); } }
        void IDesigner.DoDefaultAction() { }
        void IDesigner.Initialize(IComponent component) { Initialize((Activity)component); }
        public void Dispose() { }
    }
}
