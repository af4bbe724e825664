/*
 * Builds the columns of the playlist grid for the current user's default sport and returns them
 * sorted into a configured order. GetView wraps the result of GetColumns in a view named "Default
 * View". GetColumns picks one builder per sport by exact name. Each builder combines the shared
 * factory columns with columns tied to a sport content interface. GetColumns then adds a Segment
 * column during segment editing and sorts everything by the header ids from
 * PlaylistColumnOrderConfiguration. No state is kept between calls, so each call creates new
 * column objects, and the optional sportsData dictionary changes only the baseball and softball
 * Velocity header.
 */
using System.ComponentModel;
using System.Globalization;
using DynamicData;
using Pelberia.Data;
using Pelberia.Editor.Infrastructure.Interfaces;
using Pelberia.Editor.Infrastructure.Mvvm;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Model.Playlist;
using Pelberia.Editor.Services.Sport;
using LanvaLix.Editor;
using Pelberia.Client.Validation;

namespace Pelberia.Editor.Services.Sports;
/// <summary>
/// Has only static members and no fields, so calls cannot affect one another and need no setup or
/// order.
/// </summary>
public class PlaylistViewsProvider
{
    /// <summary>
    /// Gives every sport the same view name and differs only in the columns passed in. The
    /// arguments go unchanged to GetColumns, so editType and sportsData have the same effect here
    /// as there.
    /// </summary>
    public static PlaylistView GetView(
        IUserContext user,
        EditType? editType,
        IDictionary<string, string>? sportsData = null)
    {
        return PlaylistView.Create("Default View", GetColumns(user, editType, sportsData));
    }

    /// <summary>
    /// Reads user.Current.DefaultSport.Name twice: once for the order lookup and once to choose the
    /// builder. Both reads must give the same sport, or the columns get sorted by another sport's
    /// order list. A null editType matches neither the order lookup's segment case nor the Segment
    /// check below.
    /// </summary>
    public static IEnumerable<BasePlaylistViewColumn> GetColumns(
        IUserContext user,
        EditType? editType = null,
        IDictionary<string, string>? sportsData = null)
    {
        // The order is fetched before the columns are built. It depends only on the sport name and
        // editType, not on sportsData.
        string[] requiredOrder = PlaylistColumnOrderConfiguration.GetOrderedHeaderIdsFor(
            user.Current.DefaultSport.Name, editType);

        // A case-sensitive exact match on the sport name. Baseball and Softball share one builder.
        // Any other name falls to the twelve common columns, including a differently cased name
        // such as "baseball".
        var columns = user.Current.DefaultSport.Name switch
        {
            "Baseball" => GetColumnsForBaseballAndSoftball(sportsData),
            "Softball" => GetColumnsForBaseballAndSoftball(sportsData),
            "Basketball" => GetColumnsForBasketball(),
            "Hockey" => GetColumnsForHockey(),
            "Football" => GetColumnsForFootball(),
            _ => GetDefaultColumns()
        };

        // The Segment column is added only for EditType.Segment, and after the sport builder has
        // run. Its place in the result therefore comes from the order list, not from where it is
        // appended. It starts hidden because of IsVisibleDefaultValue.
        if (editType == EditType.Segment)
        {
            columns.Add(CreateColumnSegment());
        }

        // The result is a deferred LINQ query over the list built above. Each enumeration sorts
        // again, and nothing is sorted until the caller enumerates.
        return Ordered(columns, requiredOrder);
    }

    /// <summary>
    /// Sorts each column by the position of its Id in requiredOrder. Ids must match the
    /// configuration exactly, so renaming a column id changes where it lands.
    /// </summary>
    private static IEnumerable<BasePlaylistViewColumn> Ordered(List<BasePlaylistViewColumn> columns, string[] requiredOrder)
    {
        // OrderBy is a stable sort, so columns with equal keys keep the order the builder added
        // them in. For example, with requiredOrder ["Title", "Order"] and columns [Order, Title],
        // Order gets index 1 and Title gets 0, so the result is Title, Order.
        return
            columns.Select(c => (c, Index: requiredOrder.IndexOf(c.Id)))
                .OrderBy(x => x.Index)
                .Select(x => x.c);
    }

