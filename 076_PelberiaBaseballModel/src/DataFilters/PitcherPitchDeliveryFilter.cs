/*
 * Filters pitches by the pitcher's delivery style, optionally limited to the pitchers chosen in
 * the owning DataFilter. The facets are the fixed delivery values minus Unknown, built once in the
 * constructor. IsFiltered decides for each event and option whether the event is excluded, and the
 * selection persists through the PitcherPitchDeliveries array of the selection state.
 */
using Pelberia.Baseball.Model.DataFilters.Persistance;
using System.Linq;
using ReactiveUI;
using Pelberia.Common;
using Pelberia.Filtering;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Model.Practice;
using Pelberia.Baseball.Resources.Model.MultiGame;

namespace Pelberia.Baseball.Model.DataFilters;

[System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "LocalizableElement", Justification = "This class is not localize-able")]
public sealed class PitcherPitchDeliveryFilter : DataFilterValueFacetGroup<PitchDelivery>
{
   private readonly DataFilter _dataFilter;

   internal PitcherPitchDeliveryFilter(DataFilter dataFilter)
   {
      ArgumentNullException.ThrowIfNull(dataFilter);
      _dataFilter = dataFilter;
      Init(new FuncValueFilterPredicate<IMultiGameAtBatEvent, PitchDelivery>(IsFiltered));
      // Calls the base method directly because this class's CreateFacets override does nothing;
      // later refreshes therefore keep this fixed facet list.
      base.CreateFacets(Enumerable.Empty<IMultiGameAtBatEvent>());

      Selected.Changed.Subscribe(_ => this.RaisePropertyChanged(nameof(ShortSummary)));
   }

   public override string Summary => $"\n{Resources.Model.MultiGame.DataFilter.PitcherPitchDelivery}: {String.Join(", ", Selected.Select(s => EnumToString(s, false)))}";

   public override string ShortSummary => String.Join(", ", Selected.Select(s => EnumToString(s, true)));
   /// <summary>
   /// Read from the DataFilter on each access, so a change to its pitcher selection applies on the
   /// next predicate call.
   /// </summary>
   public IEnumerable<EntityId> SelectedPitcherIds => _dataFilter.SelectedPitcherIds;

   private string EnumToString(PitchDelivery value, bool isShort = true)
   {
      switch (value)
      {
         case PitchDelivery.WindUp:
            return Resources.Model.MultiGame.DataFilter.WindUp;
         case PitchDelivery.Stretch:
            return Resources.Model.MultiGame.DataFilter.Stretch;
         case PitchDelivery.Irregular:
            return Resources.Model.MultiGame.DataFilter.Irregular;
         default:
            throw new ArgumentOutOfRangeException(nameof(value), value, null);
      }
   }

   public override void CreateFacets(IEnumerable<IMultiGameAtBatEvent> items, bool preserveSelection = false) { }

   protected override IEnumerable<PitchDelivery> BuildDistinctValues(IEnumerable<IMultiGameAtBatEvent> items) => EnumHelper.GetValues<PitchDelivery>().Except([PitchDelivery.Unknown]);

   protected override void LoadSelection(IDataFilterSelectionSource source)
   {
      ModelContract.RequiresArgumentNotNull(source is not null, nameof(source));
      SelectFrom(source.State.PitcherPitchDeliveries);
   }

   protected override void TrueSaveSelectionState(DataFilterSelectionState selectionState)
   {
      ModelContract.RequiresArgumentNotNull(selectionState is not null, nameof(selectionState));
      selectionState.PitcherPitchDeliveries = Selected.ToArray();
   }

   private bool IsFiltered(IMultiGameAtBatEvent atBatEvent, PitchDelivery value)
   {
      ArgumentNullException.ThrowIfNull(atBatEvent);
      // Pitching practice sessions are excluded as judged by the DataFilter mode. With no pitchers
      // chosen, every event is judged by delivery alone; otherwise events by an unchosen pitcher
      // are excluded for every option, and a chosen pitcher's events are kept only when the
      // delivery equals the option.
      if (_dataFilter.Mode.IsPracticeSessionFiltered(atBatEvent.AtBat.InningHalf.Inning.Game.SessionType, PracticeSessionType.Pitching))
         return true;

      if (SelectedPitcherIds.IsEmpty())
         return atBatEvent.PitcherInfo.PitchDelivery != value;

      return SelectedPitcherIds.Any(sp => sp.Id == atBatEvent.PitcherShift.Player.Id.Id) ? atBatEvent.PitcherInfo.PitchDelivery != value : true;
   }
}
