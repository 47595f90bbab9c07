/*
 * Names the notification body templates, implicitly numbered 0 to 4 in declared order.
 */
namespace MIBERA.Workflow.Activities
{
    public enum NotificationBodyTemplate
    {
        InitiatorTemplate,
        ActionOrNotifiedTemplate,
        SubmitBodyTemplate,
        ErrorINProcessTemplate,
        SendBack
    }
}
