/*
 * Wraps one TagReport as a row of the report grid and exposes each statistic as a ReportValue that
 * raises change notifications through ReactiveUI. The constructor stores the model and the
 * TagPlaceholder, then InitializeReportValues builds every stat. Count stats carry the model's
 * games played and possessions, rate stats are constant values, and the additional defensive and
 * passing stats become NaN unless the expression asks for them. Rows form a tree: a sub-line made
 * by CreateSubLine points to its ParentRow and takes its leaderboard support from it. Assigning
 * ImmediateChildren recomputes each child's share of this row's possessions, and PopulateWith
 * rebinds an existing row to another row's model and children.
 */
using Pelberia;
using ReactiveUI;
using TelvaRia.Core.ViewModels.ReportGrid;
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.Extensions;
using TelvaRia.Model.Games;
using TelvaRia.Model.Reporting;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;

namespace TelvaRia.Core.ViewModels.DataPanel.Games
{
  public class TagReportLineViewModel : ReactiveObject, IReportRow
  {
    private ReportValue _possessions;
    private ReportValue _possessionsPercentage;
    private ReportValue _pointsMade;
    private ReportValue _ppp;
    private ReportValue _turnover;
    private ReportValue _turnoverPercentage;
    private ReportValue _shotAttempt;
    private ReportValue _shotMade;
    private ReportValue _shotMiss;
    private ReportValue _fieldGoalPercentage;
    private ReportValue _adjustedFieldGoalPercentage;
    private ReportValue _shot2Attempt;
    private ReportValue _shot2Made;
    private ReportValue _shot2Miss;
    private ReportValue _shot2Percentage;
    private ReportValue _shot3Attempt;
    private ReportValue _shot3Made;
    private ReportValue _shot3Miss;
    private ReportValue _shot3Percentage;
    private ReportValue _ftAttempt;
    private ReportValue _ftMade;
    private ReportValue _ftMiss;
    private ReportValue _ftPercentage;
    private ReportValue _assist;
    private ReportValue _assistToTurnovers;
    private ReportValue _steal;
    private ReportValue _stolen;
    private ReportValue _stealPercentage;
    private ReportValue _block;
    private ReportValue _blocked;
    private ReportValue _blockPercentage;
    private ReportValue _defReb;
    private ReportValue _offReb;
    private ReportValue _totReb;
    private ReportValue _foul;
    private ReportValue _shootingFoulPercentage;
    private ReportValue _scorePercentage;
    private ReportValue _plusOne;
    private ReportValue _plusOnePercentage;
    /// <summary>
    /// Raw expand flag; the IsPlayerExpanded getter also requires HasMultiplePlayers, so this can
    /// be true while the property reads false.
    /// </summary>
    private bool _isPlayerExpanded;
    private bool _isPlayTypeExpanded;
    /// <summary>
    /// Null means it is not yet known whether play-type children exist; HasMultiplePlayTypes treats
    /// null differently for top-level and nested play-type levels.
    /// </summary>
    private bool? _hasPlayTypeChildren;
    /// <summary>
    /// Only read for top-level rows; a sub-line's SupportsLeaderboardsNavigation comes from its
    /// parent instead.
    /// </summary>
    private bool _supportsLeaderboardsNavigation;
    private bool _isLoading;
    private IReportRow _parentRow;
    /// <summary>
    /// Separate from Children; only assigning this collection triggers the possessions-percentage
    /// recalculation for the children.
    /// </summary>
    private IReadOnlyCollection<IReportRow> _immediateChildren;

    /// <summary>
    /// IsVisible starts false. InitializeReportValues must run after Model and Expression are set
    /// because it reads both.
    /// </summary>
    public TagReportLineViewModel(TagReport model, TagPlaceholder expression, bool supportsLeaderboardsNavigation = false)
    {
      IsVisible = false;
      Model = model;
      Expression = expression;
      Order = new ReportRowOrder();
      SupportsLeaderboardsNavigation = supportsLeaderboardsNavigation;

      InitializeReportValues();
    }

