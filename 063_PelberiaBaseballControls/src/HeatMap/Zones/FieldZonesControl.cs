/*
 * Selects field and pitch zones and reports the selection. PitchZonesDefaultControl binds each
 * zone container to its data item, with enabled meaning not IsDisabled and IsSelected kept in sync
 * both ways. When the selection changes, it enforces the selection on the containers, then raises
 * PitchSelectionChanged with the PitchGroup items behind the old and new selections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Data;
using Pelberia.Baseball.Core.UIModel;
using Pelberia.Baseball.Model;

namespace Pelberia.Baseball.Controls.HeatMap.Zones
{
    public class FieldZoneSelectionChangedEventArgs : EventArgs
    {
        internal FieldZoneSelectionChangedEventArgs(IEnumerable<IFieldZoneFacet> oldSelection, IEnumerable<IFieldZoneFacet> newSelection)
        {
            OldSelection = oldSelection;
            NewSelection = newSelection;
        }

		public IEnumerable<IFieldZoneFacet> OldSelection { get; }
		public IEnumerable<IFieldZoneFacet> NewSelection { get; }
	}

    public class PitchZonesDefaultControl : ZonesLayerControl
    {
        protected override void PrepareContainerOverride(ZoneItem container, object item)
        {
            base.PrepareContainerOverride(container, item);

			// The "!" prefix negates the bound value, so a zone whose item has IsDisabled true
			// cannot be interacted with.
			container.Bind(IsEnabledProperty, new Binding("!IsDisabled"));
            container.Bind(ListBoxItem.IsSelectedProperty, new Binding("IsSelected") { Mode = BindingMode.TwoWay });
        }

        protected override void OnSelectionChanged(IEnumerable<ZoneItem> oldSelection, IEnumerable<ZoneItem> newSelection)
        {
            // These queries are lazy and are evaluated only when a handler enumerates them;
            // containers whose DataContext is not a PitchGroup are dropped.
            IEnumerable<PitchGroup> oldpitches = oldSelection.Select(v => v.DataContext as PitchGroup).Where(v => v != null);
            IEnumerable<PitchGroup> newpitches = newSelection.Select(v => v.DataContext as PitchGroup).Where(v => v != null);

			foreach (var item in oldSelection)
            {
                // Disabled containers keep their selection state, so only enabled ones are
                // cleared.
                if (item.IsEnabled && (!newSelection.Contains(item)))
                    item.IsSelected = false;
            }
            foreach (var item in newSelection)
            {
                var ptchgrp = item.DataContext as PitchGroup;
                // A missing PitchGroup makes the comparison null rather than false, so such
                // containers are never forced selected.
                if (item.IsEnabled && (ptchgrp?.IsDisabled == false))
                    item.IsSelected = true;
            }

            PitchSelectionChanged?.Invoke(this, new PitchSelectionEventArgs(oldpitches, newpitches));
        }

		public event EventHandler<PitchSelectionEventArgs>? PitchSelectionChanged;
	}
}
