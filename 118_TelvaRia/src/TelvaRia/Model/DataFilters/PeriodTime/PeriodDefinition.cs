/*
 * Period model with a display label and a period number, each raising ReactiveUI change
 * notifications; range bounds and Min/Max come from RangeDefinitionBase, and ToString shows the
 * label then both bounds with ':00' appended.
 */
using ReactiveUI;

namespace TelvaRia.Model.DataFilters.PeriodTime
{
    public class PeriodDefinition : RangeDefinitionBase
    {
        private string _label;
        private int _period;

        public string Label
        {
            get => _label;
            set => this.RaiseAndSetIfChanged(ref _label, value);
        }

        public int Period
        {
            get => _period;
            set => this.RaiseAndSetIfChanged(ref _period, value);
        }

        public override string ToString()
        {
            return $"{Label}: ({SelectionEnd}:00 - {SelectionStart}:00)";
        }
    }
}
