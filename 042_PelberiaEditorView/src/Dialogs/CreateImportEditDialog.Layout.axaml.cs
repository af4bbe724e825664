/*
 * Builds the import dialog's whole visual tree in code: converter resources and styles first, then
 * the layout. The left side has an event-type combo box, a file grid that trades places with a
 * drop panel while the list is empty, the import action, the edit name and three option check
 * boxes. The right side is a preview pane driven by a LivePreview control. Most controls bind by
 * path to the dialog's data context, while the preview bar binds to the LivePreview instance as
 * its Source. Named controls go into one name scope, which is attached and completed only at the
 * end of InitializeComponent.
 */
using System;
using System.Reactive.Linq;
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
using Avalonia.Media;
using Avalonia.Styling;
using Avalonia.Xaml.Interactivity;
using Avalonia.Xaml.Interactions.Core;
using Pelberia.Client.Controls.Avalonia.DragDrop;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.View.Behaviors;
using Pelberia.Editor.View.Controls;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.ViewModel.Dialogs.Media;
using Pelberia.Themes.Avalonia.Controls;
using Pelberia.Themes.Avalonia.ValueConverters;
using Pelberia.Editor.View.ValueConverters;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Model;
using Humanizer;
using Path = Avalonia.Controls.Shapes.Path;
using InfoDialogKindDictionaryToBoolConverter = Pelberia.Client.Controls.Tagging.Converters.InfoDialogKindDictionaryToBoolConverter;

namespace Pelberia.Editor.View.Dialogs;

public partial class CreateImportEditDialog : DialogBase
{
    public CreateImportEditDialog()
    {
        // Every control, resource and binding exists once this returns, and the bindings resolve
        // against whatever data context the dialog later receives.
        InitializeComponent();
    }

    /// <summary>
    /// Converter resources are added before any binding that fetches them with FindStaticResource,
    /// because that lookup runs once at construction; moving a binding above the Resources.Add
    /// calls leaves its converter null.
    /// </summary>
    private void InitializeComponent()
    {
        var nameScope = new NameScope();

        Width = 900;
        Height = 485;

        this.Bind(CustomWindow.IsInfoButtonVisibleProperty, new Binding("InfoDialogProvider.InfoButtonVisibilities")
        {
            Converter = InfoDialogKindDictionaryToBoolConverter.Instance,
            ConverterParameter = InfoDialogKind.ImportingVideo
        });
        this.Bind(CustomWindow.ShowInfoDialogCommandProperty, new Binding("InfoDialogProvider.ShowInfoDialogCommand"));
        this.ShowInfoDialogCommandParameter = InfoDialogKind.ImportingVideo;

        ActionButtonsTemplate = CreateTemplate(typeof(CreateImportEditDialogViewModel), CreateActionButtons);

        Resources.Add("DurationToStringConverterWithZero", CreateDurationToStringConverterWithZero());
        Resources.Add("DurationToStringConverter", CreateDurationToStringConverter());
        Resources.Add("InverseDurationToBoolConverter", CreateInverseDurationToBoolConverter());
        Resources.Add("DurationToBoolConverter", CreateDurationToBoolConverter());
        Resources.Add("EqualityToBoolMultiConverter", CreateEqualityToBoolMultiConverter());
        Resources.Add("ListEmptyToBoolConverter", CreateListEmptyToBoolConverter());
        Resources.Add("ListEmptyToBoolConverterInverted", CreateListEmptyToBoolConverterInverted());
        Resources.Add("BooleanAndConverter", CreateBooleanAndConverter());
        Resources.Add("ImportActionEnumToStringConverter", CreateImportActionEnumToStringConverter());
        Resources.Add("GameTypeToHumanReadableStringConverter", CreateGameTypeToHumanReadableStringConverter());
        Resources.Add("GameAbbreviationConverter", CreateGameAbbreviationConverter());
        Resources.Add("MatchingEnumToBoolConverter", CreateMatchingEnumToBoolConverter());

        Styles.Add(new Style(x => x.OfType<TextBlock>().Class("InfoHeader"))
        {
            Setters =
            {
                new Setter(TextBlock.FontStyleProperty, FontStyle.Italic),
                new Setter(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Top),
                new Setter(Layoutable.MarginProperty, new Thickness(5))
            }
        });
        Styles.Add(new Style(x => x.OfType<TextBlock>().Class("InfoData"))
        {
            Setters =
            {
                new Setter(TextBlock.FontWeightProperty, FontWeight.Bold),
                new Setter(TextBlock.TextWrappingProperty, TextWrapping.Wrap),
                new Setter(Layoutable.MaxWidthProperty, 200d),
                new Setter(Layoutable.MarginProperty, new Thickness(5))
            }
        });
        Styles.Add(new Style(x => x.OfType<Border>().Class("DragDropBorder"))
        {
            Setters = { new Setter(Border.BackgroundProperty, FindStaticResource("P10")) }
        });
        Styles.Add(new Style(x => x.OfType<Border>().Class("DragOver").Descendant().OfType<TextBlock>())
        {
            Setters = { new Setter(TextBlock.ForegroundProperty, FindStaticResource("P7T2")) }
        });
        Styles.Add(new Style(x => x.OfType<Slider>().Class("HideTrack").Template().OfType<Track>().Name("PART_Track"))
        {
            Setters = { new Setter(Visual.IsVisibleProperty, false) }
        });

        var rootGrid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("360,10,*"),
            Height = 340
        };
        Content = rootGrid;

