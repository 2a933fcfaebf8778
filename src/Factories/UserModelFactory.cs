/*
 * Implements IUserModelFactory with a parameterless constructor and no other members.
 */
namespace Web.Framework.Common.Factories
{
    public class UserModelFactory : IUserModelFactory
    {
        public UserModelFactory()
        {
        }
    }
}
