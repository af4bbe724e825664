/*
 * Turns model values into display strings: dates, scores, player names, enum options, innings,
 * speeds and video event captions. Most members return a resource string from Master, Errors,
 * Abbreviations, AngleNames or Enumerations, or pass an enum to EnumLocalization.GetName. The only
 * mutable state is MeasureVelocity, which every speed method reads at call time; speeds are stored
 * in mph and are converted only in KPH mode. The most involved path is Localize(VideoAsset):
 * practice sessions go to their own caption builders, and game events are built from
 * GetPlayerName, GetInningHalf, LocalizeResultDescription and the speed helpers. Humanizer
 * supplies spelled-out numbers and ordinals.
 */
using Humanizer;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Base.Localization;
using Pelberia.Baseball.Model.Base.Utils;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Model.MultiGame.VisualFilters;
using Pelberia.Baseball.Model.Practice;
using Pelberia.Baseball.Resources;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Baseball.Video.Localization;
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using RuntimeResources = Pelberia.Baseball.Resources.Core;
using ModelResources = Pelberia.Baseball.Resources.Model;
using IntendedPitchZone = Pelberia.Baseball.Model.Games.IntendedPitchZone;

namespace Pelberia.Baseball.Core.Services
{
    /// <summary>
    /// Implements both ILocalizationService and IVideoLocalizationService, so a single instance and
    /// its MeasureVelocity setting can serve the general UI and the video player.
    /// </summary>
    public sealed class UsaLocalizationService : ILocalizationService, IVideoLocalizationService
    {
        #region Editor & Queue

        /// <summary>
        /// Each property in this region returns one resource entry as is, with no formatting or
        /// arguments.
        /// </summary>
        public string CannotStartEditor => Errors.CannotStartEditor;
        public string InstallEditorError => Errors.IntallEditorError;
        public string StartingEditor => Master.StartingEditor;
        public string WaitingEditorToConnect => Master.WaitingEditorToConnect;
        public string EditorConnected => Master.EditorConnected;
        public string EditorLaunchFailed => Master.EditorLaunchFailed;
        public string SendingToEditor => Master.SendingToEditor;
        public string SendToEditorCompleted => Master.SendToEditorCompleted;
        public string EditorIsNotRunning => Master.EditorIsNotRunning;
        public string TimeoutWaiting => Master.TimeoutWaiting;
        public string TempPlaylistApp => Master.TempPlaylistApp;
        public string TempPlaylistSoftballApp => Master.TempPlaylistSoftballApp;
        public string Sending => Master.Sending;
        public string RetryCounter => Master.RetryCounter;
        public string View => Master.View;
        public string VideoPlayerViewOptionShowHeader => Master.VideoPlayerViewOptionShowHeader;
        public string VideoPlayerViewOptionShowFooter => Master.VideoPlayerViewOptionShowFooter;

        #endregion

        public string DriveNotAvailableError => Errors.DriveNotAvailableError;

        /// <summary>
        /// The LongDateFormat pattern receives four arguments: {0} short weekday from
        /// GetDayOfWeekShort, {1} month from GetMonthForCustomDateFormat, {2} day and {3} year. For
        /// day 5 of month 3 under an English culture, {1} is "Mar" and {2} is 5. The pattern
        /// decides their order and punctuation.
        /// </summary>
        public string GetCustomLongDate(DateTime value)
        {
            var patter = Master.LongDateFormat;
            var data = new object[]
            {
              GetDayOfWeekShort(value.DayOfWeek),
              GetMonthForCustomDateFormat(value),
              value.Day,
              value.Year,
            };
            return string.Format(patter, data);
        }

        /// <summary>
        /// The arguments start at the month, so {0} is the month, {1} the day and {2} the year.
        /// This is one slot earlier than in GetCustomLongDate, and the resource pattern must use
        /// these indexes.
        /// </summary>
        public string GetLongDateWithoutNameDay(DateTime value)
        {
            string patter = Master.LongDateWithoutNameDayFormat;
            var data = new object[]
            {
              GetMonthForCustomDateFormat(value),
              value.Day,
              value.Year,
            };
            return string.Format(patter, data);
        }

        /// <summary>
        /// Like GetCustomLongDate but with no year: {0} weekday, {1} month, {2} day.
        /// </summary>
        public string GetCustomShortDate(DateTime value)
        {
            string patter = Master.ShortDateFormat;
            var data = new object[]
            {
              GetDayOfWeekShort(value.DayOfWeek),
              GetMonthForCustomDateFormat(value),
              value.Day,
            };
            return string.Format(patter, data);
        }

        /// <summary>
        /// The culture check uses CurrentUICulture, but the text is formatted with CurrentCulture,
        /// and the two can differ. For Japanese, Korean or Chinese UI the month is its number, e.g.
        /// "3". Otherwise it is the abbreviated month name, e.g. "Mar" under English.
        /// </summary>
        private static string GetMonthForCustomDateFormat(DateTime value)
        {
            string name = CultureInfo.CurrentUICulture.Name;
            string valueAsString;
            if (LocalizationCulture.IsJapaneseUI(name) || LocalizationCulture.IsKoreanUI(name) || LocalizationCulture.IsChineseUI(name))
            {
                valueAsString = value.Month.ToString(CultureInfo.CurrentCulture);
            }
            else
            {
                valueAsString = CultureInfo.CurrentCulture.DateTimeFormat.GetAbbreviatedMonthName(value.Month);
            }
            return valueAsString;
        }

