/*
 * Turns model values into display text and extends the video localization contract. Most members
 * are Localize overloads, one per enum or model type. The compiler picks among them by the
 * argument's static type, so passing a value typed as object or as a base type will not reach the
 * intended overload. Dates are formatted in several styles and can be parsed back from text.
 * Velocity members take mph and depend on the writable MeasureVelocity setting for the unit.
 */
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame.VisualFilters;
using Pelberia.Baseball.Video.Localization;
using IntendedPitchZone = Pelberia.Baseball.Model.Games.IntendedPitchZone;

namespace Pelberia.Baseball.Core.Services;

public interface ILocalizationService : IVideoLocalizationService
{
    string GetDate(DateTime value);
    /// <summary>
    /// Overloads GetDate by parameter type, so text in gives a DateTime out, the inverse of the
    /// formatter above.
    /// </summary>
    DateTime GetDate(string value);

    string GetCustomShortDate(DateTime value);
    string GetCustomLongDate(DateTime value);

    string GetLongDateWithoutNameDay(DateTime value);
    string GetLiveDate(DateTime value);
    /// <summary>
    /// victory is nullable, so callers can pass no outcome as well as a win or a loss alongside the
    /// two scores.
    /// </summary>
    string FormatGameResult(int scores1, int scores2, bool? victory);
    string Localize(Hand hand);
    string Localize(HandsMixedOption mixedHand);
    string GetPitcherHand(Hand hand);
    string GetBatterHand(Hand hand);
    string GetNumber(int number);
    string GetOrdinalNumber(int number);
    string GetPlayerName(Player player);
    string GetPlayerFullName(Player player);
    /// <summary>
    /// The noneAsAll flag is passed on every call; the filter-option overload below takes the same
    /// flag.
    /// </summary>
    string Localize(PitchType pitchType, bool noneAsAll);
    string Localize(FilterPitchTypeOptions filterPitchType, bool noneAsAll);
    string Localize(PitchCategory category);
    string Localize(PitchResultCategory result);

    string Localize(DataPanelReports result);

    string Localize(HitTrajectory value);

    string Localize(InZoneOption option);

    string Localize(IntendedPitchZoneOption option);

    string GetInningHalfName(int index, InningHalfKind kind);

    string GetInningHalfKindName(InningHalfKind kind);

    string GetTimeSpanMmSs(TimeSpan time);

    /// <summary>
    /// copyIndex is optional and nullable, so callers may leave it out entirely.
    /// </summary>
    string GetDuplicateName(string name, int? copyIndex = null);

    string GetMonthName(int month);

    string Localize(AtBatResult value);
    string Localize(AtBatResultFilterOption value);
    string Localize(AtBatResult2 value);
    string Localize(DataSourceType type);
    string Localize(VideoAssetType type);
    string Localize(PitchResultFilterOption value);
    string Localize(PitchResult value);
    string Localize(BuntBipFilterOption value);
    string Localize(BuntAttemptFilterOption value);

    string Localize(BipSafeResultFilterOption value);

    string Localize(BipOutResultFilterOption value);

    string Localize(NonBipResultFilterOption value);
    string Localize(BipTypeFilterOption value);
    string Localize(BaserunnerMovementSafeOption value);

    string Localize(BaserunnerMovementOutOption value);
    string GetInningHalf(InningHalfKind kind, int displayIndex);

    string GetInningHalfLong(IReadOnlyInningHalf inningHalf);

    /// <summary>
    /// Takes and returns a raw double rather than text, unlike most velocity members here.
    /// </summary>
    double LocalizeVelocityReverse(double valueForward);
    string MeasureVelocityText { get; }

    /// <summary>
    /// The only writable member of this contract. MeasureVelocityText beside it is read-only.
    /// </summary>
    MeasureVelocity MeasureVelocity { get; set; }
    string Localize(DisplayMode mode);
    string Localize(VideoCameraAngle value);
    /// <summary>
    /// isPitcher defaults to false, so leaving it out selects the non-pitcher form.
    /// </summary>
    string Localize(VideoAsset asset, bool isPitcher = false);
    string LocalizeResultDescription(IReadOnlyAtBatEvent asset);
    string Localize(BipZoneOption value);
    string Localize(BattingPositionFilterOption value);
    string Localize(FielderPositionFilterOption value);
    string Localize(EndBaserunnerLocationFilterOption value);
    string Localize(HitQuality value);
    string Localize(RunnerLocation value);
    string Localize(ThrowAccuracy value);
    string Localize(ThrowType value);
    string Localize(FieldingType value);
    string Localize(FieldingDirections value);
    string Localize(FieldingExtraEfforts value);
    string Localize(PitchDelivery value);
    string Localize(MoundPosition value);
    string Localize(PitcherLegKick value);
    string Localize(ArmReleaseAngle value);
    string Localize(BatterHandsPosition value);
    string Localize(BatterStrideFilterOption value);
    string Localize(BatterLegKick value);
    string Localize(SwingType value);
    string Localize(CatcherBlocksFilterOption value);
    string Localize(CatcherThrowsFilterOption value);
    string Localize(GameDayOfTheWeekFilterOption arg);
    string Localize(VideoCompareMode arg);
    string Localize(PitchResultModifier value);
    /// <summary>
    /// Rounding is opt-in through useRounding. roundPrecision defaults to 0.
    /// </summary>
    double GetVelocityInCurrentUnit(double mph, bool useRounding = false, int roundPrecision = 0);
    string Localize(PracticeSwingResult value);
    string Localize(PitchExecution value);
    string Localize(IntendedPitchZone value);
    string Localize(AtBatEventType type);
    string Localize(DataFilterMode value);
    /// <summary>
    /// Fully qualified because the Practice model namespace is not imported in this file.
    /// </summary>
    string Localize(Baseball.Model.Practice.PracticeSessionType value);
    string LocalizeShort(HitTrajectory value);
    /// <summary>
    /// The nested OverallAndHand type is reached through PitchSummaryReportRow and written with its
    /// full namespace.
    /// </summary>
    string Localize(Baseball.Model.DataPanel.PitchSummaryReportRow.OverallAndHand value);
    /// <summary>
    /// The mph value in the current unit, rounded to whole units for display.
    /// </summary>
    double ConvertVelocityInCurrentUnit(double mph);
    /// <summary>
    /// Returns text for an mph value; VelocityWithUnitsText below is its sibling for the text with
    /// units.
    /// </summary>
    string VelocityText(double mph);
    string VelocityWithUnitsText(double mph);
}