    /// <summary>
    /// The object initializer runs after the constructor, so ParentRow is still null while the
    /// stats are built. It then makes IsSubLine true, and Children starts as an empty list rather
    /// than null.
    /// </summary>
    public static TagReportLineViewModel CreateSubLine(IReportRow parentRow, TagReport model, TagPlaceholder expression)
    {
      return new TagReportLineViewModel(model, expression, false) { ParentRow = parentRow, Children = new List<IReportRow>() };
    }

    public TagReport Model { get; private set; }

    public bool IsSubLine => ParentRow != null;

    public bool IsCompareItem { get; set; }

    public virtual ReportValue Possessions
    {
      get => _possessions;
      private set => this.RaiseAndSetIfChanged(ref _possessions, value);
    }

    /// <summary>
    /// Unlike the other stats this setter is public, because a parent row assigns it on each child
    /// through IReportRow in UpdateChildrenPossessionsPercentage.
    /// </summary>
    public virtual ReportValue PossessionsPercentage
    {
      get => _possessionsPercentage;
      set => this.RaiseAndSetIfChanged(ref _possessionsPercentage, value);
    }

    public virtual ReportValue PointsMade
    {
      get => _pointsMade;
      private set => this.RaiseAndSetIfChanged(ref _pointsMade, value);
    }

    public virtual ReportValue Ppp
    {
      get => _ppp;
      private set => this.RaiseAndSetIfChanged(ref _ppp, value);
    }

    public virtual ReportValue Turnover
    {
      get => _turnover;
      private set => this.RaiseAndSetIfChanged(ref _turnover, value);
    }

    public virtual ReportValue TurnoverPercentage
    {
      get => _turnoverPercentage;
      private set => this.RaiseAndSetIfChanged(ref _turnoverPercentage, value);
    }

    public virtual ReportValue ShotAttempt
    {
      get => _shotAttempt;
      private set => this.RaiseAndSetIfChanged(ref _shotAttempt, value);
    }

    public virtual ReportValue ShotMade
    {
      get => _shotMade;
      private set => this.RaiseAndSetIfChanged(ref _shotMade, value);
    }

    public virtual ReportValue ShotMiss
    {
      get => _shotMiss;
      private set => this.RaiseAndSetIfChanged(ref _shotMiss, value);
    }

    public virtual ReportValue FieldGoalPercentage
    {
      get => _fieldGoalPercentage;
      private set => this.RaiseAndSetIfChanged(ref _fieldGoalPercentage, value);
    }

    public virtual ReportValue AdjustedFieldGoalPercentage
    {
      get => _adjustedFieldGoalPercentage;
      private set => this.RaiseAndSetIfChanged(ref _adjustedFieldGoalPercentage, value);
    }

    public virtual ReportValue Shot2Attempt
    {
      get => _shot2Attempt;
      private set => this.RaiseAndSetIfChanged(ref _shot2Attempt, value);
    }

    public virtual ReportValue Shot2Made
    {
      get => _shot2Made;
      private set => this.RaiseAndSetIfChanged(ref _shot2Made, value);
    }

    public virtual ReportValue Shot2Miss
    {
      get => _shot2Miss;
      private set => this.RaiseAndSetIfChanged(ref _shot2Miss, value);
    }

    public virtual ReportValue Shot2Percentage
    {
      get => _shot2Percentage;
      private set => this.RaiseAndSetIfChanged(ref _shot2Percentage, value);
    }

    public virtual ReportValue Shot3Attempt
    {
      get => _shot3Attempt;
      private set => this.RaiseAndSetIfChanged(ref _shot3Attempt, value);
    }

    public virtual ReportValue Shot3Made
    {
      get => _shot3Made;
      private set => this.RaiseAndSetIfChanged(ref _shot3Made, value);
    }

