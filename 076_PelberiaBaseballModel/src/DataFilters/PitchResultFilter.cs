/*
 * Filters at-bat events by pitch result, both in memory and as a query string. PitchResultFilter
 * offers every option after a leading None as a facet; its IsFiltered predicate returns true for
 * each event that a given option excludes, and the grouped AllStrikes option reuses the per-option
 * checks. PitchResultExpressionConverter turns the selected facets into "pitchtype" and
 * "pitchresultmodifier" clauses joined by Or, so both paths must change together when an option's
 * meaning changes. Selection changes raise ShortSummary notifications, and the selection persists
 * through the PitchResult array of the selection state.
 */
using Pelberia.Baseball.Model.DataFilters.Expressions;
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

public sealed class PitchResultFilter : DataFilterValueFacetGroup<PitchResultFilterOption>
{
   private readonly DataFilter _dataFilter;

   /// <summary>
   /// Members of the AllStrikes grouping, shared by IsFiltered and the converter; both add
   /// HitIntoPlay to the group separately.
   /// </summary>
   internal static readonly IEnumerable<PitchResultFilterOption> AllStrikes =
   [
      PitchResultFilterOption.StrikeTaken,
      PitchResultFilterOption.StrikeSwing,
      PitchResultFilterOption.Foul,
      PitchResultFilterOption.BallInPlay
   ];

   internal PitchResultFilter(DataFilter dataFilter)
   {
      ArgumentNullException.ThrowIfNull(dataFilter);
      _dataFilter = dataFilter;
      // Registers IsFiltered as the per-option test, so matching depends on the DataFilter mode as
      // well as on the event.
      Init(new FuncValueFilterPredicate<IMultiGameAtBatEvent, PitchResultFilterOption>(IsFiltered));
      CreateFacets(Enumerable.Empty<IMultiGameAtBatEvent>());
      Selected.Changed.Subscribe(_ => this.RaisePropertyChanged(nameof(ShortSummary)));
   }

   public override string Summary => $"\n{Resources.Model.MultiGame.DataFilter.PitchResult}: {String.Join(", ", Selected.Select(EnumToString))}";

   public override string ShortSummary
   {
      get
      {
         // One selection shows its own name, several show the Multiple text in parentheses, and
         // none yields an empty string.
         if (Selected.Count == 1)
         {
            return EnumToString(Selected.First());
         }

         return Selected.Count > 1 ? $"({Resources.Model.MultiGame.DataFilter.Multiple})" : String.Empty;
      }
   }

   private string EnumToString(PitchResultFilterOption value)
   {
      switch (value)
      {
         case PitchResultFilterOption.None:
            return Resources.Model.MultiGame.DataFilter.None;
         case PitchResultFilterOption.Ball:
            return Resources.Model.MultiGame.DataFilter.Ball;
         case PitchResultFilterOption.StrikeTaken:
            return Resources.Model.MultiGame.DataFilter.StrikeTaken;
         case PitchResultFilterOption.StrikeSwing:
            return Resources.Model.MultiGame.DataFilter.StrikeSwing;
         case PitchResultFilterOption.Foul:
            return Resources.Model.MultiGame.DataFilter.Foul;
         case PitchResultFilterOption.BallInPlay:
            return Resources.Model.MultiGame.DataFilter.BallInPlay;
         case PitchResultFilterOption.Other:
            return Resources.Model.MultiGame.DataFilter.Other;
         case PitchResultFilterOption.AutoBall:
            return Resources.Model.MultiGame.DataFilter.AutoBall;
         case PitchResultFilterOption.AutoStrike:
            return Resources.Model.MultiGame.DataFilter.AutoStrike;
         case PitchResultFilterOption.IllegalPitch:
            return Resources.Model.MultiGame.DataFilter.IllegalPitch;
         case PitchResultFilterOption.AllStrikes:
            return Resources.Model.MultiGame.DataFilter.AllStrikes;
         case PitchResultFilterOption.AllSwings:
            return Resources.Model.MultiGame.DataFilter.AllSwings;
         default:
            throw new ArgumentOutOfRangeException(nameof(value), value, null);
      }
   }

