/*
 * Avalonia user control that shows at-bat details for batting practice. After loading its XAML, it
 * passes spray-chart pitch selections to the chart's view model and to the control's selected
 * pitch. It keeps the player label aligned with the charts and sends CSV combo box choices to a
 * shared handler. The control's DataContext is used as a BattingPracticeViewModel, while the spray
 * chart has its own PracticeSprayChartViewModel.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reactive.Linq;
using System.Windows.Input;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media.Imaging;
using Avalonia.Reactive;
using Avalonia.Styling;
using ReactiveUI;
using Pelberia.Baseball.App.Game;
using Pelberia.Baseball.Controls.HeatMap;
using Pelberia.Baseball.Core.UIModel;
using Pelberia.Baseball.Core.ViewModels.Games;
using Pelberia.Baseball.Core.ViewModels.Practice;
using Pelberia.Baseball.Model.Practice;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Baseball.UIModel;
using AtBatDetailsControl = Pelberia.Baseball.App.Game.AtBatDetailsControl;

namespace Pelberia.Baseball.App.Practice;

public partial class AtBatDetailsForBattingPracticeControl : UserControl
{
    /// <summary>
    /// Defines the <see cref="RefreshCommand"/> property.
    /// </summary>
    public static readonly DirectProperty<AtBatDetailsForBattingPracticeControl, ICommand> RefreshCommandProperty =
        AvaloniaProperty.RegisterDirect<AtBatDetailsForBattingPracticeControl, ICommand>(
            nameof(RefreshCommand), o => o.RefreshCommand, (o, v) => o.RefreshCommand = v);

    /// <summary>
    /// Backing field for RefreshCommand; it stays null until a value is set, so the getter can
    /// return null despite its non-nullable type.
    /// </summary>
    private ICommand? _refreshCommand;

    private PracticeSprayChartControl sprayChart = null!;
    private Image pitchChartBatterImage = null!;
    private TextBlock selectedPlayer = null!;
    private ComboBox csvComboBox = null!;
    private Grid root = null!;

    /// <summary>
    /// Each lookup uses the null-forgiving operator, so every name must exist in the markup or
    /// later member access fails.
    /// </summary>
    private void InitializeComponent()
    {
        Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
        sprayChart = this.FindControl<PracticeSprayChartControl>("sprayChart")!;
        pitchChartBatterImage = this.FindControl<Image>("pitchChartBatterImage")!;
        selectedPlayer = this.FindControl<TextBlock>("selectedPlayer")!;
        csvComboBox = this.FindControl<ComboBox>("csvComboBox")!;
        root = this.FindControl<Grid>("root")!;
    }

    public AtBatDetailsForBattingPracticeControl()
    {
        // Must run first, because the handlers below use the fields it assigns.
        InitializeComponent();

        sprayChart.PitchSelectionChanged += (s, e) => PitchSelectionChangedHandler(e);

        // A bounds change on either chart recomputes the label margin from that chart, so the most
        // recent change sets the margin.
        Observable.Merge(sprayChart.GetObservable(BoundsProperty).Select(_ => (Layoutable)sprayChart),
                pitchChartBatterImage.GetObservable(BoundsProperty).Select(_ => pitchChartBatterImage))
            .Subscribe(control => selectedPlayer.Margin = AtBatDetailsForBullpenControl.GetThicknessToLeftAlignPlayer(control));

        csvComboBox.SelectionChanged += OnCsvComboBoxSelectionChanged;
    }

    private void OnCsvComboBoxSelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        var comboBox = csvComboBox;
        // The index is read before the reset below clears it.
        var selectedIndex = comboBox.SelectedIndex;
        
        // Immediately reset the SelectedItem to null to allow re-triggering when the same item is selected again
        comboBox.SelectedItem = null;
        
        // The cast yields null when the top level is not a Window.
        var topLevel = TopLevel.GetTopLevel(this) as global::Avalonia.Controls.Window;
        AtBatDetailsControl.HandleCsvSelection(root.DataContext, selectedIndex, topLevel);
    }

    public ICommand RefreshCommand
    {
        get { return _refreshCommand!; }
        set { SetAndRaise(RefreshCommandProperty, ref _refreshCommand, value); }
    }

    public BattingPracticeViewModel? VM => DataContext as BattingPracticeViewModel;

    private void PitchSelectionChangedHandler(PitchSelectionEventArgs<IPracticeAtBatEventEx, HMPracticePitchGroup> e)
    {
        (sprayChart.DataContext as PracticeSprayChartViewModel)!.HandlePitchSelectionChanged(e.OldGroups, e.NewGroups, e.OldPitches, e.NewPitches, e.GroupSelection);

        // Exactly one pitch selects its wrapper and zero pitches clear the selection; two or more
        // leave the selected wrapper unchanged.
        var pitchCount = e.NewPitches.Count();
        if (pitchCount == 1)
        {
            var pitch = e.NewPitches.First();
            // Matches by reference, so the result is null unless a wrapper holds this exact pitch
            // object.
            VM!.AtBatDetails.SelectedPitchWrapper = VM.AtBatDetails.PitchesWrappers.FirstOrDefault(w => ReferenceEquals(w.Model, pitch.Pitch));
        }
        else if (pitchCount == 0)
        {
            VM!.AtBatDetails.SelectedPitchWrapper = null;
        }
    }
}
