using System;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.SessionState;
using System.Linq;

namespace Web.Framework.Common.Factories
{
    public class ExternalControllerFactory : IControllerFactory
    {
        public IController CreateController(RequestContext requestContext, string controllerName)
        {
            // Scans every type in every loaded assembly on each request, then picks the first
            // whose name is the controller name followed by "Controller"; load order decides ties,
            // and Activator needs a public parameterless constructor.
            IController controller = AppDomain.CurrentDomain.GetAssemblies().SelectMany(x => x.GetTypes().Where(m => typeof(IController).IsAssignableFrom(m)))
                                                                           .Where(x => !x.IsAbstract)
                                                                           .Where(x => x.Name == controllerName + "Controller")
                                                                           .Select(x => (IController)Activator.CreateInstance(x)).FirstOrDefault();           
            // Null when nothing matches; MVC then reports the controller as not found.
            return controller;
        }

        public SessionStateBehavior GetControllerSessionBehavior(RequestContext requestContext, string controllerName)
        {
            return SessionStateBehavior.Default;
        }

        public void ReleaseController(IController controller)
        {
            // Only disposable controllers need cleanup; others are left to the garbage collector.
            var disposable = controller as IDisposable;
            if (disposable != null)
                disposable.Dispose();
        }
    }
}
