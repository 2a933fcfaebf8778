/*
 * Defines the Menus entity for navigation entries, a migration that creates its table, and the
 * builder that sets its key columns. Entries form a tree through ParentMenuId, point to a
 * controller and action, carry an icon, a published flag and a Sort value.
 */
using System.Web.DynamicData;
using FluentMigrator;
using FluentMigrator.Builders.Create.Table;
using TableAttribute = System.ComponentModel.DataAnnotations.Schema.TableAttribute;
using Web.Framework.Common.Domain.Builders;
using Web.Framework.Common.Infrastructure.Services.Interfaces;

namespace Web.Framework.Common.Domain.Schema
{
    [Table("Menus")]
    public class Menus : BaseEntity
    {
        public Menus()
        {
        }

        public string Menu { get; set; }
        public string ControllerName { get; set; }
        public string ActionName { get; set; }
        /// <summary>
        /// HasChild is a stored flag and is kept apart from whether other rows name this menu as
        /// their parent.
        /// </summary>
        public bool HasChild { get; set; }
        public string ParentMenuId { get; set; }
        public string MenuIcon { get; set; }
        public bool Published { get; set; }
        public int Sort { get; set; }
    }
    /// <summary>
    /// Up passes the Create builder to the migration manager, which applies MenuBuilder's column
    /// map; as an auto-reversing migration, Down drops the table again.
    /// </summary>
    [Migration(50000004L, "Menu")]
    public class MenuMapping : AutoReversingMigration
    {
        private readonly IMigrationManager _migrationManager;
        public MenuMapping(IMigrationManager migrationManager)
        {
            _migrationManager = migrationManager;
        }

        /// <summary>
        /// Collects the UP migration expressions
        /// </summary>
        public override void Up()
        {
            _migrationManager.BuildTable<Menus>(Create);
        }
    }
    public class MenuBuilder : TSEntityBuilder<Menus>
    {
        public override void MapEntity(CreateTableExpressionBuilder table)
        {
            // The database fills Id with a new GUID when an insert leaves it out.
            table.WithColumn("Id").AsString(128).PrimaryKey().WithDefault(SystemMethods.NewGuid);
            // Nullable, so a menu can be saved without a parent.
            table.WithColumn("ParentMenuId").AsString(128).Nullable();
        }
    }
}
