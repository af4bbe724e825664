/*
 * Names the kinds of item that can appear in a recently opened list.
 */
namespace Pelberia.Editor.Model.Configuration;

public enum RecentlyOpenItemType
{
    CustomEdit,
    SourceEdit,
    TaggingTemplate,
    TeamEdit
}
