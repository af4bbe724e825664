/*
 * Recycling generator for PositionListBoxItem containers that hands each container, with its item,
 * to the owning PositionListBox for preparation; ContentControl.ContentTemplateProperty is always
 * used as the template property.
 */
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.Generators;
using Avalonia.LogicalTree;
using Avalonia.Controls.Primitives;

namespace Pelberia.Controls.Generators
{
    public class PositionListBoxContainerGenerator<T> : RecyclingItemContainerGenerator<T> where T : PositionListBoxItem, new()
    {
        private PositionListBox _owner;
        public PositionListBoxContainerGenerator(
            PositionListBox owner,
            AvaloniaProperty contentProperty)
            : base(owner, contentProperty, ContentControl.ContentTemplateProperty)
        {
            _owner = owner;
        }

        protected override Control CreateContainer(object item)
        {
            // The cast holds because T derives from PositionListBoxItem; the base may return a
            // fresh or a recycled container.
            var positionListBoxItem = (PositionListBoxItem)base.CreateContainer(item);
            // Runs for both fresh and recycled containers.
            _owner.PrepareContainerInternal(positionListBoxItem, item);
            return positionListBoxItem;
        }
    }
}
