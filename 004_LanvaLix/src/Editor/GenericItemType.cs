/*
 * Kinds of generic editor items, numbered 0 to 5 explicitly.
 */
namespace LanvaLix.Editor
{
    public enum GenericItemType
    {
        CustomTag = 0,
        SegmentType = 1,
        Player = 2,
        Team = 3,
        PlayCall = 4,
        SlideLayoutTemplate = 5
    }
}
