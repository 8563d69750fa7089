using System.Collections.Generic;

namespace MojoSharp.Common
{
    /// <summary>
    /// The classes and methods that a script may call, registered by the program before parsing.
    /// </summary>
    public static class AvaliableClassMethods
    {
        private static readonly Dictionary<string, List<string>> methods = new Dictionary<string, List<string>>();

        public static void Add(string obj, string method)
        {
            if (!methods.ContainsKey(obj))
            {
                methods[obj] = new List<string>();
            }

            methods[obj].Add(method);
        }

        public static IEnumerable<string> GetAvaliableObjects()
        {
            return methods.Keys;
        }

        public static IEnumerable<string> GetAvaliableMethods(string obj)
        {
            return methods.TryGetValue(obj, out var list) ? list : new List<string>();
        }
    }
}