    /// <summary>
    /// Used for both Baseball and Softball. It reads sportsData only for the Velocity header.
    /// Unlike the other sports, it adds no In Point, Out Point or Media point columns.
    /// </summary>
    private static List<BasePlaylistViewColumn> GetColumnsForBaseballAndSoftball(
        IDictionary<string, string>? sportsData)
    {
        List<BasePlaylistViewColumn> columns = new List<BasePlaylistViewColumn>();

        // The eight shared columns come first in list order, but the final order is still set by
        // the configured order list.
        columns.Add(CreateColumnOrder());
        columns.Add(CreateColumnTitle());
        columns.Add(CreateColumnNotes());
        columns.Add(CreateColumnChat());
        columns.Add(CreateColumnGroup());
        columns.Add(CreateColumnTags());
        columns.Add(CreateColumnTextOverlay());
        columns.Add(CreateColumnDuration());

        // Date is sorted newest first by default through DefaultSortDirection. It is shown through
        // the game date converter.
        columns.Add(new PlaylistViewSportsColumn<IBaseballSportsContent>("Date", "Date", c => c.Date, null, null)
        {
            Width = 95,
            IsFilterable = true,
            ValueConverterContractType = typeof(IGameDateToStringConverter),
            DefaultSortDirection = ListSortDirection.Descending
        });
        columns.Add(new PlaylistViewSportsColumn<IBaseballSportsContent>("Pitcher", "Pitcher", c => c.Pitcher, null, null)
        {
            IsFilterable = true
        });
        columns.Add(new PlaylistViewSportsColumn<IBaseballSportsContent>("Hitter", "Hitter", c => c.Hitter, null, null)
        {
            IsFilterable = true
        });
        // Inning and Score pass a second selector that reads InningSortValue or ScoreSortValue
        // instead of the displayed property, where the other baseball columns pass null. Keep the
        // display selector and this value in step when changing either.
        columns.Add(new PlaylistViewSportsColumn<IBaseballSportsContent>("Inning", "Inning", c => c.Inning, c => c.InningSortValue, c => c.Inning)
        {
            IsFilterable = true
        });
        columns.Add(new PlaylistViewSportsColumn<IBaseballSportsContent>("Score", "Score", c => c.Score, c => c.ScoreSortValue, c => c.Score)
        {
            IsFilterable = true
        });
        // Runners On Base is the only baseball-specific column marked read-only. The other
        // baseball columns here leave IsReadOnly unset.
        columns.Add(new PlaylistViewSportsColumn<IBaseballSportsContent>("RunnersOnBase", "Runners On Base", c => c.RunnersOnBase, null, null)
        {
            IsReadOnly = true, IsFilterable = true
        });
        columns.Add(new PlaylistViewSportsColumn<IBaseballSportsContent>("Outs", "Outs", c => c.Outs, null, null)
        {
            IsFilterable = true
        });
        columns.Add(new PlaylistViewSportsColumn<IBaseballSportsContent>("Count", "Count", c => c.Count, null, null)
        {
            IsFilterable = true
        });
        // From here on, the baseball columns use the shorter constructor with only an id, a header
        // and a value selector.
        columns.Add(new PlaylistViewSportsColumn<IBaseballSportsContent>("PitchResult", "Pitch Result", c => c.PitchResult)
        {
            IsFilterable = true
        });
        columns.Add(new PlaylistViewSportsColumn<IBaseballSportsContent>("PitchType", "Pitch Type", c => c.PitchType)
        {
            IsFilterable = true
        });
        // A null dictionary or a missing "veloType" key gives an empty suffix. A present key adds
        // its value in parentheses, so a value "A" makes the header "Velocity (A)".
        var veloHeader = sportsData != null && sportsData.TryGetValue("veloType", out var veloType) ? $" ({veloType})" : string.Empty;
        // Only the header text changes. The id stays "Velocity", so ordering keeps working
        // whatever suffix is added. Values go through the rounding converter for display.
        columns.Add(new PlaylistViewSportsColumn<IBaseballSportsContent>("Velocity", $"Velocity{veloHeader}", c => c.Velocity)
        {
            IsFilterable = true,
            ValueConverterContractType = typeof(IRoundingNumberConverter)
        });
        columns.Add(new PlaylistViewSportsColumn<IBaseballSportsContent>("BIPType", "BIP Type", c => c.BipType)
        {
            IsFilterable = true
        });
        columns.Add(new PlaylistViewSportsColumn<IBaseballSportsContent>("BIPResult", "BIP Result", c => c.BipResult)
        {
            IsFilterable = true
        });
        columns.Add(new PlaylistViewSportsColumn<IBaseballSportsContent>("NonBIPResult", "Non-BIP Result", c => c.NonBiPResult)
        {
            IsFilterable = true
        });

        return columns;
    }

