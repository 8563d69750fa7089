/*
 * Turns script text into a Script of syntax nodes using Sprache combinators exposed as virtual
 * properties. Parse and ParseWithExternalVariables clean the text and run EntryPoint, which reads
 * blocks of expressions and if statements until the whole input is consumed. Expressions are built
 * from literals, operators, class method calls limited to what AvaliableClassMethods reports, and
 * variable declarations, reads and sets. The shared variables list decides which identifiers count
 * as declared: declarations need a new name, while reads and sets need a known one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MojoSharp.Common;
using MojoSharp.Syntax;
using MojoSharp.Utils;
using Sprache;

namespace MojoSharp.Parseator
{
    /// <summary>
    /// Every property builds a new parser each time it is accessed. The grammar refers to itself,
    /// since operators contain parenthesized operators. This only terminates because those
    /// references sit in a later from clause, which query syntax turns into a lambda run during
    /// parsing. Moving one into a first clause or a direct Or argument would recurse while the
    /// parser is being built.
    /// </summary>
    public class Parser
    {
        /// <summary>
        /// Names declared so far. Parse clears the list, but ParseWithExternalVariables keeps it,
        /// so names added through AddVariable beforehand stay known.
        /// </summary>
        private readonly List<string> variables = new List<string>();

        /// <summary>
        /// Exactly one operator sits between two operands, and an operand cannot itself be an
        /// operation unless it is parenthesized. There is no precedence or chaining: "(1 + 2) * 3"
        /// parses as one operation, but "1 + 2 + 3" does not.
        /// </summary>
        public virtual Parser<BinaryOperationSyntax> BinaryOperation => from left in Sprache.Parse.Token(this.AllowedExpresionForOperator)
            from operation in Sprache.Parse.Token(this.BinaryOperationType)
            from right in Sprache.Parse.Token(this.AllowedExpresionForOperator)
            select new BinaryOperationSyntax(operation, left, right);

        /// <summary>
        /// Or restarts each alternative from the same position, and the first match wins. "&gt;="
        /// and "&lt;=" must stay ahead of "&gt;" and "&lt;", otherwise "&gt;=" would yield Greater
        /// and leave "=" unread.
        /// </summary>
        public virtual Parser<BinaryOperationId> BinaryOperationType => Sprache.Parse.String("==").Return(BinaryOperationId.Equal)
            .Or(Sprache.Parse.String(">=").Return(BinaryOperationId.GreaterEquals))
            .Or(Sprache.Parse.String("<=").Return(BinaryOperationId.LessEquals))
            .Or(Sprache.Parse.String(">").Return(BinaryOperationId.Greater))
            .Or(Sprache.Parse.String("<").Return(BinaryOperationId.Less))
            .Or(Sprache.Parse.String("+").Return(BinaryOperationId.Addition))
            .Or(Sprache.Parse.String("-").Return(BinaryOperationId.Substraction))
            .Or(Sprache.Parse.String("*").Return(BinaryOperationId.Multiplication))
            .Or(Sprache.Parse.String("/").Return(BinaryOperationId.Division))
            .Or(Sprache.Parse.String("and").Return(BinaryOperationId.And))
            .Or(Sprache.Parse.String("or").Return(BinaryOperationId.Or));

        /// <summary>
        /// Zero or more expressions in a row. Expression has no if alternative, so an if body
        /// cannot contain another if.
        /// </summary>
        public virtual Parser<BlockSyntax> Block => Sprache.Parse.XMany(this.Expression)
            .Select(value => new BlockSyntax(value));

        /// <summary>
        /// A script is a sequence of blocks and if statements; XMany fails if an item fails after
        /// consuming input, and End fails on what is left unread instead of silently stopping.
        /// </summary>
        public virtual Parser<IEnumerable<Syntax.Syntax>> EntryPoint => Sprache.Parse.XMany(Sprache.Parse.Or<Syntax.Syntax>(this.Block, this.If))
            .End();

        /// <summary>
        /// Alternatives are tried in nesting order and the first success wins: class method,
        /// binary, unary, literal, global declaration, declaration, set, get. Binary is tried
        /// before its plain operands so that "1 + 2" is not taken as the literal 1. Each Named
        /// label names its alternative in parse error messages.
        /// </summary>
        public virtual Parser<ExpressionSyntax> Expression => Sprache.Parse.Named(Sprache.Parse.Or<Syntax.Syntax>(Sprache.Parse.Named(Sprache.Parse.Or<Syntax.Syntax>(Sprache.Parse.Named(
            Sprache.Parse.Or<Syntax.Syntax>(Sprache.Parse.Named(Sprache.Parse.Or<Syntax.Syntax>(Sprache.Parse.Named(Sprache.Parse.Or<Syntax.Syntax>(Sprache.Parse.Named(
                                              Sprache.Parse.Or<Syntax.Syntax>(
                                                  Sprache.Parse.Named(
                                                      Sprache.Parse
                                                          .Or<Syntax.Syntax>(Sprache.Parse.Named(ClassMethod, "Class Method"), BinaryOperation),
                                                      "Binary"), UnaryOperation), "Unary"), Literal), "Literal"),
                         GlobalVariableDeclaration), "Global Var"), VariableDeclaration), "Var"), VariableSet),
            "Var Set"), VariableGet), "Var Get").Select(value => new ExpressionSyntax(value));

        /// <summary>
        /// The form is if ( condition ) block endif. The condition may be any Expression, and there
        /// is no else branch.
        /// </summary>
        public virtual Parser<IfSyntax> If => from ifText in Sprache.Parse.Token(Sprache.Parse.String("if"))
            from lPar in Sprache.Parse.Token(Sprache.Parse.Char('('))
            from cond in this.Expression
            from rPar in Sprache.Parse.Token(Sprache.Parse.Char(')'))
            from block in this.Block
            from endif in Sprache.Parse.Token(Sprache.Parse.String("endif"))
            select new IfSyntax(cond, block);

        /// <summary>
        /// Booleans are tried before text and numbers. The result is rewrapped from the inner
        /// LiteralSyntax's Token.
        /// </summary>
        public virtual Parser<LiteralSyntax> Literal =>
            Sprache.Parse.Or(this.Boolean, this.Text).Or(this.Number).Select(value => new LiteralSyntax(value.Token));

        public virtual Parser<LiteralSyntax> Boolean => Sprache.Parse.Or(this.True, this.False)
            .Select(value => new LiteralSyntax(value.Token));

        /// <summary>
        /// Token skips whitespace around the keyword, and Text turns the matched characters into
        /// the string "true".
        /// </summary>
        public virtual Parser<LiteralSyntax> True => Sprache.Parse.Text(Sprache.Parse.Token(Sprache.Parse.String("true")))
            .Select(v => new LiteralSyntax(v));

        public virtual Parser<LiteralSyntax> False => Sprache.Parse.Text(Sprache.Parse.Token(Sprache.Parse.String("false")))
            .Select(v => new LiteralSyntax(v));

        /// <summary>
        /// Parse.Number takes every leading digit, so a fractional part can only follow a dot. For
        /// "3.14", header is 3 and floating is 14, rebuilt as "3.14". For "5.", the dot is consumed
        /// but the result is "5". No whitespace is skipped here.
        /// </summary>
        public virtual Parser<LiteralSyntax> Number =>
            from header in Sprache.Parse.Number
            from dot in Sprache.Parse.Optional(Sprache.Parse.Char('.'))
            from floating in Sprache.Parse.Optional(Sprache.Parse.Number)
            select new LiteralSyntax(header + (floating.IsDefined ? "." + floating.Get() : ""));

        /// <summary>
        /// Reads a double-quoted string with no escapes. The content ends at the next quote, and
        /// the quotes themselves are dropped.
        /// </summary>
        public virtual Parser<LiteralSyntax> Text =>
            from open in Sprache.Parse.Char('"')
            from content in Sprache.Parse.Text(Sprache.Parse.Many(Sprache.Parse.CharExcept('"')))
            from close in Sprache.Parse.Char('"')
            select new LiteralSyntax(content);

        /// <summary>
        /// The method parser is built from the class name just parsed, so a method only matches if
        /// AvaliableClassMethods lists it for that class.
        /// </summary>
        public virtual Parser<ClassMethodSyntax> ClassMethod =>
            from cls in ClassName
            from dot in Sprache.Parse.Token(Sprache.Parse.Char('.'))
            from method in MethodFromClass(cls)
            from open in Sprache.Parse.Token(Sprache.Parse.Char('('))
            from par in Parameters
            from close in Sprache.Parse.Token(Sprache.Parse.Char(')'))
            select new ClassMethodSyntax(cls, method, par);

        /// <summary>
        /// Where rejects identifiers that GetAvaliableObjects does not report, so Expression falls
        /// through to its next alternative.
        /// </summary>
        public virtual Parser<string> ClassName => Sprache.Parse
            .Token(Sprache.Parse.Identifier(Sprache.Parse.Letter, Sprache.Parse.LetterOrDigit))
            .Where(obj => AvaliableClassMethods.GetAvaliableObjects().Contains(obj));

        public virtual Parser<string> MethodFromClass(string cls)
        {
            return Sprache.Parse
                .Token(Sprache.Parse.Identifier(Sprache.Parse.Letter, Sprache.Parse.LetterOrDigit))
                .Where(method => AvaliableClassMethods.GetAvaliableMethods(cls).Contains(method));
        }

        /// <summary>
        /// A missing argument list becomes an empty list rather than an undefined option, so "()"
        /// yields no parameters.
        /// </summary>
        public virtual Parser<IEnumerable<ExpressionSyntax>> Parameters => Sprache.Parse
            .Optional(this.AllowedParameters
                .DelimitedBy(Sprache.Parse.Token(Sprache.Parse.Char(',')))).Select(values => values.GetOrElse(new List<ExpressionSyntax>()));

        /// <summary>
        /// Arguments may be method calls, single binary or unary operations, literals or variable
        /// reads, but not declarations or sets. Binary is tried before literal for the same reason
        /// as in Expression.
        /// </summary>
        public virtual Parser<ExpressionSyntax> AllowedParameters => Sprache.Parse.Or(Sprache.Parse.Or(Sprache.Parse.Or(Sprache.Parse.Or((Parser<Syntax.Syntax>)this.ClassMethod, this.BinaryOperation), this.UnaryOperation), this.Literal), this.VariableGet).Select(value => new ExpressionSyntax(value));

        /// <summary>
        /// Only "not" exists. Its operand has the same limits as binary operands, so "not not
        /// x.get" needs the inner not in parentheses: "not (not x.get)".
        /// </summary>
        public virtual Parser<UnaryOperationSyntax> UnaryOperation => from operation in Sprache.Parse.Token(this.UnaryOperationType)
            from value in Sprache.Parse.Token(this.AllowedExpresionForOperator)
            select new UnaryOperationSyntax(operation, value);

        public virtual Parser<ExpressionSyntax> AllowedExpresionForOperator
            => Sprache.Parse.Or(Sprache.Parse.Or(Sprache.Parse.Or((Parser<Syntax.Syntax>)this.ClassMethod, this.OperatorBetweenParenthesis), this.Literal), this.VariableGet).Select(value => new ExpressionSyntax(value));

        /// <summary>
        /// The parentheses may hold one operation, literal or variable read. A bare class method
        /// call is not accepted directly inside them.
        /// </summary>
        public virtual Parser<ExpressionSyntax> OperatorBetweenParenthesis => from lPar in Sprache.Parse.Token(Sprache.Parse.Char('('))
            from op in Sprache.Parse.Or(Sprache.Parse.Or(Sprache.Parse.Or((Parser<Syntax.Syntax>)this.UnaryOperation, this.BinaryOperation), this.Literal), this.VariableGet)
            from rPar in Sprache.Parse.Token(Sprache.Parse.Char(')'))
            select new ExpressionSyntax(op);

        public virtual Parser<UnaryOperationId> UnaryOperationType => Sprache.Parse.String("not").Return(UnaryOperationId.Not);

        /// <summary>
        /// The string "var " requires a space after the keyword. The name must be new and followed
        /// by a dot, as in "var x.".
        /// </summary>
        public virtual Parser<VariableSyntax> VariableDeclaration => from var in Sprache.Parse.Token(Sprache.Parse.String("var "))
            from name in this.DeclaringVariableName
            select new VariableSyntax(name, VariableOperationId.Declaration, this);

        /// <summary>
        /// Same form as VariableDeclaration but with "gvar ", producing a GlobalDeclaration node.
        /// </summary>
        public virtual Parser<VariableSyntax> GlobalVariableDeclaration => from var in Sprache.Parse.Token(Sprache.Parse.String("gvar "))
            from name in this.DeclaringVariableName
            select new VariableSyntax(name, VariableOperationId.GlobalDeclaration, this);

        /// <summary>
        /// A read is written "x.get" and only matches a name already in the variables list.
        /// </summary>
        public virtual Parser<VariableSyntax> VariableGet => from name in this.DeclaredVariableName
            from separator in Sprache.Parse.Char('.')
            from op in Sprache.Parse.Token(Sprache.Parse.String("get"))
            select new VariableSyntax(name, VariableOperationId.Get, this);

        /// <summary>
        /// The right side is a single operand, so "x = (1 + 2)" needs its parentheses.
        /// </summary>
        public virtual Parser<VariableSetSyntax> VariableSet => from name in this.DeclaredVariableName
            from op in Sprache.Parse.Token(Sprache.Parse.Char('='))
            from right in this.AllowedExpresionForOperator
            select new VariableSetSyntax(name, right, this);

        /// <summary>
        /// Like VariableGet, but accepts any identifier without checking the variables list.
        /// </summary>
        public virtual Parser<VariableSyntax> VariableGetUndeclaredVar => from name in Sprache.Parse.Token(Sprache.Parse.Identifier(Sprache.Parse.Letter, Sprache.Parse.LetterOrDigit))
                                                                          from separator in Sprache.Parse.Char('.')
                                                                          from op in Sprache.Parse.Token(Sprache.Parse.String("get"))
                                                                          select new VariableSyntax(name, VariableOperationId.Get, this);

        /// <summary>
        /// Like VariableSet, but accepts any identifier without checking the variables list.
        /// </summary>
        public virtual Parser<VariableSetSyntax> VariableSetUndeclaredVar => from name in Sprache.Parse.Token(Sprache.Parse.Identifier(Sprache.Parse.Letter, Sprache.Parse.LetterOrDigit))
                                                                             from op in Sprache.Parse.Token(Sprache.Parse.Char('='))
                                                                             from right in this.AllowedExpresionForOperator
                                                                             select new VariableSetSyntax(name, right, this);

        /// <summary>
        /// Where fails on a name that is already declared, so a second "var x." in the same parse
        /// is rejected. A dot must follow the name.
        /// </summary>
        public virtual Parser<string> DeclaringVariableName => from name in Sprache.Parse.Token(Sprache.Parse.Identifier(Sprache.Parse.Letter, Sprache.Parse.LetterOrDigit)).Where(name => !this.variables.Contains(name))
                                                               from separator in Sprache.Parse.Char('.')
                                                               select name;

        /// <summary>
        /// Reads and sets only match names already in the list; it is filled by AddVariable, which
        /// a declaration's VariableSyntax calls.
        /// </summary>
        public virtual Parser<string> DeclaredVariableName => Sprache.Parse.Token(Sprache.Parse.Identifier(Sprache.Parse.Letter, Sprache.Parse.LetterOrDigit)).Where(name => this.variables.Contains(name));

        /// <summary>
        /// Clearing first means declarations from an earlier call neither make names readable nor
        /// block redeclaring them. Sprache's Parse extension throws ParseException when EntryPoint
        /// fails, and ToList collects the statements.
        /// </summary>
        public Script Parse(string script)
        {
            this.variables.Clear();
            script = StringUtils.Clean(script);
            return new Script(this.EntryPoint.Parse(script).ToList());
        }

        /// <summary>
        /// Unlike Parse, this keeps the variables list, so names registered through AddVariable
        /// beforehand count as declared, as do any left over from an earlier parse.
        /// </summary>
        public Script ParseWithExternalVariables(string script)
        {
            script = StringUtils.Clean(script);
            return new Script(this.EntryPoint.Parse(script).ToList());
        }

        /// <summary>
        /// Once a name is added, it matches DeclaredVariableName and no longer matches
        /// DeclaringVariableName.
        /// </summary>
        public void AddVariable(string variableName)
        {
            this.variables.Add(variableName);
        }
    }
}
