/*
 * Ties content to a game reference and a sport event reference.
 */
using LanvaLix.Sport;

namespace Pelberia.Editor.Model.Content.Interfaces;

public interface ISportsContextContent
{
    GameRef GameRef { get; }
    SportEventRef EventRef { get; }
}