        public string GetDayOfWeekShort(DayOfWeek value)
        {
            // Each named weekday maps to its own short resource string rather than to the
            // culture's abbreviated day names.
            switch (value)
            {
                case DayOfWeek.Sunday:
                    return Master.DayOfWeekShortSun;
                case DayOfWeek.Monday:
                    return Master.DayOfWeekShortMon;
                case DayOfWeek.Tuesday:
                    return Master.DayOfWeekShortTue;
                case DayOfWeek.Wednesday:
                    return Master.DayOfWeekShortWed;
                case DayOfWeek.Thursday:
                    return Master.DayOfWeekShortThu;
                case DayOfWeek.Friday:
                    return Master.DayOfWeekShortFri;
                case DayOfWeek.Saturday:
                    return Master.DayOfWeekShortSat;
                default:
                    return value.ToString(CultureInfo.CurrentUICulture.DateTimeFormat.ShortDatePattern);
            }
        }

        /// <summary>
        /// Formats with the current culture's short date pattern. Parsing the result with
        /// GetDate(string) under the same culture returns the date with the time set to midnight.
        /// </summary>
        public string GetDate(System.DateTime value)
        {
            return value.ToString(CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern);
        }

        public DateTime GetDate(string value)
        {
            // DateTime.Parse uses the current culture. It throws FormatException on text it cannot
            // read and ArgumentNullException on null.
            return DateTime.Parse(value);
        }

        public string GetTimeSpanMmSs(TimeSpan time)
        {
            // The custom "mm" and "ss" specifiers show only the minutes and seconds components, so
            // hours are dropped: 1h 02m 03s becomes "02:03".
            return time.ToString(@"mm\:ss");
        }

        public string GetMonthName(int month)
        {
            // Expects 1 to 12. For a 12-month calendar, 13 returns an empty string, and values
            // outside 1 to 13 throw ArgumentOutOfRangeException.
            return CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(month);
        }

        public string GetLiveDate(System.DateTime value)
        {
            // "hh" is the 12-hour clock with no AM/PM marker, so 13:05 and 01:05 both give
            // "01:05". The " EST" suffix is fixed text: the value is not converted, so callers
            // pass a time already meant for that zone.
            return value.ToString(@"hh:mm") + " EST";
        }

        /// <summary>
        /// Example: (5, 3, true) gives the W abbreviation, a space and "5-3". (5, 3, false) uses L
        /// instead. (5, 3, null) gives just "5-3". The scores are written in the order given, not
        /// sorted.
        /// </summary>
        public string FormatGameResult(int scores1, int scores2, bool? victory)
        {
            string resultPrefix;

            if (victory.HasValue)
            {
                if (victory.Value)
                {
                    resultPrefix = Abbreviations.W + " ";
                }
                else
                {
                    resultPrefix = Abbreviations.L + " ";
                }
            }
            else
            {
                resultPrefix = string.Empty;
            }

            var data = new object[]
            {
              resultPrefix,
              scores1,
              "-",
              scores2,
            };

            return string.Concat(data);
        }

        public string Localize(Hand hand)
        {
            // Returns the full localized enum name. GetPitcherHand and GetBatterHand return
            // abbreviations instead.
            return EnumLocalization.GetName(hand);
        }

        public string Localize(HandsMixedOption hand)
        {
            return EnumLocalization.GetName(hand);
        }

        public string GetPitcherHand(Hand hand)
        {
            // Left and Right become the pitcher abbreviations LHP and RHP. Any other Hand value
            // falls back to its localized enum name.
            switch (hand)
            {
                case Hand.Left:
                    return Abbreviations.LHP;
                case Hand.Right:
                    return Abbreviations.RHP;
                default:
                    return EnumLocalization.GetName(hand);
            }
        }

        public string GetBatterHand(Hand hand)
        {
            // Same mapping as GetPitcherHand but with the hitter abbreviations LHH and RHH.
            switch (hand)
            {
                case Hand.Left:
                    return Abbreviations.LHH;
                case Hand.Right:
                    return Abbreviations.RHH;
                default:
                    return EnumLocalization.GetName(hand);
            }
        }

        public string GetNumber(int number)
        {
            // Zero is shown as the None label instead of a spelled-out word.
            if (number == 0)
                return Master.None;

            // Humanizer spells the number, Titleize capitalizes each word, and the player symbol
            // is appended. For example, 3 becomes "Three" followed by PlayerSymbol.
            return Humanizer.InflectorExtensions.Titleize(number.ToWords()) + RuntimeResources.VisualFilter.PlayerSymbol;
        }

