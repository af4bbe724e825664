/*
 * Builds in code the row shown for one selected item: a three-column grid holding the item's name,
 * an editable sub-tag box and a remove button. Each row's own bindings read the item, which is its
 * data context. Bindings made by ListBoxBinding read the enclosing ListBox's DataContext instead,
 * for Tab and RemoveFromResultCommand. Converters, geometry and brush come from FindResource, so
 * BuildSelectedItem must run where this dialog can reach those resources.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.ReactiveUI;
using ReactiveUI;
using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Client.Controls.Tagging.ViewModels;
using System;
using System.ComponentModel;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Pelberia.Client.Controls.Tagging.Avalonia;
using Pelberia.Client.Media.Sync;
using LanvaLix;
using Pelberia.Client.Reporting;
using DynamicData.Binding;
using Avalonia.Input;
using System.IO;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.VisualTree;
using Pelberia.Editor.View.Events;
using Pelberia.Themes;
using Pelberia.Themes.Avalonia.Behaviors;
using Pelberia.Editor.Infrastructure.Events;
using Avalonia.Xaml.Interactivity;
using Interaction = Avalonia.Xaml.Interactivity.Interaction;

namespace Pelberia.Editor.View.Dialogs
{
    public partial class SelectionDialog : DialogBase
    {
        private Control BuildSelectedItem()
        {
            // The star column takes the width left over after the two Auto columns, so a long name
            // is trimmed with an ellipsis instead of pushing the button out of view.
            var grid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitions("*,Auto,Auto")
            };
            grid.Classes.Add("GridItemHolderStyle");

            var nameText = new TextBlock
            {
                TextTrimming = TextTrimming.CharacterEllipsis
            };
            // The item's Model.Level goes through a converter to set the left margin of the name.
            nameText.Bind(TextBlock.MarginProperty, new Binding("Model.Level")
            {
                Converter = (IValueConverter)this.FindResource("SelectionDialogTagDefinitionMarginByLevelConverter")
            });

            var nameBinding = new MultiBinding
            {
                Converter = (IMultiValueConverter)this.FindResource("SelectionDialogItemDisplayNameConverter")
            };
            // A Binding with no path yields the item itself, so the converter gets the item and
            // the ListBox's Tab value together.
            nameBinding.Bindings.Add(new Binding());
            nameBinding.Bindings.Add(ListBoxBinding("DataContext.Tab"));
            nameText.Bind(TextBlock.TextProperty, nameBinding);

            var fontStyleBinding = new MultiBinding
            {
                Converter = (IMultiValueConverter)this.FindResource("SelectionDialogItemFontStyleConverter")
            };
            fontStyleBinding.Bindings.Add(new Binding());
            fontStyleBinding.Bindings.Add(ListBoxBinding("DataContext.Tab"));
            nameText.Bind(TextBlock.FontStyleProperty, fontStyleBinding);

            Interaction.GetBehaviors(nameText).Add(new TextBlockAutoToolTipWhenTrimmedBehavior());
            grid.Children.Add(nameText);

            var subTagBox = new TextBox
            {
                Width = 137,
                Margin = new Thickness(10, 0, 10, 0)
            };
            subTagBox.Classes.Add("TagDefinitionSubTag");
            Grid.SetColumn(subTagBox, 1);
            subTagBox.Bind(TextBox.TextProperty, new Binding("EditableSubTag"));

            // BoolConverters.And shows the box only when CanHaveEditableSubtag is true and
            // Category.Model.GenericItemType is null or empty.
            var subTagVisibleBinding = new MultiBinding
            {
                Converter = BoolConverters.And
            };
            subTagVisibleBinding.Bindings.Add(new Binding("CanHaveEditableSubtag"));
            subTagVisibleBinding.Bindings.Add(new Binding("Category.Model.GenericItemType")
            {
                Converter = StringConverters.IsNullOrEmpty
            });
            subTagBox.Bind(Visual.IsVisibleProperty, subTagVisibleBinding);

            Interaction.GetBehaviors(subTagBox).Add(new TextBoxTrimEndOnLostFocusBehavior());
            grid.Children.Add(subTagBox);

            var removeButton = new Button
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };
            removeButton.Classes.Add("RemoveButtonStyle");
            Grid.SetColumn(removeButton, 2);
            // The command lives on the ListBox's DataContext, not on the item, so it is found
            // through the ancestor. The parameter binding below passes the row's item to it.
            removeButton.Bind(Button.CommandProperty, ListBoxBinding("DataContext.RemoveFromResultCommand"));
            removeButton.Bind(Button.CommandParameterProperty, new Binding());
            ToolTip.SetTip(removeButton, "Remove Selection");

            // global:: and the full name are needed because the bare name Path here would resolve
            // to System.IO.Path.
            var removeIcon = new global::Avalonia.Controls.Shapes.Path
            {
                Data = (Geometry)this.FindResource("GenericRemove"),
                Fill = (IBrush)this.FindResource("P5")
            };

            // The 24 by 24 canvas sets the icon's own coordinate space, and the Viewbox scales it
            // to whatever size the button gives.
            var iconCanvas = new Canvas
            {
                Width = 24,
                Height = 24
            };
            iconCanvas.Children.Add(removeIcon);

            removeButton.Content = new Viewbox
            {
                Child = iconCanvas
            };
            grid.Children.Add(removeButton);

            return grid;
        }

        /// <summary>
        /// Returns a binding whose path is read from the nearest ListBox ancestor. For example,
        /// "DataContext.Tab" reads that ListBox's DataContext.Tab. It resolves only once the row
        /// sits under a ListBox in the visual tree.
        /// </summary>
        private static Binding ListBoxBinding(string path)
        {
            return new Binding(path)
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor)
                {
                    AncestorType = typeof(ListBox)
                }
            };
        }
    }
}
