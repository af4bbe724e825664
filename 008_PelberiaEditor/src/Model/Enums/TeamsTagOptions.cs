/*
 * Controls how team tags are included: all of them, all but defense, or none.
 */
namespace Pelberia.Editor.Model.Enums;

public enum TeamsTagOptions
{
    All,
    SkipDefense,
    None
}
