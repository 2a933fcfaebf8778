/*
 * Enumerates the four data operations: read, create, update and delete.
 */
namespace Web.Framework.Common.Infrastructure.Extension
{
    public enum Method
    {
        Read,
        Create,
        Update,
        Delete
    }
}