    public virtual ReportValue Shot3Miss
    {
      get => _shot3Miss;
      private set => this.RaiseAndSetIfChanged(ref _shot3Miss, value);
    }

    public virtual ReportValue Shot3Percentage
    {
      get => _shot3Percentage;
      private set => this.RaiseAndSetIfChanged(ref _shot3Percentage, value);
    }

    public virtual ReportValue FtAttempt
    {
      get => _ftAttempt;
      private set => this.RaiseAndSetIfChanged(ref _ftAttempt, value);
    }

    public virtual ReportValue FtMade
    {
      get => _ftMade;
      private set => this.RaiseAndSetIfChanged(ref _ftMade, value);
    }

    public virtual ReportValue FtMiss
    {
      get => _ftMiss;
      private set => this.RaiseAndSetIfChanged(ref _ftMiss, value);
    }

    public virtual ReportValue FtPercentage
    {
      get => _ftPercentage;
      private set => this.RaiseAndSetIfChanged(ref _ftPercentage, value);
    }

    public virtual ReportValue Assist
    {
      get => _assist;
      private set => this.RaiseAndSetIfChanged(ref _assist, value);
    }

    public virtual ReportValue AssistToTurnovers
    {
      get => _assistToTurnovers;
      private set => this.RaiseAndSetIfChanged(ref _assistToTurnovers, value);
    }

    public virtual ReportValue Steal
    {
      get => _steal;
      private set => this.RaiseAndSetIfChanged(ref _steal, value);
    }

    public virtual ReportValue Stolen
    {
      get => _stolen;
      private set => this.RaiseAndSetIfChanged(ref _stolen, value);
    }

    public virtual ReportValue StealPercentage
    {
      get => _stealPercentage;
      private set => this.RaiseAndSetIfChanged(ref _stealPercentage, value);
    }

    public virtual ReportValue Block
    {
      get => _block;
      private set => this.RaiseAndSetIfChanged(ref _block, value);
    }

    public virtual ReportValue Blocked
    {
      get => _blocked;
      private set => this.RaiseAndSetIfChanged(ref _blocked, value);
    }

    public virtual ReportValue BlockPercentage
    {
      get => _blockPercentage;
      private set => this.RaiseAndSetIfChanged(ref _blockPercentage, value);
    }

    public virtual ReportValue DefReb
    {
      get => _defReb;
      private set => this.RaiseAndSetIfChanged(ref _defReb, value);
    }

    public virtual ReportValue OffReb
    {
      get => _offReb;
      private set => this.RaiseAndSetIfChanged(ref _offReb, value);
    }

    public virtual ReportValue TotReb
    {
      get => _totReb;
      private set => this.RaiseAndSetIfChanged(ref _totReb, value);
    }

    public virtual ReportValue Foul
    {
      get => _foul;
      private set => this.RaiseAndSetIfChanged(ref _foul, value);
    }

    public virtual ReportValue ShootingFoulPercentage
    {
      get => _shootingFoulPercentage;
      private set => this.RaiseAndSetIfChanged(ref _shootingFoulPercentage, value);
    }

    public virtual ReportValue ScorePercentage
    {
      get => _scorePercentage;
      private set => this.RaiseAndSetIfChanged(ref _scorePercentage, value);
    }

    public virtual ReportValue PlusOne
    {
      get => _plusOne;
      private set => this.RaiseAndSetIfChanged(ref _plusOne, value);
    }

    public virtual ReportValue PlusOnePercentage
    {
      get => _plusOnePercentage;
      private set => this.RaiseAndSetIfChanged(ref _plusOnePercentage, value);
    }

    public TagPlaceholder Expression { get; }

    public bool IsVisible { get; set; }

    /// <summary>
    /// Sub-lines always read false whatever the model holds. The setter writes straight into the
    /// model, which has no backing field here, so it raises PropertyChanged by hand.
    /// </summary>
    public bool IsPartial
    {
      get => !IsSubLine && Model.IsPartial;
      set
      {
        Model.IsPartial = value;
        this.RaisePropertyChanged();
      }
    }