    /// <summary>
    /// Basketball does not use the shared Tags column. It splits tag data into User Tags, Pelberia
    /// Tags, Result, Team, Player, Play Type and Play Call columns, each with its own filter type.
    /// </summary>
    private static List<BasePlaylistViewColumn> GetColumnsForBasketball()
    {
        List<BasePlaylistViewColumn> columns = new List<BasePlaylistViewColumn>();

        columns.Add(CreateColumnOrder());
        columns.Add(CreateColumnTitle());
        columns.Add(CreateColumnNotes());
        columns.Add(CreateColumnChat());
        columns.Add(CreateColumnGroup());
        columns.Add(CreateColumnTextOverlay());
        // Both the value and the second selector read NonSportTagsInfo. The filter type excludes
        // play types and play calls, which have their own columns further down.
        columns.Add(new PlaylistViewColumn(
            "UserTags",
            "User Tags",
            c => c.NonSportTagsInfo,
            c => c.NonSportTagsInfo)
        {
            IsReadOnly = true,
            IsSortable = true,
            IsFilterable = true,
            TextAlignment = TextAlignment.Left,
            CustomFilterType = PlaylistCustomFilterType.TagsNonSportExcludingPlayTypesAndPlayCalls,
            BulkTextOverlayLogicalWidth = 1
        });
        // The value is the raw Tags collection, rendered by a converter that drops play type and
        // play call tags. The second selector reads SportTagsInfo instead.
        columns.Add(new PlaylistViewColumn(
            "PelberiaTags",
            "Pelberia Tags",
            c => c.Tags,
            c => c.SportTagsInfo)
        {
            IsReadOnly = true,
            IsSortable = true,
            IsFilterable = true,
            TextAlignment = TextAlignment.Left,
            ValueConverterContractType = typeof(ISportExcludingPlayTypeAndPlayCallTagsConverter),
            CustomFilterType = PlaylistCustomFilterType.TagsSportExcludingPlayTypesAndPlayCalls,
            BulkTextOverlayLogicalWidth = 1
        });
        // Result is built with only a value selector and is read-only and filterable. Unlike the
        // other tag columns, it sets no converter, alignment or filter type.
        columns.Add(new PlaylistViewColumn(
            "Result",
            "Result",
            c => c.ResultTagsInfo)
        { IsFilterable = true, IsReadOnly = true });
        columns.Add(CreateColumnDuration());
        columns.Add(CreateColumnInPoint());
        columns.Add(CreateColumnOutPoint());
        columns.Add(CreateColumnMediaInPoint());
        columns.Add(CreateColumnMediaOutPoint());
        // The whole clip (ThisClip) is handed to ITeamTagsConverter as the cell value, rather than
        // a single property. The second selector reads TeamTagsInfo, and the filter is limited to
        // team tags.
        columns.Add(new PlaylistViewColumn(
            "Team",
            "Team",
            c => c.ThisClip,
            c => c.TeamTagsInfo)
        {
            IsReadOnly = true,
            IsSortable = true,
            TextAlignment = TextAlignment.Left,
            ValueConverterContractType = typeof(ITeamTagsConverter),
            IsFilterable = true,
            CustomFilterType = PlaylistCustomFilterType.TagsTeamsOnly,
            BulkTextOverlayLogicalWidth = 1
        });
        // Game is read-only. It sets no filter flag, unlike Period.
        columns.Add(new PlaylistViewSportsColumn<IBasketballSportsContent>("Game", "Game", c => c.GameTeams)
        {
            IsReadOnly = true
        });
        // Default = string.Empty is set on Date, Period and Clock in basketball. In the baseball
        // builder, Date leaves Default unset.
        columns.Add(new PlaylistViewSportsColumn<IBasketballSportsContent>("Date", "Date", c => c.Date)
        {
            Width = 95, Default = string.Empty, ValueConverterContractType = typeof(IGameDateToStringConverter), DefaultSortDirection = ListSortDirection.Descending
        });
        // The narrow header "Pd." fits the 68-unit width, and AlternateHeader carries the full
        // word "Period". Hockey repeats this column, while football uses the id "Quarter" for the
        // same Period property.
        columns.Add(new PlaylistViewSportsColumn<IBasketballSportsContent>("Period", "Pd.", c => c.Period)
        {
            IsFilterable = true, Width = 68,
            Default = string.Empty,
            ValueConverterContractType = typeof(IGamePeriodToStringConverter),
            AlternateHeader = "Period"
        });
        columns.Add(new PlaylistViewSportsColumn<IBasketballSportsContent>("Clock", "Clock", c => c.Clock)
        {
            Width = 80, Default = string.Empty, ValueConverterContractType = typeof(IGameClockToStringConverter)
        });
        // Player, Play Type and Play Call all read Tags and use a BulkTextOverlayLogicalWidth of
        // .5f, half the 1 used by the wider text columns. Each one narrows tags through its own
        // converter and filter type.
        columns.Add(new PlaylistViewColumn("Player", "Player", c => c.Tags, c => c.PlayerTagsInfo)
        {
            IsReadOnly = true,
            IsSortable = true,
            TextAlignment = TextAlignment.Left,
            ValueConverterContractType = typeof(IPlayerTagsConverter),
            IsFilterable = true,
            BulkTextOverlayLogicalWidth = .5f,
            CustomFilterType = PlaylistCustomFilterType.TagsPlayersOnly
        });
        // Has a second converter for the string form, ValueAsStringConverterContractType, and no
        // display converter. It is neither filterable nor marked read-only.
        columns.Add(new PlaylistViewSportsColumn<IBasketballSportsContent>("PelberiaString", "Pelberia String", c => c.Description)
        {
            TextAlignment = TextAlignment.Left,
            BulkTextOverlayLogicalWidth = 1,
            ValueAsStringConverterContractType = typeof(IPelberiaStringToExportConverter),
        });
        // Play Type and Play Call hold the tags that the User Tags and Pelberia Tags filters
        // exclude.
        columns.Add(new PlaylistViewColumn("PlayType", "Play Type", c => c.Tags, c => c.PlayTypeInfo)
        {
            IsReadOnly = true,
            IsSortable = true,
            TextAlignment = TextAlignment.Left,
            ValueConverterContractType = typeof(IPlayTypeConverter),
            IsFilterable = true,
            BulkTextOverlayLogicalWidth = .5f,
            CustomFilterType = PlaylistCustomFilterType.TagsPlayType
        });
        columns.Add(new PlaylistViewColumn("PlayCall", "Play Call", c => c.Tags, c => c.PlayCallInfo)
        {
            IsReadOnly = true,
            IsSortable = true,
            TextAlignment = TextAlignment.Left,
            ValueConverterContractType = typeof(IPlayCallConverter),
            IsFilterable = true,
            BulkTextOverlayLogicalWidth = .5f,
            CustomFilterType = PlaylistCustomFilterType.TagsPlayCall
        });

        return columns;
    }

