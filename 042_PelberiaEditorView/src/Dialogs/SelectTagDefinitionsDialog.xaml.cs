/*
 * Builds in code the controls for a tag-definition selection list: a clear button meant to sit
 * inside a text box, a name label, and an item grid with a read-only check box and an edit text
 * box. Item controls bind both to their own item and, through $parent[ListBox], to the list's data
 * context, so they only resolve once placed inside a ListBox.
 */
using System.Reactive.Disposables;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Xaml.Interactivity;
using ReactiveUI;
using Pelberia.Themes.Avalonia.Behaviors;
using System;

namespace Pelberia.Editor.View.Dialogs
{
	public partial class SelectTagDefinitionsDialog : DialogBase
	{
		public override bool DialogResult { get; protected set; }

		private Control CreateTextBoxClearButton()
		{
			var button = new Button();
			button.Classes.Add("textBoxClearButton");
			button.SetValue(Layoutable.MarginProperty, new Thickness(0, 0, 9, 0), BindingPriority.Template);
			// $parent[TextBox] resolves the nearest TextBox ancestor, so both bindings stay
			// unresolved unless the button sits inside one.
			button.Bind(Button.CommandProperty, new Binding("$parent[TextBox].Clear"));
			button.Bind(TemplatedControl.ForegroundProperty, new Binding("$parent[TextBox].Foreground"));
			return button;
		}

		private Control CreateTagDefinitionNameTextBlock()
		{
			var textBlock = new TextBlock();
			// If the converter resource is missing or not an IValueConverter, `as` yields null and
			// the binding runs without a converter.
			textBlock.Bind(TextBlock.FontStyleProperty, new Binding("IsUserDefined")
			{
				Converter = this.FindResource("BoolToFontStyleConverter") as IValueConverter
			});
			textBlock.Bind(TextBlock.TextProperty, new Binding("Name"));
			textBlock.TextTrimming = TextTrimming.CharacterEllipsis;
			Interaction.GetBehaviors(textBlock).Add(new TextBlockAutoToolTipWhenTrimmedBehavior());
			return textBlock;
		}

		private Control CreateTagDefinitionItem()
		{
			var grid = new Grid
			{
				ColumnDefinitions = new ColumnDefinitions("Auto,*")
			};

			// Disabled so users cannot toggle it directly; its state comes only from the
			// multi-binding below.
			var checkBox = new CheckBox { IsEnabled = false };
			var isSelectedBinding = new MultiBinding
			{
				Converter = this.FindResource("SelectionDialogItemIsSelectedConverter") as IMultiValueConverter
			};
			// The empty binding passes the item itself; the count binding re-runs the converter
			// whenever ResultItemsCount changes.
			isSelectedBinding.Bindings.Add(new Binding());
			isSelectedBinding.Bindings.Add(new Binding("$parent[ListBox].DataContext"));
			isSelectedBinding.Bindings.Add(new Binding("$parent[ListBox].DataContext.ResultItemsCount"));
			checkBox.Bind(ToggleButton.IsCheckedProperty, isSelectedBinding);
			grid.Children.Add(checkBox);

			var editTextBox = new TextBox
			{
				Name = "EditTextBox",
				Height = 19,
				Margin = new Thickness(0, 0, 5, 0),
				Padding = new Thickness(2, 0, 2, 0),
				HorizontalAlignment = HorizontalAlignment.Stretch
			};
			editTextBox.Classes.Add("ToolTipValidationError");
			Grid.SetColumn(editTextBox, 1);
			// Every item's text box binds to the same list-level EditingValue, not to a per-item
			// value.
			editTextBox.Bind(TextBox.TextProperty, new Binding("$parent[ListBox].DataContext.EditingValue")
			{
				Mode = BindingMode.TwoWay
			});
			var behaviors = Interaction.GetBehaviors(editTextBox);
			behaviors.Add(new TextBoxFocusOnAppearBehavior());
			behaviors.Add(new TextBoxSelectAllOnFocusBehavior());
			behaviors.Add(new TextBoxTrimEndOnLostFocusBehavior());
			behaviors.Add(new TextBoxHandleArrowKeysPressBehavior());
			grid.Children.Add(editTextBox);

			// A name scope on the grid lets "EditTextBox" be looked up by name within this item.
			var nameScope = new NameScope();
			nameScope.Register("EditTextBox", editTextBox);
			NameScope.SetNameScope(grid, nameScope);

			return grid;
		}
	}
}
