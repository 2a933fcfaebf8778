// Stand-in for RazorGenerator.Mvc (not served here): serves the Razor views compiled into an
// assembly (types with PageVirtualPathAttribute); other lookups fall through to the next engine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Mvc;
using System.Web.WebPages;

namespace RazorGenerator.Mvc
{
    public class PrecompiledMvcEngine : IViewEngine, IVirtualPathFactory
    {
        private readonly Dictionary<string, Type> _views;
        private readonly DateTime _assemblyTime;

        public PrecompiledMvcEngine(Assembly assembly)
        {
            _assemblyTime = File.GetLastWriteTimeUtc(assembly.Location);
            _views = assembly.GetTypes()
                .Select(t => new { Type = t, Path = t.GetCustomAttribute<PageVirtualPathAttribute>()?.VirtualPath })
                .Where(v => v.Path != null)
                .ToDictionary(v => v.Path, v => v.Type, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// When set, a physical view newer than the assembly wins over the compiled one.
        /// </summary>
        public bool UsePhysicalViewsIfNewer { get; set; }

        /// <summary>
        /// masterName and useCache are ignored, and only the controller's folder and Shared are
        /// searched. RazorGenerator's engine, built on the MVC virtual-path engine, also searches
        /// area locations, applies the master view and caches lookups.
        /// </summary>
        public ViewEngineResult FindView(ControllerContext controllerContext, string viewName, string masterName, bool useCache)
            => Find(controllerContext, viewName);

        public ViewEngineResult FindPartialView(ControllerContext controllerContext, string partialViewName, bool useCache)
            => Find(controllerContext, partialViewName);

        public void ReleaseView(ControllerContext controllerContext, IView view)
        {
        }

        public bool Exists(string virtualPath) => Lookup(virtualPath) != null;

        public object CreateInstance(string virtualPath) => Activator.CreateInstance(Lookup(virtualPath));

        private ViewEngineResult Find(ControllerContext controllerContext, string name)
        {
            var controller = controllerContext.RouteData.GetRequiredString("controller");
            var paths = new[] { $"~/Views/{controller}/{name}.cshtml", $"~/Views/Shared/{name}.cshtml" };
            var path = paths.FirstOrDefault(p => Lookup(p) != null);
            return path == null
                ? new ViewEngineResult(paths)
                : new ViewEngineResult(new PrecompiledView(path, _views[path]), this);
        }

        private Type Lookup(string virtualPath)
        {
            if (!_views.TryGetValue(virtualPath, out var type))
                return null;
            var physical = HttpContext.Current?.Server.MapPath(virtualPath);
            return UsePhysicalViewsIfNewer && File.Exists(physical) && File.GetLastWriteTimeUtc(physical) > _assemblyTime ? null : type;
        }

        private class PrecompiledView : IView
        {
            private readonly string _path;
            private readonly Type _type;

            public PrecompiledView(string path, Type type)
            {
                _path = path;
                _type = type;
            }

            public void Render(ViewContext viewContext, TextWriter writer)
            {
                var page = (WebViewPage)Activator.CreateInstance(_type);
                page.VirtualPath = _path;
                page.ViewContext = viewContext;
                page.ViewData = viewContext.ViewData;
                page.InitHelpers();
                page.ExecutePageHierarchy(new WebPageContext(viewContext.HttpContext, page, null), writer, null);
            }
        }
    }
}
