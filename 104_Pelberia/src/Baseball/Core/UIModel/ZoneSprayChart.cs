/*
 * Holds a zone/spray chart over wrapped at-bat events. It keeps per-type keyed storage, chart
 * statistics and the loaded at-bats, which are used to build playlist selections for a pitch. The
 * export flag depends on the plate-appearance count. A subscription and ApplyDataFilter re-raise
 * it whenever that count or the filter changes. ApplyDataFilter sets each pitch's visibility from
 * the data filter before the base filtering runs.
 */
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Common;
using static System.Linq.Enumerable;

namespace Pelberia.Baseball.Core.UIModel
{
    public class ZoneSprayChart : ZoneSprayChart<IAtBatEventEx>
    {
        public bool IsBaseball { get; }

        #region Constructors

        /// <summary>
        /// Leaves Stats null and ReloadDataMode at its default, so EnableExportDataFromMultiGame
        /// stays false.
        /// </summary>
        public ZoneSprayChart()
        {
        }

        public ZoneSprayChart(ZoneSprayChartReport report, DataFilter dataFilter,
            ZoneSprayChartReloadMode reloadDataMode, DataPanelReports reportType, bool isBaseball,
            bool canExportDataFromMultiGame, IEnumerable<IMultiGameAtBat> atBats = null, string name = null) : base(
            report, dataFilter, reportType, isBaseball, atBats, name)
        {
            // Replaces the instance created by the property initializer.
            Storage = new ZoneSprayChartDataStorage();
            ReloadDataMode = reloadDataMode;
            IsBaseball = isBaseball;
            Stats = new ChartStats(this);

            CanExportDataFromMultiGame = canExportDataFromMultiGame;

            // Re-raises EnableExportDataFromMultiGame whenever the plate-appearance count changes,
            // since that flag depends on it.
            Stats?.BasicStats?.PlateAppearanceStats?.WhenAnyValue(x => x.Count).ReportErrorAndRetry()!
                .Subscribe(_ => this.RaisePropertyChanged(nameof(EnableExportDataFromMultiGame)));
        }

        public ZoneSprayChartReloadMode ReloadDataMode { get; set; }

        public bool CanExportDataFromMultiGame { get; }

        public bool EnableExportDataFromMultiGame
        {
            get
            {
                // A null Stats chain compares null > 0, which is false.
                return CanExportDataFromMultiGame &&
                       Stats?.BasicStats?.PlateAppearanceStats?.Count > 0;
            }
        }
        #endregion

        #region Methods

        public ZoneSprayChart Duplicate(ZoneSprayChartReport report)
        {
            if (report == null)
                throw new ArgumentNullException(nameof(report));

            // The copy always reloads from Server, whatever this chart's mode is. It gets a
            // duplicated filter but the same AtBats sequence.
            var chart = new ZoneSprayChart(report, DataFilter.Duplicate(), ZoneSprayChartReloadMode.Server, ReportType,
                IsBaseball,
                CanExportDataFromMultiGame,
                AtBats);


            CopyTo(chart);
            return chart;
        }

        /// <summary>
        /// Keeps the at-bats of the loaded events, so a pitch's at-bat can be played among them.
        /// </summary>
        public IEnumerable<IMultiGameAtBat> GetAtBats(IEnumerable<IMultiGameAtBatEvent> events)
        {
            // Also stores the result in AtBats, with nulls dropped and duplicates removed.
            return AtBats = events.Select(e => e.AtBat).Where(ab => ab != null).Distinct().ToArray();
        }

        /// <summary>
        /// The at-bats whose videos are in the playlist (all loaded at-bats when it is empty),
        /// with the pitch's at-bat selected among them.
        /// </summary>
        public AtBatInfo CalculatePitchAtBat(IReadOnlyAtBatVideoEvent pitch, IEnumerable<VideoAsset> assets)
        {
            // Null or empty assets give an empty playlist, so every loaded at-bat is kept.
            var playlist = assets?.Select(a => a.Parent?.AtBat).Where(ab => ab != null).ToHashSet() ?? new HashSet<IReadOnlyAtBat>();
            var atBats = (AtBats ?? Empty<IMultiGameAtBat>()).Where(ab => playlist.Count == 0 || playlist.Contains(ab)).ToArray();
            return new AtBatInfo
            {
                AtBats = atBats,
                SelectedAtBat = atBats.FirstOrDefault(ab => Equals(ab, pitch?.AtBat)) ?? pitch?.AtBat as IMultiGameAtBat,
                SelectedPitch = pitch
            };
        }

        public void ClearReportData()
        {
            ReportData = null;
        }
        /// <summary>
        /// Clears data from chart in preparation for an update.
        /// </summary>
        public void ClearData()
        {
            ClearReportData();

            Pitches.Source.Clear();
            Storage.Clear();
        }
        #endregion

        #region ChartStats

        public ChartStats Stats { get; }
        #endregion
        #region Storage

        public ZoneSprayChartDataStorage Storage { get; } = new ZoneSprayChartDataStorage();
        #endregion

        /// <summary>
        /// Cloning gives the target its own visibility, selection and group state.
        /// </summary>
        protected override void CopyAllPitchesTo(IReactiveList<IAtBatEventEx> allPitches)
        {
            allPitches.AddRange(AllPitches.Select(p => (IAtBatEventEx)p.Clone()));
        }
        public override void ApplyDataFilter()
        {
            foreach(var pitch in Pitches.Source)
            {
                // Visibility must be set before base.ApplyDataFilter runs, since that call follows
                // it.
                pitch.IsVisible = !DataFilter.FilterPredicate.IsFiltered(pitch.AtBatEvent);
            }

            base.ApplyDataFilter();
            this.RaisePropertyChanged(nameof(EnableExportDataFromMultiGame));
        }
    }

    /// <summary>
    /// Keys pair the type with the string, so the same key under two types holds two separate
    /// entries.
    /// </summary>
    public class ZoneSprayChartDataStorage
    {
        Dictionary<object, object> _storage = new Dictionary<object, object>();
        private object BuildKey<T>(string key) => new Tuple<Type, string>(typeof(T), key);

        public bool Contains<T>(string key) => _storage.ContainsKey(BuildKey<T>(key));

        /// <summary>
        /// Throws KeyNotFoundException when the entry is absent.
        /// </summary>
        public T Get<T>(string key) where T : class =>
            _storage[BuildKey<T>(key)] as T;

        public void Set<T>(string key, T value) where T : class => _storage[BuildKey<T>(key)] = value;

        /// <summary>
        /// create is called only when the entry is missing, and its result is stored even when it
        /// is null.
        /// </summary>
        public T GetOrCreate<T>(string key, Func<T> create) where T : class
        {
            var uniqueKey = BuildKey<T>(key);

            if(!_storage.TryGetValue(uniqueKey, out object v))
            {
                _storage[uniqueKey] = v = create();
            }

            return v as T;
        }

        internal void Clear() => _storage.Clear();
    }
}
