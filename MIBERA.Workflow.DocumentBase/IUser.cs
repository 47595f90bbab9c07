/*
 * User identity with display name, email and username. ToString is redeclared here, though every
 * object already supplies it.
 */
namespace MIBERA.Workflow.DocumentBase
{
    public interface IUser
    {
        string DisplayedName
        {
            get;
            set;
        }

        string Email
        {
            get;
            set;
        }

        string ToString();

        string UserName
        {
            get;
            set;
        }
    }
}