        public string GetOrdinalNumber(int number)
        {
            // Humanizer adds the English ordinal suffix: 1 gives "1st", 22 gives "22nd", 11 gives
            // "11th". GetInningHalfName uses this for the inning number.
            return OrdinalizeExtensions.Ordinalize(number);
        }

        public string GetPlayerName(Player player)
        {
            // A null player gives an empty string, so callers can concatenate the result without a
            // null check.
            if (player == null)
                return string.Empty;

            // Without a first name, the result is the last name, or the Unknown label when both
            // names are blank. With a first name, it is "LastName, F." using the first character
            // of the first name. If only the last name is blank, the result starts with ", ".
            if (string.IsNullOrWhiteSpace(player.FirstName))
            {
                if (string.IsNullOrWhiteSpace(player.LastName))
                {
                    return Master.Unknown;
                }
                else
                {
                    return player.LastName;
                }
            }
            else
            {
                return $"{player.LastName}, {player.FirstName[0]}.";
            }
        }

        /// <summary>
        /// Same null and blank rules as GetPlayerName, but the whole first name is written after
        /// "LastName, ".
        /// </summary>
        public string GetPlayerFullName(Player player)
        {
            if (player == null)
                return string.Empty;

            string firstName = player.FirstName;
            return string.IsNullOrWhiteSpace(firstName)
              ? string.IsNullOrWhiteSpace(player.LastName) ? Master.Unknown : player.LastName
              : player.LastName + ", " + firstName;
        }
        public string Localize(PitchType pitchType, bool noneAsAll)
        {
            // With noneAsAll set, None is shown as the All label, as a filter caption would use.
            // The video captions pass false, so None is never turned into All there.
            if (noneAsAll && pitchType == PitchType.None)
                return Master.All;

            return EnumLocalization.GetName(pitchType);
        }

        public string Localize(FilterPitchTypeOptions filterPitchType, bool noneAsAll)
        {
            // Same None-to-All rule as the PitchType overload, applied to the filter enum.
            if (noneAsAll && filterPitchType == FilterPitchTypeOptions.None)
                return Master.All;

            return EnumLocalization.GetName(filterPitchType);
        }

        public string Localize(HitTrajectory value)
        {
            return EnumLocalization.GetName(value);
        }

        /// <summary>
        /// The abbreviation of the trajectory (GB, LD, FB, PU); others keep their full name.
        /// </summary>
        public string LocalizeShort(HitTrajectory value)
        {
            // Each bunt trajectory shares the abbreviation of its non-bunt counterpart; for
            // example BuntLineDrive also gives LD.
            switch (value)
            {
                case HitTrajectory.GroundBall:
                case HitTrajectory.BuntGroundBall:
                    return ModelResources.MultiGame.DataFilter.GB;
                case HitTrajectory.LineDrive:
                case HitTrajectory.BuntLineDrive:
                    return ModelResources.MultiGame.DataFilter.LD;
                case HitTrajectory.FlyBall:
                case HitTrajectory.BuntFlyBall:
                    return ModelResources.MultiGame.DataFilter.FB;
                case HitTrajectory.Popup:
                case HitTrajectory.BuntPopup:
                    return ModelResources.MultiGame.DataFilter.PU;
                default:
                    // Unlisted trajectories fall back to the full name from
                    // Localize(HitTrajectory).
                    return Localize(value);
            }
        }

        public string Localize(PitchSummaryReportRow.OverallAndHand value)
        {
            return EnumLocalization.GetName(value);
        }

        public string Localize(PitchCategory category)
        {
            return EnumLocalization.GetName(category);
        }

        public string Localize(PitchResultCategory result)
        {
            return EnumLocalization.GetName(result);
        }

        public string Localize(DataPanelReports result)
        {
            // Several resource keys do not match the enum names; for example PlateAppearance reads
            // MatchupsBipResult and PitchSummary reads LeftRightSplits. Unlisted reports return
            // the raw enum member name without localization.
            switch (result)
            {
                case DataPanelReports.Count:
                    return Master.MatchupsCount;
                case DataPanelReports.PlateAppearance:
                    return Master.MatchupsBipResult;
                case DataPanelReports.Averages:
                    return Master.AveragesReport;
                case DataPanelReports.PickoffAttempt:
                    return Master.Pickoffs;
                case DataPanelReports.Pitch:
                    return Master.SynergyPitcherAttributes;
                case DataPanelReports.HittingApproach:
                    return Master.SynergyHitterAttributes;
                case DataPanelReports.PlateDiscipline:
                    return Master.PitchTypesPitchResult;
                case DataPanelReports.BallInPlay:
                    return Master.PitchTypesBipResult;
                case DataPanelReports.Fielding:
                    return Master.FieldingReport;
                case DataPanelReports.Throwing:
                    return Master.ThrowingReport;
                case DataPanelReports.Baserunning:
                    return Master.StolenBases;
                case DataPanelReports.BuntAttempts:
                    return Master.Bunts;
                case DataPanelReports.BasicStats:
                    return Master.BasicStatsReport;
                case DataPanelReports.PitchSummary:
                    return Master.LeftRightSplits;
                default:
                    return result.ToString();
            }
        }

