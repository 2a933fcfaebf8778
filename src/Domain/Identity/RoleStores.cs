/*
 * Implements the ASP.NET Identity role store over the UserRoles set of the ModelDb context passed
 * in. Create, delete and update each change the set and then save at once, so every call is its
 * own unit of work. Lookups go through the same set. Disposing the store also disposes that
 * context, so callers must not use the context after the store is gone.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNet.Identity;
using Web.Framework.Common.Domain.Builders;
using Web.Framework.Common.Domain.Schema;

namespace Web.Framework.Common.Domain.Identity
{
    public class RoleStores : IQueryableRoleStore<UserRoles, string>
    {
        private readonly ModelDb db;

        private DbSet<UserRoles> _userRoles;
        /// <summary>
        /// Exposes the DbSet as a query, so callers can filter roles and the filter runs in the
        /// database.
        /// </summary>
        public IQueryable<UserRoles> Roles => _userRoles;

        public RoleStores(ModelDb db)
        {
            this.db = db;
            _userRoles = db.Set<UserRoles>();
        }
        #region Fetch

        public virtual Task CreateAsync(UserRoles role)
        {
            if (role == null)
            {
                throw new ArgumentNullException(nameof(role));
            }
            _userRoles.Add(role);
            return db.SaveChangesAsync();
        }

        public Task DeleteAsync(UserRoles role)
        {
            if (role == null)
            {
                throw new ArgumentNullException(nameof(role));
            }
            _userRoles.Remove(role);
            return db.SaveChangesAsync();
        }

        /// <summary>
        /// Find a role by id
        /// </summary>
        /// <param name="roleId"/><returns/>
        public Task<UserRoles> FindByIdAsync(string roleId)
        {
            // FindAsync looks up the key among entities the context already tracks before it
            // queries the database.
            return _userRoles.FindAsync(roleId);
        }

        public Task<UserRoles> FindByNameAsync(string roleName)
        {
            // Returns null when no role has that exact name.
            return _userRoles.FirstOrDefaultAsync(r => r.Name == roleName);
        }

        public Task UpdateAsync(UserRoles role)
        {
            if (role == null)
            {
                throw new ArgumentNullException(nameof(role));
            }
            // Marking the whole entity Modified attaches a detached role and writes every column
            // on save, not only the changed ones.
            db.Entry(role).State = EntityState.Modified;
            return db.SaveChangesAsync();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The store owns the context it was given.
            if (disposing && db != null)
            {
                db.Dispose();
            }
        }

        #endregion
    }
}
