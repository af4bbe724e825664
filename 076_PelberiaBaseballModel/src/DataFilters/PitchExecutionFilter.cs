/*
 * Offers pitch-execution outcomes as a fixed pair of selectable values, Success and Miss, and
 * reads each at-bat event's PitchExecution to match against the selection. The constructor wires
 * the value selector, then subscribes to selection changes so ShortSummary change notifications
 * follow every edit. The selection is saved to and restored from the PitchExecution array of a
 * selection state. The paired converter contributes no query text.
 */
using Pelberia.Baseball.Model.DataFilters.Expressions;
using Pelberia.Baseball.Model.DataFilters.Persistance;
using System.Linq;
using ReactiveUI;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Resources.Model.MultiGame;

namespace Pelberia.Baseball.Model.DataFilters;

public class PitchExecutionFilter : DataFilterValueFacetGroup<PitchExecution>
{
   public PitchExecutionFilter()
   {
      Init(atBatEvent => atBatEvent.PitchExecution);
      CreateFacets(Enumerable.Empty<IMultiGameAtBatEvent>());
      Selected.Changed.Subscribe(_ => this.RaisePropertyChanged(nameof(ShortSummary)));
   }

   public override string Summary => $"\n{Resources.Model.MultiGame.DataFilter.PitchExecution}: {ShortSummary}";
   public override string ShortSummary => String.Join(", ", Selected.Select(EnumToString));

   /// <summary>
   /// The body is empty, so every call, the constructor's included, builds nothing from the event
   /// list it is given.
   /// </summary>
   public override void CreateFacets(IEnumerable<IMultiGameAtBatEvent> items, bool preserveSelection = false) { }

   protected override IEnumerable<PitchExecution> BuildDistinctValues(IEnumerable<IMultiGameAtBatEvent> items) =>
   [
      PitchExecution.Success,
      PitchExecution.Miss
   ];

   protected override void TrueSaveSelectionState(DataFilterSelectionState selectionState)
   {
      ArgumentNullException.ThrowIfNull(selectionState);
      selectionState.PitchExecution = Selected.ToArray();
   }

   protected override void LoadSelection(IDataFilterSelectionSource source)
   {
      ArgumentNullException.ThrowIfNull(source);
      // A missing state or a missing array leaves the current selection as it is.
      if (source.State?.PitchExecution is null)
         return;

      SelectFrom(source.State.PitchExecution);
   }

   internal static string EnumToString(PitchExecution value)
   {
      // Any value other than Success or Miss throws, so new enum members need a case here before
      // they can be shown.
      return value switch
      {
         PitchExecution.Success => Resources.Model.MultiGame.DataFilter.Success,
         PitchExecution.Miss => Resources.Model.MultiGame.DataFilter.Miss,
         _ => throw new ArgumentOutOfRangeException(nameof(value), value, null)
      };
   }
}

public class PitchExecutionExpressionConverter : IDataFilterExpressionConverter<PitchExecutionFilter, DataFilterStringExpression>
{
   /// <summary>
   /// Returns an empty string whatever the filter's selection or the context.
   /// </summary>
   public DataFilterStringExpression GetExpression(PitchExecutionFilter filter, FilterExpressionContext context = FilterExpressionContext.Default) => string.Empty;
}
