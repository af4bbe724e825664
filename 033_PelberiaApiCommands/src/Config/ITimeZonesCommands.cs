/*
 * Read-only commands for time zone configuration entities.
 */
namespace Pelberia.Api.Commands.Config
{
    public interface ITimeZonesCommands : IReadOnlyCommands<LanvaLix.Config.TimeZone>
    {
    }
}
