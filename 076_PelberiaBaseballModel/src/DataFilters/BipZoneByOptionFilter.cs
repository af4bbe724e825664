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
   private readonly DataFilter _dataFilter;

   internal BipZoneByOptionFilter(DataFilter dataFilter)
   {
      _dataFilter = dataFilter;
      Init(BipZone);
      // Facets are built once here, from the enum values rather than from events; the override of
      // CreateFacets below is empty so later calls cannot rebuild or reset them.
      base.CreateFacets(Enumerable.Empty<IMultiGameAtBatEvent>());
   }

   /// <summary>
   /// Starts with a newline so the line can be appended to the summaries of other filters.
   /// </summary>
   public override string Summary => "\n" + C.BipZone + ": " + ShortSummary;

   public override string ShortSummary
   {
      // Empty when nothing is selected; for example two selected options give "Foul, All home
      // runs"-style text in selection order.
      get { return string.Join(", ", Selected.Select(EnumToString)); }
   }

   /// <summary>
   /// Throws for a value outside the listed options, so each new option needs a resource string
   /// here.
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
   /// Left empty on purpose: the set of zones is fixed by the enum and does not depend on the
   /// loaded events.
   /// </summary>
   public override void CreateFacets(IEnumerable<IMultiGameAtBatEvent> items, bool preserveSelection = false)
   {
   }

   protected override IEnumerable<BipZoneOption> BuildDistinctValues(IEnumerable<IMultiGameAtBatEvent> items)
   {
      // Every declared option becomes a facet, so adding an enum member adds a facet without other
      // changes here.
      IEnumerable<BipZoneOption> zones = Enum.GetValues(typeof(BipZoneOption)).Cast<BipZoneOption>();
      return zones.Except(BipZoneOption.None).ToArray(); //We removed none as none does not represent an actual filter
   }

   protected override void LoadSelection(IDataFilterSelectionSource source)
   {
      if (source == null)
         throw new ArgumentNullException(nameof(source));

      // Restores the saved options; the state is written by TrueSaveSelectionState with the same
      // property.
      SelectFrom(source.State.BipZone);
   }

   protected override void TrueSaveSelectionState(DataFilterSelectionState selectionState)
   {
      if (selectionState == null)
         throw new ArgumentNullException(nameof(selectionState));

      // Copied to an array so later selection changes do not alter the saved state.
      selectionState.BipZone = Selected.ToArray();
   }

   /// <summary>
   /// Maps a field zone to its broadest option only; the side and outfield-area options are never
   /// returned here, so they exist only as facets. Throws for a zone value not listed.
   /// </summary>
   internal static BipZoneOption BipZone(IMultiGameAtBatEvent atBatEvent)
   {
      // Every FieldZone added to the enum needs a case here and in the matching facet predicate,
      // or events in it throw or are never matched.
      switch (atBatEvent.FieldZone)
      {
         case FieldZone.ThirdBase:
         case FieldZone.Pitcher:
         case FieldZone.FirstBase:
         case FieldZone.Shortstop:
         case FieldZone.SecondBase:
         case FieldZone.Catcher:
            return BipZoneOption.AllInfield;

         case FieldZone.LeftField:
         case FieldZone.LeftCenterField:
         case FieldZone.CenterField:
         case FieldZone.RightCenterField:
         case FieldZone.RightField:
         case FieldZone.LeftSide:
         case FieldZone.RightSide:
            return BipZoneOption.AllOutfield;

         case FieldZone.HomeRunLeftLine:
         case FieldZone.HomeRunLeft:
         case FieldZone.HomeRunCenterLeft:
         case FieldZone.HomeRunCenter:
         case FieldZone.HomeRunCenterRight:
         case FieldZone.HomeRunRight:
         case FieldZone.HomeRunRightLine:
            return BipZoneOption.AllHomeRuns;

         case FieldZone.FoulLeftFieldDeep:
         case FieldZone.FoulLeftField:
         case FieldZone.FoulRightField:
         case FieldZone.FoulRightFieldDeep:
            return BipZoneOption.Foul;

         case FieldZone.None:
            return BipZoneOption.None;

         default:
            throw new NotSupportedException<FieldZone>(atBatEvent.FieldZone);
      }
   }

   /// <summary>
   /// Each predicate is true for events outside its zone, so "!=" lists are the zone's members. The
   /// groups overlap: LeftCenterField belongs to both AllOutfieldLeft and AllOutfieldCenter, and
   /// RightCenterField to both AllOutfieldCenter and AllOutfieldRight.
   /// </summary>
   protected override IValueFilterFacet<IMultiGameAtBatEvent, BipZoneOption> CreateFacet(BipZoneOption model, Func<string> getName = null, bool selected = false)
   {
      switch (model)
      {
         // Left side is only ThirdBase and Shortstop; Pitcher and Catcher fall in neither side,
         // only in AllInfield.
         case BipZoneOption.InfieldLeftSide:
            return new ValueFilterFacet<IMultiGameAtBatEvent, BipZoneOption>(this, model, new FuncValueFilterPredicate<IMultiGameAtBatEvent, BipZoneOption>(
               (p, o) => p.FieldZone != FieldZone.ThirdBase && p.FieldZone != FieldZone.Shortstop), selected);

         case BipZoneOption.InfieldRightSide:
            return new ValueFilterFacet<IMultiGameAtBatEvent, BipZoneOption>(this, model, new FuncValueFilterPredicate<IMultiGameAtBatEvent, BipZoneOption>(
               (p, o) => p.FieldZone != FieldZone.FirstBase && p.FieldZone != FieldZone.SecondBase), selected);

         case BipZoneOption.AllInfield:
            return new ValueFilterFacet<IMultiGameAtBatEvent, BipZoneOption>(this, model, new FuncValueFilterPredicate<IMultiGameAtBatEvent, BipZoneOption>(
               (p, o) => p.FieldZone != FieldZone.ThirdBase && p.FieldZone != FieldZone.Pitcher && p.FieldZone != FieldZone.FirstBase && 
                         p.FieldZone != FieldZone.Shortstop && p.FieldZone != FieldZone.SecondBase && p.FieldZone != FieldZone.Catcher), selected);

         // LeftSide is counted as outfield here and in BipZone, not as infield.
         case BipZoneOption.AllOutfieldLeft:
            return new ValueFilterFacet<IMultiGameAtBatEvent, BipZoneOption>(this, model, new FuncValueFilterPredicate<IMultiGameAtBatEvent, BipZoneOption>(
              (p, o) => p.FieldZone != FieldZone.LeftField && p.FieldZone != FieldZone.LeftCenterField && p.FieldZone != FieldZone.LeftSide), selected);

         case BipZoneOption.AllOutfieldCenter:
            return new ValueFilterFacet<IMultiGameAtBatEvent, BipZoneOption>(this, model, new FuncValueFilterPredicate<IMultiGameAtBatEvent, BipZoneOption>(
                (p, o) => p.FieldZone != FieldZone.LeftCenterField && p.FieldZone != FieldZone.CenterField && p.FieldZone != FieldZone.RightCenterField), selected);

         case BipZoneOption.AllOutfieldRight:
            return new ValueFilterFacet<IMultiGameAtBatEvent, BipZoneOption>(this, model, new FuncValueFilterPredicate<IMultiGameAtBatEvent, BipZoneOption>(
            (p, o) => p.FieldZone != FieldZone.RightCenterField && p.FieldZone != FieldZone.RightField && p.FieldZone != FieldZone.RightSide), selected);

         case BipZoneOption.AllOutfield:
            return new ValueFilterFacet<IMultiGameAtBatEvent, BipZoneOption>(this, model, new FuncValueFilterPredicate<IMultiGameAtBatEvent, BipZoneOption>(
            (p, o) => p.FieldZone != FieldZone.LeftField && p.FieldZone != FieldZone.LeftCenterField && p.FieldZone != FieldZone.CenterField &&
                      p.FieldZone != FieldZone.RightCenterField && p.FieldZone != FieldZone.RightField &&
                      p.FieldZone != FieldZone.LeftSide && p.FieldZone != FieldZone.RightSide), selected);

         case BipZoneOption.AllHomeRuns:
            return new ValueFilterFacet<IMultiGameAtBatEvent, BipZoneOption>(this, model, new FuncValueFilterPredicate<IMultiGameAtBatEvent, BipZoneOption>(
               (p, o) => p.FieldZone != FieldZone.HomeRunCenter && p.FieldZone != FieldZone.HomeRunCenterLeft && p.FieldZone != FieldZone.HomeRunCenterRight && 
                         p.FieldZone != FieldZone.HomeRunLeft && p.FieldZone != FieldZone.HomeRunLeftLine && p.FieldZone != FieldZone.HomeRunRight && 
                         p.FieldZone != FieldZone.HomeRunRightLine), selected);

         case BipZoneOption.Foul:
            return new ValueFilterFacet<IMultiGameAtBatEvent, BipZoneOption>(this, model, new FuncValueFilterPredicate<IMultiGameAtBatEvent, BipZoneOption>(
               (p, o) => p.FieldZone != FieldZone.FoulLeftFieldDeep && p.FieldZone != FieldZone.FoulRightField && p.FieldZone != FieldZone.FoulRightFieldDeep && 
                         p.FieldZone != FieldZone.FoulLeftField), selected);

         // BuildDistinctValues drops None, so this branch is reached only if a None facet is
         // created some other way; it matches events with no field zone.
         default:
            return new ValueFilterFacet<IMultiGameAtBatEvent, BipZoneOption>(this, model, new FuncValueFilterPredicate<IMultiGameAtBatEvent, BipZoneOption>(
               (p, o) => p.FieldZone != FieldZone.None), selected);
      }
   }


   public override bool IsFiltered(IMultiGameAtBatEvent atBatEvent)
   {
      // Practice sessions of the batting non-game and fielding types are excluded before any zone
      // check, so they stay out whichever zones are selected.
      if (DataFilterExtensions.IsPracticeSessionFiltered(_dataFilter.Mode, atBatEvent.AtBat.InningHalf.Inning.Game.SessionType, PracticeSessionType.BattingNonGame, PracticeSessionType.Fielding))
         return true;

      return base.IsFiltered(atBatEvent);
   }
}
