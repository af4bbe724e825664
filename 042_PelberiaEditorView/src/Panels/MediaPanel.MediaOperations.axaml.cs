/*
 * Builds in code the control tree for an asset row's operations cell. The tree is a two-column
 * grid: the stretching column stacks a local and a remote panel, and the auto-sized column holds a
 * thin rectangle registered in the caller's name scope. Bindings to the inherited data context
 * choose what shows, at three levels: the asset, IsOriginalOrImporting, then IsIdle or Error.
 * Operation content comes from templates looked up by resource key. Each panel ends with a
 * link-styled button from CreateHyperLinkButton, bound to a command path and a visibility path.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Immutable;

namespace Pelberia.Editor.View.Panels
{
	public partial class MediaPanel : UserControl
	{
		/// <summary>
		/// The given name scope receives the divider rectangle, so the caller must pass the scope
		/// in which the template's named parts are later looked up.
		/// </summary>
		private static Control BuildMediaOperations(INameScope nameScope)
		{
			var root = new Grid
			{
				ColumnDefinitions = new ColumnDefinitions
				{
					new ColumnDefinition(new GridLength(1d, GridUnitType.Star)),
					new ColumnDefinition(new GridLength(0d, GridUnitType.Auto)),
				},
			};
			// A transparent brush, unlike no background, makes the empty parts of the cell
			// hit-testable.
			root.SetValue(Panel.BackgroundProperty, new ImmutableSolidColorBrush(Colors.Transparent), BindingPriority.Template);

			var content = new Grid();
			root.Children.Add(content);
			// Hides both local and remote panels while the row has no asset, so the AssetViewModel.*
			// bindings below are never shown with no source.
			content.Bind(Visual.IsVisibleProperty, new Binding("AssetViewModel") { Converter = ObjectConverters.IsNotNull });

			// Operations for media that is available locally.
			var localPanel = new StackPanel();
			content.Children.Add(localPanel);
			localPanel.SetValue(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Center, BindingPriority.Template);
			// The local and remote panels bind to IsOriginalOrImporting and its negation, so exactly one
			// of them is visible at a time.
			localPanel.Bind(Visual.IsVisibleProperty, new Binding("IsOriginalOrImporting"));
			localPanel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal, BindingPriority.Template);

			var localOperations = new ContentControl();
			localPanel.Children.Add(localOperations);
			localOperations.Bind(ContentControl.ContentProperty, new Binding("AssetViewModel.CurrentOperation"));
			// The template is found by resource lookup from this control up its tree, so it only
			// resolves once the control is attached where a "LocalOperationsTemplate" resource is
			// in reach; the observable then keeps the binding current.
			localOperations.Bind(ContentControl.ContentTemplateProperty, localOperations.GetResourceObservable("LocalOperationsTemplate"));
			// Only the operation content waits for IsIdle; the Convert and Upload button next to
			// it follows its own CanConvertAndUpload flag.
			localOperations.Bind(Visual.IsVisibleProperty, new Binding("AssetViewModel.IsIdle"));

			localPanel.Children.Add(CreateHyperLinkButton(110d, "Convert and Upload", "ConvertAndUploadAssetCommand", "CanConvertAndUpload"));

			// Operations for media that lives on the server.
			var remotePanel = new StackPanel();
			content.Children.Add(remotePanel);
			remotePanel.SetValue(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Center, BindingPriority.Template);
			remotePanel.Bind(Visual.IsVisibleProperty, new Binding("!IsOriginalOrImporting"));
			remotePanel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal, BindingPriority.Template);

			var statusText = new TextBlock();
			remotePanel.Children.Add(statusText);
			statusText.Bind(Visual.IsVisibleProperty, new Binding("AssetViewModel.Error") { Converter = StringConverters.IsNotNullOrEmpty });
			statusText.Bind(TextBlock.TextProperty, new Binding("AssetViewModel.Error"));

			var remoteOperations = new ContentControl();
			remotePanel.Children.Add(remoteOperations);
			// The same CurrentOperation object feeds both panels, and only the template key
			// differs between them.
			remoteOperations.Bind(ContentControl.ContentProperty, new Binding("AssetViewModel.CurrentOperation"));
			remoteOperations.Bind(ContentControl.ContentTemplateProperty, remoteOperations.GetResourceObservable("RemoteOperationsTemplate"));
			// The status message (the asset's error) and the remote operations are mutually exclusive;
			// the error decides which one shows.
			remoteOperations.Bind(Visual.IsVisibleProperty, new Binding("AssetViewModel.Error") { Converter = StringConverters.IsNullOrEmpty });

			remotePanel.Children.Add(CreateHyperLinkButton(90d, "Upload", "UploadAssetCommand", "CanUpload"));

			var rightGridLine = new Rectangle { Name = "PART_RightGridLine" };
			root.Children.Add(rightGridLine);
			// The name matches the Name property, so a lookup for "PART_RightGridLine" in the
			// scope returns this rectangle.
			nameScope.Register("PART_RightGridLine", rightGridLine);
			rightGridLine.SetValue(Grid.ColumnProperty, 1, BindingPriority.Template);
			// With a width of 1, the Auto second column is also one unit wide, giving a one-unit
			// divider line at the right edge.
			rightGridLine.SetValue(Layoutable.WidthProperty, 1d, BindingPriority.Template);
			rightGridLine.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Stretch, BindingPriority.Template);

			return root;
		}

		/// <summary>
		/// commandPath and visibilityPath are binding paths resolved against the button's inherited
		/// data context. The visibility path must yield a bool, and width is in device-independent
		/// units, such as 110 or 90 here.
		/// </summary>
		private static Button CreateHyperLinkButton(double width, string text, string commandPath, string visibilityPath)
		{
			var button = new Button();
			// Styles can target the "ForHyperLink" class on the button and the "HyperLink" class
			// on its label to give the link look.
			button.Classes.Add("ForHyperLink");
			button.SetValue(Layoutable.WidthProperty, width, BindingPriority.Template);
			button.Bind(Button.CommandProperty, new Binding(commandPath));
			button.Bind(Visual.IsVisibleProperty, new Binding(visibilityPath));

			var label = new TextBlock();
			button.Content = label;
			label.Classes.Add("HyperLink");
			label.SetValue(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Center, BindingPriority.Template);
			label.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center, BindingPriority.Template);
			label.SetValue(TextBlock.TextProperty, text, BindingPriority.Template);

			return button;
		}
	}
}
