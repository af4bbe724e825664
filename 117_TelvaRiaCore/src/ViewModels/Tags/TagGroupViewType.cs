/*
 * Names the groups of tag views, with None for no group.
 */
namespace TelvaRia.Core.ViewModels.Tags
{
    public enum TagGroupViewType
    {
        None,
        PelberiaTags,
        CustomerTags,
        PlayType,
        PlayResult
    }
}
