namespace Web.Framework.Common.Factories
{
    /// <summary>
    /// Prepares user models; it declares no members yet.
    /// </summary>
    public interface IUserModelFactory
    {
    }
}
