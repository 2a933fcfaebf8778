using System;

namespace Web.Framework.Common.Attributes
{
    /// <summary>
    /// Only one attribute is allowed per member.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field |
                    AttributeTargets.Parameter, AllowMultiple = false)]
    public class TSFluentMigratorAttribute : Attribute
    {
        public PropertySort PropertySort { get; }
        
        /// <summary>
        /// System Tracker that automatically create a column base on your Model Object
        /// </summary>
        /// <param name="maxLength">Max length of the column</param>
        /// <param name="nullable">If the column is nullable or not</param>
        public TSFluentMigratorAttribute(int maxLength = 0, bool nullable = true)
        {
            MaxLength = maxLength;
            Nullable = nullable;
        }

        /// <summary>
        /// Building default column
        /// </summary>
        /// <param name="propertySort"> place column to top or bottom</param>
        public TSFluentMigratorAttribute(PropertySort propertySort)
        {
            this.PropertySort = propertySort;
        }
        

        /// <summary>
        /// The Max Length of the column
        /// </summary>
        public int MaxLength { get; }

        /// <summary>
        /// If column is Null or it has not
        /// </summary>
        public bool Nullable { get; }
    }
}
