using Web.Framework.Common.Domain.Schema;

namespace Web.Framework.Common.Domain.Identity
{
    /// <summary>
    /// A claim held by the user with UserId.
    /// </summary>
    public class UserClaims : BaseEntity
    {
        public string UserId { get; set; }
        public string ClaimType { get; set; }
        public string ClaimValue { get; set; }
    }
}