        public string GetInningHalfName(int inning, InningHalfKind kind)
        {
            // InningHalfName receives {0} the half label and {1} the ordinal inning. Inning 3 with
            // Top gives the arguments (Top label, "3rd").
            return string.Format(Master.InningHalfName, GetInningHalfKindName(kind), GetOrdinalNumber(inning));
        }

        public string GetInningHalfKindName(InningHalfKind kind)
        {
            // Only Top and Bottom have their own labels; every other kind shows the None label.
            switch (kind)
            {
                case InningHalfKind.Top:
                    return Master.Top;
                case InningHalfKind.Bottom:
                    return Master.Bottom;
                default:
                    return Master.None;
            }
        }

        public string Localize(InZoneOption option)
        {
            return EnumLocalization.GetName(option);
        }

        public string Localize(IntendedPitchZoneOption option)
        {
            return EnumLocalization.GetName(option);
        }

        public string GetDuplicateName(string name, int? copyIndex = null)
        {
            // A null or empty name gives an empty string, not a formatted "copy of" text.
            if (string.IsNullOrEmpty(name))
                return string.Empty;

            // Only null selects the plain DuplicateName pattern. An index of 0 still uses
            // DuplicateNameWithIndex, where {0} is the name and {1} the index.
            if (copyIndex != null)
            {
                return string.Format(Master.DuplicateNameWithIndex, name, copyIndex.Value);
            }
            else
            {
                return string.Format(Master.DuplicateName, name);
            }
        }

        public string Localize(AtBatResult value)
        {
            return EnumLocalization.GetName(value);
        }

        public string Localize(AtBatResultFilterOption value)
        {
            return EnumLocalization.GetName(value);
        }

        public string Localize(AtBatResult2 value)
        {
            return EnumLocalization.GetName(value);
        }

        public string Localize(DataSourceType type)
        {
            return EnumLocalization.GetName(type);
        }

        public string Localize(AtBatEventType type)
        {
            return EnumLocalization.GetName(type);
        }

        public string Localize(VideoAssetType type)
        {
            // EventOnly is labelled Standard, UntilNextEvent Extended, and Replay Replay. Any
            // other value shows the None label.
            switch (type)
            {
                case VideoAssetType.EventOnly:
                    return Enumerations.VideoAssetType_Standard;
                case VideoAssetType.UntilNextEvent:
                    return Enumerations.VideoAssetType_Extended;
                case VideoAssetType.Replay:
                    return Enumerations.VideoAssetType_Replay;
                default:
                    return Master.None;
            }
        }

        public string Localize(PitchResultFilterOption value)
        {
            return EnumLocalization.GetName(value);
        }

        public string Localize(PitchResult value)
        {
            return EnumLocalization.GetName(value);
        }

        public string Localize(BuntBipFilterOption value)
        {
            return EnumLocalization.GetName(value);
        }

        public string Localize(BuntAttemptFilterOption value)
        {
            return EnumLocalization.GetName(value);
        }

        public string Localize(BipSafeResultFilterOption value)
        {
            return EnumLocalization.GetName(value);
        }

        public string Localize(BipOutResultFilterOption value)
        {
            return EnumLocalization.GetName(value);
        }

        public string Localize(NonBipResultFilterOption value)
        {
            return EnumLocalization.GetName(value);
        }

        public string Localize(BipTypeFilterOption value)
        {
            return EnumLocalization.GetName(value);
        }

        public string Localize(BaserunnerMovementSafeOption value)
        {
            return EnumLocalization.GetName(value);
        }

        public string Localize(BaserunnerMovementOutOption value)
        {
            return EnumLocalization.GetName(value);
        }

        public string GetInningHalf(InningHalfKind inningHalfKind, int displayIndex)
        {
            // Bottom uses BFmt and None the None label. Top and any unlisted kind use TFmt.
            // displayIndex is filled into the pattern, so callers pass the number to show.
            switch (inningHalfKind)
            {
                case InningHalfKind.Bottom:
                    return string.Format(Master.BFmt, displayIndex);
                case InningHalfKind.None:
                    return Master.None;
                default:
                    return string.Format(Master.TFmt, displayIndex);
            }
        }
        public string GetInningHalfLong(IReadOnlyInningHalf inningHalf)
        {
            // Long form of GetInningHalf using BFmtLong and TFmtLong. It reads Kind and
            // Inning.DisplayIndex from the inning half passed in, so that argument must not be
            // null.
            switch (inningHalf.Kind)
            {
                case InningHalfKind.None:
                    return Master.None;
                case InningHalfKind.Bottom:
                    return string.Format(Master.BFmtLong, inningHalf.Inning.DisplayIndex);
                default:
                    return string.Format(Master.TFmtLong, inningHalf.Inning.DisplayIndex);
            }
        }

        public double GetVelocityInCurrentUnit(double mph, bool useRounding = false, int roundPrecision = 0)
        {
            // Converts only in KPH mode; MPH and any other value leave the mph figure unchanged.
            double velocity = MeasureVelocity == MeasureVelocity.KPH ? UnitConverter.ConvertMphToKph(mph) : mph;
            // Rounding happens only when requested. AwayFromZero makes 88.5 round to 89 rather
            // than to the even 88.
            return !useRounding ? velocity : Math.Round(velocity, roundPrecision, MidpointRounding.AwayFromZero);
        }