   /// <summary>
   /// SkipWhile drops None only while it leads the Enum.GetValues order; every value from the first
   /// non-None on, grouped options included, becomes a facet.
   /// </summary>
   protected override IEnumerable<PitchResultFilterOption> BuildDistinctValues(IEnumerable<IMultiGameAtBatEvent> items) => Enum.GetValues(typeof(PitchResultFilterOption)).Cast<PitchResultFilterOption>().SkipWhile(value => value == PitchResultFilterOption.None);

   protected override void LoadSelection(IDataFilterSelectionSource source)
   {
      ArgumentNullException.ThrowIfNull(source);
      SelectFrom(source.State.PitchResult);
   }

   protected override void TrueSaveSelectionState(DataFilterSelectionState selectionState)
   {
      ArgumentNullException.ThrowIfNull(selectionState);
      selectionState.PitchResult = Selected.ToArray();
   }

   /// <summary>
   /// True means the event is excluded for this option. Hitting practice sessions, as judged by the
   /// DataFilter mode, and every event that is not a pitch are excluded for all options before the
   /// option is examined.
   /// </summary>
   private bool IsFiltered(IMultiGameAtBatEvent atBatEvent, PitchResultFilterOption value)
   {
      if (_dataFilter.Mode.IsPracticeSessionFiltered(atBatEvent.AtBat.InningHalf.Inning.Game.SessionType, PracticeSessionType.Hitting))
         return true;

      if (atBatEvent.AtBatEventType != AtBatEventType.Pitch)
         return true;

      switch (value)
      {
         case PitchResultFilterOption.Ball:
            return !atBatEvent.Result.IsBall();
         case PitchResultFilterOption.StrikeTaken:
            return !atBatEvent.Result.IsStrikeTaken();
         case PitchResultFilterOption.StrikeSwing:
            return !atBatEvent.Result.IsStrikeSwing();
         case PitchResultFilterOption.Foul:
            return !atBatEvent.Result.IsFoul();
         case PitchResultFilterOption.BallInPlay:
            return !atBatEvent.Result.IsHit();
         case PitchResultFilterOption.Other:
            // Other and the three modifier options all require an IsOther result and differ only
            // in the modifier; Other keeps only unmodified pitches, so an automatic ball matches
            // AutoBall but not Other.
            return !atBatEvent.Result.IsOther() || atBatEvent.Modifier != PitchResultModifier.None;
         case PitchResultFilterOption.AutoBall:
            return !atBatEvent.Result.IsOther() || atBatEvent.Modifier != PitchResultModifier.AutomaticBall;
         case PitchResultFilterOption.AutoStrike:
            return !atBatEvent.Result.IsOther() || atBatEvent.Modifier != PitchResultModifier.AutomaticStrike;
         case PitchResultFilterOption.IllegalPitch:
            return !atBatEvent.Result.IsOther() || atBatEvent.Modifier != PitchResultModifier.IllegalPitch;
         case PitchResultFilterOption.AllSwings:
            return !atBatEvent.Result.IsSwing();
         case PitchResultFilterOption.AllStrikes:
            // HitIntoPlay is always kept; any other pitch is excluded only when all four strike
            // options exclude it. Example: a foul gives IsFiltered(Foul) false, so All is false
            // and the pitch is kept; a ball gets true from all four and is dropped.
            return atBatEvent.Result == PitchResult.HitIntoPlay
                   ? false
                   : AllStrikes.All(v => IsFiltered(atBatEvent, v));
         default:
            // None has no case and throws here, as does any value added to the enum without a
            // case.
            throw new NotSupportedException<PitchResultFilterOption>(value);
      }
   }
}

