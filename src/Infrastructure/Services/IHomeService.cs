/*
 * Contract with a single Test operation that takes a message string.
 */
namespace Web.Framework.Common.Infrastructure.Services
{
    public interface IHomeService
    {
        void Test(string message);
    }
}
