/*
 * Resolves a scraped Season into a ResolutionContainer of the sport Season; both types are named
 * Season, so each is fully qualified.
 */
using LanvaLix;
using LanvaLix.Scraped.Resolvers;
using LanvaLix.Scraped.Core;
using LanvaLix.Sport;
using System.Threading.Tasks;

namespace Pelberia.Api.Commands.Scraped
{
	public interface IScrapedSeasonCommands
	{
		Task<Response<ResolutionContainer<LanvaLix.Sport.Season>>> ResolveEntity(LanvaLix.Scraped.Core.Season item);
    }
}
