/*
 * Writes the given message to debug output; Debug.WriteLine calls are dropped unless DEBUG is
 * defined.
 */
using System.Diagnostics;
using Web.Framework.Common.Infrastructure.Services.Interfaces;

namespace Web.Framework.Common.Infrastructure.Services
{
    public class HomeService : IHomeService
    {
        public void Test(string message)
        {
            Debug.WriteLine(message);
        }
    }
}
