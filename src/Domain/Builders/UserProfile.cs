/*
 * Seeds a Root role and one confirmed user, then places that user in the role. The role is saved
 * through a ModelDb context that is created in the constructor and disposed when Up ends. The user
 * and the membership go through ApplicationUserManager. The large version number orders this after
 * the numbered schema migrations. Down is empty, so rolling back leaves the seeded rows in place.
 */
using System;
using FluentMigrator;
using Microsoft.AspNet.Identity;
using Web.Framework.Common.Domain.Identity;
using Web.Framework.Common.Infrastructure.Configuration;

namespace Web.Framework.Common.Domain.Builders
{
    [Migration(41520210441, "User Seed")]
    public class UserProfile : Migration
    {
        private readonly ApplicationUserManager _userManager;
        private readonly ModelDb _db;

        public UserProfile(ApplicationUserManager userManager)
        {
            _userManager = userManager;
            _db = ModelDb.Create();
        }

        public override void Up()
        {
            try
            {
                var roleEntity = _db.Set<UserRoles>();
                roleEntity.Add(new UserRoles
                {
                    Id = Guid.NewGuid().ToString(),
                    Description = "Super Administrator",
                    Name = "Root"
                });
                // The role must be saved before AddToRole runs, because that call finds the role
                // by the name "Root".
                _db.SaveChanges();
                var userId = Guid.NewGuid().ToString();
                // A rejected password or duplicate name stops the seed with Create's errors.
                var user = _userManager.Create(new Users
                {
                    Id = userId,
                    Email = "controller@seed.example",
                    UserName = "controller@seed.example",
                    EmailConfirmed = true,
                    PhoneNumberConfirmed = false,
                    TwoFactorEnabled = false,
                    LockoutEnabled = false,
                    AccessFailedCount = 0,
                    TenantCode = 0,
                    FirstName = "Data",
                    LastName = "Controller"
                }, "<DEFAULT_PASSWORD>");
                if (!user.Succeeded)
                    throw new InvalidOperationException(string.Join(" ", user.Errors));
                _userManager.AddToRole(userId, "Root");
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                // Dispose runs on both success and failure, so the context cannot be used again
                // after Up.
                _db.Dispose();
            }
        }


        public override void Down()
        {
        }
    }
}
