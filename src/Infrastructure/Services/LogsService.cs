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
            var Action = HttpContext.Current.Request.RequestContext.RouteData.Values["Action"].ToString();
            var Controller = HttpContext.Current.Request.RequestContext.RouteData.Values["Controller"].ToString();

            item.Action = Action;
            item.Controller = Controller;
            _logsRepo.Insert(item);
        }

        public void LogError()
        {
            try
            {
                var Action = HttpContext.Current.Request.RequestContext.RouteData.Values["Action"].ToString();
                var Controller = HttpContext.Current.Request.RequestContext.RouteData.Values["Controller"].ToString();
                _logsRepo.Insert(new Logs()
                {
                    Action = Action,
                    Controller = Controller,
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
                var Action = HttpContext.Current.Request.RequestContext.RouteData.Values["Action"].ToString();
                var Controller = HttpContext.Current.Request.RequestContext.RouteData.Values["Controller"].ToString();
                _logsRepo.Insert(new Logs()
                {
                    Action = Action,
                    Controller = Controller,
                    Errors = errorMessage,
                    Method = HttpContext.Current.Request.HttpMethod
                });
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                throw new InvalidOperationException(errorMessage, e);
            }
        }
    }
}
