/*
 * Builds the customer edits panel in code. A busy indicator wraps a horizontal split pane, with a
 * collapsible folders tree on the left. On the right, a header row holds a search bar, an info
 * button and a toolbar, above an editable, multi-select data grid of edit rows. Almost every
 * control is bound by path to the panel's data context, so commands, selection, filters, loading
 * state and pane sizes live in the view model, and this code only wires them. Resources are
 * registered before anything reads them through FindStaticResource. Named controls go into a name
 * scope that is attached and completed last.
 */
using System;
using System.ComponentModel;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Styling;
using Avalonia.Xaml.Interactions.Core;
using Avalonia.Xaml.Interactivity;
using Pelberia.Client.Helper;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.View.Behaviors;
using Pelberia.Editor.View.Controls;
using Pelberia.Editor.View.Converters;
using Pelberia.Editor.View.Utilities;
using Pelberia.Editor.ViewModel.Panels;
using LanvaLix.Editor;
using Pelberia.Themes.Avalonia.Controls;
using InfoDialogKindDictionaryToBoolConverter = Pelberia.Client.Controls.Tagging.Converters.InfoDialogKindDictionaryToBoolConverter;
using StringToDynamicResourceConverter = Pelberia.Themes.Avalonia.ValueConverters.StringToDynamicResourceConverter;
using DateToLocalStringConverter = Pelberia.Editor.View.ValueConverters.DateToLocalStringConverter;
using NullableIntToDoubleConverter = Pelberia.Editor.View.ValueConverters.NullableIntToDoubleConverter;
using BoolToFontStyleConverter = Pelberia.Themes.Avalonia.ValueConverters.BoolToFontStyleConverter;
using ValueNotNullToBoolConverter = Pelberia.Themes.Avalonia.ValueConverters.ValueNotNullToBoolConverter;
using NotMatchingObjectToBoolConverter = Pelberia.Client.Controls.Avalonia.Converters.NotMatchingObjectToBoolConverter;
using ShareStatusToShareStatusInfoConverter = Pelberia.Editor.View.ValueConverters.ShareStatusToShareStatusInfoConverter;
using EditAvailableOfflineStateToOfflineAvailabilityStatusInfoConverter = Pelberia.Editor.View.ValueConverters.EditAvailableOfflineStateToOfflineAvailabilityStatusInfoConverter;

namespace Pelberia.Editor.View.Panels;

