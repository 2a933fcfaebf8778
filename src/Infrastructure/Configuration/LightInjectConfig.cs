/*
 * Declares an empty LightInjectConfig class with no members or behaviour.
 */
namespace Web.Framework.Common.Infrastructure.Configuration
{
    public class LightInjectConfig
    {
    }
}