    public bool IsLoading
    {
      // Sub-lines always report false, even though the setter still stores the value for them.
      get => !IsSubLine && _isLoading;
      set => this.RaiseAndSetIfChanged(ref _isLoading, value);
    }

    public virtual IReportRowOrder Order { get; }

    public PossessionReportId ReportId => Model.Id;

    public int PlayTypeLevel => Model.PlayTypeLevel;

    public int PlayerLevel => Model.PlayerLevel;

    public uint PlayerId => Model.PlayerId;

    public string LineupId => Model.LineupId;

    /// <summary>
    /// Reads the model's Games count under the GameId name.
    /// </summary>
    public int GameId => Model.Games;

    public int[] Plays => Model.Plays;

    public IEnumerable<IReportRow> Children { get; set; }

    public IReadOnlyCollection<IReportRow> ImmediateChildren
    {
      get => _immediateChildren;
      set
      {
        // The children's percentages are computed from this row's current Possessions. The
        // constructor has already built that value, so a new collection can be assigned at any
        // time after construction.
        this.RaiseAndSetIfChanged(ref _immediateChildren, value);

        UpdateChildrenPossessionsPercentage();
      }
    }

    public string Player => Model.Player;

    public bool HasMultiplePlayers => Model.HasMultiplePlayers;

    public bool IsPlayerExpanded
    {
      get => _isPlayerExpanded && HasMultiplePlayers;
      set => this.RaiseAndSetIfChanged(ref _isPlayerExpanded, value);
    }

    public bool IsPlayTypeExpanded
    {
      get => _isPlayTypeExpanded;
      set => this.RaiseAndSetIfChanged(ref _isPlayTypeExpanded, value);
    }

    public bool? HasPlayTypeChildren
    {
      get => _hasPlayTypeChildren;
      set
      {
        this.RaiseAndSetIfChanged(ref _hasPlayTypeChildren, value);

        // HasMultiplePlayTypes is derived from this value and has no setter of its own, so its
        // change is announced here.
        this.RaisePropertyChanged(nameof(HasMultiplePlayTypes));
      }
    }

    /// <summary>
    /// The conditional binds last, so the test is (PlayTypeLevel != 0 || HasPlayTypeChildren !=
    /// null). For example, level 0 with null gives true, level 0 with false gives false, and level
    /// 2 with null gives false because null == true is false.
    /// </summary>
    public bool HasMultiplePlayTypes => PlayTypeLevel != 0 || HasPlayTypeChildren != null ? HasPlayTypeChildren == true : true;

    public virtual bool SupportsLeaderboardsNavigation
    {
      // Compare items never allow leaderboard navigation. A sub-line asks its parent, so the
      // answer walks up to the top-level row's stored flag.
      get => !IsCompareItem && (!IsSubLine ? _supportsLeaderboardsNavigation : ParentRow.SupportsLeaderboardsNavigation);
      private set => this.RaiseAndSetIfChanged(ref _supportsLeaderboardsNavigation, value);
    }

    public IReportRow ParentRow
    {
      get => _parentRow;
      protected set => this.RaiseAndSetIfChanged(ref _parentRow, value);
    }

    public virtual bool SupportsVideoNavigation => true;

    /// <summary>
    /// The base row has no result text. The setter discards its value, so a derived row must
    /// override both accessors to hold one.
    /// </summary>
    public virtual string ResultString
    {
      get => null;
      protected set { }
    }

    public virtual string CompetitionName
    {
      get => null;
      protected set { }
    }

    public virtual ShotTypeStats ShotTypeStats => null;

    public virtual ShotDistanceStats ShotDistanceStats => null;