    /// <summary>
    /// Hockey keeps the shared Tags column, and reads Result, Team and Player as plain sport
    /// properties instead of tag-derived columns as basketball does.
    /// </summary>
    private static List<BasePlaylistViewColumn> GetColumnsForHockey()
    {
        List<BasePlaylistViewColumn> columns = new List<BasePlaylistViewColumn>();

        columns.Add(CreateColumnOrder());
        columns.Add(CreateColumnTitle());
        columns.Add(CreateColumnNotes());
        columns.Add(CreateColumnChat());
        columns.Add(CreateColumnGroup());
        columns.Add(CreateColumnTags());
        columns.Add(CreateColumnTextOverlay());
        // Result is added before Duration in the list. This only affects ties in the final sort,
        // because the configured order sets the positions.
        columns.Add(new PlaylistViewSportsColumn<IHockeySportsContent>("Result", "Result", c => c.Result)
        {
            IsFilterable = true, IsReadOnly = true
        });
        columns.Add(CreateColumnDuration());
        columns.Add(CreateColumnInPoint());
        columns.Add(CreateColumnOutPoint());
        columns.Add(CreateColumnMediaInPoint());
        columns.Add(CreateColumnMediaOutPoint());
        // Team uses a logical width of 1 and Player .5f, the same split as the basketball Team and
        // Player columns.
        columns.Add(new PlaylistViewSportsColumn<IHockeySportsContent>("Team", "Team", c => c.Team)
        {
            IsFilterable = true, BulkTextOverlayLogicalWidth = 1
        });
        columns.Add(new PlaylistViewSportsColumn<IHockeySportsContent>("Game", "Game", c => c.GameTeams)
        {
            IsReadOnly = true
        });
        columns.Add(new PlaylistViewSportsColumn<IHockeySportsContent>("Date", "Date", c => c.Date)
        {
            Width = 95,
            Default = string.Empty,
            ValueConverterContractType = typeof(IGameDateToStringConverter),
            DefaultSortDirection = ListSortDirection.Descending
        });
        columns.Add(new PlaylistViewSportsColumn<IHockeySportsContent>("Period", "Pd.", c => c.Period)
        {
            IsFilterable = true, Width = 68,
            Default = string.Empty,
            ValueConverterContractType = typeof(IGamePeriodToStringConverter),
            AlternateHeader = "Period"
        });
        columns.Add(new PlaylistViewSportsColumn<IHockeySportsContent>("Clock", "Clock", c => c.Clock)
        {
            Width = 80, Default = string.Empty, ValueConverterContractType = typeof(IGameClockToStringConverter)
        });
        columns.Add(new PlaylistViewSportsColumn<IHockeySportsContent>("Player", "Player", c => c.Player)
        {
            IsFilterable = true, BulkTextOverlayLogicalWidth = .5f
        });

        return columns;
    }

