/*
 * Contract for types tagged with a value of the Source enum.
 */
namespace LanvaLix
{
    public interface ISource
    {
        Source Source { get; set; }
    }
}
