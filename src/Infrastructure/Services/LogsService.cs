/*
 * Records log entries through a Logs repository, stamping each with the current route's action and
 * controller names read from HttpContext. Insert completes an entry the caller built; the
 * parameterless LogError captures the server's last error, and the string overload logs a supplied
 * message. Both LogError forms catch failures and write them to the console, but only the string
 * overload then throws an InvalidOperationException wrapping the failure.
 */
using System;
using System.Web;
using Web.Framework.Common.Domain.Entity;
using Web.Framework.Common.Infrastructure.Services.Interfaces;

namespace Web.Framework.Common.Infrastructure.Services
{
    public class LogsService : ILogsService
    {
        private readonly IRepository<Logs> _logsRepo;
        public LogsService(IRepository<Logs> logsRepo)
        {
            _logsRepo = logsRepo;
        }

        public void Insert(Logs item)
        {
            // The route values must contain both keys, because ToString is called on them
            // directly; any Action or Controller already set on the item is overwritten.
            var action = HttpContext.Current.Request.RequestContext.RouteData.Values["Action"].ToString();
            var controller = HttpContext.Current.Request.RequestContext.RouteData.Values["Controller"].ToString();

            item.Action = action;
            item.Controller = controller;
            _logsRepo.Insert(item);
        }

        /// <summary>
        /// Any failure, including there being no last error to read, is swallowed after console
        /// output, so callers get no exception from this method.
        /// </summary>
        public void LogError()
        {
            try
            {
                var action = HttpContext.Current.Request.RequestContext.RouteData.Values["Action"].ToString();
                var controller = HttpContext.Current.Request.RequestContext.RouteData.Values["Controller"].ToString();
                _logsRepo.Insert(new Logs()
                {
                    Action = action,
                    Controller = controller,
                    Errors = HttpContext.Current.Server.GetLastError().Message,
                    Method = HttpContext.Current.Request.HttpMethod,
                });
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }

        public void LogError(string errorMessage)
        {
            try
            {
                var action = HttpContext.Current.Request.RequestContext.RouteData.Values["Action"].ToString();
                var controller = HttpContext.Current.Request.RequestContext.RouteData.Values["Controller"].ToString();
                _logsRepo.Insert(new Logs()
                {
                    Action = action,
                    Controller = controller,
                    Errors = errorMessage,
                    Method = HttpContext.Current.Request.HttpMethod
                });
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                // Keeps the caller's message as the exception message, with the logging failure as
                // the inner exception.
                throw new InvalidOperationException(errorMessage, e);
            }
        }
    }
}
