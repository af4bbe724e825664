/*
 * Filters multi-game at-bat events by the pitcher's throwing hand and the hitter's batting hand,
 * using three facet groups combined into one composite group. Each group offers a fixed set of
 * values instead of values gathered from the events, and each saves and loads its own field of
 * DataFilterSelectionState. The outer filter passes BeginEdit and Reset on to all three groups and
 * raises ShortSummary whenever any group's selection changes. Summary joins the groups' non-empty
 * short summaries. The outer LoadFrom and SaveSelectionState handle only the pitcher and hitter
 * fields.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reactive.Linq;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Pelberia.Common;
using Pelberia.Filtering;
using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Resources.Model.MultiGame;
using DataFilterResources = Pelberia.Baseball.Resources.Model.MultiGame.DataFilter;

namespace Pelberia.Baseball.Model.DataFilters
{
  /// <summary>Hand filter.</summary>
  public sealed partial class LeftRightFilter : CompositeEditableFilterFacetGroup<IMultiGameAtBatEvent>, IDataFilter
  { 
    #region Public

    /// <summary>Provides a dictionary of mappings to get the hands for pitchers and hitters.</summary>
    public sealed partial class PitcherHitterHandFilter : DataFilterValueFacetGroup<HandsMixedOption>
    {
      #region Internal

      /// <summary>
      /// Keyed by combined option. Item1 holds the pitcher's hand and Item2 the batter's hand;
      /// IsFiltered reads only the Hand part of each pair.
      /// </summary>
      internal static readonly Dictionary<HandsMixedOption, Tuple<Tuple<Hand, PlayerFilterType>, Tuple<Hand, PlayerFilterType>>> Mapping;

      /// <summary>
      /// Registers exactly four options. None gets no entry, so looking None up in Mapping throws
      /// KeyNotFoundException.
      /// </summary>
      static PitcherHitterHandFilter()
      {
        Mapping = new Dictionary<HandsMixedOption, Tuple<Tuple<Hand, PlayerFilterType>, Tuple<Hand, PlayerFilterType>>>();

        InitializeMapping(HandsMixedOption.LHPvsLHH, Tuple.Create(Tuple.Create(Hand.Left, PlayerFilterType.Pitcher), Tuple.Create(Hand.Left, PlayerFilterType.Batter)));
        InitializeMapping(HandsMixedOption.LHPvsRHH, Tuple.Create(Tuple.Create(Hand.Left, PlayerFilterType.Pitcher), Tuple.Create(Hand.Right, PlayerFilterType.Batter)));
        InitializeMapping(HandsMixedOption.RHPvsLHH, Tuple.Create(Tuple.Create(Hand.Right, PlayerFilterType.Pitcher), Tuple.Create(Hand.Left, PlayerFilterType.Batter)));
        InitializeMapping(HandsMixedOption.RHPvsRHH, Tuple.Create(Tuple.Create(Hand.Right, PlayerFilterType.Pitcher), Tuple.Create(Hand.Right, PlayerFilterType.Batter)));
      }

      internal PitcherHitterHandFilter()
      {
        // Passes IsFiltered as the predicate. The second argument maps every event to None, so the
        // hands are matched inside IsFiltered against the selected option.
        Init(new FuncValueFilterPredicate<IMultiGameAtBatEvent, HandsMixedOption>(
           IsFiltered), x => HandsMixedOption.None);

        // The empty input does not matter, because BuildDistinctValues ignores it and always
        // yields the four non-None options.
        CreateFacets(Enumerable.Empty<IMultiGameAtBatEvent>(), false);
      }

      #endregion

      /// <summary>
      /// Turns an option into its display label. None, or any value not listed, throws
      /// ArgumentOutOfRangeException.
      /// </summary>
      private string EnumToString(HandsMixedOption option)
      {
        switch (option)
        {
          case HandsMixedOption.LHPvsLHH: return DataFilterResources.LHPLHH;
          case HandsMixedOption.LHPvsRHH: return DataFilterResources.LHPRHH;
          case HandsMixedOption.RHPvsLHH: return DataFilterResources.RHPLHH;
          case HandsMixedOption.RHPvsRHH: return DataFilterResources.RHPRHH;
          default:
            throw new ArgumentOutOfRangeException("option", option, null);
        }
      }

      #region Public


      /// <summary>
      ///    A comma separated list of optional of each of the selected items in the list. Used to display a summary.
      /// </summary>
      public override String ShortSummary
      {
        // Selecting LHPvsLHH and RHPvsRHH yields the two resource labels joined by ", ". An empty
        // selection yields an empty string, which Summary then drops.
        get { return String.Join(", ", Selected.Select(s => EnumToString(s))); }
      }

      #endregion

      #region Protected

      /// <summary>
      /// Dictionary.Add throws ArgumentException on a repeated key, so each option can be
      /// registered only once.
      /// </summary>
      private static void InitializeMapping(
         HandsMixedOption option,
         Tuple<Tuple<Hand, PlayerFilterType>,Tuple<Hand, PlayerFilterType>> tuple)
      {
        Mapping.Add(option, tuple);
      }

      protected override IEnumerable<HandsMixedOption> BuildDistinctValues(
         IEnumerable<IMultiGameAtBatEvent> items)
      {
        // Enum.GetValues returns the values ordered by their underlying numbers, so facets appear
        // in that order with None removed.
        return Enum.GetValues(typeof(HandsMixedOption)).Cast<HandsMixedOption>().Where(h => h != HandsMixedOption.None);
      }

      protected override void LoadSelection(IDataFilterSelectionSource source)
      {
        ModelContract.RequiresArgumentNotNull(source != null, "source");
        SelectFrom(source.State.HandPitcherHitter);
      }

      protected override void TrueSaveSelectionState(
         DataFilterSelectionState selectionState)
      {
        ModelContract.RequiresArgumentNotNull(selectionState != null, "selectionState");
        // Stores a snapshot array, so later selection changes do not reach the saved state.
        selectionState.HandPitcherHitter = Selected.ToArray();
      }

      #endregion

      /// <summary>
      /// Returns true when either hand differs from the option. For RHPvsLHH, an event with
      /// PitchHand Right and BatHand Left gives false. Change BatHand to Right and it gives true.
      /// </summary>
      private static Boolean IsFiltered(IMultiGameAtBatEvent atBatEvent, HandsMixedOption value)
      {
        return Mapping[value].Item1.Item1 != atBatEvent.PitchHand ||
          Mapping[value].Item2.Item1 != atBatEvent.BatHand;
      }
    }

    /// <summary>Filters on the pitcher's hand.</summary>
    public sealed partial class PitcherHandFilter : DataFilterValueFacetGroup<Hand>
    {
      /// <summary>
      /// Only Left and Right are offered as facets. Any other Hand value never gets a facet.
      /// </summary>
      private static readonly Hand[] _hands = new[] { Hand.Left, Hand.Right };

      #region Internal

      internal PitcherHandFilter()
      {
        // Each event's facet value is its PitchHand.
        Init(p => p.PitchHand);

        CreateFacets(Enumerable.Empty<IMultiGameAtBatEvent>(), false);
      }

      #endregion

      #region Protected

      protected override IEnumerable<Hand> BuildDistinctValues(
         IEnumerable<IMultiGameAtBatEvent> items)
      {

        // Ignores the events and returns the same shared two-element array on every call.
        return _hands;
      }

      protected override void LoadSelection(IDataFilterSelectionSource source)
      {
        if (source == null)
          throw new ArgumentNullException("source");

        SelectFrom(source.State.HandPitcher);
      }

      protected override void TrueSaveSelectionState(
         DataFilterSelectionState selectionState)
      {
        if (selectionState == null)
          throw new ArgumentNullException("selectionState");

        selectionState.HandPitcher = Selected.ToArray();
      }

      #endregion

      #region Public

      ///<summary>
      /// A comma separated list of optional of each of the selected items in the list.
      /// Used to display a summary.
      ///</summary>
      public override String ShortSummary
      {
        // Left becomes the LHP label. Every other value, not just Right, becomes the RHP label.
        get { return String.Join(", ",
           Selected.Select(
              id => id == Hand.Left ? DataFilterResources.LHP : DataFilterResources.RHP)); }
      }

      #endregion
    }

    /// <summary>Filters on the hitter's hand.</summary>
    public sealed partial class HitterHandFilter : DataFilterValueFacetGroup<Hand>
    {
      private static readonly Hand[] _hands = new[] { Hand.Left, Hand.Right };

      #region Internal

      internal HitterHandFilter()
      {
        // Each event's facet value is its BatHand.
        Init(p => p.BatHand);

        CreateFacets(Enumerable.Empty<IMultiGameAtBatEvent>(), false);
      }

      #endregion

      #region Protected

      protected override IEnumerable<Hand> BuildDistinctValues(
         IEnumerable<IMultiGameAtBatEvent> items)
      {
        return _hands;
      }

      protected override void LoadSelection(IDataFilterSelectionSource source)
      {
        if(source == null)
          throw new ArgumentNullException("source");

        SelectFrom(source.State.HandHitter);
      }

      protected override void TrueSaveSelectionState(
         DataFilterSelectionState selectionState)
      {
        if (selectionState == null)
          throw new ArgumentNullException("selectionState");

        selectionState.HandHitter = Selected.ToArray();
      }

      #endregion

      #region Public

      ///<summary>
      /// A comma separated list of optional of each of the selected items in the list.
      /// Used to display a summary.
      ///</summary>
      public override String ShortSummary
      {
        get {
          return String.Join(", ",
            Selected.Select(
              id => id == Hand.Left ? DataFilterResources.LHH : DataFilterResources.RHH)); }
      }

      #endregion
    }

    #endregion

    internal LeftRightFilter()
    {
      Pitcher = new PitcherHandFilter();
      Hitter = new HitterHandFilter();
      PitcherHitter = new PitcherHitterHandFilter();

      // Registers the three groups with the composite. The composite's own predicate, editing and
      // emptiness checks presumably work across them.
      AddGroups(Pitcher, Hitter, PitcherHitter);

      // Summary and ShortSummary depend on the child selections, so each child's change is turned
      // into a property change on this object.
      Pitcher.Selected.Changed.Subscribe(
         _ => this.RaisePropertyChanged(nameof(ShortSummary)));

      Hitter.Selected.Changed.Subscribe(
         _ => this.RaisePropertyChanged(nameof(ShortSummary)));

      PitcherHitter.Selected.Changed.Subscribe(
        _ => this.RaisePropertyChanged(nameof(ShortSummary)));
    }

    public PitcherHandFilter Pitcher { get; }

    public HitterHandFilter Hitter { get; }

    public PitcherHitterHandFilter PitcherHitter { get; }

    /// <summary>
    /// The composite group is itself the predicate that combines the three groups.
    /// </summary>
    public IFilterPredicate<IMultiGameAtBatEvent> FilterPredicate { get { return this; } }

    public Boolean IsServerFilter => false;

    /// <summary>
    /// The base state is started first, and then each child group begins its own edit.
    /// </summary>
    public override void BeginEdit()
    {
      base.BeginEdit();
      Pitcher.BeginEdit();
      Hitter.BeginEdit();
      PitcherHitter.BeginEdit();
    }

    public void Reset()
    {
      Pitcher.Reset();
      Hitter.Reset();
      PitcherHitter.Reset();
    }

    /// <summary>
    /// Any mix of selections is accepted.
    /// </summary>
    public Boolean IsValid { get { return true; } }

    /// <summary>
    /// Sets the listed hands to selected through each group's indexer. Existing selections are not
    /// cleared first, and a null array leaves its group unchanged.
    /// </summary>
    public void LoadFrom(IDataFilterSelectionSource source)
    {
      if(source == null)
        throw new ArgumentNullException("source");

      // Only the pitcher and hitter fields are read here; HandPitcherHitter is not.
      if(source.State.HandPitcher!=null)
      {
        foreach (Hand hand in source.State.HandPitcher)
        {
          Pitcher[hand] = true;
        }
      }

      if (source.State.HandHitter != null)
      {
        foreach (Hand hand in source.State.HandHitter)
        {
          Hitter[hand] = true;
        }
      }
    }

    public void SaveSelectionState(DataFilterSelectionState selectionState)
    {
      if(selectionState == null)
        throw new ArgumentNullException("selectionState");

      // When nothing is selected anywhere, the state object is left exactly as it was passed in.
      if(IsEmpty)
        return;

      //If there are selected facets, store them. Otherwise,
      //there is no selection.
      if (!Pitcher.IsEmpty)
      {
        // Reads the selection directly from the facets' IsSelected flags instead of from Selected.
        // The result lists only the hands whose facets are selected.
        selectionState.HandPitcher =
           Pitcher.AllFacets.Cast<ISelectableModel<Hand>>()
              .Where(facet => facet.IsSelected).Select(facet => facet.Model)
              .ToArray();
      }
      if (!Hitter.IsEmpty)
      {
        selectionState.HandHitter =
           Hitter.AllFacets.Cast<ISelectableModel<Hand>>()
              .Where(facet => facet.IsSelected).Select(facet => facet.Model)
              .ToArray();
      }
    }

    public override String Summary
    {
      get 
      {
        // Starts with a newline, then the label and the non-empty child summaries. For example,
        // with pitcher Left selected and the other two empty, the result is a newline followed by
        // the LeftOrRight label, ": " and the LHP label.
        return "\n" +
          DataFilterResources.LeftOrRight + ": " +
          String.Join(", ",
            new[] { Pitcher.ShortSummary, Hitter.ShortSummary, PitcherHitter.ShortSummary }.Where(w => !String.IsNullOrEmpty(w)));
      }
    }
  }
}
