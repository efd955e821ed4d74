// Stand-in for the installer program's MethodHandler, which calls a public static method of an assembly
// that it loads by name.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Installer
{
    public static class MethodHandler
    {
        /// <summary>
        /// Matches the arguments to the method's parameters by name and returns the method's result.
        /// </summary>
        public static object RunStaticMethod(string assemblyName, string typeName, string methodName, Dictionary<string, object> arguments)
        {
            var type = Assembly.Load(assemblyName).GetType(typeName, true);
            var method = type.GetMethod(methodName, BindingFlags.Public | BindingFlags.Static);
            if(method == null)
            {
                throw new MissingMethodException(typeName, methodName);
            }

            var parameters = method.GetParameters().Select(parameter => arguments[parameter.Name]).ToArray();
            return method.Invoke(null, parameters);
        }
    }
}