        public double LocalizeVelocityReverse(double speed)
        {
            // Inverse of GetVelocityInCurrentUnit: turns a speed in the display unit back to mph,
            // for example a value typed by the user in KPH mode.
            return MeasureVelocity == MeasureVelocity.KPH ? UnitConverter.ConvertKphToMph(speed) : speed;
        }

        /// <summary>
        /// Rounds to whole units in the current unit, so 90.4 mph gives 90 in MPH mode.
        /// </summary>
        public double ConvertVelocityInCurrentUnit(double mph) => GetVelocityInCurrentUnit(mph, true);

        /// <summary>
        /// Formats the rounded figure with the current culture, so the number format follows the
        /// culture.
        /// </summary>
        public string VelocityText(double mph) => ConvertVelocityInCurrentUnit(mph).ToString(CultureInfo.CurrentCulture);

        /// <summary>
        /// The number, a space, then the unit label from MeasureVelocityText.
        /// </summary>
        public string VelocityWithUnitsText(double mph) => $"{VelocityText(mph)} {MeasureVelocityText}";

        public string MeasureVelocityText
        {
            get
            {
                // Any value other than KPH shows the MPH label. This matches
                // GetVelocityInCurrentUnit, which converts only for KPH, so the label and the
                // figure agree.
                switch (MeasureVelocity)
                {
                    case MeasureVelocity.MPH:
                        return Master.MPH;
                    case MeasureVelocity.KPH:
                        return Master.KPH;
                    default:
                        return Master.MPH;
                }
            }
        }

        /// <summary>
        /// Read at call time by every speed method in this class. Changing it changes only text
        /// produced afterwards; strings already returned keep their old unit.
        /// </summary>
        public MeasureVelocity MeasureVelocity { get; set; }

        /// <summary>
        /// The video player labels from here on each return one resource entry. Some read entries
        /// under other names, such as SyncWithColon and LeftVideoPlayerSh.
        /// </summary>
        public string Sync => Master.SyncWithColon;

        public string Set => Master.Set;

        public string GoTo => Master.GoTo;

        public string VideoPlayerStopwatch => Master.VideoPlayerStopwatch;

        public string VideoPlayerIn => Master.VideoPlayerIn;

        public string VideoPlayerOut => Master.VideoPlayerOut;

        public string AdjustVideo => Master.AdjustVideo;

        public string MoveVideoNote => Master.MoveVideoNote;

        public string AdjustLeftVideo => Master.LeftVideoPlayerSh;

        public string AdjustRightVideo => Master.RightVideoPlayerSh;

        public string ChangeVideoOpacity => Master.ChangeVideoOpacity;

        public string AdjustTransparencyVideoNote => Master.AdjustTransparencyVideoNote;

        public string SliderL => Master.SliderL;

        public string SliderR => Master.SliderR;

        public string ResetAll => Master.ResetAll;

        public string OverlayUppercase => Master.OverlayUppercase;

        public string Localize(DisplayMode mode)
        {
            return EnumLocalization.GetName(mode);
        }

        public string Localize(VideoCameraAngle angleName)
        {
            // Each named angle maps to an AngleNames entry and Unknown to the Unknown label.
            // Unlisted values give an empty string, not the enum name.
            switch (angleName)
            {
                case VideoCameraAngle.Unknown:
                    return Master.Unknown;
                case VideoCameraAngle.Broadcast:
                    return AngleNames.Broadcast;
                case VideoCameraAngle.OtherBroadcast:
                    return AngleNames.OtherBroadcast;
                case VideoCameraAngle.CF:
                    return AngleNames.CF;
                case VideoCameraAngle.LHPOpen:
                    return AngleNames.LHPOpen;
                case VideoCameraAngle.RHHOpen:
                    return AngleNames.RHHOpen;
                case VideoCameraAngle.RHPOpen:
                    return AngleNames.RHPOpen;
                case VideoCameraAngle.LHHOpen:
                    return AngleNames.LHHOpen;
                case VideoCameraAngle.HighHome:
                    return AngleNames.HighHome;
                case VideoCameraAngle.AboveHomePlate:
                    return AngleNames.AboveHomePlate;
                case VideoCameraAngle.LowHome:
                    return AngleNames.LowHome;
                case VideoCameraAngle.Baserunners:
                    return AngleNames.Baserunners;
                case VideoCameraAngle.Defense:
                    return AngleNames.Defense;
                case VideoCameraAngle.Other1BSide:
                    return AngleNames.Other1BSide;
                case VideoCameraAngle.Other3BSide:
                    return AngleNames.Other3BSide;
                case VideoCameraAngle.Other1:
                    return AngleNames.Other1;
                case VideoCameraAngle.Other2:
                    return AngleNames.Other2;
                case VideoCameraAngle.Other3:
                    return AngleNames.Other3;
                default:
                    return string.Empty;
            }
        }

