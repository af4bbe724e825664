/*
 * Explicitly numbered properties-panel tabs, from General at 0 through Properties at 5.
 */
namespace Pelberia.Client.Controls.Tagging.ViewModels;

public enum TaggingPropertiesTabEnum
{
    General = 0,

    Style = 1,

    Canvas = 2,

    Tags = 3,

    Text = 4,

    Properties = 5
}
