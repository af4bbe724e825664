/*
 * Keeps the distinct labels across all app states in sorted order. LoadLabels replaces any
 * previous contents, Clear empties the list, and GetLabels returns a copy.
 */
using System.Collections.Generic;
using System.Linq;
using TelvaRia.Model.DataFilters.Persistance;

namespace TelvaRia.Core.Services.AppState
{
    public class AppStateLabelsProvider : IAppStateLabelsProvider
    {
        public void LoadLabels(IReadOnlyCollection<ApplicationStateInfo> appStates)
        {
            _labels.Clear();

            // States whose Labels is null are skipped; duplicates are removed with default string
            // equality, so differently cased labels both remain.
            var uniqueLabels = appStates
                .Where(appState => appState.Labels != null)
                .SelectMany(appState => appState.Labels)
                .Distinct()
                .OrderBy(label => label);

            _labels.AddRange(uniqueLabels);
        }

        public void Clear()
        {
            _labels.Clear();
        }

        public IReadOnlyCollection<string> GetLabels()
        {
            // Returns a new array so callers are not affected by a later reload or clear.
            return _labels.ToArray();
        }

        private List<string> _labels = new List<string>();
    }
}
