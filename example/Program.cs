using System;
using System.Linq;
using System.Reflection;

namespace Example
{
    /// <summary>
    /// Plays the engine's part: `dotnet run --project example -- &lt;scene&gt; [args]` runs the class
    /// `Example.Scenes.&lt;Scene&gt;Scene` (its static `Run(string[] args)`), which builds what a scene would
    /// hold, steps the stand-in engine loop and prints what the project's code did.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            var scenes = typeof(Program).Assembly.GetTypes()
                .Where(t => t.Namespace == "Example.Scenes" && t.Name.EndsWith("Scene") && t.GetMethod("Run", BindingFlags.Public | BindingFlags.Static) != null)
                .ToDictionary(t => t.Name.Substring(0, t.Name.Length - "Scene".Length).ToLowerInvariant());
            if (args.Length == 0 || !scenes.ContainsKey(args[0].ToLowerInvariant()))
            {
                Console.Error.WriteLine("usage: dotnet run --project example -- <scene> [args]");
                Console.Error.WriteLine("scenes: " + string.Join(", ", scenes.Keys.OrderBy(k => k)));
                return 2;
            }
            var run = scenes[args[0].ToLowerInvariant()].GetMethod("Run", BindingFlags.Public | BindingFlags.Static);
            object result = run.Invoke(null, new object[] { args.Skip(1).ToArray() });
            return result is int code ? code : 0;
        }
    }
}
