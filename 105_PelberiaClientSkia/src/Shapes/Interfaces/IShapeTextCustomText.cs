/*
 * Flag that records whether custom text has been applied.
 */
namespace Pelberia.Client.Skia.Shapes.Interfaces;

public interface IShapeTextCustomText
{
    bool CustomTextApplied { get; set; }
}
