/*
 * Filters multi-game at-bat events by where the ball in play landed, offering a fixed set of zone
 * facets whose selection can be summarized, loaded from and saved to persisted state. The
 * constructor stores the owning DataFilter, gives BipZone to Init as the event-to-option mapping
 * and builds the facets once from an empty list, because BuildDistinctValues ignores its input and
 * the public CreateFacets override does nothing. Each facet's predicate tests the event's
 * FieldZone directly, while BipZone collapses a FieldZone into one broad option. IsFiltered
 * applies the owning filter's practice-session check before the selected facets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Model.Practice;
using Pelberia.Filtering;
using C = Pelberia.Baseball.Resources.Model.MultiGame.DataFilter;

namespace Pelberia.Baseball.Model.DataFilters;

public sealed class BipZoneByOptionFilter : DataFilterValueFacetGroup<BipZoneOption>
{
   /// <summary>
   /// The owning filter; it is read only in IsFiltered, where its Mode drives the practice-session
   /// check.
   /// </summary>
   private readonly DataFilter _dataFilter;

   /// <summary>
   /// The DataFilter is not null-checked here, so a null one only fails later when IsFiltered reads
   /// its Mode.
   /// </summary>
   internal BipZoneByOptionFilter(DataFilter dataFilter)
   {
      _dataFilter = dataFilter;
      // Hands the BipZone method group to the base as the function that maps an event to its
      // option, before any facets exist.
      Init(BipZone);
      // Calls the base version directly because this class's own CreateFacets override is empty;
      // an empty list is enough since BuildDistinctValues never looks at the items.
      base.CreateFacets(Enumerable.Empty<IMultiGameAtBatEvent>());
   }

   /// <summary>
   /// With AllInfield and Foul selected this yields a line break, the BipZone label, ": ", then
   /// both localized names joined by ", ".
   /// </summary>
   public override string Summary => "\n" + C.BipZone + ": " + ShortSummary;

   public override string ShortSummary
   {
      // Gives an empty string when nothing is selected; otherwise the localized names in
      // Selected's order, joined by ", ".
      get { return string.Join(", ", Selected.Select(EnumToString)); }
   }

   /// <summary>
   /// Maps each option to its resource text; a value outside these ten cases throws
   /// ArgumentOutOfRangeException.
   /// </summary>
   private static string EnumToString(BipZoneOption value)
   {
      switch (value)
      {
         case BipZoneOption.None:
            return C.None;
         case BipZoneOption.InfieldLeftSide:
            return C.InfieldLeftSide;
         case BipZoneOption.InfieldRightSide:
            return C.InfieldRightSide;
         case BipZoneOption.AllInfield:
            return C.AllInfield;
         case BipZoneOption.AllOutfieldLeft:
            return C.AllOutfieldLeft;
         case BipZoneOption.AllOutfieldCenter:
            return C.AllOutfieldCenter;
         case BipZoneOption.AllOutfieldRight:
            return C.AllOutfieldRight;
         case BipZoneOption.AllOutfield:
            return C.AllOutfield;
         case BipZoneOption.AllHomeRuns:
            return C.AllHomeRuns;
         case BipZoneOption.Foul:
            return C.Foul;
         default:
            throw new ArgumentOutOfRangeException(nameof(value), value, null);
      }
   }

   /// <summary>
   /// Does nothing, so calls through this override with real events keep the facet set and
   /// selection built in the constructor.
   /// </summary>
   public override void CreateFacets(IEnumerable<IMultiGameAtBatEvent> items, bool preserveSelection = false)
   {
   }

   protected override IEnumerable<BipZoneOption> BuildDistinctValues(IEnumerable<IMultiGameAtBatEvent> items)
   {
      // Every defined option is taken from the enum itself, so the offered facets do not depend on
      // which zones occur in the data.
      IEnumerable<BipZoneOption> zones = Enum.GetValues(typeof(BipZoneOption)).Cast<BipZoneOption>();
      return zones.Except(BipZoneOption.None).ToArray(); //We removed none as none does not represent an actual filter
   }

   protected override void LoadSelection(IDataFilterSelectionSource source)
   {
      if (source == null)
         throw new ArgumentNullException(nameof(source));

      // Selects the options stored in the persisted state's BipZone array.
      SelectFrom(source.State.BipZone);
   }

   protected override void TrueSaveSelectionState(DataFilterSelectionState selectionState)
   {
      if (selectionState == null)
         throw new ArgumentNullException(nameof(selectionState));

      // ToArray stores a copy, so later selection changes do not alter the saved state.
      selectionState.BipZone = Selected.ToArray();
   }

   /// <summary>
   /// Collapses each FieldZone into one broad option: infield, outfield, home run, foul or None. It
   /// never returns the side or outfield-third options, which exist only as facet predicates in
   /// CreateFacet; for example OutfieldLeftCenter gives AllOutfield here, though CreateFacet counts
   /// it in both AllOutfieldLeft and AllOutfieldCenter.
   /// </summary>
   internal static BipZoneOption BipZone(IMultiGameAtBatEvent atBatEvent)
   {
      switch (atBatEvent.FieldZone)
      {
         case FieldZone.InfieldLeftFoulLine:
         case FieldZone.InfieldCenter:
         case FieldZone.InfieldRightFoulLine:
         case FieldZone.InfieldLeft:
         case FieldZone.InfieldRight:
         // Home plate is counted as infield, matching the AllInfield predicate in CreateFacet.
         case FieldZone.HomePlate:
            return BipZoneOption.AllInfield;

         case FieldZone.OutfieldLeft:
         case FieldZone.OutfieldLeftCenter:
         case FieldZone.OutfieldCenter:
         case FieldZone.OutfieldRightCenter:
         case FieldZone.OutfieldRight:
         case FieldZone.OutfieldLeftFoulLine:
         case FieldZone.OutfieldRightFoulLine:
            return BipZoneOption.AllOutfield;

         case FieldZone.HomeRunLeftFoulLine:
         case FieldZone.HomeRunLeft:
         case FieldZone.HomeRunLeftCenter:
         case FieldZone.HomeRunCenter:
         case FieldZone.HomeRunRightCenter:
         case FieldZone.HomeRunRight:
         case FieldZone.HomeRunRightFoulLine:
            return BipZoneOption.AllHomeRuns;

         case FieldZone.FoulTerritoryOutfieldLeft:
         case FieldZone.FoulTerritoryInfieldLeft:
         case FieldZone.FoulTerritoryInfieldRight:
         case FieldZone.FoulTerritoryOutfieldRight:
            return BipZoneOption.Foul;

         case FieldZone.None:
            return BipZoneOption.None;

         default:
            // A FieldZone value not listed above throws rather than falling into one of the
            // buckets.
            throw new NotSupportedException<FieldZone>(atBatEvent.FieldZone);
      }
   }

   /// <summary>
   /// Each predicate is true for events outside its zone, so "!=" lists are the zone's members. The
   /// groups overlap: OutfieldLeftCenter belongs to both AllOutfieldLeft and AllOutfieldCenter, and
   /// OutfieldRightCenter to both AllOutfieldCenter and AllOutfieldRight.
   /// </summary>
   protected override IValueFilterFacet<IMultiGameAtBatEvent, BipZoneOption> CreateFacet(BipZoneOption model, Func<string> getName = null, bool selected = false)
   {
      switch (model)
      {
         // Left side is only InfieldLeftFoulLine and InfieldLeft; InfieldCenter and HomePlate fall in neither side,
         // only in AllInfield.
         case BipZoneOption.InfieldLeftSide:
            return new ValueFilterFacet<IMultiGameAtBatEvent, BipZoneOption>(this, model, new FuncValueFilterPredicate<IMultiGameAtBatEvent, BipZoneOption>(
               (p, o) => p.FieldZone != FieldZone.InfieldLeftFoulLine && p.FieldZone != FieldZone.InfieldLeft), selected);

         case BipZoneOption.InfieldRightSide:
            return new ValueFilterFacet<IMultiGameAtBatEvent, BipZoneOption>(this, model, new FuncValueFilterPredicate<IMultiGameAtBatEvent, BipZoneOption>(
               (p, o) => p.FieldZone != FieldZone.InfieldRightFoulLine && p.FieldZone != FieldZone.InfieldRight), selected);

         case BipZoneOption.AllInfield:
            return new ValueFilterFacet<IMultiGameAtBatEvent, BipZoneOption>(this, model, new FuncValueFilterPredicate<IMultiGameAtBatEvent, BipZoneOption>(
               (p, o) => p.FieldZone != FieldZone.InfieldLeftFoulLine && p.FieldZone != FieldZone.InfieldCenter && p.FieldZone != FieldZone.InfieldRightFoulLine && 
                         p.FieldZone != FieldZone.InfieldLeft && p.FieldZone != FieldZone.InfieldRight && p.FieldZone != FieldZone.HomePlate), selected);

         // OutfieldLeftFoulLine is counted as outfield here and in BipZone, not as infield.
         case BipZoneOption.AllOutfieldLeft:
            return new ValueFilterFacet<IMultiGameAtBatEvent, BipZoneOption>(this, model, new FuncValueFilterPredicate<IMultiGameAtBatEvent, BipZoneOption>(
              (p, o) => p.FieldZone != FieldZone.OutfieldLeft && p.FieldZone != FieldZone.OutfieldLeftCenter && p.FieldZone != FieldZone.OutfieldLeftFoulLine), selected);

         case BipZoneOption.AllOutfieldCenter:
            return new ValueFilterFacet<IMultiGameAtBatEvent, BipZoneOption>(this, model, new FuncValueFilterPredicate<IMultiGameAtBatEvent, BipZoneOption>(
                (p, o) => p.FieldZone != FieldZone.OutfieldLeftCenter && p.FieldZone != FieldZone.OutfieldCenter && p.FieldZone != FieldZone.OutfieldRightCenter), selected);

         case BipZoneOption.AllOutfieldRight:
            return new ValueFilterFacet<IMultiGameAtBatEvent, BipZoneOption>(this, model, new FuncValueFilterPredicate<IMultiGameAtBatEvent, BipZoneOption>(
            (p, o) => p.FieldZone != FieldZone.OutfieldRightCenter && p.FieldZone != FieldZone.OutfieldRight && p.FieldZone != FieldZone.OutfieldRightFoulLine), selected);

         case BipZoneOption.AllOutfield:
            return new ValueFilterFacet<IMultiGameAtBatEvent, BipZoneOption>(this, model, new FuncValueFilterPredicate<IMultiGameAtBatEvent, BipZoneOption>(
            (p, o) => p.FieldZone != FieldZone.OutfieldLeft && p.FieldZone != FieldZone.OutfieldLeftCenter && p.FieldZone != FieldZone.OutfieldCenter &&
                      p.FieldZone != FieldZone.OutfieldRightCenter && p.FieldZone != FieldZone.OutfieldRight &&
                      p.FieldZone != FieldZone.OutfieldLeftFoulLine && p.FieldZone != FieldZone.OutfieldRightFoulLine), selected);

         // Lists the same seven home-run zones as BipZone, only in a different order.
         case BipZoneOption.AllHomeRuns:
            return new ValueFilterFacet<IMultiGameAtBatEvent, BipZoneOption>(this, model, new FuncValueFilterPredicate<IMultiGameAtBatEvent, BipZoneOption>(
               (p, o) => p.FieldZone != FieldZone.HomeRunCenter && p.FieldZone != FieldZone.HomeRunLeftCenter && p.FieldZone != FieldZone.HomeRunRightCenter && 
                         p.FieldZone != FieldZone.HomeRunLeft && p.FieldZone != FieldZone.HomeRunLeftFoulLine && p.FieldZone != FieldZone.HomeRunRight && 
                         p.FieldZone != FieldZone.HomeRunRightFoulLine), selected);

         // All four foul-territory zones, infield and outfield alike, belong to this single group.
         case BipZoneOption.Foul:
            return new ValueFilterFacet<IMultiGameAtBatEvent, BipZoneOption>(this, model, new FuncValueFilterPredicate<IMultiGameAtBatEvent, BipZoneOption>(
               (p, o) => p.FieldZone != FieldZone.FoulTerritoryOutfieldLeft && p.FieldZone != FieldZone.FoulTerritoryInfieldRight && p.FieldZone != FieldZone.FoulTerritoryOutfieldRight && 
                         p.FieldZone != FieldZone.FoulTerritoryInfieldLeft), selected);

         // Reached for BipZoneOption.None or any value not listed; its predicate is true for every
         // event except those whose FieldZone is None, though BuildDistinctValues never offers
         // None as a facet.
         default:
            return new ValueFilterFacet<IMultiGameAtBatEvent, BipZoneOption>(this, model, new FuncValueFilterPredicate<IMultiGameAtBatEvent, BipZoneOption>(
               (p, o) => p.FieldZone != FieldZone.None), selected);
      }
   }


   /// <summary>
   /// Excludes practice events before facet matching; only when that check passes do the selected
   /// zone facets decide through the base.
   /// </summary>
   public override bool IsFiltered(IMultiGameAtBatEvent atBatEvent)
   {
      // Reads the session type through the chain from at-bat to inning half, inning and game, so
      // each of those must be set; a true result returns at once without consulting the facets.
      if (DataFilterExtensions.IsPracticeSessionFiltered(_dataFilter.Mode, atBatEvent.AtBat.InningHalf.Inning.Game.SessionType, PracticeSessionType.BattingNonGame, PracticeSessionType.Fielding))
         return true;

      return base.IsFiltered(atBatEvent);
   }
}