        public string Localize(VideoAsset asset, bool isPitcher = false)
        {
            // A null asset gives an empty string. Past this point, asset.Game and, for non-editor
            // sessions, asset.Parent are used without null checks.
            if (asset == null)
                return string.Empty;

            // Visual editor sessions are labelled with the title of the first angle clip's asset.
            // With no angle videos the result is empty.
            if (asset.Game.IsPracticeSessionOfType(PracticeSessionType.VisualEditor))
            {
                var videoClip = asset.AngleVideos.FirstOrDefault();

                if (videoClip == null)
                    return string.Empty;
                return videoClip.Asset.Title;
            }

            // Batting practice and bullpen sessions have their own caption layouts and skip the
            // game caption below.
            if (asset.Game.IsPracticeSessionOfType(PracticeSessionType.BattingPractice))
                return LocalizeVideoAssetForBattingPractice(asset);

            if (asset.Game.IsPracticeSessionOfType(PracticeSessionType.Bullpen))
                return LocalizeVideoAssetForBullpen(asset);

            // Game path: GetPlayerName turns a missing player into an empty string. The shift and
            // at-bat chains themselves must be present.
            string pitcherName = GetPlayerName(asset.Parent.PitcherShift.Player);
            string batterName = GetPlayerName(asset.Parent.BatterShift.Player);
            string inningHalf = GetInningHalf(asset.Parent.AtBat.InningHalf.Kind, asset.Parent.AtBat.InningHalf.Inning.DisplayIndex);
            string resultText = LocalizeResultDescription(asset.Parent);
            // The leading ", " is added only when there is text, so an event with no result adds
            // nothing to the caption.
            if (!string.IsNullOrEmpty(resultText))
                resultText = ", " + resultText;

            // A catcher pick-off on a pitch appends POAC to the result text. With no result text,
            // POAC is used alone with a leading ", ", like the other parts.
            if (asset.Parent is Pitch pitch && pitch.IsCatcherPickOffEvent)
            {
                if (string.IsNullOrEmpty(resultText))
                    resultText = ", " + Master.POAC;
                else
                    resultText += ", " + Master.POAC;
            }

            string outsText = string.Empty;
            string countText = string.Empty;
            string atBatResultText = string.Empty;

            // Count and outs come only from pitch events and are written as their ToString values;
            // for other events both stay empty.
            if (asset.Parent is IReadOnlyPitchEvent pitchEvent)
            {
                countText = pitchEvent.CountBefore.ToString();
                outsText = pitchEvent.OutsCountBefore.ToString();
            }

            // The at-bat result is shown only on the event that ends the at-bat. A strikeout shown
            // from the pitcher's side uses the StrikeoutPitcher wording.
            if (ShouldIncludeAtBatResultInVideoEventText(asset.Parent))
            {
                if (asset.Parent.AtBat.Result == AtBatResult.Strikeout && isPitcher)
                    atBatResultText = ", " + RuntimeResources.DataFilter.StrikeoutPitcher;
                else
                    atBatResultText = ", " + Localize(asset.Parent.AtBat.Result);
            }

            // Pitches also get pitch type and speed appended after the shared caption. Non-pitch
            // events fall through to the final return, which has the same layout without these two
            // parts.
            if (asset.Parent is IReadOnlyPitch readOnlyPitch)
            {
                string pitchTypeText = string.Empty;
                string speedText = string.Empty;
                // The pitch type is left out when it is None or when PitchResultMapper says the
                // pitch's modifier is ignored for counts.
                if (readOnlyPitch.PitchType != PitchType.None && !PitchResultMapper.ShouldIgnoreForCounts(readOnlyPitch.Modifier))
                    pitchTypeText = ", " + Localize(readOnlyPitch.PitchType, false);
                // The speed is rounded to whole units in the current unit and followed by the unit
                // label.
                if (readOnlyPitch.Speed > 0.0)
                    speedText = $", {GetVelocityInCurrentUnit(readOnlyPitch.Speed, true)} {MeasureVelocityText}";
                // Layout: "{pitcher} VS {batter} {inning half}, {outs} Out, {count}" then the
                // optional result, at-bat result, pitch type and speed parts, each starting with
                // ", ".
                var sb = new StringBuilder($"{pitcherName} {Abbreviations.VS} {batterName} {inningHalf}, {outsText} {Master.Out}, {countText}{resultText}{atBatResultText}");
                if (!string.IsNullOrEmpty(pitchTypeText))
                    sb.Append(pitchTypeText);
                if (!string.IsNullOrEmpty(speedText))
                    sb.Append(speedText);
                return sb.ToString();
            }
            return $"{pitcherName} {Abbreviations.VS} {batterName} {inningHalf}, {outsText} {Master.Out}, {countText}{resultText}{atBatResultText}";
        }

