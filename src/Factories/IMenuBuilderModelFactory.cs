/*
 * Declares menu-model preparation: listing controller names and a controller's actions, converting
 * Menus to MenuModel singly or as a query, and building Menus from MenuModel.
 */
using System.Collections.Generic;
using System.Linq;
using Web.Framework.Common.Domain.Schema;
using Web.Framework.Common.Models;

namespace Web.Framework.Common.Factories
{
    public interface IMenuBuilderModelFactory
    {
        List<string> GetAllController();
        List<string> GetAction(string controllerName);
        MenuModel PrepareMenuModelFactory(Menus menuModel);
        IQueryable<MenuModel> PrepareListMenuModelFactory();
        Menus PrepareCreateMenuModelFactory(MenuModel item);
        Menus PrepareUpdateMenuModelFactory(MenuModel item);
    }
}
