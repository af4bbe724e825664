using System.Collections.Generic;
using ReactiveUI;
using Pelberia.Client.Skia.Shapes.Interfaces;

namespace Pelberia.Client.Controls.Skia.ViewModels
{
    /// <summary>
    /// Only subclasses can set IsFlushable and Description, through their protected setters; each
    /// concrete property type must supply IsEditable, Flush and IsDirtyTo.
    /// </summary>
    public abstract class BaseConfigPropertyViewModel : ReactiveObject
    {
        // Is config property flushable
        public bool IsFlushable { get; protected set; }

        // Config property description
        public string Description { get; protected set; }

        // Is config property editable
        public abstract bool IsEditable { get; }

        // Flush config property to shape
        public abstract void Flush(IShape toShape, IEnumerable<IShape> fromShapes);

        // Is config property value is dirty to given shape
        public abstract bool IsDirtyTo(IShape thisShape, IEnumerable<IShape> otherShapes);
    }
}