    /// <summary>
    /// Compares play-type id sequences by position. Two nulls are equal, and one null or a length
    /// mismatch is not equal. For example, [1,2] against [2,1] is false because order matters.
    /// </summary>
    public bool PlayTypeEquals(int[] otherPlays)
    {
      if (otherPlays == null && Plays == null)
      {
        return true;
      }

      if (otherPlays == null || Plays == null)
      {
        return false;
      }

      if (otherPlays.Length != Plays.Length)
      {
        return false;
      }

      // Where's index overload pairs each element with the same index in otherPlays, which is safe
      // once the equal lengths have been checked.
      return Plays.Where((t, playIndex) => t != otherPlays[playIndex]).Any() == false;
    }

    public bool HasAllPlayersAndAllPlayTypesExpanded()
    {
      // True only for a row at the top of both the play-type and player levels with both expanders
      // open. A single-player row never qualifies, because IsPlayerExpanded then reads false.
      return PlayTypeLevel == 0 && IsPlayTypeExpanded && PlayerLevel == 0 && IsPlayerExpanded;
    }

    /// <summary>
    /// Rebinds this instance to another row's data. Model must be replaced before
    /// InitializeReportValues, which reads it and resets PossessionsPercentage to 100.
    /// ImmediateChildren is not touched, so the children's percentages are not recomputed here.
    /// </summary>
    public void PopulateWith(IReportRow rootRow)
    {
      Model = rootRow.Model;

      InitializeReportValues();

      // Copies the children into an array so later changes to the source row's sequence do not
      // show through this row.
      Children = rootRow.Children.ToArray();
      Children.OfType<TagReportLineViewModel>()
        .Where(c => c.IsSubLine)
        .DoNow(c => c.UpdateParentRow(this));  // replace the old parent in children with this object because the Model might have been re-initialized with new values
      // Going through the setter also raises HasMultiplePlayTypes, but that is only announced when
      // the value actually changes, which is why it is raised again below.
      HasPlayTypeChildren = rootRow.HasPlayTypeChildren;

      // Model and HasMultiplePlayers have no raising setters, so bindings learn of the new model
      // only through these explicit notifications.
      this.RaisePropertyChanged(nameof(Model));

      this.RaisePropertyChanged(nameof(HasMultiplePlayers));
      this.RaisePropertyChanged(nameof(HasMultiplePlayTypes));
    }

    public void UpdateParentRow(IReportRow parentRow)
    {
      ParentRow = parentRow;
    }

    /// <summary>
    /// Turns a sub-line into a top-level row. The flag is written straight to the field, bypassing
    /// the raising setter, and the row's share resets to 100 percent because it no longer has a
    /// parent to be measured against.
    /// </summary>
    public void ClearParentRowAndSetLeaderboardSupport(bool supportsLeaderboardsNavigation)
    {
      ParentRow = null;
      _supportsLeaderboardsNavigation = supportsLeaderboardsNavigation;
      PossessionsPercentage = new ReportConstValue(100);
    }