public partial class CustomerEditsPanel : EditsPanelBase<CustomerEditRowViewModel>
{
	/// <summary>
	/// Creates the whole visual tree, its styles and its grid behaviors in one pass. The named
	/// controls are collected in a local scope that only becomes the panel's name scope at the very
	/// end, so they cannot be looked up by name until this method returns.
	/// </summary>
	private void BuildLayout()
	{
		var nameScope = new NameScope();

		// AddDeferred stores a factory instead of a value, so each converter or template is
		// created on its first lookup rather than here.
		var resources = new ResourceDictionary();
		resources.AddDeferred("DateToLocalStringConverter", _ => new DateToLocalStringConverter());
		resources.AddDeferred("BoolToFontStyleConverter", _ => new BoolToFontStyleConverter());
		resources.AddDeferred("StringToDynamicResourceConverter", _ => new StringToDynamicResourceConverter());
		resources.AddDeferred("NotMatchingObjectToBoolConverter", _ => new NotMatchingObjectToBoolConverter());
		resources.AddDeferred("ValueNotNullToBoolConverter", _ => new ValueNotNullToBoolConverter());
		resources.AddDeferred("NullableIntToDoubleConverter", _ => new NullableIntToDoubleConverter());
		resources.AddDeferred("ShareStatusToShareStatusInfoConverter", _ => new ShareStatusToShareStatusInfoConverter());
		resources.AddDeferred("EditAvailableOfflineStateToOfflineAvailabilityStatusInfoConverter", _ => new EditAvailableOfflineStateToOfflineAvailabilityStatusInfoConverter());
		resources.AddDeferred("MessageToBrushConverter", _ => new MessageToBrushConverter());
		resources.AddDeferred("MessageToTooltipConverter", _ => new MessageToTooltipConverter());
		// A boxed int rather than text, used below as the converter parameter checked against the
		// integer SelectedRows.Count for the print button.
		resources.Add("IntZero", 0);
		// The three template factories ignore the service provider they are handed and close over
		// this panel, so the templates they build use this instance's builders.
		resources.AddDeferred("TitleCellTemplate", provider => BuildTitleCellTemplate(provider));
		resources.AddDeferred("TitleCellEditTemplate", provider => BuildTitleCellEditTemplate(provider));
		resources.AddDeferred("OfflineCellTemplate", provider => BuildOfflineCellTemplate(provider));
		// Resources must be assigned before any FindStaticResource call below, because keys such
		// as NotMatchingObjectToBoolConverter and IntZero are only found in this dictionary.
		Resources = resources;

		// Rows carrying the DragOverRow class get a different foreground. The brush is looked up
		// once here, so the setter keeps the value found at build time rather than following later
		// resource changes.
		Styles.Add(new Style(x => x.OfType<DataGridRow>().Class("DragOverRow"))
		{
			Setters = { new Setter(TemplatedControl.ForegroundProperty, FindStaticResource("S5T1")) }
		});
		// Reaches into the row template's Rectangle named BackgroundRectangle so a drag-over row
		// also gets its fill changed, not only its text.
		Styles.Add(new Style(x => x.OfType<DataGridRow>().Class("DragOverRow").Template().OfType<Rectangle>().Name("BackgroundRectangle"))
		{
			Setters = { new Setter(Shape.FillProperty, FindStaticResource("S5")) }
		});

		var busyIndicator = new BusyIndicator();
		// The busy indicator is the root content, so IsLoading overlays both the folder tree and the
		// grid.
		Content = busyIndicator;
		busyIndicator.Bind(BusyIndicator.IsBusyProperty, new Binding("IsLoading"));

		var splitPane = new HorizontalSplitPane { Name = "SplitPane" };
		busyIndicator.Content = splitPane;
		nameScope.Register("SplitPane", splitPane);
		// Resizing is allowed only while the folders pane is expanded, so a collapsed pane cannot
		// be dragged open.
		splitPane.Bind(SplitPane.AllowResizeProperty, new Binding("LayoutOptions.IsEditFoldersPaneExpanded"));
		splitPane.Bind(SplitPane.DragCompletedCommandProperty, new Binding("LayoutOptions.FoldersPaneDragCompleted"));
		splitPane.SetValue(SplitPane.SplitterLineBrushProperty, FindStaticResource("P8"));
		splitPane.SplitterLineVisibility = SplitterLineVisibility.Hidden;

		// When collapsed, the left side keeps a 15 pixel strip instead of vanishing, and MinWidth
		// stops it being dragged narrower than that.
		var leftContent = new SplitPaneContent
		{
			Name = "SplitPaneLeftContent",
			MinWidth = 15d,
			CollapsedLength = new GridLength(15d, GridUnitType.Pixel)
		};
		splitPane.FormerContent = leftContent;
		nameScope.Register("SplitPaneLeftContent", leftContent);
		// IsEmpty is the negation of the expanded flag and written back both ways, so collapsing
		// the pane here clears LayoutOptions.IsEditFoldersPaneExpanded.
		leftContent.Bind(SplitPaneContent.IsEmptyProperty, new Binding("!LayoutOptions.IsEditFoldersPaneExpanded")
		{
			Mode = BindingMode.TwoWay
		});
		// The pane width is written back to the layout options as it changes. If the path cannot
		// be resolved, the fallback gives a one pixel length.
		leftContent.Bind(SplitPaneContent.LengthProperty, new Binding("LayoutOptions.EditFoldersPaneWidth")
		{
			FallbackValue = CommonGridLength.OnePixelValue,
			Mode = BindingMode.TwoWay
		});

		var folders = new FoldersPanel();
		leftContent.Content = folders;
		folders.Bind(DataContextProperty, new Binding("EditsFolders"));
		folders.Name = "Folders";
		nameScope.Register("Folders", folders);
		// Custom edit rows dropped on a folder are filed into it.
		folders.AddDragDropBehavior<TreeView, ItemsSelectionData<CustomerEditRowViewModel>>(new CustomerEditsFolderDropBehavior());
		folders.Bind(FoldersPanel.IsAttentionProperty, new Binding("IsAttention"));
		// Completes a loop between three states. For example, collapsing the folders panel sets
		// IsExpanded to false, which makes leftContent.IsEmpty true, which in turn writes false
		// into IsEditFoldersPaneExpanded. That value then also disables resizing of the split
		// pane.
		folders.Bind(FoldersPanel.IsExpandedProperty, new Binding("!IsEmpty")
		{
			Source = leftContent,
			Mode = BindingMode.TwoWay
		});

		var rightContent = new SplitPaneContent { MinWidth = 50d };
		splitPane.LatterContent = rightContent;

		// Row 0 (Auto) holds the header grid, and row 1 (star) gives all remaining height to the
		// data grid.
		var mainGrid = new Grid { RowDefinitions = new RowDefinitions("Auto,*") };
		rightContent.Content = mainGrid;

		// The search bar and info button take only the width they need, and the toolbar gets the
		// rest.
		var headerGrid = new Grid { ColumnDefinitions = new ColumnDefinitions("Auto,Auto,*") };
		mainGrid.Children.Add(headerGrid);

		var searchBar = new SearchBar { Margin = new Thickness(0d, 4d, 0d, 4d) };
		headerGrid.Children.Add(searchBar);
		Grid.SetColumn(searchBar, 0);
		searchBar.Bind(SearchBar.SearchCommandProperty, new Binding("FilterCommand"));
		searchBar.Bind(SearchBar.SearchTextProperty, new Binding("FilterText") { Mode = BindingMode.TwoWay });

		var infoButton = new ImageButton { Margin = new Thickness(10d, 0d, 10d, 0d) };
		headerGrid.Children.Add(infoButton);
		infoButton.Classes.Add("InfoButtonStyle");
		Grid.SetColumn(infoButton, 1);
		infoButton.Bind(Button.CommandProperty, new Binding("InfoDialogProvider.ShowInfoDialogCommand"));
		infoButton.CommandParameter = InfoDialogKind.CustomerEdits;
		// Visibility comes from the view model's per-kind dictionary, read with the same
		// CustomerEdits kind that is passed as the command parameter, so the button shows for
		// exactly the dialog it opens.
		infoButton.Bind(Visual.IsVisibleProperty, new Binding("InfoDialogProvider.InfoButtonVisibilities")
		{
			Converter = InfoDialogKindDictionaryToBoolConverter.Instance,
			ConverterParameter = InfoDialogKind.CustomerEdits
		});

		var toolBar = new ToolBar { Margin = new Thickness(10d, 0d, 0d, 0d) };
		headerGrid.Children.Add(toolBar);
		Grid.SetColumn(toolBar, 2);
		// The whole toolbar is disabled while data is loading.
		toolBar.Bind(InputElement.IsEnabledProperty, new Binding("!IsLoading"));

		var newEditButton = new ImageButton();
		toolBar.Items.Add(newEditButton);
		newEditButton.Classes.Add("PaneHeaderImageButtonStyle");
		newEditButton.Bind(Button.CommandProperty, new Binding("CreateEditCommand"));
		newEditButton.CommandParameter = EditType.Edit;
		newEditButton.SetValue(ImageButton.DataProperty, FindStaticResource("AddRow"));
		newEditButton.ImageHeight = 17d;
		newEditButton.ImageWidth = 17d;
		ToolTip.SetTip(newEditButton, Pelberia.Editor.ViewModel.Resources.Strings.NewCustomEditMenu);

		var printButton = new ImageButton();
		toolBar.Items.Add(printButton);
		printButton.Classes.Add("FlyoutWithIcon");
		printButton.SetValue(Layoutable.HeightProperty, FindStaticResource("ToolbarHeight"));
		printButton.VerticalAlignment = VerticalAlignment.Center;
		printButton.SetValue(ImageButton.DataProperty, FindStaticResource("Print"));
		printButton.ImageWidth = 20d;
		// Enabled from the number of selected rows, compared by the converter against the IntZero
		// resource.
		printButton.Bind(InputElement.IsEnabledProperty, new Binding("SelectedRows.Count")
		{
			Converter = (IValueConverter?)FindStaticResource("NotMatchingObjectToBoolConverter"),
			ConverterParameter = FindStaticResource("IntZero")
		});
		ToolTip.SetTip(printButton, "Print");

		var printFlyout = new CustomMenuFlyout { Placement = PlacementMode.BottomEdgeAlignedRight };

		var boxScoreItem = new MenuItem
		{
			Header = "Box Score...",
			Padding = new Thickness(10d, 0d, 10d, 0d)
		};
		printFlyout.Items.Add(boxScoreItem);
		boxScoreItem.Bind(MenuItem.CommandProperty, new Binding("BoxScorePrintCommand"));
		// Only Box Score has a visibility binding. The other two print entries are always listed.
		boxScoreItem.Bind(Visual.IsVisibleProperty, new Binding("ShowBoxScorePrint"));

		var userTagsItem = new MenuItem
		{
			Header = "User Tags...",
			Padding = new Thickness(10d, 0d, 10d, 0d)
		};
		printFlyout.Items.Add(userTagsItem);
		userTagsItem.Bind(MenuItem.CommandProperty, new Binding("UserTagsPrintCommand"));

		var shotChartItem = new MenuItem
		{
			Header = "Shot Chart...",
			Padding = new Thickness(10d, 0d, 10d, 0d)
		};
		printFlyout.Items.Add(shotChartItem);
		shotChartItem.Bind(MenuItem.CommandProperty, new Binding("ShotChartPrintCommand"));

		printButton.Flyout = printFlyout;

		var makeOfflineButton = new ImageButton();
		toolBar.Items.Add(makeOfflineButton);
		makeOfflineButton.Classes.Add("PaneHeaderImageButtonStyle");
		makeOfflineButton.Bind(Button.CommandProperty, new Binding("DownloadCommand"));
		makeOfflineButton.SetValue(ImageButton.DataProperty, FindStaticResource("AvailableOffline"));
		// The two offline buttons bind to opposite states of the selected edit's offline state, so
		// exactly one of them is visible at a time (the make button while nothing is selected).
		makeOfflineButton.Bind(Visual.IsVisibleProperty, new Binding("SelectedItem.EditAvailableOffline")
		{ Converter = new Pelberia.Editor.View.ValueConverters.MatchingEnumToBoolConverter(), ConverterParameter = "NotAvailableOffline", FallbackValue = true });
		ToolTip.SetTip(makeOfflineButton, "Make Available Offline");

		var removeOfflineButton = new ImageButton();
		toolBar.Items.Add(removeOfflineButton);
		removeOfflineButton.Classes.Add("PaneHeaderImageButtonStyle");
		removeOfflineButton.Bind(Button.CommandProperty, new Binding("RemoveOfflineCommand"));
		removeOfflineButton.SetValue(ImageButton.DataProperty, FindStaticResource("AvailableOfflineFilled"));
		removeOfflineButton.SetValue(ImageButton.ImageForegroundProperty, FindStaticResource("H6"));
		removeOfflineButton.Bind(Visual.IsVisibleProperty, new Binding("SelectedItem.EditAvailableOffline")
		{ Converter = (IValueConverter?)FindStaticResource("NotMatchingObjectToBoolConverter"), ConverterParameter = Pelberia.Editor.Infrastructure.Services.Media.Local.EditAvailableOfflineState.NotAvailableOffline, FallbackValue = false });
		ToolTip.SetTip(removeOfflineButton, "Remove Offline");

		var trashBinButton = new ImageButton();
		toolBar.Items.Add(trashBinButton);
		trashBinButton.Classes.Add("PaneHeaderImageButtonStyle");
		trashBinButton.Bind(Button.CommandProperty, new Binding("DeleteCommand"));
		trashBinButton.SetValue(ImageButton.DataProperty, FindStaticResource("TrashBin"));
		// The tooltip text is the view model's SelectedItems.Count, not a fixed label.
		trashBinButton.Bind(ToolTip.TipProperty, new Binding("SelectedItems.Count"));

		var separator = new Rectangle
		{
			Width = 1d,
			Height = 22d,
			Margin = new Thickness(8d, 0d, 8d, 0d)
		};
		toolBar.Items.Add(separator);
		separator.SetValue(Shape.StrokeProperty, FindStaticResource("P8"));
		separator.StrokeThickness = 1d;
		ToolBar.SetIsPreferredDuringOverflow(separator, true);

		// Adds one pane toggle to the toolbar. IsToggled is bound one-way, so the toggle's look
		// follows the view model's open flag, and a click only runs the command. The view model
		// must update that flag for the button state to change.
		void AddPaneToggleButton(string commandPath, string dataKey, string toggledPath, string tip)
		{
			var toggleButton = new ImageToggleButton();
			toolBar.Items.Add(toggleButton);
			toggleButton.Classes.Add("PaneHeaderImageButtonStyle");
			toggleButton.Bind(Button.CommandProperty, new Binding(commandPath));
			toggleButton.SetValue(ImageButton.DataProperty, FindStaticResource(dataKey));
			toggleButton.ImageHeight = 16d;
			toggleButton.Bind(ImageToggleButton.IsToggledProperty, new Binding(toggledPath) { Mode = BindingMode.OneWay });
			ToolBar.SetIsPreferredDuringOverflow(toggleButton, true);
			ToolTip.SetTip(toggleButton, tip);
		}

		// Each of the four calls pairs a command, an icon key, an open-state property and a
		// tooltip for one corner pane.
		AddPaneToggleButton("OpenUpperLeftCommand", "PanelTopLeft", "IsOpenUpperLeft", "Open Upper Left");
		AddPaneToggleButton("OpenUpperRightCommand", "PanelTopRight", "IsOpenUpperRight", "Open Upper Right");
		AddPaneToggleButton("OpenLowerLeftCommand", "PanelBottomLeft", "IsOpenLowerLeft", "Open Lower Left");
		AddPaneToggleButton("OpenLowerRightCommand", "PanelBottomRight", "IsOpenLowerRight", "Open Lower Right");

		var newWindowButton = new ImageToggleButton { Padding = new Thickness(8d, 0d, 8d, 3d) };
		toolBar.Items.Add(newWindowButton);
		newWindowButton.Classes.Add("PaneHeaderImageButtonStyle");
		newWindowButton.Bind(Button.CommandProperty, new Binding("OpenNewWindowCommand"));
		newWindowButton.SetValue(ImageButton.DataProperty, FindStaticResource("UndockPaneForToolbar"));
		newWindowButton.ImageWidth = 21d;
		newWindowButton.Bind(ImageToggleButton.IsToggledProperty, new Binding("IsOpenNewWindow") { Mode = BindingMode.OneWay });
		ToolBar.SetIsPreferredDuringOverflow(newWindowButton, true);
		ToolTip.SetTip(newWindowButton, "Open New Window");

		var gridView = new GridView { Name = "CustomerEditsGridView" };
		mainGrid.Children.Add(gridView);
		nameScope.Register("CustomerEditsGridView", gridView);
		Grid.SetRow(gridView, 1);
		HotKeyBehavior.SetKeyHandler(gridView, KeyHandlers.GridViewKeyHandler);
		// Lets the grid take the view model's ItemsProxy as its items source.
		gridView.AllowItemsSourceOfAnyType = true;
		gridView.AutoGenerateColumns = false;
		gridView.BorderThickness = new Thickness(1d, 1d, 1d, 1d);
		gridView.CanUserReorderColumns = true;
		gridView.CanUserResizeColumns = true;
		gridView.SetValue(Control.ContextMenuProperty, FindStaticResource("DataGridContextMenu"));
		gridView.Bind(GridView.FilterOptionsProperty, new Binding("FilterOptionsProvider"));
		gridView.Bind(GridView.FiltersProperty, new Binding("Filters"));
		gridView.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
		// The grid itself is editable, but every column except Name is marked read-only below, so
		// Name is the only cell the user can edit.
		gridView.IsReadOnly = false;
		gridView.Bind(DataGrid.ItemsSourceProperty, new Binding("ItemsProxy"));
		// Filtering runs through the bound FilterOptionsProvider and Filters rather than the
		// grid's own filters.
		gridView.UseCustomFilters = true;
		gridView.Bind(DataGrid.SelectedItemProperty, new Binding("SelectedItem") { Mode = BindingMode.TwoWay });
		// Extended mode allows several rows to be selected. The single SelectedItem stays bound
		// two-way, and the full set reaches SelectedRows through the multi-select behavior below.
		gridView.SelectionMode = DataGridSelectionMode.Extended;

		var behaviors = Interaction.GetBehaviors(gridView);

		var beginningEditTrigger = new EventTriggerBehavior { EventName = "BeginningEdit" };
		var rowBeginEditAction = new InvokeCommandAction { PassEventArgsToCommand = true };
		// The grid is the binding source, with a DataContext path, so the command comes from the
		// same view model the grid shows. PassEventArgsToCommand hands the BeginningEdit event
		// args to the command, which can cancel the edit through them.
		rowBeginEditAction.Bind(InvokeCommandActionBase.CommandProperty, new Binding("DataContext.RowBeginEditCommand") { Source = gridView });
		beginningEditTrigger.Actions.Add(rowBeginEditAction);
		behaviors.Add(beginningEditTrigger);

		behaviors.Add(new RestrictDoubleClickToEditDataGridBehavior());

		var doubleTappedBehavior = new InvokeCommandOnDoubleTappedDataGridBehavior();
		// Double-tapping a row and pressing Enter (below) both call EditRowDoubleClickCommand, so
		// mouse and keyboard open a row in the same way.
		doubleTappedBehavior.Bind(InvokeCommandOnDoubleTappedDataGridBehavior.CommandProperty, new Binding("DataContext.EditRowDoubleClickCommand") { Source = gridView });
		behaviors.Add(doubleTappedBehavior);

		behaviors.Add(new EditFirstEditableCellOfSelectedRowOnTab());
		behaviors.Add(new CancelStopEditingWithValidationErrorsBehavior());
		behaviors.Add(new SmartSortBehavior());
		behaviors.Add(new PreventingLeftClickDeselectionDataGridBehavior());
		behaviors.Add(new DeselectingIfContextMenuOnEmptySpaceBehavior());

		var enterKeyBehavior = new KeyToCommandBehavior { Key = Key.Enter };
		enterKeyBehavior.Bind(KeyToCommandBehavior.CommandProperty, new Binding("DataContext.EditRowDoubleClickCommand") { Source = gridView });
		behaviors.Add(enterKeyBehavior);

		behaviors.Add(new AutoScrollWhenDraggingBehavior());
		behaviors.Add(new CustomerEditsClipsDragDropBehavior());
		behaviors.Add(new CustomerEditsRowsDragDropBehavior());
		// GridName and Placement are fixed values given to the column-position behavior for this
		// grid.
		behaviors.Add(new PersistingColumnsPositionDataGridBehavior
		{
			GridName = "CustomerEdits",
			Placement = PanelPlacement.LowerLeft
		});

		var multiSelectBehavior = new MultiSelectDataGridBehavior();
		// Keeps the view model's SelectedRows in step with the grid's multi-row selection. Print
		// enabling and other commands read that collection.
		multiSelectBehavior.Bind(MultiSelectDataGridBehavior.SelectedItemsProperty, new Binding("DataContext.SelectedRows") { Source = gridView });
		behaviors.Add(multiSelectBehavior);

		var restoreScrollBehavior = new RestoreVerticalScrollDataGridBehavior();
		// The scroll offset is read from and written to the folder that is currently selected, so
		// each folder keeps its own position, and it comes back when that folder is selected
		// again.
		restoreScrollBehavior.Bind(RestoreVerticalScrollDataGridBehavior.VerticalScrollValueProperty, new Binding("DataContext.EditsFolders.SelectedFolder.VerticalScrollOffset")
		{ Source = gridView, Mode = BindingMode.TwoWay });
		behaviors.Add(restoreScrollBehavior);

		behaviors.Add(new ScrollToSelectedOnLoadDataGridBehavior());

		// Name fills the width left over (star sizing, at least 120). The title is written to the
		// row only when the editor loses focus, not on each keystroke, and custom templates
		// replace the default display and edit cells.
		gridView.Columns.Add(new GridViewDataColumn
		{
			Header = "Name",
			Width = new DataGridLength(1d, DataGridLengthUnitType.Star),
			MinWidth = 120d,
			AutoSuggestMemberPath = "Title",
			Binding = new Binding("Title") { UpdateSourceTrigger = UpdateSourceTrigger.LostFocus },
			CellEditingTemplateOverride = (DataTemplate?)FindStaticResource("TitleCellEditTemplate"),
			CellTemplateOverride = (DataTemplate?)FindStaticResource("TitleCellTemplate"),
			IsFilterable = false,
			IsReadOnly = false
		});

		// Creator is the only column that does not turn filtering off, and its filter gets
		// suggested values from its own provider.
		gridView.Columns.Add(new GridViewDataColumn
		{
			Header = "Creator",
			Width = new DataGridLength(110d),
			MinWidth = 88d,
			Binding = new Binding("Creator"),
			IsReadOnly = true,
			FilterSuggestedValuesProvider = new CreatorFilterSuggestedValuesProvider()
		});

		gridView.Columns.Add(new GridViewDataColumn
		{
			Header = "Created On",
			MinWidth = 95d,
			Binding = new Binding("Created")
			{
				Mode = BindingMode.OneWay,
				Converter = (IValueConverter?)FindStaticResource("DateToLocalStringConverter")
			},
			DefaultSortDirection = ListSortDirection.Descending,
			IsFilterable = false,
			IsReadOnly = true
		});

		// Uses the same date converter as Created On, with "True" as its parameter. That parameter
		// is the only difference between the two date columns.
		gridView.Columns.Add(new GridViewDataColumn
		{
			Header = "Modified On",
			MinWidth = 95d,
			Binding = new Binding("Updated")
			{
				Mode = BindingMode.OneWay,
				Converter = (IValueConverter?)FindStaticResource("DateToLocalStringConverter"),
				ConverterParameter = "True"
			},
			DefaultSortDirection = ListSortDirection.Descending,
			IsFilterable = false,
			IsReadOnly = true
		});

		gridView.Columns.Add(new GridViewDataColumn
		{
			Header = "Clips",
			MinWidth = 60d,
			Binding = new Binding("ClipCount"),
			IsFilterable = false,
			IsReadOnly = true
		});

		// The offline state is shown through the offline cell template instead of as plain text.
		gridView.Columns.Add(new GridViewDataColumn
		{
			Header = "Offline",
			MinWidth = 60d,
			Binding = new Binding("EditAvailableOffline"),
			CellTemplateOverride = (DataTemplate?)FindStaticResource("OfflineCellTemplate"),
			IsFilterable = false,
			IsReadOnly = true
		});

		// Attaches the collected names (SplitPane, SplitPaneLeftContent, Folders and
		// CustomerEditsGridView) to the panel. Complete then closes the scope, so every Register
		// call must happen before this point.
		NameScope.SetNameScope(this, nameScope);
		nameScope.Complete();
	}

