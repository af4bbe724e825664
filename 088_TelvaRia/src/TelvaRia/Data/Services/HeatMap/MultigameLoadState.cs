/*
 * Tracks which parts of a load are still running and keeps Message in step with them. Each
 * property setter raises its own change and then rebuilds Message from every flag and percentage.
 */
using System.Runtime.CompilerServices;
using ReactiveUI;

namespace TelvaRia.Data.Services.HeatMap
{
    /// <summary>
    /// What the multi-game shots load is waiting for: each request sets its flag while it runs,
    /// the two batched steps their percentage; Message names what is still loading.
    /// </summary>
    public class MultigameLoadState : ReactiveObject
    {
        private bool _games, _courtZones, _teamPlayers, _reportEvents;
        /// <summary>
        /// A null percentage means the step has not reported yet; like a value of 100 or more, it
        /// leaves the step out of Message.
        /// </summary>
        private double? _gamesShotsPercentage, _defensivePlayersPercentage;
        private string _message = string.Empty;

        public bool Games { get => _games; set => Set(ref _games, value); }
        public bool CourtZones { get => _courtZones; set => Set(ref _courtZones, value); }
        public bool TeamPlayers { get => _teamPlayers; set => Set(ref _teamPlayers, value); }
        public bool ReportEvents { get => _reportEvents; set => Set(ref _reportEvents, value); }
        public double? GamesShotsPercentage { get => _gamesShotsPercentage; set => Set(ref _gamesShotsPercentage, value); }
        public double? DefensivePlayersPercentage { get => _defensivePlayersPercentage; set => Set(ref _defensivePlayersPercentage, value); }

        public string Message
        {
            get => _message;
            private set => this.RaiseAndSetIfChanged(ref _message, value);
        }

        /// <summary>
        /// Message is rebuilt on every set, even when the value did not change. For example, Games
        /// true and GamesShotsPercentage 42.4 give "Loading games, shots 42%..."; all flags false
        /// and no percentage below 100 give an empty string.
        /// </summary>
        private void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            this.RaiseAndSetIfChanged(ref field, value, propertyName);
            var parts = new List<string>();
            if (Games) parts.Add("games");
            if (CourtZones) parts.Add("court zones");
            if (TeamPlayers) parts.Add("team players");
            if (ReportEvents) parts.Add("report events");
            if (GamesShotsPercentage is < 100) parts.Add($"shots {GamesShotsPercentage:0}%");
            if (DefensivePlayersPercentage is < 100) parts.Add($"defensive players {DefensivePlayersPercentage:0}%");
            Message = parts.Count == 0 ? string.Empty : "Loading " + string.Join(", ", parts) + "...";
        }
    }
}