        private string LocalizeVideoAssetForBullpen(VideoAsset asset)
        {
            // The bullpen caption uses only the pitcher. Parent is cast to IReadOnlyPitch, so a
            // bullpen asset is expected to hang on a pitch.
            string playerName = GetPlayerName(asset.Parent.PitcherShift.Player);
            var parent = asset.Parent as IReadOnlyPitch;
            // Unknown and Subsequent executions are left out by setting null, which the filter
            // below drops.
            string pitchExecutionText = parent.PitchExecution == PitchExecution.Unknown || parent.PitchExecution == PitchExecution.Subsequent
                ? null : Localize(parent.PitchExecution);

            string pitchTypeText = parent.PitchType == PitchType.None ? null : Localize(parent.PitchType, false);
            string velocityText = null;
            if (parent.Speed > 0.0)
            {
                velocityText = $@"{GetVelocityInCurrentUnit(parent.Speed, true, 0)} {MeasureVelocityText}";
            }

            // Null or blank parts, including an empty pitcher name, are dropped before joining.
            // Name, execution, type and 88 give "name, execution, type, 88 unit"; with no speed
            // the last part is missing.
            var lines = new[] { playerName, pitchExecutionText, pitchTypeText, velocityText }
                .Where(x => !string.IsNullOrWhiteSpace(x));

            return string.Join(", ", lines);
        }

        private string LocalizeVideoAssetForBattingPractice(VideoAsset asset)
        {
            // Like the bullpen path, this expects Parent to be an IReadOnlyPitch. It starts from
            // "pitcher VS batter".
            string pitcher = GetPlayerName(asset.Parent.PitcherShift.Player);
            string batter = GetPlayerName(asset.Parent.BatterShift.Player);
            var parent = asset.Parent as IReadOnlyPitch;
            // -1 means no group was found; found groups are numbered from 1.
            int groupIndex = TryGetBattingPracticeGroupIndex(asset);
            // The swing result is always shown. The pitch type is shown unless it is None; unlike
            // the game caption, the modifier is not checked here.
            string swingResultText = Localize(parent.SwingResult);
            string pitchType = string.Empty, speed = string.Empty;
            if (parent.PitchType != PitchType.None)
                pitchType = ", " + Localize(parent.PitchType, false);
            if (parent.Speed > 0.0)
                speed = $", {GetVelocityInCurrentUnit(parent.Speed, true, 0)} {MeasureVelocityText}";

            var sb = new StringBuilder($"{pitcher} {Abbreviations.VS} {batter}");

            if (groupIndex != -1)
            {
                sb.Append($", {Master.Group} {groupIndex}");
            }

            sb.Append($", {swingResultText}");

            if (!string.IsNullOrEmpty(pitchType))
            {
                sb.Append(pitchType);
            }

            if (!string.IsNullOrEmpty(speed))
            {
                sb.Append(speed);
            }

            return sb.ToString();
        }

        private static bool ShouldIncludeAtBatResultInVideoEventText(IReadOnlyAtBatEvent atBatEvent)
        {
            // A pitch matches the first case, so its IsLastPitchInAtBat decides even if it also
            // implements IAtBatEvent. Other event types never show the at-bat result.
            switch (atBatEvent)
            {
                case IReadOnlyPitch pitch:
                    return pitch.IsLastPitchInAtBat;
                case IAtBatEvent atBat:
                    return atBat.IsLastEventInAtBat;
                default:
                    return false;
            }
        }

        private static int TryGetBattingPracticeGroupIndex(VideoAsset asset)
        {
            // groupId is null when the parent is not a pitch.
            var groupId = (asset.Parent as IReadOnlyPitch)?.PracticeSessionGroupId;

            // Groups come from a PracticeSession, or else from a multi-session game's
            // SessionGroups. Any other game gives null, which leads to -1.
            var groups = asset.Game is PracticeSession ps
                ? ps.Groups
                : (asset.Game as IMultiSessionSession)?.SessionGroups;

            var group = groups?.FirstOrDefault(g => g.Id == groupId);

            // Converts the zero-based Index to a display number, so the first group shows as 1.
            return group != null
                ? group.Index + 1
                : -1;
        }

        public string LocalizeEventInfo(VideoAsset asset)
        {
            // Null gives an empty string. Otherwise the text is the same caption as
            // Localize(asset) with isPitcher left false.
            if (asset == null)
                return string.Empty;

            return Localize(asset).ToString();
        }

