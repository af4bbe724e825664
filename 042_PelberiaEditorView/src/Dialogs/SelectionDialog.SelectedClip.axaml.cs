/*
 * Gives the selection dialog a bindable selected-clip property and a helper that builds a name
 * label for list items.
 */
using Avalonia;
using System;
using Avalonia.Controls;
using Avalonia.Data;

namespace Pelberia.Editor.View.Dialogs
{
    public partial class SelectionDialog : DialogBase
    {
        /// <summary>
        /// As a styled property, the selected clip can be bound and styled.
        /// </summary>
        public static readonly  StyledProperty<IClip> SelectedClipProperty = 
            AvaloniaProperty.Register<SelectionDialog, IClip>(nameof(SelectedClip));

        public IClip SelectedClip
        {
            get => GetValue(SelectedClipProperty);
            set => this.SetValue(SelectedClipProperty, value);
        }

        private static TextBlock BuildNameItem(IServiceProvider serviceProvider)
        {
            var nameText = new TextBlock();
            // The "Name" path resolves against the block's data context, so the label shows each
            // item's own name.
            nameText.Bind(TextBlock.TextProperty, new Binding("Name"));
            return nameText;
        }
    }
}
