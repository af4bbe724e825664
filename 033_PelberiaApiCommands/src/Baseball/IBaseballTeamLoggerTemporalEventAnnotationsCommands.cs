/*
 * Defines the team-logger temporal event annotation commands, combining the annotation commands
 * and generic read/write for the same type with a paged read per game.
 */
using LanvaLix;
using LanvaLix.Annotation;

namespace Pelberia.Api.Commands.Baseball;

public interface IBaseballTeamLoggerTemporalEventAnnotationsCommands : IAnnotationCommands<BaseballTeamLoggerTemporalEventAnnotation>, IReadWriteCommands<BaseballTeamLoggerTemporalEventAnnotation>
{
    Task<PagedResponse<BaseballTeamLoggerTemporalEventAnnotation>> GetByGame(string gameId, int? skip = null, int? take = null, CancellationToken cancellationToken = default);
}
