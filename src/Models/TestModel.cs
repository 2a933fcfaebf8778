/*
 * A single string property that TestModelValidator requires to be non-null.
 */
namespace Web.Framework.Common.Models
{
    public class TestModel
    {
        public string Test { get; set; }
    }
}
