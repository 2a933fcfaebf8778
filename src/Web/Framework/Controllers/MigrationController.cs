/*
 * MVC controller that serves a view and an action applying all pending database migrations through
 * the injected IMigrationManager.
 */
using FluentMigrator.Runner.Generators;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Web.Mvc;
using Web.Framework.Common.Infrastructure.Services.Interfaces;

namespace Web.Framework.Controllers
{
    public class MigrationController : Controller
    {
        private readonly IMigrationManager _migrationManager;

        public MigrationController(IMigrationManager migrationManager)
        {
            _migrationManager = migrationManager;
        }
        public ActionResult Index()
        {
            return View();
        }

        /// <summary>
        /// Returns void, so MVC sends an empty response; migration failures propagate after
        /// MigrationManager logs them.
        /// </summary>
        public void Migration()
        {
            _migrationManager.Run();
        }
        private void UpdateDatabase(IServiceProvider serviceProvider)
        {
        }
    }
}
