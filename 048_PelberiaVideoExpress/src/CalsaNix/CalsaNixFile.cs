/*
 * Defines row state values and the Original and Current row versions.
 */
namespace CalsaNix
{
    public enum MRowState
    {
        Unchanged,
        Modified,
        Added,
        Deleted,
        Detached
    }

    public enum MRowVersion
    {
        Original = 0,
        Current = 1
    }
}
