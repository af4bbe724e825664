/*
 * Lets sports content report whether it is enabled through one flag.
 */
namespace Pelberia.Editor.Services.Sport
{
    public interface IEnabledSportsContent
    {
        bool IsEnabled { get; }
    }
}
