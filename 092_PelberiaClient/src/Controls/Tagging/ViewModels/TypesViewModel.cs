/*
 * Defines the selectable tag shape types as id/display-name pairs; Types holds the regular choices
 * and AllTypes adds the separate ShellType entry.
 */
using Pelberia.Client.Skia.Primitives;

namespace Pelberia.Client.Controls.Tagging.ViewModels;

public class TypesViewModel
{
    public static TypeItem ShellType = new()
    {
        Id = ShapeType.Shell,
        Name = "Shell",
    };

    public static TypeItem[] Types =
    [
        new TypeItem()
        {
            Id = ShapeType.AutoClip,
            Name = "Auto Clip",
        },
        new TypeItem()
        {
            Id = ShapeType.ManualClip,
            Name = "Manual Clip",
        },
        new TypeItem()
        {
            Id = ShapeType.TextBox,
            Name = "Label",
        },
    ];

    /// <summary>
    /// ShellType is appended after the three entries in Types, so it comes last in AllTypes and is
    /// never part of Types itself.
    /// </summary>
    public static IEnumerable<TypeItem> AllTypes => Types.Concat([ShellType]);

    public class TypeItem
    {
        public ShapeType Id { get; set; }
        public string Name { get; set; }
    }
}
