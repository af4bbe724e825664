/*
 * Adds a nullable unsigned period and clock to sports content.
 */
namespace Pelberia.Editor.Services.Sport
{
    public interface IGameClockSportsContent
    {
        uint? Period { get; }
        uint? Clock { get; }
    }
}
