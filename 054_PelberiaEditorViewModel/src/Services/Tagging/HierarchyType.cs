/*
 * Names the levels at which event tags can be grouped, as selected in GetEventTagsInHierarchy.
 */
namespace Pelberia.Editor.ViewModel.Services.Tagging
{
    public enum HierarchyType
    {
        Team,
        Player,
        Possession,
        PlayType,
        PlayCall
    }
}
