/*
 * Registers a precompiled Razor view engine for this assembly before the application starts,
 * through the WebActivatorEx attribute.
 */
using System.Web;
using System.Web.Mvc;
using System.Web.WebPages;
using Web.Framework;
using RazorGenerator.Mvc;

[assembly: WebActivatorEx.PreApplicationStartMethod(typeof(RazorGeneratorMvcStart), "Start")]

namespace Web.Framework
{
    public static class RazorGeneratorMvcStart
    {
        public static void Start()
        {
            // Physical view files replace the compiled ones only when they are newer and the
            // request is local.
            var engine = new PrecompiledMvcEngine(typeof(RazorGeneratorMvcStart).Assembly)
            {
                UsePhysicalViewsIfNewer = HttpContext.Current.Request.IsLocal
            };

            // Inserting at index 0 makes MVC search this engine before the default engines.
            ViewEngines.Engines.Insert(0, engine);

            // StartPage lookups are done by WebPages. 
            VirtualPathFactoryManager.RegisterVirtualPathFactory(engine);
        }
    }
}