    /// <summary>
    /// Football adds all twelve common columns, then a long run of filterable sport columns. Most
    /// of them use only the short constructor.
    /// </summary>
    private static List<BasePlaylistViewColumn> GetColumnsForFootball()
    {
        List<BasePlaylistViewColumn> columns = new List<BasePlaylistViewColumn>();

        columns.Add(CreateColumnOrder());
        columns.Add(CreateColumnTitle());
        columns.Add(CreateColumnNotes());
        columns.Add(CreateColumnChat());
        columns.Add(CreateColumnGroup());
        columns.Add(CreateColumnTags());
        columns.Add(CreateColumnTextOverlay());
        columns.Add(CreateColumnDuration());
        columns.Add(CreateColumnInPoint());
        columns.Add(CreateColumnOutPoint());
        columns.Add(CreateColumnMediaInPoint());
        columns.Add(CreateColumnMediaOutPoint());
        // Date matches the other sports' Date columns: width 95, empty default, the game date
        // converter and a descending default sort.
        columns.Add(new PlaylistViewSportsColumn<IFootballSportsContent>("Date", "Date", c => c.Date)
        {
            Width = 95,
            Default = string.Empty,
            ValueConverterContractType = typeof(IGameDateToStringConverter),
            DefaultSortDirection = ListSortDirection.Descending
        });
        columns.Add(new PlaylistViewSportsColumn<IFootballSportsContent>("Season", "Season", c => c.Season)
        {
            IsFilterable = true
        });
        columns.Add(new PlaylistViewSportsColumn<IFootballSportsContent>("Score", "Score", c => c.Score)
        {
            IsFilterable = true
        });
        columns.Add(new PlaylistViewSportsColumn<IFootballSportsContent>("ScoreDifferential", "Score Differential", c => c.ScoreDifferential)
        {
            IsFilterable = true
        });
        columns.Add(new PlaylistViewSportsColumn<IFootballSportsContent>("OffTeam", "Off Team", c => c.OffTeam)
        {
            IsFilterable = true
        });
        columns.Add(new PlaylistViewSportsColumn<IFootballSportsContent>("OffScore", "Off Score", c => c.OffScore)
        {
            IsFilterable = true
        });
        columns.Add(new PlaylistViewSportsColumn<IFootballSportsContent>("DefTeam", "Def Team", c => c.DefTeam)
        {
            IsFilterable = true
        });
        columns.Add(new PlaylistViewSportsColumn<IFootballSportsContent>("DefScore", "Def Score", c => c.DefScore)
        {
            IsFilterable = true
        });
        // The id and header are "Quarter", but the value is the shared Period property. It is
        // narrower than the "Pd." column of the other sports and has no AlternateHeader.
        columns.Add(new PlaylistViewSportsColumn<IFootballSportsContent>("Quarter", "Quarter", c => c.Period)
        {
            IsFilterable = true, Width = 60,
            Default = string.Empty,
            ValueConverterContractType = typeof(IGamePeriodToStringConverter)
        });
        columns.Add(new PlaylistViewSportsColumn<IFootballSportsContent>("Clock", "Clock", c => c.Clock)
        {
            Width = 80, Default = string.Empty, ValueConverterContractType = typeof(IGameClockToStringConverter)
        });
        columns.Add(new PlaylistViewSportsColumn<IFootballSportsContent>("DriveStartEvent", "Drive Start Event", c => c.DriveStartReason)
        {
            IsFilterable = true
        });
        columns.Add(new PlaylistViewSportsColumn<IFootballSportsContent>("DriveEndEvent", "Drive End Event", c => c.DriveEndReason)
        {
            IsFilterable = true
        });
        // Column ids and property names differ here: DriveEndPlayNumber reads DrivePlaysCount, and
        // FieldPosition reads PlayStartPosition. Ordering keys on the id, so renaming the property
        // does not move the column.
        columns.Add(new PlaylistViewSportsColumn<IFootballSportsContent>("DriveEndPlayNumber", "Drive End Play #", c => c.DrivePlaysCount)
        {
            IsFilterable = true
        });
        columns.Add(new PlaylistViewSportsColumn<IFootballSportsContent>("Down", "Down", c => c.Down)
        {
            IsFilterable = true
        });
        columns.Add(new PlaylistViewSportsColumn<IFootballSportsContent>("Distance", "Distance", c => c.Distance)
        {
            IsFilterable = true
        });
        columns.Add(new PlaylistViewSportsColumn<IFootballSportsContent>("FieldPosition", "Field Position", c => c.PlayStartPosition)
        {
            IsFilterable = true
        });
        columns.Add(new PlaylistViewSportsColumn<IFootballSportsContent>("GainLoss", "Gain/Loss", c => c.GainLossYards)
        {
            IsFilterable = true
        });
        columns.Add(new PlaylistViewSportsColumn<IFootballSportsContent>("GainLossNet", "Gain/Loss Net", c => c.GainLossNetYards)
        {
            IsFilterable = true
        });
        columns.Add(new PlaylistViewSportsColumn<IFootballSportsContent>("PlayEndFieldPosition", "Play End Field Position", c => c.PlayEndPosition)
        {
            IsFilterable = true
        });
        columns.Add(new PlaylistViewSportsColumn<IFootballSportsContent>("RunPass", "Run/Pass", c => c.RunPassOption)
        {
            IsFilterable = true
        });
        columns.Add(new PlaylistViewSportsColumn<IFootballSportsContent>("PassResult", "Pass Result", c => c.PassResult)
        {
            IsFilterable = true
        });
        columns.Add(new PlaylistViewSportsColumn<IFootballSportsContent>("Penalty", "Penalty", c => c.Penalty)
        {
            IsFilterable = true
        });
        columns.Add(new PlaylistViewSportsColumn<IFootballSportsContent>("PenaltyYards", "Penalty Yards", c => c.PenaltyYards)
        {
            IsFilterable = true
        });
        columns.Add(new PlaylistViewSportsColumn<IFootballSportsContent>("BallCarrier", "Ball Carrier", c => c.BallCarrier)
        {
            IsFilterable = true
        });
        columns.Add(new PlaylistViewSportsColumn<IFootballSportsContent>("Tackle", "Tackle", c => c.Tackle)
        {
            IsFilterable = true
        });
        columns.Add(new PlaylistViewSportsColumn<IFootballSportsContent>("TackleAssist", "Tackle Assist", c => c.TackleAssist)
        {
            IsFilterable = true
        });
        columns.Add(new PlaylistViewSportsColumn<IFootballSportsContent>("Kicker", "Kicker", c => c.Kicker)
        {
            IsFilterable = true
        });
        columns.Add(new PlaylistViewSportsColumn<IFootballSportsContent>("KickYards", "Kick Yards", c => c.KickYards)
        {
            IsFilterable = true
        });
        columns.Add(new PlaylistViewSportsColumn<IFootballSportsContent>("Returner", "Returner", c => c.Returner)
        {
            IsFilterable = true
        });
        columns.Add(new PlaylistViewSportsColumn<IFootballSportsContent>("ReturnYards", "Return Yards", c => c.ReturnYards)
        {
            IsFilterable = true
        });
        // Operation Time and Hang Time use the same TimeSpan converter as the In Point and Out
        // Point columns.
        columns.Add(new PlaylistViewSportsColumn<IFootballSportsContent>("OperationTime", "Operation Time", c => c.OperationTime)
        {
            IsFilterable = true,
            ValueConverterContractType = typeof(ITimeSpanToStringConverter)
        });
        columns.Add(new PlaylistViewSportsColumn<IFootballSportsContent>("HangTime", "Hang Time", c => c.HangTime)
        {
            IsFilterable = true,
            ValueConverterContractType = typeof(ITimeSpanToStringConverter)
        });

        return columns;
    }

