/*
 * Tag hierarchy levels, passed to ITagsInfoProvider.GetEventTagsInHierarchy to choose which tags
 * come back.
 */
namespace Pelberia.Editor.Model.Content.Interfaces;

public enum HierarchyType
{
    Team,
    Player,
    Possession,
    PlayType,
    PlayCall,
    Points,
    Periods
}
