using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Web.Framework.Common.Domain.Schema;

namespace Web.Framework.Common.Infrastructure.Services
{
    /// <summary>
    /// Queries are deferred; insert and update methods take separate Save calls unless the
    /// implementation saves itself.
    /// </summary>
    public interface IRepository<TEntity> where TEntity : IBaseEntity
    {
        /// <summary>
        /// Get All Items
        /// </summary>
        /// <returns></returns>
        IQueryable<TEntity> GetAll();

        /// <summary>
        /// Get all items based on filter
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        IQueryable<TEntity> GetAll(Expression<Func<TEntity, bool>> filter);

        /// <summary>
        /// Find single item based on key
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        TEntity FindById(string id);

        /// <summary>
        /// Find single item based on filter
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        TEntity Find(Expression<Func<TEntity, bool>> filter);

        /// <summary>
        /// Find Asynchronously single item based on filter
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        Task<TEntity> FindAsync(Expression<Func<TEntity, bool>> filter);

        /// <summary>
        /// Delete Single item asynchronously based on filter
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        Task Delete(Expression<Func<TEntity, bool>> filter);

        /// <summary>
        /// Insert item asynchronously
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        Task<TEntity> InsertAsync(TEntity item);

        /// <summary>
        /// Insert item Synchronously
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        TEntity Insert(TEntity item);

        /// <summary>
        /// Update item in asynchronous manner
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        Task<TEntity> Update(TEntity item);


        /// <summary>
        /// Save data Synchronously
        /// </summary>
        void SaveChanges();
        
        /// <summary>
        /// Save data Asynchronously
        /// </summary>
        Task SaveChangesAsync();
        
    }
}