        public string LocalizeResultDescription(IReadOnlyAtBatEvent atBatEvent)
        {
            if (atBatEvent == null)
                return string.Empty;

            // Pitch events are described by their result category. An event whose type is Pitch
            // but which is not an IReadOnlyPitch falls through to the checks below.
            if (atBatEvent.AtBatEventType == AtBatEventType.Pitch)
            {
                if (atBatEvent is IReadOnlyPitch parent1)
                {
                    PitchResultCategory category;
                    // With no result category, only an automatic modifier is shown, by its
                    // localized name; otherwise the description is empty.
                    if (parent1.Result.GetCategory() == PitchResultCategory.None)
                    {
                        if (parent1.Modifier.IsAutomaticModifier())
                        {
                            return Localize(parent1.Modifier);
                        }

                        return string.Empty;
                    }

                    category = parent1.Result.GetCategory();
                    return Localize(category);
                }
            }

            if (atBatEvent is IReadOnlyPickOffEvent parent)
            {
                // A pick-off attempt by the catcher is POAC, otherwise POA. A successful pick-off
                // is POOut and an error is POE. Other pick-off types fall through to the event
                // type switch.
                switch (parent.PickOffType)
                {
                    case PickOffEventType.PickOffAttempt:
                        return parent.IsCatcher ? Master.POAC : Master.POA;
                    case PickOffEventType.PickOff:
                        return Master.POOut;
                    case PickOffEventType.PickOffError:
                        return Master.POE;
                }
            }

            string text;

            // Event types not listed use the event object's own ToString text, which is not
            // localized here.
            switch (atBatEvent.AtBatEventType)
            {
                case AtBatEventType.IntentionalWalk:
                    text = Master.AutomaticIBB;
                    break;
                case AtBatEventType.Balk:
                    text = ModelResources.MultiGame.DataFilter.Balk;
                    break;
                case AtBatEventType.RunnerLeftEarly:
                    text = Master.RunnerLeftEarly;
                    break;
                case AtBatEventType.Other:
                    text = Master.Other;
                    break;
                case AtBatEventType.InterruptionOfPlay:
                    text = Master.InterruptionOfPlay;
                    break;
                case AtBatEventType.Challenge:
                    text = Master.Challenge;
                    break;
                default:
                    text = atBatEvent.ToString();
                    break;
            }

            return text;
        }

        /// <summary>
        /// The remaining Localize overloads each pass the value to EnumLocalization.GetName; C#
        /// picks the overload from the argument's static enum type.
        /// </summary>
        public string Localize(BipZoneOption value)
        {
            return EnumLocalization.GetName(value);
        }

        public string Localize(FielderPositionFilterOption value)
        {
            return EnumLocalization.GetName(value);
        }

        public string Localize(BattingPositionFilterOption value)
        {
            return EnumLocalization.GetName(value);
        }

        public string Localize(EndBaserunnerLocationFilterOption value)
        {
            return EnumLocalization.GetName(value);
        }

        public string Localize(HitQuality value)
        {
            return EnumLocalization.GetName(value);
        }

        public string Localize(RunnerLocation value)
        {
            return EnumLocalization.GetName(value);
        }

        public string Localize(ThrowAccuracy value)
        {
            return EnumLocalization.GetName(value);
        }

        public string Localize(ThrowType value)
        {
            return EnumLocalization.GetName(value);
        }

        public string Localize(FieldingType value)
        {
            return EnumLocalization.GetName(value);
        }

        public string Localize(FieldingDirections value)
        {
            return EnumLocalization.GetName(value);
        }

        public string Localize(FieldingExtraEfforts value)
        {
            return EnumLocalization.GetName(value);
        }

        public string Localize(PitchDelivery value)
        {
            return EnumLocalization.GetName(value);
        }

        public string Localize(MoundPosition value)
        {
            return EnumLocalization.GetName(value);
        }

        public string Localize(PitcherLegKick value)
        {
            return EnumLocalization.GetName(value);
        }

        public string Localize(ArmReleaseAngle value)
        {
            return EnumLocalization.GetName(value);
        }

        public string Localize(BatterHandsPosition value)
        {
            return EnumLocalization.GetName(value);
        }

        public string Localize(BatterStrideFilterOption value)
        {
            return EnumLocalization.GetName(value);
        }

        public string Localize(BatterLegKick value)
        {
            return EnumLocalization.GetName(value);
        }

        public string Localize(SwingType value)
        {
            return EnumLocalization.GetName(value);
        }

        public string Localize(CatcherBlocksFilterOption value)
        {
            return EnumLocalization.GetName(value);
        }

        public string Localize(CatcherThrowsFilterOption value)
        {
            return EnumLocalization.GetName(value);
        }

        public string Localize(GameDayOfTheWeekFilterOption value)
        {
            return EnumLocalization.GetName(value);
        }

        public string Localize(VideoCompareMode value)
        {
            return EnumLocalization.GetName(value);
        }

        /// <summary>
        /// Used by LocalizeResultDescription to name automatic modifiers on pitches that have no
        /// result category.
        /// </summary>
        public string Localize(PitchResultModifier value)
        {
            return EnumLocalization.GetName(value);
        }

        public string Localize(PracticeSwingResult value)
        {
            return EnumLocalization.GetName(value);
        }

        /// <summary>
        /// Used by the bullpen caption for executions other than Unknown and Subsequent.
        /// </summary>
        public string Localize(PitchExecution value)
        {
            return EnumLocalization.GetName(value);
        }

        public string Localize(IntendedPitchZone value)
        {
            return EnumLocalization.GetName(value);
        }

        public string Localize(DataFilterMode value)
        {
            return EnumLocalization.GetName(value);
        }

        /// <summary>
        /// Gives the localized name of a session type; the caption code compares session types but
        /// does not print them.
        /// </summary>
        public string Localize(PracticeSessionType value)
        {
            return EnumLocalization.GetName(value);
        }
    }
}
