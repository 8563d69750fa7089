/*
 * Tags that tell the syntax nodes which binary, unary or variable operation they hold.
 */
namespace MojoSharp.Common
{
    public enum BinaryOperationId
    {
        Equal,
        GreaterEquals,
        LessEquals,
        Greater,
        Less,
        Addition,
        Substraction,
        Multiplication,
        Division,
        And,
        Or
    }

    public enum UnaryOperationId
    {
        Not
    }

    public enum VariableOperationId
    {
        Declaration,
        GlobalDeclaration,
        Get
    }
}
