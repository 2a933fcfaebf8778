/*
 * Looks up Users records by Id through the repository, synchronously or asynchronously, and reads
 * the signed-in user's id from the current HTTP context.
 */
using Microsoft.AspNet.Identity;
using System;
using System.Threading.Tasks;
using System.Web;
using Web.Framework.Common.Domain.Identity;
using Web.Framework.Common.Infrastructure.Services.Interfaces;

namespace Web.Framework.Common.Infrastructure.Services
{
    public class UserService : IUserService
    {
        private readonly IRepository<Users> _userRepo;
        public UserService(IRepository<Users> userRepo)
        {
            _userRepo = userRepo;
        }

        public async Task<Users> GetByIdAsync(string userId)
        {
            return await _userRepo.FindAsync(x => x.Id == userId);
        }

        public Users GetById(string userId)
        {
            return _userRepo.Find(x => x.Id == userId);
        }

        public string GetUserId()
        {
            // Requires a current HTTP request; GetUserId is the ASP.NET Identity extension that
            // reads the identity's user-id claim.
            return HttpContext.Current.User.Identity.GetUserId();
        }
    }
}
