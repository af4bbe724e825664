/*
 * Routes app actions to registered targets and holds the current action layout. Targets register
 * either for specific actions or globally for all actions, and each execution builds a snapshot
 * list of them before calling any. Both execution paths stop at the first target that reports
 * handling the action. The layout is replaced wholesale by Reset and read through a lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelberia.Client.Skia.Services;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Model.Interfaces;

namespace Pelberia.Editor.Services
{
    public class AppActionService : IAppActionService
    {
        /// <summary>
        /// Exposed as a fixed instance; Reset does not replace it.
        /// </summary>
        public AppActionLayout SystemActions { get; } = new AppActionLayout();

        /// <summary>
        /// Returns the stored layout reference under the lock, so readers see whichever layout the
        /// latest Reset installed.
        /// </summary>
        public AppActionLayout Actions
        {
            get
            {
                lock (_actionsLock)
                {
                    return _actions;
                }
            }
        }

        public void Reset(AppActionLayout actions)
        {
            lock (_actionsLock)
            {
                // Stores a deep copy so later changes to the caller's layout do not alter the
                // service's layout.
                _actions = actions.DeepCopy();
            }
        }

        public IEnumerable<HotKey> GetAssignedHotKeys()
        {
            var actions = Actions.ToList();
            // Union drops duplicates, so a key used as both main and alternative key appears once,
            // and unassigned slots (HotKey.None) are filtered out.
            return actions.Select(x => x.Key)
                .Union(actions.Select(x => x.AlternativeKey))
                .Where(x => x != HotKey.None);
        }

        public bool ExecuteHighPriority(ActionKeys action, HotKey key)
        {
            // Only targets with a priority index above zero take part, tried from highest index
            // down; Exists stops at the first target returning true.
            return GetTargets(action)
                .Select(x => (PriorityLevel: x.GetPriorityIndex(), Target: x))
                .Where(x => x.PriorityLevel > 0)
                .OrderByDescending(x => x.PriorityLevel)
                .Select(x => x.Target)
                .ToList()
                .Exists(hotKeyTarget => hotKeyTarget.ExecuteHighPriority(action, key));
        }

        public bool Execute(ActionKeys action, HotKey key)
        {
            // Targets are tried in GetTargets order: action-specific ones first, then globals.
            return GetTargets(action)
                .Exists(target => target.Execute(action, key));
        }

        private List<IAppActionTarget> GetTargets(ActionKeys action)
        {
            // Globals are copied under their own lock, released before _targets is locked, so the
            // two locks are never held together here.
            List<IAppActionTarget> globals;
            lock (_globalTargets)
                globals = _globalTargets.ToList();

            lock (_targets)
                return _targets.TryGetValue(action, out var targets)
                    ? targets.Union(globals).ToList()
                    : globals;
        }

        public void Register(IAppActionTarget target, IEnumerable<ActionKeys>? actions = null)
        {
            // A null action list makes the target global, receiving every action.
            if (actions == null)
            {
                lock (_globalTargets)
                    _globalTargets.Add(target);
                return;
            }

            lock (_targets)
            {
                foreach (var action in actions.ToList())
                {
                    if (!_targets.ContainsKey(action))
                        _targets.Add(action, new List<IAppActionTarget>());
                    // Per-action lists never hold the same target twice.
                    if (!_targets[action].Contains(target))
                        _targets[action].Add(target);
                }
            }
        }

        public void Unregister(IAppActionTarget target, IEnumerable<ActionKeys>? actions = null)
        {
            // With no action list the target is removed from the globals and from every per-action
            // list; with a list, only those actions' lists change and the globals are left as they
            // are.
            if (actions == null)
            {
                lock (_globalTargets)
                    _globalTargets.Remove(target);

                lock (_targets)
                {
                    var targets = _targets
                        .Where(v => v.Value.Contains(target))
                        .Select(x => x.Value);

                    foreach (var t in targets)
                        t.Remove(target);
                }

                return;
            }

            lock (_targets)
            {
                foreach (var action in actions)
                {
                    if (_targets.ContainsKey(action))
                        _targets[action].Remove(target);
                }
            }
        }

        /// <summary>
        /// Guards only _actions; the two target collections are locked on themselves.
        /// </summary>
        private readonly object _actionsLock = new object();
        private readonly List<IAppActionTarget> _globalTargets = new List<IAppActionTarget>();
        private readonly Dictionary<ActionKeys, List<IAppActionTarget>> _targets = new Dictionary<ActionKeys, List<IAppActionTarget>>();
        private AppActionLayout _actions = new AppActionLayout();
    }
}
