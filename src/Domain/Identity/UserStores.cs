/*
 * Persists ASP.NET Identity users through one Entity Framework context. CreateAsync and
 * UpdateAsync save at once. The password, lockout and failed-count methods only change the user
 * object, so they rely on a later UpdateAsync from the caller. Role names resolve to role entities
 * in the same context, and lookups by id or name give null when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNet.Identity;
using Web.Framework.Common.Domain.Builders;

namespace Web.Framework.Common.Domain.Identity
{
    /// <summary>
    /// An ASP.NET Identity user store over Entity Framework, with password hashes, roles and lockout.
    /// </summary>
    public class UserStores : IUserPasswordStore<Users, string>, IUserRoleStore<Users, string>, IUserLockoutStore<Users, string>
    {
        /// <summary>
        /// The store disposes this context, as RoleStores does.
        /// </summary>
        private readonly ModelDb db;

        /// <summary>
        /// The context's Users set, taken once; every add and query here goes through it, so they
        /// all share db's change tracking.
        /// </summary>
        private readonly DbSet<Users> _users;

        public UserStores(ModelDb db)
        {
            this.db = db;
            _users = db.Set<Users>();
        }
        #region Fetch

        public Task CreateAsync(Users user)
        {
            if (user == null)
            {
                throw new ArgumentNullException(nameof(user));
            }
            _users.Add(user);
            return db.SaveChangesAsync();
        }

        /// <summary>
        /// Saves the tracked user, with the roles added to it.
        /// </summary>
        public Task UpdateAsync(Users user)
        {
            if (user == null)
            {
                throw new ArgumentNullException(nameof(user));
            }
            // Marking the entry Modified makes SaveChangesAsync write every scalar column, so
            // values that the setters below only put on the object reach the database here.
            db.Entry(user).State = EntityState.Modified;
            return db.SaveChangesAsync();
        }

        public Task<Users> FindByIdAsync(string userId)
        {
            return _users.FindAsync(userId);
        }

        public Task<Users> FindByNameAsync(string userName)
        {
            return _users.FirstOrDefaultAsync(u => u.UserName == userName);
        }

        public Task SetPasswordHashAsync(Users user, string passwordHash)
        {
            user.PasswordHash = passwordHash;
            return Task.FromResult(0);
        }

        public Task<string> GetPasswordHashAsync(Users user)
        {
            return Task.FromResult(user.PasswordHash);
        }

        public async Task AddToRoleAsync(Users user, string roleName)
        {
            // The role is loaded through the same context, so the user's collection gains a
            // tracked entity; an unknown name throws, and nothing is saved until UpdateAsync.
            var role = await db.Set<UserRoles>().FirstOrDefaultAsync(r => r.Name == roleName);
            if (role == null)
            {
                throw new InvalidOperationException("Role " + roleName + " does not exist.");
            }
            user.UserRoles.Add(role);
        }

        public async Task<IList<string>> GetRolesAsync(Users user)
        {
            // Reads from the database by Id, not from user.UserRoles, so roles added but not yet
            // saved are left out.
            return await _users.Where(u => u.Id == user.Id).SelectMany(u => u.UserRoles.Select(r => r.Name)).ToListAsync();
        }

        public Task<DateTimeOffset> GetLockoutEndDateAsync(Users user)
        {
            // No end date gives the default DateTimeOffset, far in the past, so a lockout check
            // reads it as not locked; a stored value is taken as UTC whatever Kind it was read
            // with.
            return Task.FromResult(user.LockoutEndDateUtc.HasValue
                ? new DateTimeOffset(DateTime.SpecifyKind(user.LockoutEndDateUtc.Value, DateTimeKind.Utc))
                : new DateTimeOffset());
        }

        public Task SetLockoutEndDateAsync(Users user, DateTimeOffset lockoutEnd)
        {
            // Converts from any offset: 12:00 at +02:00 is stored as 10:00.
            user.LockoutEndDateUtc = lockoutEnd.UtcDateTime;
            return Task.FromResult(0);
        }

        public Task<int> IncrementAccessFailedCountAsync(Users user)
        {
            // Returns the new count: a user at 4 goes to 5, and 5 is what the lockout comparison
            // sees.
            return Task.FromResult(++user.AccessFailedCount);
        }

        public Task ResetAccessFailedCountAsync(Users user)
        {
            user.AccessFailedCount = 0;
            return Task.FromResult(0);
        }

        public Task<bool> GetLockoutEnabledAsync(Users user)
        {
            return Task.FromResult(user.LockoutEnabled);
        }

        public void Dispose()
        {
            db?.Dispose();
        }

        #endregion
    }
}
