using System.Threading.Tasks;
using Web.Framework.Common.Domain.Identity;

namespace Web.Framework.Common.Infrastructure.Services
{
    public interface IUserService
    {
        /// <summary>
        /// This method used to get asynchronously
        /// </summary>
        /// <param name="userId">userid that need to be gathered</param>
        /// <returns></returns>
        Task<Users> GetByIdAsync(string userId);

        /// <summary>
        /// This method is used to get users synchronously
        /// </summary>
        /// <param name="userId">userid that need to be gathered</param>
        /// <returns></returns>
        Users GetById(string userId);

        /// <summary>
        /// Returns the current user's id.
        /// </summary>
        string GetUserId();
    }
}
