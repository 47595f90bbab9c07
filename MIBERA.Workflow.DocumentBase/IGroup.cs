/*
 * A named group whose members are held in a UserListBase.
 */
namespace MIBERA.Workflow.DocumentBase
{
    public interface IGroup
    {
        string Name
        {
            get;
            set;
        }

        UserListBase Users
        {
            get;
            set;
        }
    }
}
