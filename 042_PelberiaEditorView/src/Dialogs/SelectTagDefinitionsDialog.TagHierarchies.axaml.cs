/*
 * Builds in code the visual trees used to show tag hierarchies as nested checkbox lists, wrapped
 * as data templates for the tag hierarchy and tag definition view models. The template lambdas
 * ignore their arguments, so every control gets its values only through bindings against the
 * DataContext it is given. Tag items nest recursively by looking up the
 * "TagDefinitionItemTemplate" resource, which must be findable from this dialog when an item or
 * hierarchy content is built. A separate tooltip body shows whatever content its enclosing ToolTip
 * holds.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Generators;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Media;
using Avalonia.Xaml.Interactivity;
using Pelberia.Client.Controls.Tagging.ViewModels;
using Pelberia.Editor.Model.Model;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Themes.Avalonia.Behaviors;

namespace Pelberia.Editor.View.Dialogs;

public partial class SelectTagDefinitionsDialog : DialogBase
{
	private IDataTemplate CreateTagDefinitionItemTemplate()
	{
		// Each call of the template builds a fresh tree, so no controls are shared between items.
		return new FuncDataTemplate<TagDefinitionViewModel>((_, _) => BuildTagDefinitionItem());
	}

	private Control BuildTagDefinitionItem()
	{
		var stackPanel = new StackPanel();
		// Hiding the panel also hides this tag's whole subtree of child tags.
		stackPanel.Bind(Visual.IsVisibleProperty, new Binding("Model.IsVisible"));

		var displayNameText = new TextBlock();
		stackPanel.Children.Add(displayNameText);
		displayNameText.Margin = new Thickness(0.0, 5.0, 0.0, 5.0);
		displayNameText.Classes.Add("UnselectableTagText");
		// Exactly one of "NotVisible" or "Visible" is set at a time, chosen by
		// Model.CanUserSelect.
		displayNameText.BindClass("NotVisible", new Binding("Model.CanUserSelect"), null);
		displayNameText.BindClass("Visible", new Binding("!Model.CanUserSelect"), null);
		displayNameText.Bind(TextBlock.TextProperty, new Binding("HierarchyCheckboxDisplayName")
		{
			Mode = BindingMode.OneWay
		});

		var checkBox = new CheckBox();
		stackPanel.Children.Add(checkBox);
		checkBox.Margin = new Thickness(0.0, 3.0, 0.0, 3.0);
		checkBox.Bind(ContentControl.ContentProperty, new Binding("Name"));
		// TwoWay writes the user's tick straight back to IsSelected.
		checkBox.Bind(ToggleButton.IsCheckedProperty, new Binding("IsSelected")
		{
			Mode = BindingMode.TwoWay
		});
		checkBox.BindClass("Unselectable", new Binding("!Model.CanUserSelect"), null);

		var childTags = new ItemsControl();
		stackPanel.Children.Add(childTags);
		childTags.Margin = new Thickness(30.0, 0.0, 0.0, 0.0);
		// Shows the child list by comparing Tags.Count with the parameter "0", so a tag without
		// children does not reserve its 30-unit indent.
		childTags.Bind(Visual.IsVisibleProperty, new Binding("Tags.Count")
		{
			Converter = this.FindResource("ValueGreaterThanParameterToBoolConverter") as IValueConverter,
			ConverterParameter = "0"
		});
		// Reusing the same template resource makes nesting go as deep as the Tags data does; if
		// the lookup fails, the cast leaves the template null.
		childTags.ItemTemplate = this.FindResource("TagDefinitionItemTemplate") as IDataTemplate;
		childTags.Bind(ItemsControl.ItemsSourceProperty, new Binding("Tags"));

		return stackPanel;
	}

	private IDataTemplate CreateTagHierarchyContentTemplate()
	{
		return new FuncDataTemplate<TagHierarchyViewModel>((_, _) => BuildTagHierarchyContent());
	}

	private Control BuildTagHierarchyContent()
	{
		var border = new Border
		{
			Margin = new Thickness(0.0, 0.0, 0.0, 0.0),
			HorizontalAlignment = HorizontalAlignment.Left,
			Background = this.FindResource("P10") as IBrush,
			BorderBrush = this.FindResource("P6") as IBrush,
			BorderThickness = new Thickness(0.0, 1.0, 1.0, 1.0)
		};

		var scrollViewer = new ScrollViewer();
		border.Child = scrollViewer;
		// The behavior is attached through the Interaction API instead of XAML.
		Interaction.GetBehaviors(scrollViewer).Add(new HideScrollBarForMinimalRequirementsScrollViewerBehavior());

		var tags = new ItemsControl();
		scrollViewer.Content = tags;
		tags.Margin = new Thickness(10.0, 10.0, 10.0, 10.0);
		tags.ClipToBounds = true;
		// Top-level tags use the same recursive item template as nested ones.
		tags.ItemTemplate = this.FindResource("TagDefinitionItemTemplate") as IDataTemplate;
		tags.Bind(ItemsControl.ItemsSourceProperty, new Binding("Tags"));

		return border;
	}

	private IDataTemplate CreateTagHierarchyHeaderTemplate()
	{
		return new FuncDataTemplate<TagHierarchyViewModel>((_, _) => BuildTagHierarchyHeader());
	}

	private Control BuildTagHierarchyHeader()
	{
		var textBlock = new TextBlock();
		textBlock.Bind(TextBlock.TextProperty, new Binding("Name"));
		return textBlock;
	}

	private Control BuildToolTipContent()
	{
		var grid = new Grid();

		var textBlock = new TextBlock();
		grid.Children.Add(textBlock);
		// Only resolves once this grid sits inside a ToolTip; it then mirrors that ToolTip's
		// Content.
		textBlock.Bind(TextBlock.TextProperty, new Binding("Content")
		{
			RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor)
			{
				AncestorType = typeof(ToolTip)
			}
		});

		return grid;
	}
}
