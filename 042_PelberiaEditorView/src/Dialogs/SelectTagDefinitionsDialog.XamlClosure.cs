/*
 * Builds the visual tree for one row of a selectable list as plain code: a check box, a trimmed
 * label and a pair of hover-only buttons, all placed in a three-column grid. Every binding and
 * resource lookup goes through the same two helpers, which resolve against the service provider
 * passed to Build_29. Each row reads its item from its own data context. Commands and dialog-wide
 * flags come from the data context of the nearest ancestor ListBox.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Xaml.Interactions.Core;
using Avalonia.Xaml.Interactivity;
using Pelberia.Themes.Avalonia.Behaviors;
using Pelberia.Themes.Avalonia.Controls;
using System;

namespace Pelberia.Editor.View.Dialogs;

public partial class SelectTagDefinitionsDialog : DialogBase
{
	private partial class XamlClosure_47
	{
		/// <summary>
		/// Creates a new, unshared row each time it is called and returns the root grid. Callers
		/// receive it as object.
		/// </summary>
		public static object Build_29(IServiceProvider serviceProvider)
		{
			// The columns are Auto, star and Auto, so the label takes the width left between the
			// check box and the buttons. The background has zero alpha, which makes the whole row
			// hit-testable, so a release over empty space still reaches the trigger below.
			var grid = new Grid
			{
				ColumnDefinitions = new ColumnDefinitions("Auto,*,Auto"),
				Margin = new Thickness(0.0, -5.0, 0.0, -5.0),
				Background = new ImmutableSolidColorBrush(0x00FFFFFFu)
			};
			grid.Classes.Add("GridItemHolderStyle");

			// A pointer release anywhere on the row runs the list's toggle command. The command
			// parameter is bound with an empty path, which passes the row's own item.
			var eventTriggerBehavior = new EventTriggerBehavior { EventName = "PointerReleased" };
			var invokeCommandAction = new InvokeCommandAction();
			invokeCommandAction.Bind(InvokeCommandActionBase.CommandProperty, CreateBinding(serviceProvider, "$parent[ListBox].DataContext.ToggleSelectionCommand"));
			invokeCommandAction.Bind(InvokeCommandActionBase.CommandParameterProperty, CreateBinding(serviceProvider, string.Empty));
			eventTriggerBehavior.Actions.Add(invokeCommandAction);
			Interaction.GetBehaviors(grid).Add(eventTriggerBehavior);

			var checkBox = new CheckBox { Name = "CheckBox" };
			grid.Children.Add(checkBox);
			checkBox.Bind(Button.CommandProperty, CreateBinding(serviceProvider, "$parent[ListBox].DataContext.ToggleSelectionCommand"));
			checkBox.Bind(Button.CommandParameterProperty, CreateBinding(serviceProvider, string.Empty));
			// The converter gets the item, the list's view model and ResultItemsCount. Including
			// the count means the checked state is re-evaluated whenever that count changes.
			var isCheckedBinding = new MultiBinding
			{
				Converter = (IMultiValueConverter)FindResource(serviceProvider, "SelectionDialogItemIsSelectedConverter"),
				Bindings =
				{
					CreateBinding(serviceProvider, string.Empty),
					CreateBinding(serviceProvider, "$parent[ListBox].DataContext"),
					CreateBinding(serviceProvider, "$parent[ListBox].DataContext.ResultItemsCount")
				}
			};
			checkBox.Bind(Avalonia.Controls.Primitives.ToggleButton.IsCheckedProperty, isCheckedBinding);

			var textBlock = new TextBlock { TextTrimming = TextTrimming.CharacterEllipsis };
			grid.Children.Add(textBlock);
			Grid.SetColumn(textBlock, 1);
			// The text colour follows the check box's IsChecked directly, because the binding's
			// Source is the check box rather than the data context.
			var foregroundBinding = new Binding("IsChecked")
			{
				Source = checkBox,
				Converter = (IValueConverter)FindResource(serviceProvider, "IsCheckedToForegroundConverter")
			};
			textBlock.Bind(TextBlock.ForegroundProperty, foregroundBinding);
			// The display name is computed from the item, the list's view model and the item's
			// EditableSubTag. It is recomputed when any of the three changes.
			var textBinding = new MultiBinding
			{
				Converter = (IMultiValueConverter)FindResource(serviceProvider, "SelectionDialogItemDisplayNameConverter"),
				Bindings =
				{
					CreateBinding(serviceProvider, string.Empty),
					CreateBinding(serviceProvider, "$parent[ListBox].DataContext"),
					CreateBinding(serviceProvider, "EditableSubTag")
				}
			};
			textBlock.Bind(TextBlock.TextProperty, textBinding);
			var fontStyleBinding = new MultiBinding
			{
				Converter = (IMultiValueConverter)FindResource(serviceProvider, "SelectionDialogItemFontStyleConverter"),
				Bindings =
				{
					CreateBinding(serviceProvider, string.Empty),
					CreateBinding(serviceProvider, "$parent[ListBox].DataContext")
				}
			};
			textBlock.Bind(TextBlock.FontStyleProperty, fontStyleBinding);
			// This behavior is attached after the trimming mode is set on the label.
			Interaction.GetBehaviors(textBlock).Add(new TextBlockAutoToolTipWhenTrimmedBehavior());

			var stackPanel = new StackPanel
			{
				Orientation = Orientation.Horizontal,
				Spacing = 5.0
			};
			grid.Children.Add(stackPanel);
			Grid.SetColumn(stackPanel, 2);
			// BoolConverters.And shows the button panel only while the pointer is over this
			// ListBoxItem and the view model's IsEditing is false. The "!" prefix negates
			// IsEditing.
			var isVisibleBinding = new MultiBinding
			{
				Converter = BoolConverters.And,
				Bindings =
				{
					CreateBinding(serviceProvider, "$parent[ListBoxItem].IsPointerOver"),
					CreateBinding(serviceProvider, "!$parent[ListBox].DataContext.IsEditing")
				}
			};
			stackPanel.Bind(Visual.IsVisibleProperty, isVisibleBinding);

			// Each button also has its own IsVisible binding, so it can stay hidden even while the
			// panel is shown.
			var renameButton = new ImageButton
			{
				ImageHeight = 16.0,
				ImageWidth = 16.0
			};
			stackPanel.Children.Add(renameButton);
			renameButton.Classes.Add("ItemButtonStyle");
			renameButton.Bind(Button.CommandProperty, CreateBinding(serviceProvider, "$parent[ListBox].DataContext.StartEditCommand"));
			// The parameter is the ListBoxItem's data context, which is the row's item.
			renameButton.Bind(Button.CommandParameterProperty, CreateBinding(serviceProvider, "$parent[ListBoxItem].DataContext"));
			renameButton.SetValue(ImageButton.DataProperty, FindResource(serviceProvider, "Edit"));
			renameButton.Bind(Visual.IsVisibleProperty, CreateBinding(serviceProvider, "$parent[ListBox].DataContext.IsEditable"));
			ToolTip.SetTip(renameButton, "Rename (F2)");

			var archiveButton = new ImageButton
			{
				ImageHeight = 16.0,
				ImageWidth = 16.0
			};
			stackPanel.Children.Add(archiveButton);
			archiveButton.Classes.Add("ItemButtonStyle");
			archiveButton.Bind(Button.CommandProperty, CreateBinding(serviceProvider, "$parent[ListBox].DataContext.ArchiveItemCommand"));
			archiveButton.Bind(Button.CommandParameterProperty, CreateBinding(serviceProvider, "$parent[ListBoxItem].DataContext"));
			archiveButton.SetValue(ImageButton.DataProperty, FindResource(serviceProvider, "TrashBin"));
			archiveButton.Bind(Visual.IsVisibleProperty, CreateBinding(serviceProvider, "$parent[ListBox].DataContext.IsArchivingEnabled"));
			ToolTip.SetTip(archiveButton, "Hide From Library");

			return grid;
		}

		/// <summary>
		/// Resolves the path by reflection when the binding is evaluated. An empty path binds to
		/// the data context itself.
		/// </summary>
		private static Binding CreateBinding(IServiceProvider serviceProvider, string path)
		{
			return new ReflectionBindingExtension(path).ProvideValue(serviceProvider);
		}

		/// <summary>
		/// Looks up the key once, when the row is built. Later changes to the resource are not
		/// picked up.
		/// </summary>
		private static object FindResource(IServiceProvider serviceProvider, string key)
		{
			return new StaticResourceExtension(key).ProvideValue(serviceProvider);
		}
	}
}
