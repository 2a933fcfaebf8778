// Stand-in for Microsoft.AspNet.Identity.Core (not served here): the user and role contracts,
// a salted PBKDF2 password hasher and the UserManager members this project calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Threading.Tasks;

namespace Microsoft.AspNet.Identity
{
    public interface IUser<out TKey>
    {
        TKey Id { get; }
        string UserName { get; set; }
    }

    public interface IRole<out TKey>
    {
        TKey Id { get; }
        string Name { get; set; }
    }

    public interface IUserStore<TUser, in TKey> : IDisposable where TUser : class, IUser<TKey>
    {
        Task CreateAsync(TUser user);
        Task UpdateAsync(TUser user);
        Task<TUser> FindByIdAsync(TKey userId);
        Task<TUser> FindByNameAsync(string userName);
    }

    public interface IUserPasswordStore<TUser, in TKey> : IUserStore<TUser, TKey> where TUser : class, IUser<TKey>
    {
        Task SetPasswordHashAsync(TUser user, string passwordHash);
        Task<string> GetPasswordHashAsync(TUser user);
    }

    public interface IUserRoleStore<TUser, in TKey> : IUserStore<TUser, TKey> where TUser : class, IUser<TKey>
    {
        Task AddToRoleAsync(TUser user, string roleName);
        Task<IList<string>> GetRolesAsync(TUser user);
    }

    public interface IUserLockoutStore<TUser, in TKey> : IUserStore<TUser, TKey> where TUser : class, IUser<TKey>
    {
        Task<DateTimeOffset> GetLockoutEndDateAsync(TUser user);
        Task SetLockoutEndDateAsync(TUser user, DateTimeOffset lockoutEnd);
        Task<int> IncrementAccessFailedCountAsync(TUser user);
        Task ResetAccessFailedCountAsync(TUser user);
        Task<bool> GetLockoutEnabledAsync(TUser user);
    }

    public interface IRoleStore<TRole, in TKey> : IDisposable where TRole : IRole<TKey>
    {
        Task CreateAsync(TRole role);
        Task UpdateAsync(TRole role);
        Task DeleteAsync(TRole role);
        Task<TRole> FindByIdAsync(TKey roleId);
        Task<TRole> FindByNameAsync(string roleName);
    }

    public interface IQueryableRoleStore<TRole, in TKey> : IRoleStore<TRole, TKey> where TRole : IRole<TKey>
    {
        IQueryable<TRole> Roles { get; }
    }

    public class IdentityResult
    {
        /// <summary>
        /// An empty error list counts as success here; in the library this public constructor
        /// always gives a failed result, and Success comes from a separate constructor.
        /// </summary>
        public IdentityResult(params string[] errors)
        {
            Errors = errors;
            Succeeded = errors.Length == 0;
        }

        public bool Succeeded { get; }
        public IEnumerable<string> Errors { get; }
        public static IdentityResult Success => new IdentityResult();
        public static IdentityResult Failed(params string[] errors) => new IdentityResult(errors);
    }

    /// <summary>
    /// Stores base64(salt + PBKDF2 subkey), so the same password never gives the same hash twice.
    /// </summary>
    public class PasswordHasher
    {
        private const int SaltSize = 16, KeySize = 32, Iterations = 1000;

        public virtual string HashPassword(string password)
        {
            // Stores 48 bytes, salt then subkey; the library puts a zero format byte in front, so
            // a hash made by one is not accepted by the other.
            using (var pbkdf2 = new Rfc2898DeriveBytes(password, SaltSize, Iterations))
                return Convert.ToBase64String(pbkdf2.Salt.Concat(pbkdf2.GetBytes(KeySize)).ToArray());
        }

        /// <summary>
        /// Returns bool here; the library returns a PasswordVerificationResult.
        /// </summary>
        public virtual bool VerifyHashedPassword(string hashedPassword, string providedPassword)
        {
            var stored = Convert.FromBase64String(hashedPassword);
            if (stored.Length != SaltSize + KeySize)
                return false;
            using (var pbkdf2 = new Rfc2898DeriveBytes(providedPassword, stored.Take(SaltSize).ToArray(), Iterations))
            {
                var key = pbkdf2.GetBytes(KeySize);
                var diff = 0;
                for (var i = 0; i < KeySize; i++)
                    diff |= key[i] ^ stored[SaltSize + i];
                return diff == 0;
            }
        }
    }

    public class UserManager<TUser, TKey> : IDisposable where TUser : class, IUser<TKey> where TKey : IEquatable<TKey>
    {
        public UserManager(IUserStore<TUser, TKey> store)
        {
            Store = store;
        }

        protected internal IUserStore<TUser, TKey> Store { get; set; }
        public PasswordHasher PasswordHasher { get; set; } = new PasswordHasher();
        private IUserPasswordStore<TUser, TKey> PasswordStore => (IUserPasswordStore<TUser, TKey>)Store;
        private IUserRoleStore<TUser, TKey> RoleStore => (IUserRoleStore<TUser, TKey>)Store;
        private IUserLockoutStore<TUser, TKey> LockoutStore => (IUserLockoutStore<TUser, TKey>)Store;
        public int MaxFailedAccessAttemptsBeforeLockout { get; set; }
        public TimeSpan DefaultAccountLockoutTimeSpan { get; set; }

