/*
 * Builds the view models for menu pages and turns them back into Menus entities. For the edit form
 * it fills the choice lists. Controllers and their actions are found by scanning the loaded
 * assemblies with reflection. Icon names are read from App_Data/fontawesome.json. Parent menus
 * come from the menu service. The create and update steps only map fields, and update also stamps
 * UpdateOnUtc.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Mvc;
using Newtonsoft.Json;
using Web.Framework.Common.Domain.Schema;
using Web.Framework.Common.Infrastructure.Extension;
using Web.Framework.Common.Infrastructure.Services;
using Web.Framework.Common.Models;

namespace Web.Framework.Common.Factories
{
    public class MenuBuilderModelFactory : IMenuBuilderModelFactory
    {
        #region Fields

        private readonly IMenuBuilderService _menuBuilderService;

        #endregion

        #region Ctor

        public MenuBuilderModelFactory(IMenuBuilderService menuBuilderService)
        {
            _menuBuilderService = menuBuilderService;
        }

        #endregion
        #region Utilities

        /// <summary>
        /// Collects the name of every concrete Controller subclass in all loaded assemblies, with the
        /// "Controller" text removed, e.g. "MenuBuilderController" becomes "MenuBuilder".
        /// </summary>
        public List<string> GetAllController()
        {
            var controllers = AppDomain.CurrentDomain.GetAssemblies().SelectMany(x => x.GetTypes().Where(m => typeof(Controller).IsAssignableFrom(m) && !m.IsAbstract));
            // Replace removes every "Controller" in the name, not just the suffix, and controllers
            // with the same name in different namespaces give duplicate entries.
            return controllers.Select(x => x.Name.Replace("Controller", "")).ToList();
        }

        public List<string> GetAction(string controllerName)
        {
            // A null or empty name, as with a new menu that has no controller yet, gives an empty
            // list.
            if (string.IsNullOrEmpty(controllerName))
                return new List<string>();

            // The controller's name must match whole, so "Menu" does not match "MenuBuilder", and
            // only the first matching controller's public ActionResult methods are listed.
            var action = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(x => x.GetTypes().Where(g => g.Name.Replace("Controller", "") == controllerName.Replace("Controller", "")).Where(m => typeof(Controller).IsAssignableFrom(m)).Select(m => m.GetMethods(BindingFlags.Instance | BindingFlags.Public))).FirstOrDefault()?.Where(x => x.ReturnType.Name == "ActionResult").ToList();
            // Only methods whose declared return type is exactly ActionResult count, so ViewResult
            // or Task<ActionResult> methods are left out. The result is null when no controller
            // matches.
            return action?.Select(x => x.Name).ToList();
        }
        #endregion
        #region Methods

        public MenuModel PrepareMenuModelFactory(Menus menu)
        {
            // A null menu means a new entry, so a blank Menus gives empty fields and, with no
            // ControllerName, an empty action list.
            if (menu == null)
                menu = new Menus();
            var model = menu.ToModel<MenuModel>();
            model.Controllers = GetAllController();
            model.Actions = GetAction(menu.ControllerName);
            // The icon file is read and parsed on every call. It needs a live HttpContext for
            // MapPath, and its content must be a JSON array of strings.
            var json = JsonConvert.DeserializeObject<List<string>>(File.ReadAllText(HttpContext.Current.Server.MapPath("~/App_Data/fontawesome.json")));
            model.MenuIcons = json.Select(x => new MenuIconModel
            {
                FontName = x
            }).ToList();
            // Whatever GetAllMenus returns becomes the list of parent choices.
            model.ParentMenu = _menuBuilderService.GetAllMenus().ToModel<MenuModel>().ToList();
            return model;
        }

        public IQueryable<MenuModel> PrepareListMenuModelFactory()
        {
            return _menuBuilderService.GetAllMenus().ToModel<MenuModel>();
        }

        public Menus PrepareCreateMenuModelFactory(MenuModel item)
        {
            return item.ToModel<Menus>();
        }

        public Menus PrepareUpdateMenuModelFactory(MenuModel item)
        {
            var model = item.ToModel<Menus>();
            // Only the update path sets UpdateOnUtc, using UTC time.
            model.UpdateOnUtc = DateTime.UtcNow;
            return model;
        }
        #endregion
    }
}
