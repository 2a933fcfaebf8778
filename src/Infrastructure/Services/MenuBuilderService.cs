/*
 * Thin wrapper over the Menus repository. Listing, lookup by Id, insert, update and delete each
 * map to a single repository call, and the async ones await it.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Web.Framework.Common.Domain.Schema;
using Web.Framework.Common.Infrastructure.Services.Interfaces;

namespace Web.Framework.Common.Infrastructure.Services
{
    public class MenuBuilderService : IMenuBuilderService
    {
        private readonly IRepository<Menus> _menuBuilderRepo;
        public MenuBuilderService(IRepository<Menus> menuBuilderRepo)
        {
            _menuBuilderRepo = menuBuilderRepo;
        }

        /// <summary>
        /// The result is an IQueryable, so callers can add further query operators to it.
        /// </summary>
        public IQueryable<Menus> GetAllMenus()
        {
            return _menuBuilderRepo.GetAll();
        }

        public async Task Insert(Menus item)
        {
            await _menuBuilderRepo.InsertAsync(item);
        }

        public async Task Update(Menus item)
        {
            await _menuBuilderRepo.Update(item);
        }

        public async Task Delete(string id)
        {
            // Passes an Id predicate instead of an entity, so the caller needs only the key.
            await _menuBuilderRepo.Delete(x => x.Id == id);
        }

        public Menus GetById(string itemId)
        {
            return _menuBuilderRepo.Find(x => x.Id == itemId);
        }
    }
}
