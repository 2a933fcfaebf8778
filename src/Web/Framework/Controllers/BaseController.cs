/*
 * Empty MVC controller base, adding nothing to the framework Controller.
 */
using System.Web.Mvc;

namespace Web.Framework.Controllers
{
    public class BaseController : Controller
    {
    }
}
