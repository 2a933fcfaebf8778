/*
 * Contract for Menus persistence: listing as a query and lookup by id run synchronously, while
 * insert, update and delete by id return tasks.
 */
using System.Linq;
using System.Threading.Tasks;
using Web.Framework.Common.Domain.Schema;
using Web.Framework.Common.Models;

namespace Web.Framework.Common.Infrastructure.Services
{
    public interface IMenuBuilderService
    {
        IQueryable<Menus> GetAllMenus();
        Task Insert(Menus item);
        Task Update(Menus item);
        Task Delete(string id);
        Menus GetById(string itemId);
    }
}
