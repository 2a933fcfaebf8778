/*
 * Configures the Entity Framework model for identity data. Users and roles are joined many-to-many
 * through UsersInRoles, and each role owns optional RolesInModule rows keyed by RoleId. Claims,
 * logins and RolesInModule are registered as entities before the base builder runs.
 */
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using Web.Framework.Common.Domain.Identity;
using Web.Framework.Common.Infrastructure.Abstraction;

namespace Web.Framework.Common.Domain.Builders
{
    public class IdentityDbModelBuilder: TSDbModelBuilder
    {
        public DbSet<Users> Users { get; set; }
        public DbSet<UserRoles> Roles { get; set; }

        public override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            modelBuilder.Entity<Users>()
                .HasMany(u => u.UserRoles)
                .WithMany(u => u.Users)
                .Map(cs =>
                {
                    // The left key holds the user side and the right key the role side, which
                    // matches the UserId and RoleId columns of UsersInRoles.
                    cs.MapLeftKey("UserId");
                    cs.MapRightKey("RoleId");
                    cs.ToTable("UsersInRoles");
                });

            modelBuilder.Entity<UserRoles>()
                .HasMany(x => x.RolesInModules)
                .WithOptional(x => x.UserRole)
                .HasForeignKey(x => x.RoleId);

            modelBuilder.Entity<UserClaims>();
            modelBuilder.Entity<UserLogins>();
            modelBuilder.Entity<RolesInModule>();
            base.OnModelCreating(modelBuilder);
        }
    }
}
