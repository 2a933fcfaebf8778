/*
 * Holds email and password strings plus a nullable remember-me flag, null when unset.
 */
using System.ComponentModel.DataAnnotations;

namespace Web.Framework.Common.Infrastructure.Models
{
    public class LoginModel
    {
        public string Email { get; set; }

        public string Password { get; set; }

        public bool? RememberMe { get; set; }
    }
}
