/*
 * Supplies the code-behind for an at-bat details view: static converters that XAML bindings use to
 * pick bat visibility, arrow images, icons, strike-zone background bitmaps, template keys and
 * layout margins from the pitch view point, batter hand and measured bounds. Each converter is
 * created lazily on first access and then shared by every instance. The constructor loads the XAML
 * and then wires the CSV combo box, whose selection index is passed with the DataContext and
 * hosting window to the static dispatch, which runs one of three export commands on a game or
 * practice view model.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reactive.Subjects;
using System.Runtime.InteropServices;
using System.Windows.Input;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using ReactiveUI;
using Pelberia.Baseball.App.Resources;
using Pelberia.Baseball.Controls;
using Pelberia.Baseball.Core.ViewModels;
using Pelberia.Baseball.Core.ViewModels.Games;
using Pelberia.Baseball.Model.Base.Localization;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.Practice;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Controls;

namespace Pelberia.Baseball.App.Game;

public partial class AtBatDetailsControl : UserControl
{
    /// <summary>
    /// Template key strings returned by the selector converters below, so data templates in markup
    /// can be chosen by these names.
    /// </summary>
    public const string DefaultPitchTypeKeySelector = "Default";
    public const string HitPitchTypeKeySelector = "Hit";
    public const string StartPlayersTypeKeySelector = "StartPlayers";
    public const string EndPlayersTypeKeySelector = "EndPlayers";

    /// <summary>
    /// Direct property so RefreshCommand can be bound from XAML; reads and writes go through the
    /// CLR property and its backing field.
    /// </summary>
    public static readonly DirectProperty<AtBatDetailsControl, ICommand?> RefreshCommandProperty =
    AvaloniaProperty.RegisterDirect<AtBatDetailsControl, ICommand?>(nameof(RefreshCommand),
        o => o.RefreshCommand,
        (o, v) => o.RefreshCommand = v);

    private ICommand? _refreshCommand;

    private static IMultiValueConverter? _isLeftBatVisible;

    /// <summary>
    /// Takes two binding values, the view point first and the batter hand last; the bat is mirrored
    /// by view, so Pitcher with Left is true and Batter with Right is true.
    /// </summary>
    public static IMultiValueConverter IsLeftBatVisible => _isLeftBatVisible ??=
        new FuncMultiValueConverter<object?, bool>(values =>
        {
            // The first value must be a PitchViewPoint: the cast is unchecked and throws on
            // anything else.
            var viewPoint = (PitchViewPoint)values.First()!;
            var hand = values.Last();

            // A missing or non-Hand value hides the bat, which also covers Hand.None and Hand.Both
            // through the switch below.
            if (hand == null || hand is not Hand typedHand)
            {
                return false;
            }

            return viewPoint switch
            {
                PitchViewPoint.Pitcher => typedHand == Hand.Left,
                PitchViewPoint.Batter => typedHand == Hand.Right,
                _ => false
            };
        });


    private static IMultiValueConverter? _isRightBatVisible;

    /// <summary>
    /// Mirror of IsLeftBatVisible: Pitcher with Right is true and Batter with Left is true, so for
    /// a Left or Right hand exactly one of the two is true.
    /// </summary>
    public static IMultiValueConverter IsRightBatVisible => _isRightBatVisible ??=
        new FuncMultiValueConverter<object?, bool>(values =>
        {
            var viewPoint = (PitchViewPoint)values.First()!;
            var hand = values.Last();

            if (hand == null || hand is not Hand typedHand)
            {
                return false;
            }

            return viewPoint switch
            {
                PitchViewPoint.Pitcher => typedHand == Hand.Right,
                PitchViewPoint.Batter => typedHand == Hand.Left,
                _ => false
            };
        });

    static IValueConverter? _pitchViewPointToImageSource;

    /// <summary>
    /// Loads a new Bitmap on every conversion; view points other than Pitcher and Batter give null.
    /// </summary>
    public static IValueConverter PitchViewPointToImageSource => _pitchViewPointToImageSource ??=
        new FuncValueConverter<PitchViewPoint, Bitmap>(value => value switch
        {
            PitchViewPoint.Pitcher => new Bitmap(
                       AssetLoader.Open(new Uri("resm:Pelberia.Baseball.App.Resources.Images.ArrowUp.png?assembly=Pelberia"))),
            PitchViewPoint.Batter => new Bitmap(
                       AssetLoader.Open(new Uri("resm:Pelberia.Baseball.App.Resources.Images.ArrowDown.png?assembly=Pelberia"))),
            _ => null

        });

    static IValueConverter? _pitchViewPointToIconType;

    public static IValueConverter PitchViewPointToIconType => _pitchViewPointToIconType ??=
       new FuncValueConverter<PitchViewPoint, string?>(value => value switch
       {
           PitchViewPoint.Pitcher => ApplicationIcons.HomeplatePitcher,
           PitchViewPoint.Batter => ApplicationIcons.HomeplateBatter,
           _ => null
       });

    static IValueConverter? _pitchViewPointBkToIconType;

    public static IValueConverter PitchViewPointToBkIconType => _pitchViewPointBkToIconType ??=
     new FuncValueConverter<PitchViewPoint, string?>(value => value switch
     {
         PitchViewPoint.Pitcher => ApplicationIcons.StrikeZoneBkPitcherView,
         PitchViewPoint.Batter => ApplicationIcons.StrikeZoneBkCatcherView,
         _ => null
     });

    static IValueConverter? _pitchWrapperTypeKeySelector;

    /// <summary>
    /// Maps a wrapper's presentation type to one of the four template keys; an unlisted type throws
    /// rather than falling back to a default key.
    /// </summary>
    public static IValueConverter PitchWrapperTypeKeySelector => _pitchWrapperTypeKeySelector ??=
new FuncValueConverter<PitchViewModelWrapper, string>(modelWrapper => modelWrapper.PitchPresentationType switch
{
    PitchPresentationType.EndPlayersOnBase => EndPlayersTypeKeySelector,
    PitchPresentationType.StartPlayersOnBase => StartPlayersTypeKeySelector,
    PitchPresentationType.RunsAndEndPlayersOnBase => HitPitchTypeKeySelector,
    PitchPresentationType.Default => DefaultPitchTypeKeySelector,
    _ => throw new ArgumentOutOfRangeException()
});

    static IValueConverter? _pitchTypeKeySelector;

    /// <summary>
    /// A null pitch or any result that PitchResultMapper does not treat as a hit yields the Default
    /// key.
    /// </summary>
    public static IValueConverter PitchTypeKeySelector => _pitchTypeKeySelector ??=
         new FuncValueConverter<Pitch, string>(pitch =>
             pitch is not null && PitchResultMapper.IsHit(pitch.Result) ?
             HitPitchTypeKeySelector : DefaultPitchTypeKeySelector);


    #region Strike zone

    static IMultiValueConverter? _pitchViewPointToBkImage;

    /// <summary>
    /// Builds the strike-zone background from an optional view point and hand, defaulting to
    /// Pitcher and Right when a value is missing or of the wrong type.
    /// </summary>
    public static IMultiValueConverter PitchViewPointToBkImage => _pitchViewPointToBkImage ??=
            new FuncMultiValueConverter<object?, Bitmap?>(
                values =>
                {
                    object?[] objects = values?.ToArray() ?? [];
                    string uri = ApplicationIcons.StrikeZoneBkViewHand;
                    var pitchViewPoint = PitchViewPoint.Pitcher;
                    var hand = Hand.Right;

                    if (objects.Length > 0 && objects[0] is PitchViewPoint valuePVP) pitchViewPoint = valuePVP;
                    if (objects.Length > 1 && objects[1] is Hand valueHand) hand = valueHand;

                    // Any view point other than Pitcher is treated as Catcher for the image name.
                    string player = pitchViewPoint == PitchViewPoint.Pitcher ? "Pitcher" : "Catcher";
                    string handString = Hand.Right.ToString();
                    // Hand.None and Hand.Both keep the Right fallback, so only Left or Right is
                    // ever passed to the format string.
                    switch (hand)
                    {
                        case Hand.None:
                        case Hand.Both:
                            break;
                        default:
                            handString = hand.ToString();
                            break;
                    }

                    // The resource URI comes from string.Format with the view name and hand as
                    // arguments; the stream is disposed after the Bitmap is built from it.
                    using var stream = AssetLoader.Open(new Uri(string.Format(uri, player, handString)));
                    return new Bitmap(stream);
                }
            );

    static IMultiValueConverter? _MoveToBottomUnderPitchViewPointToBkImageConverter;
    /// <summary>
    /// Expects at least three Rect values, the outer area, the chart and an item; ElementAt throws
    /// if fewer are given and a null entry becomes an empty Rect.
    /// </summary>
    public static IMultiValueConverter MoveToBottomUnderPitchViewPointToBkImageConverter => _MoveToBottomUnderPitchViewPointToBkImageConverter ??=
        new FuncMultiValueConverter<object?, Thickness>(values =>
        {
            object?[] objects = values?.ToArray() ?? [];
            Rect pitchViewPoint = (Rect?)values?.ElementAt(0) ?? default;
            Rect pitchChart = (Rect?)values?.ElementAt(1) ?? default;
            Rect itemSize = (Rect?)values?.ElementAt(2) ?? default;
            // Subtracts 2 from the bottom margin only when the UI culture is Chinese and the
            // process runs on Windows.
            int extension = LocalizationCulture.IsChineseUI(CultureInfo.CurrentUICulture.Name) && RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? 2 : 0;  
            // Right margin centres the chart horizontally and bottom margin lifts the item above
            // the chart bottom; e.g. widths 300 and 200 give 50, and bottoms 300 and 250 with item
            // height 26 give 24, or 22 with the extension.
            return new Thickness(0, 0, (pitchViewPoint.Width - pitchChart.Width) / 2, pitchViewPoint.Bottom - pitchChart.Bottom - itemSize.Height - extension);
        });

    static IMultiValueConverter? _MoveTitleToLeftPitchChartBoundsConverter;
    /// <summary>
    /// Left margin equals half the width difference, so widths 300 and 200 give a left margin of
    /// 50, aligning a title with the chart's left edge.
    /// </summary>
    public static IMultiValueConverter MoveTitleToLeftPitchChartBoundsConverter => _MoveTitleToLeftPitchChartBoundsConverter ??=
        new FuncMultiValueConverter<object?, Thickness>(values =>
        {
            object?[] objects = values?.ToArray() ?? [];
            Rect pitchViewPoint = (Rect?)values?.ElementAt(0) ?? default;
            Rect pitchChart = (Rect?)values?.ElementAt(1) ?? default;
            return new Thickness((pitchViewPoint.Width - pitchChart.Width) / 2, 0, 0, 0);
        });

    public static Size ItemSize { get; } = new Size(26, 26);
    #endregion

    private ComboBox csvComboBox = null!;

    /// <summary>
    /// Must run before any use of csvComboBox, since the field is only assigned here after the XAML
    /// is loaded.
    /// </summary>
    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
        csvComboBox = this.FindControl<ComboBox>("csvComboBox")!;
    }

    public AtBatDetailsControl()
    {
        InitializeComponent();
        // Subscribing after InitializeComponent ensures the combo box lookup has already been
        // done.
        csvComboBox.SelectionChanged += OnCsvComboBoxSelectionChanged;
    }

    private void OnCsvComboBoxSelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        var selectedIndex = csvComboBox.SelectedIndex;
        // The index is read first because clearing the item resets it; with the selection cleared,
        // choosing the same entry again still changes the selection, and a handler run with index
        // -1 matches no export case.
        csvComboBox.SelectedItem = null;  // Clear the visual selection but keep the index
        var window = TopLevel.GetTopLevel(this) as Window;
        HandleCsvSelection(DataContext, selectedIndex, window);
    }
    
    /// <summary>
    /// Only the Game and PracticeSession view model types are handled; any other DataContext,
    /// including null, does nothing.
    /// </summary>
    internal static void HandleCsvSelection(object? dc, int selectedIndex, Window? window)
    {
        switch (dc)
        {
            case AtBatDetailsViewModel<Model.Games.Game> gameVm:
                HandleCsvSelectionImpl(gameVm, selectedIndex, window);
                break;
            case AtBatDetailsViewModel<PracticeSession> practiceVm:
                HandleCsvSelectionImpl(practiceVm, selectedIndex, window);
                break;
        }
    }
    
    /// <summary>
    /// Index 0 exports the whole game, 1 the home pitch communication data and 2 the away data,
    /// each only when the matching flag on the view model allows it.
    /// </summary>
    private static void HandleCsvSelectionImpl<T>(AtBatDetailsViewModel<T> vm, int selectedIndex, Window? window) where T : Model.Games.Game
    {
        switch (selectedIndex)
        {
            case 0 when vm.CanExportDataFromSingleGame:
                // The observable returned by Execute is subscribed so the export actually runs;
                // the window is passed as the command parameter.
                vm.ExportToCsvCommand.Execute(window).Subscribe();
                break;
            case 1 when vm.IsExportHomePitchComVisible:
                vm.ExportHomePitchComToCsvCommand.Execute(window).Subscribe();
                break;
            case 2 when vm.IsExportAwayPitchComVisible:
                vm.ExportAwayPitchComToCsvCommand.Execute(window).Subscribe();
                break;
        }
    }

    public ICommand? RefreshCommand
    {
        get => _refreshCommand;
        set => SetAndRaise(RefreshCommandProperty, ref _refreshCommand, value);
    }
}