    /// <summary>
    /// Rebuilds every stat from the current Model and Expression. Each assignment raises its own
    /// change notification, so this can also refresh an already bound row.
    /// </summary>
    protected void InitializeReportValues()
    {
      ReportValue GetReportConstValue(double value)
      {
        return new ReportConstValue(value);
      }

      // Additional stats are shown only when the expression asks for them and the report id has no
      // play grouping. Otherwise each of those stats gets NaN instead of a number.
      var withAdditionalStats = Expression.WithAdditionalStats && Model.Id.HasNoPlaysGrouping();

      // Count stats keep the model's games played and possessions alongside the total, so one
      // ReportValue can be shown against either base.
      ReportValue GetReportValue(double total)
      {
        return new ReportValue(total, Model.GamesPlayed, Model.Possessions);
      }

      ReportValue GetAdditionalStatValue(double statValue)
      {
        // The stat keeps its slot but holds NaN when the additional stats are off.
        return GetReportValue(withAdditionalStats ? statValue : double.NaN);
      }

      ReportValue GetAdditionalStatConstValue(double statValue)
      {
        return GetReportConstValue(withAdditionalStats ? statValue : double.NaN);
      }

      // Possessions passes 0 where the other counts pass the model's possessions, since
      // possessions cannot be measured against themselves.
      Possessions = new ReportValue(Model.Possessions, Model.GamesPlayed, 0);
      // Always 100 here; a parent row overwrites it when its ImmediateChildren are assigned.
      PossessionsPercentage = GetReportConstValue(100);
      PointsMade = GetReportValue(Model.PointsMade);
      Ppp = GetReportConstValue(Model.Ppp);
      Turnover = GetReportValue(Model.Turnover);
      TurnoverPercentage = GetReportConstValue(Model.TurnoverPercentage);
      ShotAttempt = GetReportValue(Model.ShotAttempt);
      ShotMade = GetReportValue(Model.ShotMade);
      ShotMiss = GetReportValue(Model.ShotMiss);
      FieldGoalPercentage = GetReportConstValue(Model.FieldGoalPercentage);
      AdjustedFieldGoalPercentage = GetReportConstValue(Model.AdjustedFieldGoalPercentage);
      Shot2Attempt = GetReportValue(Model.Shot2Attempt);
      Shot2Made = GetReportValue(Model.Shot2Made);
      Shot2Miss = GetReportValue(Model.Shot2Miss);
      Shot2Percentage = GetReportConstValue(Model.Shot2Percentage);
      Shot3Attempt = GetReportValue(Model.Shot3Attempt);
      Shot3Made = GetReportValue(Model.Shot3Made);
      Shot3Miss = GetReportValue(Model.Shot3Miss);
      Shot3Percentage = GetReportConstValue(Model.Shot3Percentage);
      FtAttempt = GetReportValue(Model.Ftattempt);
      FtMade = GetReportValue(Model.Ftmade);
      FtMiss = GetReportValue(Model.Ftmiss);
      FtPercentage = GetReportConstValue(Model.FtPercentage);
      ShootingFoulPercentage = GetReportConstValue(Model.ShootingFoulPercentage);
      ScorePercentage = GetReportConstValue(Model.ScorePercentage);
      PlusOne = GetReportValue(Model.PlusOne);
      // PlusOnePercentage is filled from the model's AndOnePercentage.
      PlusOnePercentage = GetReportConstValue(Model.AndOnePercentage);
      Assist = GetAdditionalStatValue(Model.Assist);
      AssistToTurnovers = GetAdditionalStatConstValue(Model.AssistToTurnovers);
      Steal = GetAdditionalStatValue(Model.Steal);
      Stolen = GetAdditionalStatValue(Model.Stolen);
      StealPercentage = GetAdditionalStatConstValue(Model.StealPercentage);
      Block = GetAdditionalStatValue(Model.Block);
      Blocked = GetAdditionalStatValue(Model.Blocked);
      BlockPercentage = GetAdditionalStatConstValue(Model.BlockPercentage);
      DefReb = GetAdditionalStatValue(Model.DefReb);
      OffReb = GetAdditionalStatValue(Model.OffReb);
      TotReb = GetAdditionalStatValue(Model.TotReb);
      Foul = GetAdditionalStatValue(Model.Foul);
    }

    /// <summary>
    /// Sets each immediate child's PossessionsPercentage to the child's possessions as a percentage
    /// of this row's possessions. A child with the same total as its parent gets 100. A parent with
    /// zero possessions gives every child NaN rather than dividing by zero, and a null collection
    /// leaves the children unchanged.
    /// </summary>
    protected virtual void UpdateChildrenPossessionsPercentage()
    {
      if (ImmediateChildren == null)
      {
        return;
      }

      foreach (var child in ImmediateChildren)
      {
        var newPossessionsPercentage = Possessions.Total != 0
          ? child.Possessions.Total / Possessions.Total * 100 : double.NaN;
        child.PossessionsPercentage = new ReportConstValue(newPossessionsPercentage);
      }
    }
  }
}
