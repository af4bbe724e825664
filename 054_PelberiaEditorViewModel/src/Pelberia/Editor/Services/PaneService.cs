/*
 * Keeps an in-memory record for each panel, holding its placement and last selected view type.
 * Records are keyed by panel id and accessed under a lock on the store. Dock, Undock and Select
 * create a record on first use, change it only when the new value differs, and then save it, which
 * raises PaneStateChanged outside the lock. Select also records a telemetry activity tagged with
 * the view type, marked Ok only when the view type changed.
 */
using System.Diagnostics;
using Pelberia.Client.Telemetry;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.ViewModel.Telemetry;

namespace Pelberia.Editor.Services
{
    public class PaneService : IPaneService
    {
        private readonly Dictionary<string, PanelState> _store = new();
        public event System.Action<PanelState>? PaneStateChanged;

        public PanelState? Get(string panelId)
        {
            lock (_store)
            {
                return _store.GetValueOrDefault(panelId);
            }
        }

        public PanelState GetOrAdd(string panelId)
        {
            lock (_store)
            {
                if (!_store.ContainsKey(panelId))
                {
                    // A new panel starts with the default placement and view type.
                    var newPanel = new PanelState(panelId, default, default);
                    _store.Add(newPanel.PanelId, newPanel);
                }

                return _store[panelId];
            }
        }

        public void Save(PanelState ps)
        {
            lock (_store)
            {
                // The record is stored under its own id, replacing any earlier one. The event
                // fires after the lock is released, so handlers do not run while the lock is held.
                _store[ps.PanelId] = ps;
            }

            FireStateChanged(ps);
        }

        public void Dock(string panelId, PanelPlacement panelPlacement)
        {
            var state = GetOrAdd(panelId);

            if (state.PanelPlacement != panelPlacement)
            {
                state.PanelPlacement = panelPlacement;
                Save(state);
            }
        }

        public void Undock(string panelId)
        {
            var state = GetOrAdd(panelId);

            if (state.PanelPlacement != PanelPlacement.Undocked)
            {
                state.PanelPlacement = PanelPlacement.Undocked;
                Save(state);
            }
        }

        public void Select(string panelId, PresentationViewType viewType)
        {
            using var telemetryActivity = OpenTelemetryClient.Instance.StartActivity(Keys.Activities.Infrastructure.SelectView);
            telemetryActivity?.SetTag(Keys.Properties.Description, viewType);
            var state = GetOrAdd(panelId);

            if (state.LastViewType != viewType)
            {
                state.LastViewType = viewType;
                Save(state);
                telemetryActivity?.SetStatus(ActivityStatusCode.Ok);
            }
        }

        private void FireStateChanged(PanelState ps)
        {
            PaneStateChanged?.Invoke(ps);
        }
    }
}
