/*
 * Implemented by views to report whether a mouse event starts an operation, and to create that
 * operation.
 */
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Layout;
using SkiaSharp;

namespace Pelberia.Client.Controls.Timeline
{
    public interface IOperationProvider
    {
        IOperation? GetOperation(MouseEventData eventData);
        bool CanOperate(MouseEventData eventData);
    }
}
