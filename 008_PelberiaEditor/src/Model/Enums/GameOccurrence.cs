/*
 * Splits games into upcoming/live and recent.
 */
namespace Pelberia.Editor.Model.Enums;

public enum GameOccurrence
{
    UpcomingLive,
    Recent
}
