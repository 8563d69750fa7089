/*
 * Nodes of the script's syntax tree: each stores what its constructor is given and exposes it
 * through get-only properties. ExpressionSyntax wraps any node, so operations, ifs, blocks and
 * calls hold their operands as expressions, and a Script keeps its top-level statements in order.
 * Only VariableSyntax does more than store: building a declaration node registers its name with
 * the parser.
 */
using System.Collections.Generic;
using MojoSharp.Common;
using MojoSharp.Parseator;

namespace MojoSharp.Syntax
{
    /// <summary>
    /// A node of the syntax tree that the parser builds from an exercise script.
    /// </summary>
    public class Syntax
    {
    }

    public class ExpressionSyntax : Syntax
    {
        /// <summary>
        /// Operands and block entries can be a literal, an operation, a call or a variable alike
        /// through this wrapper.
        /// </summary>
        public ExpressionSyntax(Syntax value)
        {
            this.Value = value;
        }

        public Syntax Value { get; }
    }

    public class LiteralSyntax : Syntax
    {
        /// <summary>
        /// The token is kept as raw text; nothing here converts it to a number or strips quotes.
        /// </summary>
        public LiteralSyntax(string token)
        {
            this.Token = token;
        }

        public string Token { get; }
    }

    public class BinaryOperationSyntax : Syntax
    {
        public BinaryOperationSyntax(BinaryOperationId operation, ExpressionSyntax left, ExpressionSyntax right)
        {
            this.Operation = operation;
            this.Left = left;
            this.Right = right;
        }

        public BinaryOperationId Operation { get; }

        public ExpressionSyntax Left { get; }

        public ExpressionSyntax Right { get; }
    }

    public class UnaryOperationSyntax : Syntax
    {
        public UnaryOperationSyntax(UnaryOperationId operation, ExpressionSyntax value)
        {
            this.Operation = operation;
            this.Value = value;
        }

        public UnaryOperationId Operation { get; }

        public ExpressionSyntax Value { get; }
    }

    public class BlockSyntax : Syntax
    {
        /// <summary>
        /// The sequence is stored as given, so a lazy sequence would run again each time
        /// Expressions is enumerated.
        /// </summary>
        public BlockSyntax(IEnumerable<ExpressionSyntax> expressions)
        {
            this.Expressions = expressions;
        }

        public IEnumerable<ExpressionSyntax> Expressions { get; }
    }

    public class IfSyntax : Syntax
    {
        /// <summary>
        /// An if holds only a condition and one block; there is no else branch.
        /// </summary>
        public IfSyntax(ExpressionSyntax condition, BlockSyntax block)
        {
            this.Condition = condition;
            this.Block = block;
        }

        public ExpressionSyntax Condition { get; }

        public BlockSyntax Block { get; }
    }

    public class ClassMethodSyntax : Syntax
    {
        /// <summary>
        /// The class and method are kept as names; the parameters are stored unevaluated.
        /// </summary>
        public ClassMethodSyntax(string className, string methodName, IEnumerable<ExpressionSyntax> parameters)
        {
            this.ClassName = className;
            this.MethodName = methodName;
            this.Parameters = parameters;
        }

        public string ClassName { get; }

        public string MethodName { get; }

        public IEnumerable<ExpressionSyntax> Parameters { get; }
    }

    public class VariableSyntax : Syntax
    {
        /// <summary>
        /// A declaration makes its name known to the parser, so that the rest of the script can
        /// read and set it.
        /// </summary>
        public VariableSyntax(string name, VariableOperationId operation, Parser parser)
        {
            this.Name = name;
            this.Operation = operation;
            this.Parser = parser;
            // Declaration and GlobalDeclaration both register the name with the parser; Get only
            // refers to it.
            if (operation != VariableOperationId.Get)
            {
                parser.AddVariable(name);
            }
        }

        public string Name { get; }

        public VariableOperationId Operation { get; }

        public Parser Parser { get; }
    }

    public class VariableSetSyntax : Syntax
    {
        /// <summary>
        /// Unlike a declaration, a set registers nothing with the parser; the parser is only
        /// stored.
        /// </summary>
        public VariableSetSyntax(string name, ExpressionSyntax value, Parser parser)
        {
            this.Name = name;
            this.Value = value;
            this.Parser = parser;
        }

        public string Name { get; }

        public ExpressionSyntax Value { get; }

        public Parser Parser { get; }
    }

    /// <summary>
    /// A parsed script: its statements (blocks and ifs) in order.
    /// </summary>
    public class Script
    {
        /// <summary>
        /// The list is kept by reference, so later changes to it show in Statements.
        /// </summary>
        public Script(List<Syntax> statements)
        {
            this.Statements = statements;
        }

        public List<Syntax> Statements { get; }
    }
}
