using Web.Framework.Common.Domain.Schema;

namespace Web.Framework.Common.Domain.Identity
{
    /// <summary>
    /// An external login of the user with UserId.
    /// </summary>
    public class UserLogins : BaseEntity
    {
        public string UserId { get; set; }
        public string LoginProvider { get; set; }
        public string ProviderKey { get; set; }
    }
}