    /// <summary>
    /// These are the twelve columns used for any sport name that does not match a case. The
    /// Football builder adds the same twelve in the same order before its own columns.
    /// </summary>
    private static List<BasePlaylistViewColumn> GetDefaultColumns()
    {
        return new List<BasePlaylistViewColumn>
        {
            CreateColumnOrder(),
            CreateColumnTitle(),
            CreateColumnNotes(),
            CreateColumnChat(),
            CreateColumnGroup(),
            CreateColumnTags(),
            CreateColumnTextOverlay(),
            CreateColumnDuration(),
            CreateColumnInPoint(),
            CreateColumnOutPoint(),
            CreateColumnMediaInPoint(),
            CreateColumnMediaOutPoint()
        };
    }

    /// <summary>
    /// Added only for segment editing. It is read-only, hidden by default and defaults to an empty
    /// string, and it uses a dedicated Segment filter type.
    /// </summary>
    private static BasePlaylistViewColumn CreateColumnSegment()
    {
        return new PlaylistViewColumn("Segment", "Segment", c => c.SegmentName)
        {
            IsReadOnly = true,
            IsSortable = true,
            IsFilterable = true,
            CustomFilterType = PlaylistCustomFilterType.Segment,
            TextAlignment = TextAlignment.Left,
            IsVisibleDefaultValue = false,
            Default = string.Empty
        };
    }

