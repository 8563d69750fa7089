/*
 * Checks that Parser turns script text into a tree of Syntax nodes, or throws ParseException for
 * input it must reject. The static constructor registers the class methods that scripts may call
 * before any test parses. Each test then walks the result from Statements downward with two
 * helpers: At peels one ExpressionSyntax wrapper and asserts the node type, and Items opens a
 * block into an indexable array. The last test shows that variables added with AddVariable are
 * visible only through ParseWithExternalVariables.
 */
using System.Linq;
using MojoSharp.Common;
using MojoSharp.Parseator;
using MojoSharp.Syntax;
using Sprache;
using Xunit;

namespace Tests
{
    public class ParserTests
    {
        /// <summary>
        /// Runs once, before the first test touches the class, so every parse sees Vehicle.SetGear
        /// and Message.Show. The failure cases rely on other class and method pairs staying
        /// unregistered.
        /// </summary>
        static ParserTests()
        {
            AvaliableClassMethods.Add("Vehicle", "SetGear");
            AvaliableClassMethods.Add("Message", "Show");
        }

        /// <summary>
        /// Peels a single wrapper only. A parenthesised value is read through
        /// At&lt;ExpressionSyntax&gt; first, and the inner At then peels the second layer. The node
        /// is returned as T so a test can go straight into its members.
        /// </summary>
        private static T At<T>(Syntax node) where T : Syntax => Assert.IsType<T>(node is ExpressionSyntax e ? e.Value : node);

        /// <summary>
        /// Asserts that the node is a block, then copies its Expressions so tests can index them.
        /// </summary>
        private static Syntax[] Items(Syntax block) => At<BlockSyntax>(block).Expressions.ToArray<Syntax>();

        [Fact]
        public void ScriptParsesIntoTreeInOrder()
        {
            // The declaration and the assignment come back together as one BlockSyntax, the if
            // comes back as an IfSyntax, and the Message call comes back as a block of its own,
            // which gives three statements.
            var script = new Parser().Parse("var gear.\ngear = (1 + 2)\nif (gear.get >= 3)\n    Vehicle.SetGear(gear.get)\nendif\nMessage.Show(\"done\")\n");

            Assert.Equal(3, script.Statements.Count);
            var first = Items(script.Statements[0]);
            Assert.Equal(VariableOperationId.Declaration, At<VariableSyntax>(first[0]).Operation);
            var set = At<VariableSetSyntax>(first[1]);
            Assert.Equal("gear", set.Name);
            var sum = At<BinaryOperationSyntax>(At<ExpressionSyntax>(set.Value).Value);
            Assert.Equal(BinaryOperationId.Addition, sum.Operation);
            Assert.Equal("2", At<LiteralSyntax>(sum.Right).Token);
            var ifs = At<IfSyntax>(script.Statements[1]);
            var cond = At<BinaryOperationSyntax>(ifs.Condition);
            Assert.Equal(BinaryOperationId.GreaterEquals, cond.Operation);
            Assert.Equal(VariableOperationId.Get, At<VariableSyntax>(cond.Left).Operation);
            // The if body is itself a block. It holds just the call, whose single argument
            // gear.get comes back as a VariableSyntax named gear.
            var call = At<ClassMethodSyntax>(Items(ifs.Block).Single());
            Assert.Equal("Vehicle.SetGear", call.ClassName + "." + call.MethodName);
            Assert.Equal("gear", At<VariableSyntax>(call.Parameters.Single()).Name);
            Assert.Equal("Show", At<ClassMethodSyntax>(Items(script.Statements[2]).Single()).MethodName);
        }

        /// <summary>
        /// Every case must throw: a class that is not registered, a method registered only under
        /// another class, use of an undeclared variable, a repeated declaration, an unparenthesised
        /// sum on the right of an assignment, and an if with no endif.
        /// </summary>
        [Theory]
        [InlineData("Engine.Start()")]
        [InlineData("Vehicle.Show()")]
        [InlineData("x = 1")]
        [InlineData("Vehicle.SetGear(x.get)")]
        [InlineData("var x.\nvar x.")]
        [InlineData("var x.\nx = 1 + 2")]
        [InlineData("if (true)\nvar y.\n")]
        public void UnknownNamesAndUnreadInputFail(string text)
        {
            Assert.Throws<ParseException>(() => new Parser().Parse(text));
        }

        /// <summary>
        /// Each operator must map to its own id, so &gt;= gives GreaterEquals rather than being
        /// read as a shorter match.
        /// </summary>
        [Theory]
        [InlineData(">=", BinaryOperationId.GreaterEquals)]
        [InlineData("<=", BinaryOperationId.LessEquals)]
        [InlineData("or", BinaryOperationId.Or)]
        public void OperatorsReadWhole(string op, BinaryOperationId id)
        {
            var script = new Parser().Parse("var x.\nx = (x.get " + op + " 2)");

            // Index 1, because index 0 of the first block is the declaration of x.
            var value = At<VariableSetSyntax>(Items(script.Statements[0])[1]).Value;
            Assert.Equal(id, At<BinaryOperationSyntax>(At<ExpressionSyntax>(value).Value).Operation);
        }

        [Fact]
        public void LiteralsAndUnaryAsParameters()
        {
            // gvar yields GlobalDeclaration. The string literal keeps its inner double space and
            // comes back without quotes, and not on.get yields a unary Not node rather than a
            // literal.
            var script = new Parser().Parse("gvar on.\nVehicle.SetGear(3.5, \"a  b\", false, not on.get)");

            var items = Items(script.Statements[0]);
            Assert.Equal(VariableOperationId.GlobalDeclaration, At<VariableSyntax>(items[0]).Operation);
            var args = At<ClassMethodSyntax>(items[1]).Parameters.ToArray();
            Assert.Equal(new[] { "3.5", "a  b", "false" }, args.Take(3).Select(a => At<LiteralSyntax>(a).Token));
            Assert.Equal(UnaryOperationId.Not, At<UnaryOperationSyntax>(args[3]).Operation);
        }

        [Fact]
        public void IfBodyDeclaresForTheRestOfTheScript()
        {
            // A tab is accepted after var. The y declared inside the if body can still be assigned
            // after endif, giving a third block. An empty if on one line gives an empty body
            // block.
            var script = new Parser().Parse("var\tx.\nif (x.get)\n    var y.\nendif\ny = 2\n");

            Assert.Equal(new[] { typeof(BlockSyntax), typeof(IfSyntax), typeof(BlockSyntax) }, script.Statements.Select(s => s.GetType()));
            Assert.Empty(Items(At<IfSyntax>(new Parser().Parse("if (true) endif").Statements.Single()).Block));
        }

        [Fact]
        public void ExternalVariablesOnlyWithParseWithExternalVariables()
        {
            // The same parser instance accepts speed through ParseWithExternalVariables but still
            // rejects it through Parse.
            var parser = new Parser();
            parser.AddVariable("speed");

            Assert.Equal("speed", At<VariableSetSyntax>(Items(parser.ParseWithExternalVariables("speed = 4").Statements[0])[0]).Name);
            Assert.Throws<ParseException>(() => parser.Parse("speed = 4"));
        }
    }
}
