/*
 * Builds static value converters that turn at-bat data into what a view can bind to: per-base
 * highlight arrays, the hit landing point, and a flag for whether any runner or batter is present.
 * The control itself only loads its markup.
 */
using Avalonia.Markup.Xaml;
using Avalonia.Controls;
using Avalonia.Data.Converters;
using Pelberia.Baseball.Controls;
using Pelberia.Baseball.Model.Games;
using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia;

namespace Pelberia.Baseball.App.Game;

public partial class AtBatListViewComplexScenarioControl : UserControl
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    public AtBatListViewComplexScenarioControl()
    {
        InitializeComponent();
    }
    public static IValueConverter BaseRunningToPitchResultBaseState { get; } = new FuncValueConverter<BaseRunning, PitchResultBaseState[]>(r =>
    {
        if (r is null) return null;
        // Five slots, indices 0 to 4; slot 4 is the target when ToBase is 0.
        var a = new PitchResultBaseState[5];
        a[r.FromBase] |= PitchResultBaseState.BaseFocus;
        if (r.IsOut)
        {
            // An out overwrites the focus flag instead of combining with it.
            a[r.FromBase] = PitchResultBaseState.OutFocus;
        }
        else
        {
            // ToBase 0 maps to slot 4. For example, FromBase 1 and ToBase 0 mark slots 1–3
            // BaseFocus and slot 4 OnFocus.
            var toBase = r.ToBase == 0 ? 4 : r.ToBase;
            for (int fromBase = r.FromBase; fromBase < toBase; fromBase++)
            {
                a[fromBase] |= PitchResultBaseState.BaseFocus;
            }
            a[toBase] |= PitchResultBaseState.OnFocus;
        }
        return a;
    });
    public static IValueConverter AtBatPlayersToPitchResultBaseState { get; } = new FuncValueConverter<RunnersOnBasesCollection, PitchResultBaseState[]>(players =>
    {
        if (players is null) return null;
        // Gives four entries, for indices 0–3, each OnFocus when a player is there.
        return Enumerable.Range(0, 4).Select(baseIndex => players[baseIndex] is null ? PitchResultBaseState.Empty : PitchResultBaseState.OnFocus).ToArray();
    });
    public static IValueConverter BaseRunningToEndPoint { get; } = new FuncValueConverter<BaseRunning, IEnumerable<Avalonia.Point>>(br =>
    {
        // Null unless the event is a Pitch whose result counts as a hit and the running player is
        // that pitch's batter.
        if (br is null || br.PitchEvent is not Pitch || !PitchResultMapper.IsHit(((Pitch)br.PitchEvent).Result) || br.Player != br.PitchEvent.BatterShift.GamePlayer)
            return null;
        return [new Avalonia.Point(br.PitchEvent.AtBat.HitFallPositionX, br.PitchEvent.AtBat.HitFallPositionY)];
    });
    public static IValueConverter PlayersToBool { get; } = new FuncValueConverter<RunnersOnBasesCollection, bool>(players => players is not null && players.HasRunnersOrBatter);
}