    /// <summary>
    /// The only column given an initial SortDirection, Ascending. It is filterable with
    /// CustomFilterType None, and it is drawn with the progress cell style.
    /// </summary>
    private static BasePlaylistViewColumn CreateColumnOrder()
    {
        return new PlaylistViewColumn("Order", "#", c => c.Order)
        {
            IsReadOnly = true,
            CellStyle = "ProgressCellStyle",
            Width = 60,
            SortDirection = ListSortDirection.Ascending,
            IsFilterable = true,
            CustomFilterType = PlaylistCustomFilterType.None
        };
    }

    /// <summary>
    /// Title and Notes are editable with auto-suggest through the same editing template. Their
    /// auto-resize is capped at 200.
    /// </summary>
    private static BasePlaylistViewColumn CreateColumnTitle()
    {
        return new PlaylistViewColumn("Title", "Title", c => c.Title)
        {
            TextAlignment = TextAlignment.Left,
            IsAutoSuggestEnabled = true,
            DataTemplateName = "TitleCellTemplate",
            BulkTextOverlayLogicalWidth = 1,
            AutoResizeMaxWidth = 200,
            EditingDataTemplateName = "AutoSuggestEditingTemplate"
        };
    }

    private static BasePlaylistViewColumn CreateColumnNotes()
    {
        return new PlaylistViewColumn("Notes", "Notes", c => c.Comments)
        {
            TextAlignment = TextAlignment.Left,
            IsAutoSuggestEnabled = true,
            BulkTextOverlayLogicalWidth = 1,
            AutoResizeMaxWidth = 200,
            EditingDataTemplateName = "AutoSuggestEditingTemplate",
        };
    }

    /// <summary>
    /// Shows LastMessageText read-only. It is sortable, but IsFilterable is explicitly false.
    /// </summary>
    private static BasePlaylistViewColumn CreateColumnChat()
    {
        return new PlaylistViewColumn("Chat", "Chat", c => c.LastMessageText)
        {
            TextAlignment = TextAlignment.Left,
            BulkTextOverlayLogicalWidth = 1,
            AutoResizeMaxWidth = 200,
            IsReadOnly = true,
            IsSortable = true,
            IsFilterable = false,
            DataTemplateName = "ChatCellTemplate"
        };
    }

    /// <summary>
    /// The display and sortSelector both read GroupTitle, passed through the named sortSelector
    /// parameter.
    /// </summary>
    private static BasePlaylistViewColumn CreateColumnGroup()
    {
        return new PlaylistViewColumn("Group", "Group", c => c.GroupTitle, sortSelector: x => x.GroupTitle)
        {
            IsReadOnly = true,
            IsFilterable = true,
        };
    }

    /// <summary>
    /// Shows the full tag set through ITagsConverter with the TagsAll filter. Every builder except
    /// basketball adds this column.
    /// </summary>
    private static BasePlaylistViewColumn CreateColumnTags()
    {
        return new PlaylistViewColumn("Tags", "Tags", c => c.Tags, c => c.TagsInfo)
        {
            IsReadOnly = true,
            IsSortable = true,
            IsFilterable = true,
            TextAlignment = TextAlignment.Left,
            ValueConverterContractType = typeof(ITagsConverter),
            CustomFilterType = PlaylistCustomFilterType.TagsAll,
            BulkTextOverlayLogicalWidth = 1
        };
    }