internal sealed class PitchResultExpressionConverter : IDataFilterExpressionConverter<PitchResultFilter, DataFilterStringExpression>
{
   public DataFilterStringExpression GetExpression(PitchResultFilter filter, FilterExpressionContext context = FilterExpressionContext.Default)
   {
      ModelContract.RequiresArgumentNotNull(filter is not null, nameof(filter));
      // Only selected facets contribute, each cast to ISelectableModel to read its option; their
      // clauses are combined with Or, so selecting Ball and Foul matches either.
      var expressions = from ISelectableModel<PitchResultFilterOption> facet in filter.AllFacets
                        where facet.IsSelected
                        select GetExpression(facet.Model);
      return DataFilterStringExpression.Or(expressions);
   }

   /// <summary>
   /// Value sets come from PitchResultMapper and are cast to int for the pitchtype clause; the
   /// modifier options add an equality on pitchresultmodifier with And, mirroring the
   /// IsOther-plus-modifier rule in IsFiltered.
   /// </summary>
   private static string GetExpression(PitchResultFilterOption value)
   {
      switch (value)
      {
         case PitchResultFilterOption.Ball:
            return DataFilterStringExpression.Build("pitchtype", PitchResultMapper.Balls.Cast<int>().ToArray());
         case PitchResultFilterOption.StrikeTaken:
            return DataFilterStringExpression.Build("pitchtype", PitchResultMapper.StrikesTaken.Cast<int>().ToArray());
         case PitchResultFilterOption.StrikeSwing:
            return DataFilterStringExpression.Build("pitchtype", PitchResultMapper.StrikesSwing.Cast<int>().ToArray());
         case PitchResultFilterOption.Foul:
            return DataFilterStringExpression.Build("pitchtype", PitchResultMapper.Fouls.Cast<int>().ToArray());
         case PitchResultFilterOption.BallInPlay:
            return DataFilterStringExpression.Build("pitchtype", PitchResultMapper.Hits.Cast<int>().ToArray());
         case PitchResultFilterOption.Other:
            return DataFilterStringExpression.And(DataFilterStringExpression.Build("pitchtype", PitchResultMapper.Others.Cast<int>().ToArray()),
               DataFilterStringExpression.Build("pitchresultmodifier", (int)PitchResultModifier.None, CompareOptions.Equal));
         case PitchResultFilterOption.AutoBall:
            return DataFilterStringExpression.And(DataFilterStringExpression.Build("pitchtype", PitchResultMapper.Others.Cast<int>().ToArray()),
               DataFilterStringExpression.Build("pitchresultmodifier", (int)PitchResultModifier.AutomaticBall, CompareOptions.Equal));
         case PitchResultFilterOption.AutoStrike:
            return DataFilterStringExpression.And(DataFilterStringExpression.Build("pitchtype", PitchResultMapper.Others.Cast<int>().ToArray()),
               DataFilterStringExpression.Build("pitchresultmodifier", (int)PitchResultModifier.AutomaticStrike, CompareOptions.Equal));
         case PitchResultFilterOption.IllegalPitch:
            return DataFilterStringExpression.And(DataFilterStringExpression.Build("pitchtype", PitchResultMapper.Others.Cast<int>().ToArray()),
               DataFilterStringExpression.Build("pitchresultmodifier", (int)PitchResultModifier.IllegalPitch, CompareOptions.Equal));
         case PitchResultFilterOption.AllStrikes:
            // Recursively builds the four strike clauses and joins them by Or with an equality on
            // HitIntoPlay, the same exception IsFiltered makes.
            var expressions = PitchResultFilter.AllStrikes.Select(GetExpression)
                                               .Concat([DataFilterStringExpression.Build("pitchtype", (int)PitchResult.HitIntoPlay, CompareOptions.Equal)]);
            return DataFilterStringExpression.Or(expressions);
         case PitchResultFilterOption.AllSwings:
            return DataFilterStringExpression.Build("pitchtype", PitchResultMapper.Swings.Cast<int>().ToArray());
         default:
            // As in IsFiltered, None has no clause and throws.
            throw new NotSupportedException<PitchResultFilterOption>(value);
      }
   }
}