        // Left side: event type, file list, import action and options
        var importGrid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("160,15,*"),
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto) { MinHeight = 40 },
                new RowDefinition(GridLength.Star),
                new RowDefinition(GridLength.Auto) { MinHeight = 40 },
                new RowDefinition(GridLength.Auto) { MinHeight = 40 }
            }
        };
        Grid.SetColumn(importGrid, 0);
        rootGrid.Children.Add(importGrid);

        var eventTypeGrid = new Grid { ColumnDefinitions = new ColumnDefinitions("Auto,*,100") };
        Grid.SetColumnSpan(eventTypeGrid, 3);
        importGrid.Children.Add(eventTypeGrid);

        eventTypeGrid.Children.Add(new TextBlock
        {
            HorizontalAlignment = HorizontalAlignment.Right,
            VerticalAlignment = VerticalAlignment.Center,
            Text = "Event Type:"
        });

        var eventTypeComboBox = new ComboBox
        {
            Margin = new Thickness(10, 5, 5, 5),
            HorizontalContentAlignment = HorizontalAlignment.Left,
            BorderBrush = (IBrush?)FindStaticResource("P7"),
            BorderThickness = new Thickness(1),
            ItemTemplate = CreateTemplate(null, CreateEventTypeItem)
        };
        eventTypeComboBox.Classes.Add("DialogComboBoxStyle");
        Grid.SetColumn(eventTypeComboBox, 1);
        eventTypeComboBox.Bind(ItemsControl.ItemsSourceProperty, new Binding("EventTypes"));
        eventTypeComboBox.Bind(SelectingItemsControl.SelectedItemProperty, new Binding("SelectedEventType") { Mode = BindingMode.TwoWay });
        eventTypeGrid.Children.Add(eventTypeComboBox);

        var addGameButton = new Button
        {
            HorizontalAlignment = HorizontalAlignment.Left,
            VerticalAlignment = VerticalAlignment.Center
        };
        addGameButton.Classes.Add("DialogButtonStyle");
        Grid.SetColumn(addGameButton, 2);
        addGameButton.Bind(Button.CommandProperty, new Binding("ShowAddGameOptionsCommand"));
        addGameButton.Bind(ContentControl.ContentProperty, new Binding("SelectedGame")
        {
            Converter = (IValueConverter?)FindStaticResource("GameAbbreviationConverter"),
            ConverterParameter = "Add Game"
        });
        addGameButton.Bind(Visual.IsVisibleProperty, new Binding("SelectedEventType")
        {
            ConverterParameter = "Official",
            Converter = (IValueConverter?)FindStaticResource("MatchingEnumToBoolConverter"),
            Mode = BindingMode.OneWay
        });
        eventTypeGrid.Children.Add(addGameButton);

        var filesGrid = new Grid
        {
            HorizontalAlignment = HorizontalAlignment.Stretch,
            VerticalAlignment = VerticalAlignment.Stretch
        };
        Grid.SetRow(filesGrid, 1);
        Grid.SetColumn(filesGrid, 0);
        Grid.SetColumnSpan(filesGrid, 3);
        importGrid.Children.Add(filesGrid);

        var filesGridView = new GridView
        {
            Name = "FilesGridView",
            HorizontalAlignment = HorizontalAlignment.Stretch,
            VerticalAlignment = VerticalAlignment.Stretch,
            AllowItemsSourceOfAnyType = true,
            AutoGenerateColumns = false,
            CanUserReorderColumns = false,
            CanUserResizeColumns = false,
            HeadersVisibility = DataGridHeadersVisibility.Column,
            UseCustomFilters = false,
            SelectionMode = DataGridSelectionMode.Single
        };
        nameScope.Register("FilesGridView", filesGridView);
        filesGridView.Bind(GridView.IsEditingProperty, new Binding("IsFilesGridEditing") { Mode = BindingMode.OneWayToSource });
        filesGridView.Bind(InputElement.IsEnabledProperty, ConvertedBinding("Files.Count", "ListEmptyToBoolConverterInverted"));
        filesGridView.Bind(DataGrid.ItemsSourceProperty, new Binding("Files"));
        filesGridView.Bind(DataGrid.SelectedItemProperty, new Binding("SelectedFile") { Mode = BindingMode.TwoWay });

        var filesBehaviors = Interaction.GetBehaviors(filesGridView);
        filesBehaviors.Add(new RestrictDoubleClickToEditDataGridBehavior());
        filesBehaviors.Add(new CancelStopEditingWithValidationErrorsBehavior());
        filesBehaviors.Add(new ImportGridViewDragDropBehavior());
        filesBehaviors.Add(new ImportGridViewFileNamesDropBehavior());

        var deleteKeyBinding = new KeyBinding();
        deleteKeyBinding.Bind(KeyBinding.CommandProperty, new Binding("DataContext.RemoveFileViewModelCommand") { Source = filesGridView });
        deleteKeyBinding.Bind(KeyBinding.CommandParameterProperty, new Binding("DataContext.SelectedFile") { Source = filesGridView });
        deleteKeyBinding.Gesture = KeyGesture.Parse("Delete");
        filesGridView.KeyBindings.Add(deleteKeyBinding);

        var fileNameHeader = new Grid { ColumnDefinitions = new ColumnDefinitions("*,Auto") };
        fileNameHeader.Children.Add(new TextBlock { Text = "File Name" });

        var selectMoreButton = new Button
        {
            Width = 24,
            Height = 24,
            Margin = new Thickness(2),
            VerticalAlignment = VerticalAlignment.Center
        };
        Grid.SetColumn(selectMoreButton, 1);
        selectMoreButton.Bind(Button.CommandProperty, new Binding("DataContext.PickFilesCommand") { Source = filesGridView });
        ToolTip.SetTip(selectMoreButton, "Select More");
        var selectMoreCanvas = new Canvas { Width = 24, Height = 24 };
        selectMoreCanvas.Children.Add(new Path
        {
            Data = (Geometry?)FindStaticResource("GenericAdd"),
            Fill = (IBrush?)FindStaticResource("P5")
        });
        selectMoreButton.Content = new Viewbox { Child = selectMoreCanvas };
        fileNameHeader.Children.Add(selectMoreButton);

        var fileNameColumn = new GridViewDataColumn
        {
            Width = new DataGridLength(1, DataGridLengthUnitType.Star),
            IsFilterable = false,
            Header = fileNameHeader,
            CellEditingTemplateOverride = CreateTemplate(typeof(FileViewModel), CreateFileNameEditor),
            CellTemplateOverride = CreateTemplate(typeof(FileViewModel), CreateFileNameCell)
        };
        filesGridView.Columns.Add(fileNameColumn);
        filesGrid.Children.Add(filesGridView);

        var dropFilesPanel = new Border { Name = "DropFilesPanel" };
        nameScope.Register("DropFilesPanel", dropFilesPanel);
        dropFilesPanel.Classes.Add("DragDropBorder");
        dropFilesPanel.Bind(InputElement.IsEnabledProperty, ConvertedBinding("Files.Count", "ListEmptyToBoolConverter"));
        dropFilesPanel.Bind(Visual.IsVisibleProperty, ConvertedBinding("Files.Count", "ListEmptyToBoolConverter"));
        Interaction.GetBehaviors(dropFilesPanel).Add(new ItemsControlDragDropBehavior());

        var dropFilesGrid = new Grid
        {
            RowDefinitions = new RowDefinitions("Auto,Auto,Auto,Auto"),
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center
        };
        dropFilesPanel.Child = dropFilesGrid;

        var dropFilesText = new TextBlock
        {
            Name = "TextBlockDropFilesHere",
            HorizontalAlignment = HorizontalAlignment.Center,
            FontSize = 16,
            FontWeight = FontWeight.Black,
            IsHitTestVisible = false,
            Text = "Drop video files here"
        };
        nameScope.Register("TextBlockDropFilesHere", dropFilesText);
        Grid.SetRow(dropFilesText, 0);
        dropFilesGrid.Children.Add(dropFilesText);

        var dragDropIcon = new Path { Data = (Geometry?)FindStaticResource("DragDrop") };
        dragDropIcon.Bind(Shape.FillProperty, new Binding("Foreground") { Source = dropFilesText });
        var dragDropViewbox = new Viewbox
        {
            Height = 30,
            Margin = new Thickness(5),
            Child = dragDropIcon
        };
        Grid.SetRow(dragDropViewbox, 1);
        dropFilesGrid.Children.Add(dragDropViewbox);

        var orPressText = new TextBlock
        {
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center,
            IsHitTestVisible = false,
            Text = "or press"
        };
        Grid.SetRow(orPressText, 2);
        dropFilesGrid.Children.Add(orPressText);

        var selectButton = new Button
        {
            Width = 100,
            Margin = new Thickness(5, 15, 5, 5),
            Content = "Select"
        };
        Grid.SetRow(selectButton, 3);
        selectButton.Bind(Button.CommandProperty, new Binding("PickFilesCommand"));
        selectButton.Bind(InputElement.IsHitTestVisibleProperty,
            dropFilesPanel.GetObservable(DraggedOverElement.IsDraggedOverProperty).Select(isDraggedOver => !isDraggedOver));
        dropFilesGrid.Children.Add(selectButton);

        filesGrid.Children.Add(dropFilesPanel);

        var importActionComboBox = new ComboBox
        {
            HorizontalAlignment = HorizontalAlignment.Stretch,
            VerticalAlignment = VerticalAlignment.Center,
            ItemTemplate = CreateTemplate(null, CreateImportActionItem)
        };
        importActionComboBox.Classes.Add("DialogComboBoxStyle");
        Grid.SetRow(importActionComboBox, 2);
        Grid.SetColumn(importActionComboBox, 0);
        importActionComboBox.Bind(ItemsControl.ItemsSourceProperty, new Binding("ImportActions"));
        importActionComboBox.Bind(SelectingItemsControl.SelectedItemProperty, new Binding("SelectedImportAction"));
        importGrid.Children.Add(importActionComboBox);

        var editNameTextBox = new TextBox
        {
            Name = "EditName",
            HorizontalAlignment = HorizontalAlignment.Stretch,
            VerticalAlignment = VerticalAlignment.Center,
            Watermark = "(Edit name)"
        };
        nameScope.Register("EditName", editNameTextBox);
        editNameTextBox.Classes.Add("RightValidationError");
        Grid.SetRow(editNameTextBox, 2);
        Grid.SetColumn(editNameTextBox, 2);
        editNameTextBox.Bind(InputElement.IsEnabledProperty, new Binding("CanEditName"));
        editNameTextBox.Bind(Visual.IsVisibleProperty, new Binding("CanEditName"));
        editNameTextBox.Bind(TextBox.TextProperty, new Binding("EditName"));
        importGrid.Children.Add(editNameTextBox);

        var disabledNameTextBox = new TextBox
        {
            HorizontalAlignment = HorizontalAlignment.Stretch,
            VerticalAlignment = VerticalAlignment.Center,
            IsEnabled = false,
            Text = "",
            Watermark = "(Edit name)"
        };
        Grid.SetRow(disabledNameTextBox, 2);
        Grid.SetColumn(disabledNameTextBox, 2);
        disabledNameTextBox.Bind(Visual.IsVisibleProperty, new Binding("!CanEditName"));
        importGrid.Children.Add(disabledNameTextBox);

        var optionsPanel = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 20
        };
        Grid.SetRow(optionsPanel, 3);
        Grid.SetColumn(optionsPanel, 0);
        importGrid.Children.Add(optionsPanel);

        var expressCheckBox = new CheckBox();
        expressCheckBox.Bind(Button.CommandProperty, new Binding("ToggleTransmuxCommand"));
        expressCheckBox.Bind(ToggleButton.IsCheckedProperty, new Binding("IsTransmux") { Mode = BindingMode.OneWay });
        var expressContent = new DockPanel();
        var expressInfoButton = new ImageButton
        {
            Margin = new Thickness(3, 0, 3, 0),
            CommandParameter = InfoDialogKind.ExpressImport
        };
        expressInfoButton.Classes.Add("InfoButtonStyle");
        expressInfoButton.Bind(Button.CommandProperty, new Binding("InfoDialogProvider.ShowInfoDialogCommand"));
        DockPanel.SetDock(expressInfoButton, Dock.Right);
        expressInfoButton.Bind(Visual.IsVisibleProperty, new Binding("InfoDialogProvider.InfoButtonVisibilities")
        {
            Converter = InfoDialogKindDictionaryToBoolConverter.Instance,
            ConverterParameter = InfoDialogKind.ExpressImport
        });
        expressContent.Children.Add(expressInfoButton);
        expressContent.Children.Add(new TextBlock { Text = "Express" });
        expressCheckBox.Content = expressContent;
        optionsPanel.Children.Add(expressCheckBox);

        var includeAudioCheckBox = new CheckBox { Content = "Include Audio" };
        includeAudioCheckBox.Bind(Button.CommandProperty, new Binding("ToggleAudioCommand"));
        includeAudioCheckBox.Bind(ToggleButton.IsCheckedProperty, new Binding("IsIncludeAudio") { Mode = BindingMode.OneWay });
        optionsPanel.Children.Add(includeAudioCheckBox);

        var uploadNowCheckBox = new CheckBox { Content = "Upload Now" };
        uploadNowCheckBox.Bind(Button.CommandProperty, new Binding("ToggleUploadCommand"));
        uploadNowCheckBox.Bind(ToggleButton.IsCheckedProperty, new Binding("DoUploadToCloud") { Mode = BindingMode.OneWay });
        optionsPanel.Children.Add(uploadNowCheckBox);

        // Right side: preview of the selected file
        var previewArea = new Grid();
        Grid.SetColumn(previewArea, 2);
        rootGrid.Children.Add(previewArea);

        var previewGrid = new Grid
        {
            RowDefinitions = new RowDefinitions("*,Auto"),
            ColumnDefinitions = new ColumnDefinitions("Auto,Auto,Auto,*,Auto,Auto"),
            Background = (IBrush?)FindStaticResource("P11")
        };
        Grid.SetRow(previewGrid, 0);
        previewGrid.Bind(InputElement.IsEnabledProperty, new Binding("SelectedFile.FileInfo.FullName") { Converter = ObjectConverters.IsNotNull });
        previewArea.Children.Add(previewGrid);

        var previewControl = new LivePreview
        {
            Name = "PreviewControl",
            HorizontalAlignment = HorizontalAlignment.Stretch,
            VerticalAlignment = VerticalAlignment.Stretch,
            IsPreviewAvailable = true,
            ShowPreview = true
        };
        nameScope.Register("PreviewControl", previewControl);
        Grid.SetRow(previewControl, 0);
        Grid.SetColumn(previewControl, 0);
        Grid.SetColumnSpan(previewControl, 6);
        previewControl.Bind(LivePreview.PlayAudioProperty, new Binding("!IsPreviewMuted"));
        previewControl.Bind(LivePreview.PreviewUrlProperty, new Binding("SelectedFile.FileInfo.FullName"));

        var tappedTrigger = new EventTriggerBehavior { EventName = "Tapped" };
        var togglePlayPauseAction = new InvokeCommandAction();
        togglePlayPauseAction.Bind(InvokeCommandActionBase.CommandProperty, new Binding("TogglePlayPause") { Source = previewControl });
        tappedTrigger.Actions.Add(togglePlayPauseAction);
        Interaction.GetBehaviors(previewControl).Add(tappedTrigger);
        previewGrid.Children.Add(previewControl);

        var playPauseCheckBox = new ImageCheckBox
        {
            Width = 20,
            Height = 20,
            Margin = new Thickness(10, 5, 5, 5),
            VerticalAlignment = VerticalAlignment.Center,
            ImageHeight = 20,
            ImageStretch = Stretch.UniformToFill,
            ImageWidth = 20
        };
        Grid.SetRow(playPauseCheckBox, 1);
        Grid.SetColumn(playPauseCheckBox, 0);
        playPauseCheckBox.Bind(Button.CommandProperty, new Binding("TogglePlayPause") { Source = previewControl });
        playPauseCheckBox.Bind(ToggleButton.IsCheckedProperty, new Binding("IsPlaying") { Source = previewControl, Mode = BindingMode.OneWay });
        AddImageStyles(playPauseCheckBox, "Play", "Pause");
        previewGrid.Children.Add(playPauseCheckBox);

        var audioCheckBox = new ImageCheckBox
        {
            Margin = new Thickness(5),
            ImageHeight = 24,
            ImageWidth = 24
        };
        Grid.SetRow(audioCheckBox, 1);
        Grid.SetColumn(audioCheckBox, 1);
        audioCheckBox.Bind(ToggleButton.IsCheckedProperty, new Binding("PlayAudio") { Source = previewControl });
        AddImageStyles(audioCheckBox, "MicrophoneOff", "Microphone");
        previewGrid.Children.Add(audioCheckBox);

        var positionText = new TextBlock
        {
            MinWidth = 60,
            Margin = new Thickness(5),
            VerticalAlignment = VerticalAlignment.Center,
            TextAlignment = TextAlignment.Left
        };
        Grid.SetRow(positionText, 1);
        Grid.SetColumn(positionText, 2);
        positionText.Bind(TextBlock.TextProperty, new Binding("Position")
        {
            Source = previewControl,
            Converter = (IValueConverter?)FindStaticResource("DurationToStringConverterWithZero")
        });
        previewGrid.Children.Add(positionText);

        var positionSlider = new Slider { VerticalAlignment = VerticalAlignment.Center };
        Grid.SetRow(positionSlider, 1);
        Grid.SetColumn(positionSlider, 3);
        positionSlider.BindClass("HideTrack", new Binding("Duration")
        {
            Source = previewControl,
            Converter = (IValueConverter?)FindStaticResource("InverseDurationToBoolConverter")
        }, null);
        positionSlider.Bind(RangeBase.MaximumProperty, new Binding("Duration") { Source = previewControl, Mode = BindingMode.OneWay });
        positionSlider.Bind(RangeBase.ValueProperty, new Binding("Position") { Source = previewControl });
        previewGrid.Children.Add(positionSlider);

        var durationText = new TextBlock
        {
            MinWidth = 60,
            Margin = new Thickness(5),
            VerticalAlignment = VerticalAlignment.Center
        };
        Grid.SetRow(durationText, 1);
        Grid.SetColumn(durationText, 4);
        durationText.Bind(TextBlock.TextProperty, new Binding("Duration")
        {
            Source = previewControl,
            Converter = (IValueConverter?)FindStaticResource("DurationToStringConverter")
        });
        previewGrid.Children.Add(durationText);

        var mediaInfoButton = new ImageButton
        {
            Margin = new Thickness(5, 5, 10, 5),
            VerticalAlignment = VerticalAlignment.Center
        };
        mediaInfoButton.Classes.Add("InfoButtonStyle");
        Grid.SetRow(mediaInfoButton, 1);
        Grid.SetColumn(mediaInfoButton, 5);
        mediaInfoButton.Bind(InputElement.IsEnabledProperty, new Binding("Duration")
        {
            Source = previewControl,
            Converter = (IValueConverter?)FindStaticResource("DurationToBoolConverter")
        });

        var mediaInfoGrid = new Grid
        {
            RowDefinitions = new RowDefinitions("Auto,Auto,Auto,Auto,Auto"),
            ColumnDefinitions = new ColumnDefinitions("Auto,Auto")
        };
        AddInfoRow(mediaInfoGrid, 0, "Format Name:", new Binding("MediaFileInfo.Format"));
        AddInfoRow(mediaInfoGrid, 1, "Duration:", ConvertedBinding("MediaFileInfo.Duration", "DurationToStringConverter"));
        AddInfoRow(mediaInfoGrid, 2, "Video Codec:", new Binding("MediaFileInfo.VideoCodec"));
        AddInfoRow(mediaInfoGrid, 3, "Audio Codec:", new Binding("MediaFileInfo.AudioCodec"));
        AddInfoRow(mediaInfoGrid, 4, "Video Specifications:", new Binding("MediaFileInfo.VideoSpecs"));

        var mediaInfoFlyout = new Flyout
        {
            Placement = PlacementMode.Top,
            Content = mediaInfoGrid
        };
        mediaInfoFlyout.FlyoutPresenterClasses.Add("NoPaddingFlyout");
        mediaInfoButton.Flyout = mediaInfoFlyout;
        previewGrid.Children.Add(mediaInfoButton);

        NameScope.SetNameScope(this, nameScope);
        nameScope.Complete();
    }

    /// <summary>
    /// The row must already exist in the grid. mediaInfoGrid defines five rows for its five calls,
    /// numbered 0 to 4.
    /// </summary>
    private static void AddInfoRow(Grid grid, int row, string header, IBinding data)
    {
        var headerText = new TextBlock { Text = header };
        // The class picks up the italic InfoHeader style added in InitializeComponent.
        headerText.Classes.Add("InfoHeader");
        Grid.SetRow(headerText, row);
        Grid.SetColumn(headerText, 0);
        grid.Children.Add(headerText);

        var dataText = new TextBlock();
        // The InfoData style makes the value bold and wraps it at 200 units wide.
        dataText.Classes.Add("InfoData");
        Grid.SetRow(dataText, row);
        Grid.SetColumn(dataText, 1);
        // The binding is used as given, so the Duration row arrives with its converter already
        // attached by ConvertedBinding.
        dataText.Bind(TextBlock.TextProperty, data);
        grid.Children.Add(dataText);
    }

    /// <summary>
    /// Each icon key is resolved once here, and a missing key leaves Data null for that state.
    /// </summary>
    private void AddImageStyles(ImageCheckBox checkBox, string uncheckedKey, string checkedKey)
    {
        checkBox.Styles.Add(new Style(x => x.OfType<ImageCheckBox>())
        {
            Setters = { new Setter(ImageCheckBox.DataProperty, FindStaticResource(uncheckedKey)) }
        });
        // Added after the unchecked style so this setter wins while both selectors match.
        checkBox.Styles.Add(new Style(x => x.OfType<ImageCheckBox>().Class(":checked"))
        {
            Setters = { new Setter(ImageCheckBox.DataProperty, FindStaticResource(checkedKey)) }
        });
    }

    /// <summary>
    /// Resolves the converter immediately rather than at bind time, so the key must already be in
    /// Resources.
    /// </summary>
    private Binding ConvertedBinding(string path, string converterKey) =>
        new(path) { Converter = (IValueConverter?)FindStaticResource(converterKey) };

    /// <summary>
    /// Searches this dialog's resources first, then the application's, and returns null when
    /// neither has the key or no application exists.
    /// </summary>
    private object? FindStaticResource(string key)
    {
        // The dialog's own resources, including the converters added in InitializeComponent, are
        // searched first, so a key found here hides an application resource with the same name.
        if (this.TryFindResource(key, out var value))
            return value;

        return Application.Current != null && Application.Current.TryFindResource(key, out value) ? value : null;
    }

    /// <summary>
    /// Calls build on every template use, so each item gets a fresh control in its own name scope.
    /// </summary>
    private static DataTemplate CreateTemplate(Type? dataType, Func<Control> build) =>
        new()
        {
            DataType = dataType,
            Content = (Func<IServiceProvider?, object?>)(_ => new TemplateResult<Control>(build(), new NameScope()))
        };

    // The converter resources and the action buttons the layout above names: time texts in the
    // "hh:mm:ss.f" layout, the duration flags, the list-empty flags and the enum and game texts.
    private const string TimeFormat = "hh:mm:ss.f";

    /// <summary>
    /// This differs from the next converter only in DefaultValue: the position text shows zeros
    /// where the duration text shows its not-available value.
    /// </summary>
    private static IValueConverter CreateDurationToStringConverterWithZero() =>
        new TimeSpanToStringConverter { DefaultValue = TimeSpanToStringConverter.DefaultValueType.Zeros, PreferredFormat = TimeFormat };

    private static IValueConverter CreateDurationToStringConverter() =>
        new TimeSpanToStringConverter { DefaultValue = TimeSpanToStringConverter.DefaultValueType.NotAvailable, PreferredFormat = TimeFormat };

    /// <summary>
    /// This drives the HideTrack class, so the position slider's track is hidden when the plain
    /// converter below would give false.
    /// </summary>
    private static IValueConverter CreateInverseDurationToBoolConverter() => new DurationToBoolConverter { Inverse = true };

    /// <summary>
    /// The plain converter enables the media info button.
    /// </summary>
    private static IValueConverter CreateDurationToBoolConverter() => new DurationToBoolConverter();

    private static IMultiValueConverter CreateEqualityToBoolMultiConverter() => new EqualityToBoolMultiConverter();

    /// <summary>
    /// True for an empty list, which shows and enables the drop panel. For example, Files.Count 0
    /// gives true.
    /// </summary>
    private static IValueConverter CreateListEmptyToBoolConverter() => new FuncValueConverter<int, bool>(count => count == 0);

    /// <summary>
    /// True once any file is listed, which enables the file grid. For example, 3 files give true.
    /// </summary>
    private static IValueConverter CreateListEmptyToBoolConverterInverted() => new FuncValueConverter<int, bool>(count => count > 0);

    private static IMultiValueConverter CreateBooleanAndConverter() => new BooleanAndConverter();

    /// <summary>
    /// Humanizer turns each enum member into spaced title-case words for the combo box.
    /// </summary>
    private static IValueConverter CreateImportActionEnumToStringConverter() =>
        new FuncValueConverter<ImportAction, string>(action => action.Humanize(LetterCasing.Title));

    private static IValueConverter CreateGameTypeToHumanReadableStringConverter() =>
        new FuncValueConverter<GameType, string>(type => type.Humanize(LetterCasing.Title));

    /// <summary>
    /// The assigned game's name, or the parameter's text ("Add Game") while none is assigned.
    /// </summary>
    private static IValueConverter CreateGameAbbreviationConverter() =>
        new FuncValueConverter<object?, object?, string?>((game, parameter) => game?.ToString() ?? parameter?.ToString());

    /// <summary>
    /// Used to show the Add Game button only while SelectedEventType matches the "Official"
    /// parameter.
    /// </summary>
    private static IValueConverter CreateMatchingEnumToBoolConverter() => new Pelberia.Editor.View.ValueConverters.MatchingEnumToBoolConverter();

    /// <summary>
    /// The OK and Cancel buttons of the dialog, right-aligned, from the shared dialog template.
    /// </summary>
    private Control CreateActionButtons()
    {
        // The star column in the middle pushes the Auto column 2, which holds the buttons, to the
        // right edge.
        var grid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("Auto,*,Auto"),
            Margin = new Thickness(30, 0, 0, 0),
            VerticalAlignment = VerticalAlignment.Center
        };
        // This uses FindResource directly, so the template is looked up each time this builder
        // runs, not once at construction.
        var buttons = new ContentControl { ContentTemplate = (IDataTemplate?)this.FindResource("OkCancelDialogTemplate") };
        Grid.SetColumn(buttons, 2);
        // A binding with no path passes the data context itself, the view model, as content to the
        // OK/Cancel template.
        buttons[!ContentControl.ContentProperty] = new Binding();
        grid.Children.Add(buttons);
        return grid;
    }

    /// <summary>
    /// "." binds the item itself. Items are built after InitializeComponent, so the converter key
    /// is already in Resources.
    /// </summary>
    private Control CreateEventTypeItem() =>
        new TextBlock { [!TextBlock.TextProperty] = ConvertedBinding(".", "GameTypeToHumanReadableStringConverter") };

    private Control CreateImportActionItem() =>
        new TextBlock { [!TextBlock.TextProperty] = ConvertedBinding(".", "ImportActionEnumToStringConverter") };

    /// <summary>
    /// The file's name in the grid; a file that failed analysis shows its error as the tooltip.
    /// </summary>
    private static Control CreateFileNameCell()
    {
        var textBlock = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(5, 0) };
        textBlock.Bind(TextBlock.TextProperty, new Binding(nameof(FileViewModel.NameWithoutExtension)));
        // A file with a null ErrorMessage shows no tooltip.
        textBlock.Bind(ToolTip.TipProperty, new Binding(nameof(FileViewModel.ErrorMessage)));
        return textBlock;
    }

    /// <summary>
    /// The name editor of a grid row: the typed name becomes the file's name (and the edit's name
    /// while it followed the first file).
    /// </summary>
    private static Control CreateFileNameEditor()
    {
        var textBox = new TextBox();
        // TwoWay writes the typed name back to NameWithoutExtension when the cell edit commits.
        textBox.Bind(TextBox.TextProperty, new Binding(nameof(FileViewModel.NameWithoutExtension)) { Mode = BindingMode.TwoWay });
        return textBox;
    }
}
