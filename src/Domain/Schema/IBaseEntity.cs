namespace Web.Framework.Common.Domain.Schema
{
    /// <summary>
    /// Marks a type as an entity of the framework; it declares no members.
    /// </summary>
    public interface IBaseEntity
    {
    }
}
