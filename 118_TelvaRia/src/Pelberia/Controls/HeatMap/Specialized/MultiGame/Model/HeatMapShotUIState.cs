using ReactiveUI;

namespace Pelberia.Controls.HeatMap.Specialized.MultiGame.Model
{
    /// <summary>
    /// How one shot shows on the chart: selected, underlined (its quick-view category is chosen)
    /// and its place in the time-span selection.
    /// </summary>
    public class HeatMapShotUIState : ReactiveObject
    {
        private bool _isSelected;
        private bool _isUnderlined;
        private HeatMapShotTimeSelectionState _timeSelectionState;

        public bool IsSelected
        {
            get => _isSelected;
            set => this.RaiseAndSetIfChanged(ref _isSelected, value);
        }

        public bool IsUnderlined
        {
            get => _isUnderlined;
            set => this.RaiseAndSetIfChanged(ref _isUnderlined, value);
        }

        public HeatMapShotTimeSelectionState TimeSelectionState
        {
            get => _timeSelectionState;
            set => this.RaiseAndSetIfChanged(ref _timeSelectionState, value);
        }
    }
}
