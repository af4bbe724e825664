/*
 * Read-only commands for the stored country entities.
 */
using LanvaLix.Config;

namespace Pelberia.Api.Commands.Config
{
    public interface ICountriesCommands : IReadOnlyCommands<Country>
    {
    }
}
