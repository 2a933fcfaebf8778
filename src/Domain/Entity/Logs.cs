using Web.Framework.Common.Domain.Schema;

namespace Web.Framework.Common.Domain.Entity
{
    /// <summary>
    /// One logged request: the route's controller and action, the HTTP method and the error text.
    /// </summary>
    public class Logs : BaseEntity
    {
        public string Action { get; set; }
        public string Controller { get; set; }
        public string Errors { get; set; }
        public string Method { get; set; }
    }
}
