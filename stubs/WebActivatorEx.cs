// Stand-in for WebActivatorEx (not served here): System.Web runs Run at pre-start, and Run calls
// every method named by a WebActivatorEx.PreApplicationStartMethod attribute.
using System;
using System.Linq;
using System.Reflection;

[assembly: System.Web.PreApplicationStartMethod(typeof(WebActivatorEx.ActivationManager), "Run")]

namespace WebActivatorEx
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class PreApplicationStartMethodAttribute : Attribute
    {
        public PreApplicationStartMethodAttribute(Type type, string methodName)
        {
            Type = type;
            MethodName = methodName;
        }

        public Type Type { get; }
        public string MethodName { get; }
    }

    public static class ActivationManager
    {
        public static void Run()
        {
            // Only pre-start attributes are handled here; WebActivatorEx also runs post-start and
            // shutdown methods.
            foreach (var attribute in System.Web.Compilation.BuildManager.GetReferencedAssemblies().Cast<Assembly>()
                         .SelectMany(a => a.GetCustomAttributes<PreApplicationStartMethodAttribute>()))
                attribute.Type.GetMethod(attribute.MethodName, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Invoke(null, null);
        }
    }
}
