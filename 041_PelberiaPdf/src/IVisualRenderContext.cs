/*
 * Declares a property holding the visual currently being rendered.
 */
using Avalonia;
using Avalonia.VisualTree;

namespace Pelberia.Pdf
{
    interface IVisualRenderContext
    {
        Visual Context { get; set; }
    }
}
