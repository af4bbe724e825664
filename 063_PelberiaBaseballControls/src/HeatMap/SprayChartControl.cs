/*
 * Wraps a generic spray chart for at-bat events and wires its template parts. Once the template is
 * applied, the named spray presenter is exposed and used for restore calls. Field-zone selection
 * changes are re-raised as pitch-group selection events.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using System;
using System.Linq;

namespace Pelberia.Baseball.Controls.HeatMap
{
    using Zones;
    using Core.UIModel;

    public class SprayChartControl : SprayChartControlBase<IAtBatEventEx, HMPitchGroup>
    {
        public void RestoreSelection(IAtBatEventEx[] pitches, Rect rect)
        {
            // Does nothing while no presenter has been set.
            _sprayPresenter?.RestoreSelection(pitches, rect);
        }

        public event EventHandler<PitchSelectionEventArgs>? ZoneSelectionChanged;

        public PitchesPresenterBase<IAtBatEventEx, HMPitchGroup>? SprayChartPitchesPresenter => _sprayPresenter;

        protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
        {
            // Fetched before the base call, so the presenter is already set when the base template
            // handling runs.
            _sprayPresenter = e.NameScope.Get<PitchesPresenterBase<IAtBatEventEx, HMPitchGroup>>("sprayPresenter");
            base.OnApplyTemplate(e);

            FieldZonesControl fieldZones = e.NameScope.Get<FieldZonesControl>("fieldZones");
            fieldZones.SelectionChanged += OnFieldZonesSelectionChanged;
        }

        private void OnFieldZonesSelectionChanged(object? sender, FieldZoneSelectionChangedEventArgs e)
        {
            // Both selections are cast to PitchGroup and copied to arrays, which picks the group
            // constructor, so GroupSelection is true and the pitches are flattened from the
            // groups.
            ZoneSelectionChanged?.Invoke(this, new PitchSelectionEventArgs(e.OldSelection.Cast<PitchGroup>().ToArray(), e.NewSelection.Cast<PitchGroup>().ToArray()));

            NotifyPitchSelectionChanged(null);
        }
    }
}
