using System.Diagnostics;
using Web.Framework.Common.Infrastructure.Services.Interfaces;
using Web.Framework.Data.Repository;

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
