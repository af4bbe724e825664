/*
 * Chooses And or Or; numbering starts at 1, so zero has no name.
 */
namespace LanvaLix.Operations
{
    public enum UnitEvalOperator
    {
        And = 1,
        Or = 2
    }
}
