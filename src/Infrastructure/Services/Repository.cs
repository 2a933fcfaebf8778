/*
 * Generic Entity Framework repository over one DbSet of a ModelDb, for entities derived from
 * BaseEntity. GetAll reads hide soft-deleted rows and return queries that run only when
 * enumerated; inserts fill the id, audit dates and current user, Update refreshes the update
 * stamp, and Delete marks a row deleted instead of removing it. Each write saves the context at
 * once.
 */
using Microsoft.AspNet.Identity;
using System;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Web;
using Web.Framework.Common.Domain.Builders;
using Web.Framework.Common.Domain.Schema;

namespace Web.Framework.Common.Infrastructure.Services
{
    public class Repository<TEntity> : IRepository<TEntity>
        where TEntity : BaseEntity
    {
        private readonly ModelDb _db;
        private DbSet<TEntity> entity;

        public Repository(ModelDb db)
        {
            _db = db;
            entity = _db.Set<TEntity>();
        }

        public IQueryable<TEntity> GetAll()
        {
            // The soft-delete filter is part of the query, so callers can add further filters and
            // paging before it runs.
            return entity.Where(x => x.Deleted != true);
        }

        public IQueryable<TEntity> GetAll(Expression<Func<TEntity, bool>> filter)
        {
            // With a null filter every row that is not soft-deleted is returned.
            if (filter == null) return GetAll();

            return entity.Where(x => x.Deleted != true).Where(filter);
        }

        public TEntity FindById(string id)
        {
            // Find looks up by primary key, checking entities the context already tracks first,
            // and does not apply the Deleted filter.
            return entity.Find(id);
        }

        public TEntity Find(Expression<Func<TEntity, bool>> filter)
        {
            // AsNoTracking: changes to the returned entity are not saved by SaveChanges unless it
            // is attached again.
            return entity.AsNoTracking().FirstOrDefault(filter);
        }
        public async Task<TEntity> FindAsync(Expression<Func<TEntity, bool>> filter)
        {
            // Tracked, so Delete can change the returned entity and save it.
            return await entity.FirstOrDefaultAsync(filter);
        }

        public async Task Delete(Expression<Func<TEntity, bool>> filter)
        {
            var entity = await FindAsync(filter);
            entity.Deleted = true;
            await _db.SaveChangesAsync();
        }

        public async Task<TEntity> InsertAsync(TEntity item)
        {
            // A new GUID string becomes the id, and any id, dates or creators the caller set are
            // overwritten.
            item.Id = Guid.NewGuid().ToString();
            item.Deleted = false;
            item.CreatedOnUtc = DateTime.UtcNow;
            item.UpdateOnUtc = DateTime.UtcNow;
            // Needs a current HTTP request; creator and updater are the signed-in user's id.
            item.CreatedBy = HttpContext.Current.User.Identity.GetUserId();
            item.UpdatedBy = HttpContext.Current.User.Identity.GetUserId();
            entity.Add(item);
            await _db.SaveChangesAsync();
            return item;
        }

        public TEntity Insert(TEntity item)
        {
            item.Id = Guid.NewGuid().ToString();
            item.Deleted = false;
            item.CreatedOnUtc = DateTime.UtcNow;
            item.UpdateOnUtc = DateTime.UtcNow;
            item.CreatedBy = HttpContext.Current.User.Identity.GetUserId();
            item.UpdatedBy = HttpContext.Current.User.Identity.GetUserId();
            entity.Add(item);
            _db.SaveChanges();
            return item;
        }

        public async Task<TEntity> Update(TEntity item)
        {
            item.UpdatedBy = HttpContext.Current.User.Identity.GetUserId();
            item.UpdateOnUtc = DateTime.UtcNow;
            // Marking the whole entry Modified makes EF write every column, so a detached item
            // must carry all its values, CreatedOnUtc and CreatedBy included.
            _db.Entry(item).State = EntityState.Modified;
            await _db.SaveChangesAsync();
            return item;
        }

        public void SaveChanges()
        {
            _db.SaveChanges();
        }

        public async Task SaveChangesAsync()
        {
            await _db.SaveChangesAsync();
        }
    }
}