    /// <summary>
    /// Editable through its own cell templates. CanOverrideReadOnly is set, and
    /// BulkTextOverlayPlacementOrder is 10, which no other column here sets.
    /// </summary>
    private static BasePlaylistViewColumn CreateColumnTextOverlay()
    {
        return new PlaylistViewColumn("TextOverlay", "Text Overlay", c => c.SimpleTextOverlay)
        {
            TextAlignment = TextAlignment.Left,
            IsFilterable = true,
            IsAutoSuggestEnabled = true,
            AutoResizeMaxWidth = 200,
            DataTemplateName = "TextOverlayCellTemplate",
            EditingDataTemplateName = "TextOverlayEditingCellTemplate",
            CanOverrideReadOnly = true,
            IsBulkTextOverlayVisibleWhenHasData = true,
            IsBulkTextOverlayIgnoringHeader = true,
            BulkTextOverlayPlacementOrder = 10,
            BulkTextOverlayLogicalWidth = 1
        };
    }

    /// <summary>
    /// The validation rule is built with CultureInfo.CurrentCulture as read at the moment
    /// GetColumns runs. Columns built before a culture change get the earlier culture.
    /// </summary>
    private static BasePlaylistViewColumn CreateColumnDuration()
    {
        return new PlaylistViewColumn("Duration", "Duration", c => c.Duration, c => c.Duration,
            null, ValidationRules.ValidationWithCulture(CultureInfo.CurrentCulture, ValidationRules.Duration))
        {
            DataTemplateName = "DurationCellTemplate",
            EditingDataTemplateName = "DurationEditingCellTemplate",
            CanOverrideReadOnly = true,
            ValueConverterContractType = typeof(IDurationToStringConverter)
        };
    }

    /// <summary>
    /// In Point and Out Point are editable, hidden by default, and shown through the TimeSpan
    /// converter.
    /// </summary>
    private static BasePlaylistViewColumn CreateColumnInPoint()
    {
        return new PlaylistViewColumn("InPoint", "In Point", c => c.InPointTime)
        {
            DataTemplateName = "InPointCellTemplate",
            EditingDataTemplateName = "InPointEditingCellTemplate",
            CanOverrideReadOnly = true,
            IsVisibleDefaultValue = false,
            ValueConverterContractType = typeof(ITimeSpanToStringConverter)
        };
    }

    private static BasePlaylistViewColumn CreateColumnOutPoint()
    {
        return new PlaylistViewColumn("OutPoint", "Out Point", c => c.OutPointTime)
        {
            DataTemplateName = "OutPointCellTemplate",
            EditingDataTemplateName = "OutPointEditingCellTemplate",
            CanOverrideReadOnly = true,
            IsVisibleDefaultValue = false,
            ValueConverterContractType = typeof(ITimeSpanToStringConverter)
        };
    }

    /// <summary>
    /// Media In Point and Media Out Point are read-only and hidden by default. They have two
    /// converters: one for display and a separate one, ITimeSpanToStringWithHundredsConverter, for
    /// the string form.
    /// </summary>
    private static BasePlaylistViewColumn CreateColumnMediaInPoint()
    {
        return new PlaylistViewColumn("MediaInPoint", "Media In Point", c => c.MediaInPointTime)
        {
            DataTemplateName = "MediaInPointCellTemplate",
            IsReadOnly = true,
            IsVisibleDefaultValue = false,
            ValueConverterContractType = typeof(ITimeSpanToStringConverter),
            ValueAsStringConverterContractType = typeof(ITimeSpanToStringWithHundredsConverter)
        };
    }

    private static BasePlaylistViewColumn CreateColumnMediaOutPoint()
    {
        return new PlaylistViewColumn("MediaOutPoint", "Media Out Point", c => c.MediaOutPointTime)
        {
            DataTemplateName = "MediaOutPointCellTemplate",
            IsReadOnly = true,
            IsVisibleDefaultValue = false,
            ValueConverterContractType = typeof(ITimeSpanToStringConverter),
            ValueAsStringConverterContractType = typeof(ITimeSpanToStringWithHundredsConverter)
        };
    }
}