        /// <summary>
        /// Only a taken name fails here; the library also runs its user validator and, when one is
        /// set, its password validator before hashing.
        /// </summary>
        public virtual async Task<IdentityResult> CreateAsync(TUser user, string password)
        {
            if (await Store.FindByNameAsync(user.UserName) != null)
                return IdentityResult.Failed("Name " + user.UserName + " is already taken.");
            await PasswordStore.SetPasswordHashAsync(user, PasswordHasher.HashPassword(password));
            await Store.CreateAsync(user);
            return IdentityResult.Success;
        }

        /// <summary>
        /// The library gives a failed result when the user already holds the role; this stub passes
        /// the duplicate on to the store.
        /// </summary>
        public virtual async Task<IdentityResult> AddToRoleAsync(TKey userId, string role)
        {
            var user = await FindExistingAsync(userId);
            await RoleStore.AddToRoleAsync(user, role);
            await Store.UpdateAsync(user);
            return IdentityResult.Success;
        }

        public virtual Task<TUser> FindByIdAsync(TKey userId) => Store.FindByIdAsync(userId);

        private async Task<TUser> FindExistingAsync(TKey userId) => await FindByIdAsync(userId) ?? throw new InvalidOperationException("UserId not found.");

        public virtual Task<TUser> FindByNameAsync(string userName) => Store.FindByNameAsync(userName);

        /// <summary>
        /// The user with this name and password, or null.
        /// </summary>
        public virtual async Task<TUser> FindAsync(string userName, string password)
        {
            var user = await FindByNameAsync(userName);
            return user != null && await CheckPasswordAsync(user, password) ? user : null;
        }

        public virtual async Task<bool> CheckPasswordAsync(TUser user, string password)
        {
            var hash = await PasswordStore.GetPasswordHashAsync(user);
            return hash != null && password != null && PasswordHasher.VerifyHashedPassword(hash, password);
        }

        /// <summary>
        /// True while lockout is on for the user and its lockout end lies ahead.
        /// </summary>
        public virtual async Task<bool> IsLockedOutAsync(TKey userId)
        {
            var user = await FindExistingAsync(userId);
            return await LockoutStore.GetLockoutEnabledAsync(user) && await LockoutStore.GetLockoutEndDateAsync(user) >= DateTimeOffset.UtcNow;
        }

        /// <summary>
        /// Counts a failed sign-in; at MaxFailedAccessAttemptsBeforeLockout the user's lockout ends
        /// DefaultAccountLockoutTimeSpan from now and the count starts again.
        /// </summary>
        public virtual async Task<IdentityResult> AccessFailedAsync(TKey userId)
        {
            var user = await FindExistingAsync(userId);
            if (await LockoutStore.IncrementAccessFailedCountAsync(user) >= MaxFailedAccessAttemptsBeforeLockout)
            {
                await LockoutStore.SetLockoutEndDateAsync(user, DateTimeOffset.UtcNow.Add(DefaultAccountLockoutTimeSpan));
                await LockoutStore.ResetAccessFailedCountAsync(user);
            }
            await Store.UpdateAsync(user);
            return IdentityResult.Success;
        }

        public virtual async Task<IdentityResult> ResetAccessFailedCountAsync(TKey userId)
        {
            var user = await FindExistingAsync(userId);
            await LockoutStore.ResetAccessFailedCountAsync(user);
            await Store.UpdateAsync(user);
            return IdentityResult.Success;
        }

        /// <summary>
        /// Only id, name and role claims are made here; the library's claims factory also adds an
        /// identity provider claim and, when the store supports them, the security stamp and stored
        /// user claims.
        /// </summary>
        public virtual async Task<ClaimsIdentity> CreateIdentityAsync(TUser user, string authenticationType)
        {
            var identity = new ClaimsIdentity(authenticationType, ClaimTypes.Name, ClaimTypes.Role);
            identity.AddClaim(new Claim(ClaimTypes.NameIdentifier, Convert.ToString(user.Id)));
            identity.AddClaim(new Claim(ClaimTypes.Name, user.UserName));
            foreach (var role in await RoleStore.GetRolesAsync(user))
                identity.AddClaim(new Claim(ClaimTypes.Role, role));
            return identity;
        }

        public void Dispose() => Store.Dispose();
    }

    public static class UserManagerExtensions
    {
        public static IdentityResult Create<TUser, TKey>(this UserManager<TUser, TKey> manager, TUser user, string password)
            where TUser : class, IUser<TKey> where TKey : IEquatable<TKey>
            => manager.CreateAsync(user, password).GetAwaiter().GetResult();

        public static IdentityResult AddToRole<TUser, TKey>(this UserManager<TUser, TKey> manager, TKey userId, string role)
            where TUser : class, IUser<TKey> where TKey : IEquatable<TKey>
            => manager.AddToRoleAsync(userId, role).GetAwaiter().GetResult();
    }

    public static class IdentityExtensions
    {
        /// <summary>
        /// The NameIdentifier claim of a claims identity, else null.
        /// </summary>
        public static string GetUserId(this IIdentity identity)
        {
            if (identity == null)
                throw new ArgumentNullException(nameof(identity));
            return (identity as ClaimsIdentity)?.FindFirst(ClaimTypes.NameIdentifier)?.Value;
        }
    }
}
