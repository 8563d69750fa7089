/*
 * Registers Vehicle.SetGear and Message.Show as callable class methods, parses the file named by
 * the first argument, and prints each statement through the recursive Print, indented two spaces
 * per level. A Sprache parse error prints its message and returns 1, and a missing argument
 * returns 2.
 */
using System;
using System.IO;
using System.Linq;
using MojoSharp.Common;
using MojoSharp.Parseator;
using MojoSharp.Syntax;

namespace Example.Scenes
{
    /// <summary>
    /// `script &lt;file&gt;`: registers the class methods an exercise may call, parses the script file and
    /// prints its syntax tree, or the parse error.
    /// </summary>
    public static class ScriptScene
    {
        public static int Run(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine("usage: script <file>");
                return 2;
            }
            AvaliableClassMethods.Add("Vehicle", "SetGear");
            AvaliableClassMethods.Add("Message", "Show");
            try
            {
                Script script = new Parser().Parse(File.ReadAllText(args[0]));
                foreach (var statement in script.Statements)
                {
                    Print(statement, 0);
                }
                return 0;
            }
            catch (Sprache.ParseException e)
            {
                Console.WriteLine("parse error: " + e.Message);
                return 1;
            }
        }

        private static void Print(Syntax node, int depth)
        {
            string pad = new string(' ', depth * 2);
            switch (node)
            {
                // An expression wrapper adds no line of its own; its value prints at the same
                // depth.
                case ExpressionSyntax e: Print(e.Value, depth); break;
                case BlockSyntax b: Console.WriteLine(pad + "block"); foreach (var e in b.Expressions) Print(e, depth + 1); break;
                case IfSyntax i: Console.WriteLine(pad + "if"); Print(i.Condition, depth + 1); Print(i.Block, depth + 1); break;
                case LiteralSyntax l: Console.WriteLine(pad + "literal " + l.Token); break;
                case BinaryOperationSyntax b: Console.WriteLine(pad + b.Operation); Print(b.Left, depth + 1); Print(b.Right, depth + 1); break;
                case UnaryOperationSyntax u: Console.WriteLine(pad + u.Operation); Print(u.Value, depth + 1); break;
                case VariableSyntax v: Console.WriteLine(pad + v.Operation + " " + v.Name); break;
                case VariableSetSyntax s: Console.WriteLine(pad + "Set " + s.Name); Print(s.Value, depth + 1); break;
                // Prints the parameter count in parentheses, then each parameter one level deeper;
                // node types not listed in this switch print nothing.
                case ClassMethodSyntax c: Console.WriteLine(pad + c.ClassName + "." + c.MethodName + "(" + c.Parameters.Count() + ")"); foreach (var p in c.Parameters) Print(p, depth + 1); break;
            }
        }
    }
}
