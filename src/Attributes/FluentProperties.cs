using System.Linq;
using System.Reflection;

namespace Web.Framework.Common.Attributes
{
    public class FluentProperties
    {
        public PropertyInfo PropertyInfo { get; set; }

        /// <summary>
        /// Column schema attribute declared on the property, if any
        /// </summary>
        public TSFluentMigratorAttribute TsFluentMigratorAttribute => (TSFluentMigratorAttribute)PropertyInfo.GetCustomAttributes(true).FirstOrDefault(x => x.GetType() == typeof(TSFluentMigratorAttribute));

        /// <summary>
        /// Get Base Entity of the source property
        /// </summary>
        public string BaseEntity => PropertyInfo.DeclaringType.Name;

    }
    
    /// <summary>
    /// Sort Type of the column
    /// </summary>
    public enum PropertySort
    {
        /// <summary>
        /// Put property in the last of the Column Order
        /// </summary>
        PutOnLast,
        
        /// <summary>
        /// Put property on the Top of the Column Order
        /// </summary>
        PutOnTop
    }
}
