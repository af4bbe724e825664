/*
 * A Container subtype that adds no members of its own.
 */
namespace LanvaLix.Operations
{
    public class TVContainer : Container
    {
    }
}