	// The cell templates the resources name, over the cell builders of the other partial files:
	// the name cell (CustomerEditsPanel.NameCell), the title editor and the offline status
	// (CustomerEditsPanel.TitleAndOfflineStatus).
	private DataTemplate BuildTitleCellTemplate(IServiceProvider? _) =>
		CodeDataTemplate.Of<CustomerEditRowViewModel>(BuildEditNameCell);

	/// <summary>
	/// Each time a cell starts editing, the template from CreateTitleEditTemplate is built anew
	/// with a null parameter, so every editing cell gets its own control.
	/// </summary>
	private DataTemplate BuildTitleCellEditTemplate(IServiceProvider? _) =>
		CodeDataTemplate.Of<CustomerEditRowViewModel>(() => CreateTitleEditTemplate().Build(null)!);

	/// <summary>
	/// Built the same way as the edit template, so every offline cell gets a fresh control.
	/// </summary>
	private DataTemplate BuildOfflineCellTemplate(IServiceProvider? _) =>
		CodeDataTemplate.Of<CustomerEditRowViewModel>(() => CreateOfflineStatusTemplate().Build(null)!);

	/// <summary>
	/// Looks first through this control's own resource lookup, then asks the application. If no
	/// application exists, the result is null, and the casts above then yield null templates or
	/// converters.
	/// </summary>
	private object? FindStaticResource(object key) =>
		this.TryFindResource(key, out var value) ? value : Application.Current?.FindResource(key);
}
