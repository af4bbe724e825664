/*
 * Translates the program's report column, report row and at-bat event enums into matching
 * statistic, column-set and event enums, with one extension method per report kind. Each method is
 * a single switch from an input member to an output member. Most cases are plain renames, a few
 * fold several inputs into one output, and the count, pitch-summary and base-running mappings also
 * take a role string. For that role string, PlayerFilter.IsPlayerAhead decides which of the
 * pitcher-ahead and hitter-ahead columns becomes the Ahead statistic. The methods keep no fields
 * and depend on no call order. Any input a method does not list ends in an exception instead of a
 * fallback value.
 */
using System;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Model.Games;
using LanvaLix.Baseball;
using LanvaLix.Baseball.Consolidated.Source;

namespace Pelberia.Baseball.Data;

public static partial class Extensions {

    /// <summary>
    /// Maps a count-report column to a pitch statistic. The ahead and behind columns depend on the
    /// player's role: for a role that is ahead, PitcherAhead is Ahead and HitterAhead is Behind, and
    /// the other way round otherwise. Strikes0 has no statistic and throws, as does any other value.
    /// </summary>
    public static PitchReportStatistic ToPitchReportStatistic(this CountReportColumn value, string role) {
        // Every listed case returns at once, so no case needs a break. C# rejects a case section
        // whose end can be reached, so a new column added here must also end in return or throw. A
        // column can be listed only once, because duplicate case labels do not compile, but two
        // different columns could still return the same statistic.
        switch (value) {
            // Total is the whole row with no count split. It maps straight across and never looks
            // at the role, so the role string has no effect on this column.
            case CountReportColumn.Total:
                return PitchReportStatistic.Total;
            // The role is read only for PitcherAhead and HitterAhead. For Total, Even, Strikes2
            // and the twelve exact counts it is ignored, so any role string gives the same answer
            // for those columns. IsPlayerAhead is called afresh on every call, and nothing here
            // caches its result.
            case CountReportColumn.PitcherAhead:
                return PlayerFilter.IsPlayerAhead(role) ? PitchReportStatistic.Ahead : PitchReportStatistic.Behind;
            // This branch mirrors the PitcherAhead branch with the two results swapped. For any
            // one role the two columns therefore never return the same statistic, and between them
            // they cover both Ahead and Behind. The two branches must be changed together; editing
            // only one would make both columns show the same split for some role.
            case CountReportColumn.HitterAhead:
                return PlayerFilter.IsPlayerAhead(role) ? PitchReportStatistic.Behind : PitchReportStatistic.Ahead;
            // Even and every column below it depend on the count alone, not on who the player is,
            // so they map the same way for every role.
            case CountReportColumn.Even:
                return PitchReportStatistic.Even;
            // The column puts the number after the word (Strikes2) and the statistic puts it
            // first, in words (TwoStrikes). New two-strike columns follow that same turn-around.
            case CountReportColumn.Strikes2:
                return PitchReportStatistic.TwoStrikes;
            // Exact counts are named with two digits in the column and the same pair in words in
            // the statistic. The first digit runs from 0 to 3 and the second from 0 to 2, so
            // Count21 gives TwoOne and Count12 gives OneTwo. Both orders exist as statistics, so a
            // swapped pair would compile and quietly return the wrong count.
            case CountReportColumn.Count00:
                return PitchReportStatistic.ZeroZero;
            case CountReportColumn.Count01:
                return PitchReportStatistic.ZeroOne;
            case CountReportColumn.Count02:
                return PitchReportStatistic.ZeroTwo;
            case CountReportColumn.Count10:
                return PitchReportStatistic.OneZero;
            case CountReportColumn.Count11:
                return PitchReportStatistic.OneOne;
            case CountReportColumn.Count12:
                return PitchReportStatistic.OneTwo;
            case CountReportColumn.Count20:
                return PitchReportStatistic.TwoZero;
            // Worked example: Count21 reaches this case and returns TwoOne, whatever role was
            // passed. IsPlayerAhead is not called on this path.
            case CountReportColumn.Count21:
                return PitchReportStatistic.TwoOne;
            case CountReportColumn.Count22:
                return PitchReportStatistic.TwoTwo;
            case CountReportColumn.Count30:
                return PitchReportStatistic.ThreeZero;
            case CountReportColumn.Count31:
                return PitchReportStatistic.ThreeOne;
            case CountReportColumn.Count32:
                // Count32 is the last exact count. Together with Count00 it bounds the twelve
                // count cases, and no count outside that range has a case.
                return PitchReportStatistic.ThreeTwo;
            default:
                // NotSupportedException goes straight to the caller; nothing in this method
                // catches it. The message joins the enum's type name and the value's text, so an
                // unlisted member gives, for example, "CountReportColumn 'Strikes0' is not
                // supported." An integer cast to the enum that matches no member also lands here.
                throw new NotSupportedException($"{value.GetType().Name} '{value}' is not supported.");
        }
    }

    /// <summary>
    /// Maps a pickoff-attempt column to the API pickoff statistic. AllPitches and Total both ask for
    /// the total; FPS has no statistic and throws. The return type is written with the full
    /// namespace, so the name resolves to the type in LanvaLix.Baseball whatever else is imported.
    /// </summary>
    public static LanvaLix.Baseball.PickoffReportStatistic ToPickoffReportStatistic(this PickoffAttemptReportColumn value) {
        // No role is taken here. PitcherAhead and HitterAhead each have a statistic of their own
        // in this enum, so nothing is swapped according to who the player is, unlike
        // ToPitchReportStatistic.
        switch (value) {
            // Total is the unsplit pickoff count for the row.
            case PickoffAttemptReportColumn.Total:
                return LanvaLix.Baseball.PickoffReportStatistic.Total;
            // Because AllPitches returns the same statistic as Total, the mapping cannot be run
            // backwards. Given PickoffReportStatistic.Total, a caller cannot tell which of the two
            // columns asked for it, so any code that needs the column must keep it alongside the
            // result.
            case PickoffAttemptReportColumn.AllPitches:
                return LanvaLix.Baseball.PickoffReportStatistic.Total;
            // The out columns split by the number of outs. Outs0, Out1 and Outs2 give ZeroOut,
            // OneOut and TwoOut. The one-out column is spelled Out1, singular, unlike the other
            // two, and any new case must use that exact spelling.
            case PickoffAttemptReportColumn.Outs0:
                return LanvaLix.Baseball.PickoffReportStatistic.ZeroOut;
            // Out1 is the only singular member of the three out columns; its statistic, OneOut,
            // follows the same word-first pattern as the other two.
            case PickoffAttemptReportColumn.Out1:
                return LanvaLix.Baseball.PickoffReportStatistic.OneOut;
            case PickoffAttemptReportColumn.Outs2:
                return LanvaLix.Baseball.PickoffReportStatistic.TwoOut;
            // The exact counts follow the same digit-to-word pattern as ToPitchReportStatistic:
            // Count01 gives ZeroOne and Count10 gives OneZero. The first digit runs 0 to 3 and the
            // second 0 to 2.
            case PickoffAttemptReportColumn.Count00:
                return LanvaLix.Baseball.PickoffReportStatistic.ZeroZero;
            case PickoffAttemptReportColumn.Count01:
                return LanvaLix.Baseball.PickoffReportStatistic.ZeroOne;
            case PickoffAttemptReportColumn.Count02:
                return LanvaLix.Baseball.PickoffReportStatistic.ZeroTwo;
            case PickoffAttemptReportColumn.Count10:
                return LanvaLix.Baseball.PickoffReportStatistic.OneZero;
            case PickoffAttemptReportColumn.Count11:
                return LanvaLix.Baseball.PickoffReportStatistic.OneOne;
            case PickoffAttemptReportColumn.Count12:
                return LanvaLix.Baseball.PickoffReportStatistic.OneTwo;
            case PickoffAttemptReportColumn.Count20:
                return LanvaLix.Baseball.PickoffReportStatistic.TwoZero;
            case PickoffAttemptReportColumn.Count21:
                return LanvaLix.Baseball.PickoffReportStatistic.TwoOne;
            case PickoffAttemptReportColumn.Count22:
                return LanvaLix.Baseball.PickoffReportStatistic.TwoTwo;
            case PickoffAttemptReportColumn.Count30:
                return LanvaLix.Baseball.PickoffReportStatistic.ThreeZero;
            case PickoffAttemptReportColumn.Count31:
                return LanvaLix.Baseball.PickoffReportStatistic.ThreeOne;
            // Count32, the last exact count, gives ThreeTwo. That count is the one the
            // Strikes2Excluding32 column leaves out further down.
            case PickoffAttemptReportColumn.Count32:
                return LanvaLix.Baseball.PickoffReportStatistic.ThreeTwo;
            // PitcherAhead passes through under the same name. Here the column says whose count it
            // is directly, rather than being resolved through a role as in the count-report
            // mapping.
            case PickoffAttemptReportColumn.PitcherAhead:
                return LanvaLix.Baseball.PickoffReportStatistic.PitcherAhead;
            // HitterAhead likewise keeps its name. For a given column the result is the same for
            // every player, since the method has no role parameter.
            case PickoffAttemptReportColumn.HitterAhead:
                return LanvaLix.Baseball.PickoffReportStatistic.HitterAhead;
            // HittersCount is a named count group with a statistic of its own. Like the two ahead
            // columns, it passes through without any role lookup.
            case PickoffAttemptReportColumn.HittersCount:
                return LanvaLix.Baseball.PickoffReportStatistic.HittersCount;
            // Even maps by name; only the case label and the statistic share a spelling, so
            // renaming either enum breaks this line at compile time.
            case PickoffAttemptReportColumn.Even:
                return LanvaLix.Baseball.PickoffReportStatistic.Even;
            // The column puts the number after the word and the statistic puts it first, in words:
            // Strikes2 gives TwoStrikes.
            case PickoffAttemptReportColumn.Strikes2:
                return LanvaLix.Baseball.PickoffReportStatistic.TwoStrikes;
            // The column writes the excluded count as digits (Excluding32). The statistic spells
            // it out in full as ExcludingThreeTwo, unlike the pitch-summary statistics, which
            // shorten it to ExclThreeTwo.
            case PickoffAttemptReportColumn.Strikes2Excluding32:
                return LanvaLix.Baseball.PickoffReportStatistic.TwoStrikesExcludingThreeTwo;
            default:
                // An unlisted pickoff column throws here with its type name and value in the
                // message, for example "PickoffAttemptReportColumn 'FPS' is not supported."
                // Nothing is caught inside the method.
                throw new NotSupportedException($"{value.GetType().Name} '{value}' is not supported.");
        }
    }

    /// <summary>
    /// Maps a pitching-report column to a pitching statistic: each pitch result (a taken ball or
    /// strike, a swing and miss, a ball in play or its type) by pitch group. The method name ends in
    /// a doubled c, and callers must use it as spelled.
    /// </summary>
    public static PitchingReportStatistic ToPitchingReportStatisticc(this PitchReportColumn value) {
        // The columns come in groups of five, one per pitch group: AllPitches, Fastballs,
        // BreakingBalls, OffSpeed and Other. Each group keeps its suffix unchanged in the
        // statistic. Only the prefix changes between the two enums, so a new column needs its
        // prefix translated and its suffix copied as it is.
        switch (value) {
            // The Overall prefix and the pitch-group suffix both pass through unchanged.
            // OverallFastballs gives OverallFastballs.
            case PitchReportColumn.OverallAllPitches:
                return PitchingReportStatistic.OverallAllPitches;
            case PitchReportColumn.OverallFastballs:
                return PitchingReportStatistic.OverallFastballs;
            case PitchReportColumn.OverallBreakingBalls:
                return PitchingReportStatistic.OverallBreakingBalls;
            case PitchReportColumn.OverallOffSpeed:
                return PitchingReportStatistic.OverallOffSpeed;
            case PitchReportColumn.OverallOther:
                return PitchingReportStatistic.OverallOther;
            // The column prefix Take is dropped in the statistic. TakeBallFastballs gives
            // BallFastballs, and the TakeStrike columns below give the Strike statistics in the
            // same way.
            case PitchReportColumn.TakeBallAllPitches:
                return PitchingReportStatistic.BallAllPitches;
            case PitchReportColumn.TakeBallFastballs:
                return PitchingReportStatistic.BallFastballs;
            case PitchReportColumn.TakeBallBreakingBalls:
                return PitchingReportStatistic.BallBreakingBalls;
            case PitchReportColumn.TakeBallOffSpeed:
                return PitchingReportStatistic.BallOffSpeed;
            case PitchReportColumn.TakeBallOther:
                return PitchingReportStatistic.BallOther;
            // TakeStrike columns lose Take just as the TakeBall columns do, so TakeStrikeOffSpeed
            // gives StrikeOffSpeed.
            case PitchReportColumn.TakeStrikeAllPitches:
                return PitchingReportStatistic.StrikeAllPitches;
            case PitchReportColumn.TakeStrikeFastballs:
                return PitchingReportStatistic.StrikeFastballs;
            case PitchReportColumn.TakeStrikeBreakingBalls:
                return PitchingReportStatistic.StrikeBreakingBalls;
            case PitchReportColumn.TakeStrikeOffSpeed:
                return PitchingReportStatistic.StrikeOffSpeed;
            case PitchReportColumn.TakeStrikeOther:
                return PitchingReportStatistic.StrikeOther;
            // Swing keeps its prefix unchanged. SwingAllPitches and SwingAndMissAllPitches are
            // separate statistics, so a swing and a swing-and-miss never share a result.
            case PitchReportColumn.SwingAllPitches:
                return PitchingReportStatistic.SwingAllPitches;
            case PitchReportColumn.SwingFastballs:
                return PitchingReportStatistic.SwingFastballs;
            case PitchReportColumn.SwingBreakingBalls:
                return PitchingReportStatistic.SwingBreakingBalls;
            case PitchReportColumn.SwingOffSpeed:
                return PitchingReportStatistic.SwingOffSpeed;
            case PitchReportColumn.SwingOther:
                return PitchingReportStatistic.SwingOther;
            // The column prefix SwingMiss becomes SwingAndMiss in the statistic.
            // SwingMissBreakingBalls gives SwingAndMissBreakingBalls.
            case PitchReportColumn.SwingMissAllPitches:
                return PitchingReportStatistic.SwingAndMissAllPitches;
            case PitchReportColumn.SwingMissFastballs:
                return PitchingReportStatistic.SwingAndMissFastballs;
            case PitchReportColumn.SwingMissBreakingBalls:
                return PitchingReportStatistic.SwingAndMissBreakingBalls;
            case PitchReportColumn.SwingMissOffSpeed:
                return PitchingReportStatistic.SwingAndMissOffSpeed;
            case PitchReportColumn.SwingMissOther:
                return PitchingReportStatistic.SwingAndMissOther;
            // Foul keeps its prefix for all five pitch groups.
            case PitchReportColumn.FoulAllPitches:
                return PitchingReportStatistic.FoulAllPitches;
            case PitchReportColumn.FoulFastballs:
                return PitchingReportStatistic.FoulFastballs;
            case PitchReportColumn.FoulBreakingBalls:
                return PitchingReportStatistic.FoulBreakingBalls;
            case PitchReportColumn.FoulOffSpeed:
                return PitchingReportStatistic.FoulOffSpeed;
            case PitchReportColumn.FoulOther:
                return PitchingReportStatistic.FoulOther;
            // The column writes BIP in capitals and the statistic writes Bip, so BIPFastballs
            // gives BipFastballs. Matching by name with the case ignored would line the two up,
            // but this switch names each pair explicitly.
            case PitchReportColumn.BIPAllPitches:
                return PitchingReportStatistic.BipAllPitches;
            case PitchReportColumn.BIPFastballs:
                return PitchingReportStatistic.BipFastballs;
            case PitchReportColumn.BIPBreakingBalls:
                return PitchingReportStatistic.BipBreakingBalls;
            case PitchReportColumn.BIPOffSpeed:
                return PitchingReportStatistic.BipOffSpeed;
            case PitchReportColumn.BIPOther:
                return PitchingReportStatistic.BipOther;
            // From GroundBall through PopUp, the prefix is a batted-ball type and passes through
            // unchanged: GroundBall, LineDrive, FlyBall, Flare and PopUp.
            case PitchReportColumn.GroundBallAllPitches:
                return PitchingReportStatistic.GroundBallAllPitches;
            case PitchReportColumn.GroundBallFastballs:
                return PitchingReportStatistic.GroundBallFastballs;
            case PitchReportColumn.GroundBallBreakingBalls:
                return PitchingReportStatistic.GroundBallBreakingBalls;
            case PitchReportColumn.GroundBallOffSpeed:
                return PitchingReportStatistic.GroundBallOffSpeed;
            case PitchReportColumn.GroundBallOther:
                return PitchingReportStatistic.GroundBallOther;
            case PitchReportColumn.LineDriveAllPitches:
                return PitchingReportStatistic.LineDriveAllPitches;
            case PitchReportColumn.LineDriveFastballs:
                return PitchingReportStatistic.LineDriveFastballs;
            case PitchReportColumn.LineDriveBreakingBalls:
                return PitchingReportStatistic.LineDriveBreakingBalls;
            case PitchReportColumn.LineDriveOffSpeed:
                return PitchingReportStatistic.LineDriveOffSpeed;
            case PitchReportColumn.LineDriveOther:
                return PitchingReportStatistic.LineDriveOther;
            case PitchReportColumn.FlyBallAllPitches:
                return PitchingReportStatistic.FlyBallAllPitches;
            case PitchReportColumn.FlyBallFastballs:
                return PitchingReportStatistic.FlyBallFastballs;
            case PitchReportColumn.FlyBallBreakingBalls:
                return PitchingReportStatistic.FlyBallBreakingBalls;
            case PitchReportColumn.FlyBallOffSpeed:
                return PitchingReportStatistic.FlyBallOffSpeed;
            case PitchReportColumn.FlyBallOther:
                return PitchingReportStatistic.FlyBallOther;
            // Flare keeps its name on both sides. FlareOther gives FlareOther, which is the Other
            // pitch group within the Flare result.
            case PitchReportColumn.FlareAllPitches:
                return PitchingReportStatistic.FlareAllPitches;
            case PitchReportColumn.FlareFastballs:
                return PitchingReportStatistic.FlareFastballs;
            case PitchReportColumn.FlareBreakingBalls:
                return PitchingReportStatistic.FlareBreakingBalls;
            case PitchReportColumn.FlareOffSpeed:
                return PitchingReportStatistic.FlareOffSpeed;
            case PitchReportColumn.FlareOther:
                return PitchingReportStatistic.FlareOther;
            case PitchReportColumn.PopUpAllPitches:
                return PitchingReportStatistic.PopUpAllPitches;
            case PitchReportColumn.PopUpFastballs:
                return PitchingReportStatistic.PopUpFastballs;
            case PitchReportColumn.PopUpBreakingBalls:
                return PitchingReportStatistic.PopUpBreakingBalls;
            case PitchReportColumn.PopUpOffSpeed:
                return PitchingReportStatistic.PopUpOffSpeed;
            case PitchReportColumn.PopUpOther:
                return PitchingReportStatistic.PopUpOther;
            // The column prefix is plural, Bunts, and the statistic prefix is singular, Bunt.
            // BuntsOffSpeed gives BuntOffSpeed.
            case PitchReportColumn.BuntsAllPitches:
                return PitchingReportStatistic.BuntAllPitches;
            case PitchReportColumn.BuntsFastballs:
                return PitchingReportStatistic.BuntFastballs;
            case PitchReportColumn.BuntsBreakingBalls:
                return PitchingReportStatistic.BuntBreakingBalls;
            case PitchReportColumn.BuntsOffSpeed:
                return PitchingReportStatistic.BuntOffSpeed;
            case PitchReportColumn.BuntsOther:
                return PitchingReportStatistic.BuntOther;
            // In OtherOther the first Other is the result group and the second is the pitch group.
            // OtherFastballs is the Other result on fastballs, and OverallOther is every result on
            // the Other pitch group.
            case PitchReportColumn.OtherAllPitches:
                return PitchingReportStatistic.OtherAllPitches;
            case PitchReportColumn.OtherFastballs:
                return PitchingReportStatistic.OtherFastballs;
            case PitchReportColumn.OtherBreakingBalls:
                return PitchingReportStatistic.OtherBreakingBalls;
            case PitchReportColumn.OtherOffSpeed:
                return PitchingReportStatistic.OtherOffSpeed;
            case PitchReportColumn.OtherOther:
                return PitchingReportStatistic.OtherOther;
            // An unlisted pitching column throws here, and its enum type name in the message is
            // PitchReportColumn. Nothing in this method catches the exception.
            default:
                throw new NotSupportedException($"{value.GetType().Name} '{value}' is not supported.");
        }
    }

    /// <summary>
    /// Maps a hitting-approach column to a hitting statistic: the quality of contact by batted-ball
    /// type.
    /// </summary>
    public static HittingReportStatistic ToHittingReportStatistic(this HittingApproachReportColumn value) {
        // There are eight batted-ball groups (Overall, GroundBall, LineDrive, FlyBall, Flare,
        // PopUp, Bunts and Other). Each has six contact columns: AllBIP, HardHit, MediumHit,
        // SoftHit, VerySoftHit and OtherHit, making 48 cases. Only the group prefix is ever
        // renamed.
        switch (value) {
            // Here BIP stays in capitals in the statistic, so OverallAllBIP gives OverallAllBIP.
            // The pitching mapping above writes Bip instead, so the casing must be checked per
            // target enum.
            case HittingApproachReportColumn.OverallAllBIP:
                return HittingReportStatistic.OverallAllBIP;
            case HittingApproachReportColumn.OverallHardHit:
                return HittingReportStatistic.OverallHardHit;
            case HittingApproachReportColumn.OverallMediumHit:
                return HittingReportStatistic.OverallMediumHit;
            case HittingApproachReportColumn.OverallSoftHit:
                return HittingReportStatistic.OverallSoftHit;
            // VerySoftHit is a separate grade from SoftHit. Each of the six contact grades has its
            // own statistic in every group, so none of them fold together.
            case HittingApproachReportColumn.OverallVerySoftHit:
                return HittingReportStatistic.OverallVerySoftHit;
            case HittingApproachReportColumn.OverallOtherHit:
                return HittingReportStatistic.OverallOtherHit;
            // The ground-ball group keeps its prefix. Each grade maps to the same grade, for
            // example GroundBallHardHit gives GroundBallHardHit.
            case HittingApproachReportColumn.GroundBallAllBIP:
                return HittingReportStatistic.GroundBallAllBIP;
            case HittingApproachReportColumn.GroundBallHardHit:
                return HittingReportStatistic.GroundBallHardHit;
            case HittingApproachReportColumn.GroundBallMediumHit:
                return HittingReportStatistic.GroundBallMediumHit;
            case HittingApproachReportColumn.GroundBallSoftHit:
                return HittingReportStatistic.GroundBallSoftHit;
            case HittingApproachReportColumn.GroundBallVerySoftHit:
                return HittingReportStatistic.GroundBallVerySoftHit;
            case HittingApproachReportColumn.GroundBallOtherHit:
                return HittingReportStatistic.GroundBallOtherHit;
            case HittingApproachReportColumn.LineDriveAllBIP:
                return HittingReportStatistic.LineDriveAllBIP;
            case HittingApproachReportColumn.LineDriveHardHit:
                return HittingReportStatistic.LineDriveHardHit;
            case HittingApproachReportColumn.LineDriveMediumHit:
                return HittingReportStatistic.LineDriveMediumHit;
            case HittingApproachReportColumn.LineDriveSoftHit:
                return HittingReportStatistic.LineDriveSoftHit;
            case HittingApproachReportColumn.LineDriveVerySoftHit:
                return HittingReportStatistic.LineDriveVerySoftHit;
            case HittingApproachReportColumn.LineDriveOtherHit:
                return HittingReportStatistic.LineDriveOtherHit;
            case HittingApproachReportColumn.FlyBallAllBIP:
                return HittingReportStatistic.FlyBallAllBIP;
            case HittingApproachReportColumn.FlyBallHardHit:
                return HittingReportStatistic.FlyBallHardHit;
            case HittingApproachReportColumn.FlyBallMediumHit:
                return HittingReportStatistic.FlyBallMediumHit;
            case HittingApproachReportColumn.FlyBallSoftHit:
                return HittingReportStatistic.FlyBallSoftHit;
            case HittingApproachReportColumn.FlyBallVerySoftHit:
                return HittingReportStatistic.FlyBallVerySoftHit;
            case HittingApproachReportColumn.FlyBallOtherHit:
                return HittingReportStatistic.FlyBallOtherHit;
            // The Flare group keeps its prefix unchanged, as do LineDrive, FlyBall and PopUp.
            case HittingApproachReportColumn.FlareAllBIP:
                return HittingReportStatistic.FlareAllBIP;
            case HittingApproachReportColumn.FlareHardHit:
                return HittingReportStatistic.FlareHardHit;
            case HittingApproachReportColumn.FlareMediumHit:
                return HittingReportStatistic.FlareMediumHit;
            case HittingApproachReportColumn.FlareSoftHit:
                return HittingReportStatistic.FlareSoftHit;
            case HittingApproachReportColumn.FlareVerySoftHit:
                return HittingReportStatistic.FlareVerySoftHit;
            case HittingApproachReportColumn.FlareOtherHit:
                return HittingReportStatistic.FlareOtherHit;
            case HittingApproachReportColumn.PopUpAllBIP:
                return HittingReportStatistic.PopUpAllBIP;
            case HittingApproachReportColumn.PopUpHardHit:
                return HittingReportStatistic.PopUpHardHit;
            case HittingApproachReportColumn.PopUpMediumHit:
                return HittingReportStatistic.PopUpMediumHit;
            case HittingApproachReportColumn.PopUpSoftHit:
                return HittingReportStatistic.PopUpSoftHit;
            case HittingApproachReportColumn.PopUpVerySoftHit:
                return HittingReportStatistic.PopUpVerySoftHit;
            case HittingApproachReportColumn.PopUpOtherHit:
                return HittingReportStatistic.PopUpOtherHit;
            // As in the pitching mapping, the plural column prefix Bunts becomes the singular
            // Bunt: BuntsHardHit gives BuntHardHit.
            case HittingApproachReportColumn.BuntsAllBIP:
                return HittingReportStatistic.BuntAllBIP;
            case HittingApproachReportColumn.BuntsHardHit:
                return HittingReportStatistic.BuntHardHit;
            case HittingApproachReportColumn.BuntsMediumHit:
                return HittingReportStatistic.BuntMediumHit;
            case HittingApproachReportColumn.BuntsSoftHit:
                return HittingReportStatistic.BuntSoftHit;
            case HittingApproachReportColumn.BuntsVerySoftHit:
                return HittingReportStatistic.BuntVerySoftHit;
            case HittingApproachReportColumn.BuntsOtherHit:
                return HittingReportStatistic.BuntOtherHit;
            // In the Other group the first Other names the batted-ball group, so OtherHardHit is
            // hard contact on the Other batted-ball type.
            case HittingApproachReportColumn.OtherAllBIP:
                return HittingReportStatistic.OtherAllBIP;
            case HittingApproachReportColumn.OtherHardHit:
                return HittingReportStatistic.OtherHardHit;
            case HittingApproachReportColumn.OtherMediumHit:
                return HittingReportStatistic.OtherMediumHit;
            case HittingApproachReportColumn.OtherSoftHit:
                return HittingReportStatistic.OtherSoftHit;
            case HittingApproachReportColumn.OtherVerySoftHit:
                return HittingReportStatistic.OtherVerySoftHit;
            // OtherOtherHit is the Other contact grade within the Other batted-ball group, and it
            // is the last of the 48 cases.
            case HittingApproachReportColumn.OtherOtherHit:
                return HittingReportStatistic.OtherOtherHit;
            // An unlisted hitting column throws with HittingApproachReportColumn and its value in
            // the message, and the exception goes straight to the caller.
            default:
                throw new NotSupportedException($"{value.GetType().Name} '{value}' is not supported.");
        }
    }

    /// <summary>
    /// Maps a fielding column to a fielding statistic. A group's Out column is its AllOut statistic;
    /// the groups come in another order in the statistics, so each column is named.
    /// </summary>
    public static FieldingReportStatistic ToFieldingReportStatistic(this FieldingReportColumn value) {
        // There are eight groups (Overall, GroundBall, LineDrive, FlyBall, Flare, PopUp, Bunt and
        // Other). Each has twelve columns: AllFieldingTouches; the out results BIPOut, Out,
        // Sacrifice, FCOut, DoubleOrTriplePlay and OtherOut; and the safe results BIPSafe, Hits,
        // FCSafe, FieldingErrors and OtherSafe. That makes 96 cases.
        switch (value) {
            // AllFieldingTouches is every play the fielder touched in the group. It maps by name
            // and is the first column of each group.
            case FieldingReportColumn.OverallAllFieldingTouches:
                return FieldingReportStatistic.OverallAllFieldingTouches;
            // BIPOut becomes BipOut, with lower-case ip, while FC stays in capitals in FCOut and
            // FCSafe. Each two-letter or three-letter group has its own casing rule in this enum.
            case FieldingReportColumn.OverallBIPOut:
                return FieldingReportStatistic.OverallBipOut;
            // BIPOut and Out are separate statistics, so the ball-in-play outs and the group's
            // all-outs figure never collapse into one.
            case FieldingReportColumn.OverallOut:
                return FieldingReportStatistic.OverallAllOut;
            case FieldingReportColumn.OverallSacrifice:
                return FieldingReportStatistic.OverallSacrifice;
            case FieldingReportColumn.OverallFCOut:
                return FieldingReportStatistic.OverallFCOut;
            case FieldingReportColumn.OverallDoubleOrTriplePlay:
                return FieldingReportStatistic.OverallDoubleOrTriplePlay;
            case FieldingReportColumn.OverallOtherOut:
                return FieldingReportStatistic.OverallOtherOut;
            // The safe half of the group begins here. BIPSafe becomes BipSafe, with the same
            // casing change as BIPOut.
            case FieldingReportColumn.OverallBIPSafe:
                return FieldingReportStatistic.OverallBipSafe;
            // Hits, FieldingErrors and the other safe columns keep their names after the group
            // prefix.
            case FieldingReportColumn.OverallHits:
                return FieldingReportStatistic.OverallHits;
            case FieldingReportColumn.OverallFCSafe:
                return FieldingReportStatistic.OverallFCSafe;
            case FieldingReportColumn.OverallFieldingErrors:
                return FieldingReportStatistic.OverallFieldingErrors;
            case FieldingReportColumn.OverallOtherSafe:
                return FieldingReportStatistic.OverallOtherSafe;
            // The group pattern repeats for GroundBall, with each of the twelve columns mapped the
            // same way as in the Overall group.
            case FieldingReportColumn.GroundBallAllFieldingTouches:
                return FieldingReportStatistic.GroundBallAllFieldingTouches;
            case FieldingReportColumn.GroundBallBIPOut:
                return FieldingReportStatistic.GroundBallBipOut;
            case FieldingReportColumn.GroundBallOut:
                return FieldingReportStatistic.GroundBallAllOut;
            case FieldingReportColumn.GroundBallSacrifice:
                return FieldingReportStatistic.GroundBallSacrifice;
            case FieldingReportColumn.GroundBallFCOut:
                return FieldingReportStatistic.GroundBallFCOut;
            case FieldingReportColumn.GroundBallDoubleOrTriplePlay:
                return FieldingReportStatistic.GroundBallDoubleOrTriplePlay;
            case FieldingReportColumn.GroundBallOtherOut:
                return FieldingReportStatistic.GroundBallOtherOut;
            case FieldingReportColumn.GroundBallBIPSafe:
                return FieldingReportStatistic.GroundBallBipSafe;
            case FieldingReportColumn.GroundBallHits:
                return FieldingReportStatistic.GroundBallHits;
            case FieldingReportColumn.GroundBallFCSafe:
                return FieldingReportStatistic.GroundBallFCSafe;
            case FieldingReportColumn.GroundBallFieldingErrors:
                return FieldingReportStatistic.GroundBallFieldingErrors;
            case FieldingReportColumn.GroundBallOtherSafe:
                return FieldingReportStatistic.GroundBallOtherSafe;
            case FieldingReportColumn.LineDriveAllFieldingTouches:
                return FieldingReportStatistic.LineDriveAllFieldingTouches;
            case FieldingReportColumn.LineDriveBIPOut:
                return FieldingReportStatistic.LineDriveBipOut;
            case FieldingReportColumn.LineDriveOut:
                return FieldingReportStatistic.LineDriveAllOut;
            case FieldingReportColumn.LineDriveSacrifice:
                return FieldingReportStatistic.LineDriveSacrifice;
            case FieldingReportColumn.LineDriveFCOut:
                return FieldingReportStatistic.LineDriveFCOut;
            case FieldingReportColumn.LineDriveDoubleOrTriplePlay:
                return FieldingReportStatistic.LineDriveDoubleOrTriplePlay;
            case FieldingReportColumn.LineDriveOtherOut:
                return FieldingReportStatistic.LineDriveOtherOut;
            case FieldingReportColumn.LineDriveBIPSafe:
                return FieldingReportStatistic.LineDriveBipSafe;
            case FieldingReportColumn.LineDriveHits:
                return FieldingReportStatistic.LineDriveHits;
            case FieldingReportColumn.LineDriveFCSafe:
                return FieldingReportStatistic.LineDriveFCSafe;
            case FieldingReportColumn.LineDriveFieldingErrors:
                return FieldingReportStatistic.LineDriveFieldingErrors;
            case FieldingReportColumn.LineDriveOtherSafe:
                return FieldingReportStatistic.LineDriveOtherSafe;
            case FieldingReportColumn.FlyBallAllFieldingTouches:
                return FieldingReportStatistic.FlyBallAllFieldingTouches;
            case FieldingReportColumn.FlyBallBIPOut:
                return FieldingReportStatistic.FlyBallBipOut;
            case FieldingReportColumn.FlyBallOut:
                return FieldingReportStatistic.FlyBallAllOut;
            case FieldingReportColumn.FlyBallSacrifice:
                return FieldingReportStatistic.FlyBallSacrifice;
            case FieldingReportColumn.FlyBallFCOut:
                return FieldingReportStatistic.FlyBallFCOut;
            case FieldingReportColumn.FlyBallDoubleOrTriplePlay:
                return FieldingReportStatistic.FlyBallDoubleOrTriplePlay;
            case FieldingReportColumn.FlyBallOtherOut:
                return FieldingReportStatistic.FlyBallOtherOut;
            case FieldingReportColumn.FlyBallBIPSafe:
                return FieldingReportStatistic.FlyBallBipSafe;
            case FieldingReportColumn.FlyBallHits:
                return FieldingReportStatistic.FlyBallHits;
            case FieldingReportColumn.FlyBallFCSafe:
                return FieldingReportStatistic.FlyBallFCSafe;
            case FieldingReportColumn.FlyBallFieldingErrors:
                return FieldingReportStatistic.FlyBallFieldingErrors;
            case FieldingReportColumn.FlyBallOtherSafe:
                return FieldingReportStatistic.FlyBallOtherSafe;
            case FieldingReportColumn.FlareAllFieldingTouches:
                return FieldingReportStatistic.FlareAllFieldingTouches;
            case FieldingReportColumn.FlareBIPOut:
                return FieldingReportStatistic.FlareBipOut;
            case FieldingReportColumn.FlareOut:
                return FieldingReportStatistic.FlareAllOut;
            case FieldingReportColumn.FlareSacrifice:
                return FieldingReportStatistic.FlareSacrifice;
            case FieldingReportColumn.FlareFCOut:
                return FieldingReportStatistic.FlareFCOut;
            case FieldingReportColumn.FlareDoubleOrTriplePlay:
                return FieldingReportStatistic.FlareDoubleOrTriplePlay;
            case FieldingReportColumn.FlareOtherOut:
                return FieldingReportStatistic.FlareOtherOut;
            case FieldingReportColumn.FlareBIPSafe:
                return FieldingReportStatistic.FlareBipSafe;
            case FieldingReportColumn.FlareHits:
                return FieldingReportStatistic.FlareHits;
            case FieldingReportColumn.FlareFCSafe:
                return FieldingReportStatistic.FlareFCSafe;
            case FieldingReportColumn.FlareFieldingErrors:
                return FieldingReportStatistic.FlareFieldingErrors;
            case FieldingReportColumn.FlareOtherSafe:
                return FieldingReportStatistic.FlareOtherSafe;
            case FieldingReportColumn.PopUpAllFieldingTouches:
                return FieldingReportStatistic.PopUpAllFieldingTouches;
            case FieldingReportColumn.PopUpBIPOut:
                return FieldingReportStatistic.PopUpBipOut;
            case FieldingReportColumn.PopUpOut:
                return FieldingReportStatistic.PopUpAllOut;
            case FieldingReportColumn.PopUpSacrifice:
                return FieldingReportStatistic.PopUpSacrifice;
            case FieldingReportColumn.PopUpFCOut:
                return FieldingReportStatistic.PopUpFCOut;
            case FieldingReportColumn.PopUpDoubleOrTriplePlay:
                return FieldingReportStatistic.PopUpDoubleOrTriplePlay;
            case FieldingReportColumn.PopUpOtherOut:
                return FieldingReportStatistic.PopUpOtherOut;
            case FieldingReportColumn.PopUpBIPSafe:
                return FieldingReportStatistic.PopUpBipSafe;
            case FieldingReportColumn.PopUpHits:
                return FieldingReportStatistic.PopUpHits;
            case FieldingReportColumn.PopUpFCSafe:
                return FieldingReportStatistic.PopUpFCSafe;
            case FieldingReportColumn.PopUpFieldingErrors:
                return FieldingReportStatistic.PopUpFieldingErrors;
            case FieldingReportColumn.PopUpOtherSafe:
                return FieldingReportStatistic.PopUpOtherSafe;
            // The Bunt prefix is singular in both enums here. The pitching and hitting columns
            // above write Bunts, so copying a case from those methods would not compile against
            // this enum.
            case FieldingReportColumn.BuntAllFieldingTouches:
                return FieldingReportStatistic.BuntAllFieldingTouches;
            case FieldingReportColumn.BuntBIPOut:
                return FieldingReportStatistic.BuntBipOut;
            case FieldingReportColumn.BuntOut:
                return FieldingReportStatistic.BuntAllOut;
            case FieldingReportColumn.BuntSacrifice:
                return FieldingReportStatistic.BuntSacrifice;
            case FieldingReportColumn.BuntFCOut:
                return FieldingReportStatistic.BuntFCOut;
            case FieldingReportColumn.BuntDoubleOrTriplePlay:
                return FieldingReportStatistic.BuntDoubleOrTriplePlay;
            case FieldingReportColumn.BuntOtherOut:
                return FieldingReportStatistic.BuntOtherOut;
            case FieldingReportColumn.BuntBIPSafe:
                return FieldingReportStatistic.BuntBipSafe;
            case FieldingReportColumn.BuntHits:
                return FieldingReportStatistic.BuntHits;
            case FieldingReportColumn.BuntFCSafe:
                return FieldingReportStatistic.BuntFCSafe;
            case FieldingReportColumn.BuntFieldingErrors:
                return FieldingReportStatistic.BuntFieldingErrors;
            case FieldingReportColumn.BuntOtherSafe:
                return FieldingReportStatistic.BuntOtherSafe;
            // The Other group comes last. In OtherOtherOut and OtherOtherSafe the first Other is
            // the batted-ball group and the second is the result.
            case FieldingReportColumn.OtherAllFieldingTouches:
                return FieldingReportStatistic.OtherAllFieldingTouches;
            case FieldingReportColumn.OtherBIPOut:
                return FieldingReportStatistic.OtherBipOut;
            case FieldingReportColumn.OtherOut:
                return FieldingReportStatistic.OtherAllOut;
            case FieldingReportColumn.OtherSacrifice:
                return FieldingReportStatistic.OtherSacrifice;
            case FieldingReportColumn.OtherFCOut:
                return FieldingReportStatistic.OtherFCOut;
            case FieldingReportColumn.OtherDoubleOrTriplePlay:
                return FieldingReportStatistic.OtherDoubleOrTriplePlay;
            case FieldingReportColumn.OtherOtherOut:
                return FieldingReportStatistic.OtherOtherOut;
            case FieldingReportColumn.OtherBIPSafe:
                return FieldingReportStatistic.OtherBipSafe;
            case FieldingReportColumn.OtherHits:
                return FieldingReportStatistic.OtherHits;
            case FieldingReportColumn.OtherFCSafe:
                return FieldingReportStatistic.OtherFCSafe;
            case FieldingReportColumn.OtherFieldingErrors:
                return FieldingReportStatistic.OtherFieldingErrors;
            case FieldingReportColumn.OtherOtherSafe:
                return FieldingReportStatistic.OtherOtherSafe;
            default:
                // An unlisted fielding column throws with FieldingReportColumn and its value in
                // the message. The method has no fallback statistic.
                throw new NotSupportedException($"{value.GetType().Name} '{value}' is not supported.");
        }
    }

    /// <summary>
    /// Maps a plate-discipline column to its statistic; a taken ball or strike is the Ball or Strike
    /// statistic.
    /// </summary>
    public static PlateDisciplineReportStatistic ToPlateDisciplineReportStatistic(this PlateDisciplineReportColumn value) {
        // Each of the eight columns maps to its own statistic, and no role is involved, so the
        // result depends on the column alone.
        switch (value) {
            // Pitches is the total pitch count for the row.
            case PlateDisciplineReportColumn.Pitches:
                return PlateDisciplineReportStatistic.Pitches;
            // NoSwing keeps its name. The two taken-pitch columns below split it into balls and
            // strikes in the column enum.
            case PlateDisciplineReportColumn.NoSwing:
                return PlateDisciplineReportStatistic.NoSwing;
            case PlateDisciplineReportColumn.TakeBall:
                return PlateDisciplineReportStatistic.Ball;
            case PlateDisciplineReportColumn.TakeStrike:
                return PlateDisciplineReportStatistic.Strike;
            case PlateDisciplineReportColumn.Swing:
                return PlateDisciplineReportStatistic.Swing;
            // As in the pitching mapping, SwingMiss becomes SwingAndMiss.
            case PlateDisciplineReportColumn.SwingMiss:
                return PlateDisciplineReportStatistic.SwingAndMiss;
            // Foul maps by name.
            case PlateDisciplineReportColumn.Foul:
                return PlateDisciplineReportStatistic.Foul;
            // BIP becomes Bip, with the same casing change as the pitching and fielding
            // statistics.
            case PlateDisciplineReportColumn.BIP:
                return PlateDisciplineReportStatistic.Bip;
            default:
                // An unlisted plate-discipline column throws with PlateDisciplineReportColumn and
                // its value in the message.
                throw new NotSupportedException($"{value.GetType().Name} '{value}' is not supported.");
        }
    }

    /// <summary>
    /// Maps a ball-in-play column to its statistic; the base columns are the Single, Double and
    /// Triple statistics.
    /// </summary>
    public static BipReportStatistic ToBipReportStatistic(this BallInPlayReportColumn value) {
        // The columns run from the totals (Pitches and BIP) through the batted-ball types, then
        // the safe results, then the out results. All 24 map to different statistics, so the
        // mapping can be read backwards without ambiguity.
        switch (value) {
            case BallInPlayReportColumn.Pitches:
                return BipReportStatistic.Pitches;
            case BallInPlayReportColumn.BIP:
                return BipReportStatistic.Bip;
            // The batted-ball types from GroundBall to Bunt keep their names unchanged. Bunt is
            // singular in both enums here.
            case BallInPlayReportColumn.GroundBall:
                return BipReportStatistic.GroundBall;
            case BallInPlayReportColumn.LineDrive:
                return BipReportStatistic.LineDrive;
            case BallInPlayReportColumn.FlyBall:
                return BipReportStatistic.FlyBall;
            case BallInPlayReportColumn.Flare:
                return BipReportStatistic.Flare;
            case BallInPlayReportColumn.PopUp:
                return BipReportStatistic.PopUp;
            case BallInPlayReportColumn.Bunt:
                return BipReportStatistic.Bunt;
            // BIPSafe becomes BipSafe and opens the safe results, which run through BipSafeOther.
            case BallInPlayReportColumn.BIPSafe:
                return BipReportStatistic.BipSafe;
            // H stays a single capital in both enums. HR, ROE, SAC and SF keep their letters but
            // drop to one leading capital as Hr, Roe, Sac and Sf, and FCSafe and FCOut become
            // FcSafe and FcOut.
            case BallInPlayReportColumn.H:
                return BipReportStatistic.H;
            case BallInPlayReportColumn.FirstB:
                return BipReportStatistic.Single;
            case BallInPlayReportColumn.SecondB:
                return BipReportStatistic.Double;
            case BallInPlayReportColumn.ThirdB:
                return BipReportStatistic.Triple;
            case BallInPlayReportColumn.HR:
                return BipReportStatistic.Hr;
            case BallInPlayReportColumn.ROE:
                return BipReportStatistic.Roe;
            case BallInPlayReportColumn.FCSafe:
                return BipReportStatistic.FcSafe;
            // BipSafeOther is already in the statistic's casing on the column side, so it passes
            // through unchanged.
            case BallInPlayReportColumn.BipSafeOther:
                return BipReportStatistic.BipSafeOther;
            // BIPOut is the total of outs on balls in play, and Out is a separate statistic below
            // it, so the two never return the same value.
            case BallInPlayReportColumn.BIPOut:
                return BipReportStatistic.BipOut;
            case BallInPlayReportColumn.Out:
                return BipReportStatistic.Out;
            case BallInPlayReportColumn.FCOut:
                return BipReportStatistic.FcOut;
            case BallInPlayReportColumn.SAC:
                return BipReportStatistic.Sac;
            case BallInPlayReportColumn.SF:
                return BipReportStatistic.Sf;
            // DoublePlay keeps its name. The result is a BipReportStatistic member and is
            // unrelated to the fielding DoubleOrTriplePlay statistic, which belongs to another
            // enum.
            case BallInPlayReportColumn.DoublePlay:
                return BipReportStatistic.DoublePlay;
            case BallInPlayReportColumn.BipOutOther:
                return BipReportStatistic.BipOutOther;
            default:
                // An unlisted ball-in-play column throws with BallInPlayReportColumn and its value
                // in the message.
                throw new NotSupportedException($"{value.GetType().Name} '{value}' is not supported.");
        }
    }

    /// <summary>
    /// Maps a pitch-type column of the box score to a pitch box-score statistic. The percentage
    /// columns are worked out from these counts and have no statistic of their own; they throw.
    /// </summary>
    public static PitchBoxscoreStatistic ToPitchBoxscoreStatistic(this BasicStatsReportColumn value) {
        // This method takes the same BasicStatsReportColumn type as the next two. Each of the
        // three accepts a different subset and throws for the rest, so the caller must choose the
        // method that matches the column's group.
        switch (value) {
            // Only the PitchType columns are accepted. Each drops the PitchType prefix in the
            // statistic: PitchTypeTotal gives Total and PitchTypeBall gives Ball.
            case BasicStatsReportColumn.PitchTypeTotal:
                return PitchBoxscoreStatistic.Total;
            case BasicStatsReportColumn.PitchTypeBall:
                return PitchBoxscoreStatistic.Ball;
            case BasicStatsReportColumn.PitchTypeStrike:
                return PitchBoxscoreStatistic.Strike;
            case BasicStatsReportColumn.PitchTypeSwing:
                return PitchBoxscoreStatistic.Swing;
            // PitchTypeMiss gives Miss. Unlike the plate-discipline mapping, there is no
            // SwingAndMiss member on this side.
            case BasicStatsReportColumn.PitchTypeMiss:
                return PitchBoxscoreStatistic.Miss;
            // PitchTypeChase gives Chase, the last of the six accepted columns.
            case BasicStatsReportColumn.PitchTypeChase:
                return PitchBoxscoreStatistic.Chase;
            default:
                // Any BasicStatsReportColumn outside the six PitchType columns throws here. For
                // example, Pitches gives "BasicStatsReportColumn 'Pitches' is not supported."
                throw new NotSupportedException($"{value.GetType().Name} '{value}' is not supported.");
        }
    }

    /// <summary>
    /// Maps the event total columns of the box score (pitch results, ball-in-play types, bunts,
    /// ball-in-play and other results) to the one event box-score statistic, Total. Any other
    /// column, including the pitch-type columns handled above, throws.
    /// </summary>
    public static EventBoxscoreStatistic ToEventBoxscoreStatistic(this BasicStatsReportColumn value) {
        // Every accepted column returns the same Total, so the result does not show which column
        // asked for it. A caller that needs to tell the five apart must keep the column alongside
        // the result.
        switch (value) {
            // Each label has its own return. Stacking the five labels over one return, as
            // ToEventType does for the pickoffs, would behave the same way.
            case BasicStatsReportColumn.PitchResultTotal:
                return EventBoxscoreStatistic.Total;
            case BasicStatsReportColumn.BipTypeTotal:
                return EventBoxscoreStatistic.Total;
            case BasicStatsReportColumn.BuntBipTypeTotal:
                return EventBoxscoreStatistic.Total;
            case BasicStatsReportColumn.BipResultTotal:
                return EventBoxscoreStatistic.Total;
            case BasicStatsReportColumn.NonBipResultTotal:
                return EventBoxscoreStatistic.Total;
            default:
                // PitchTypeTotal and the Pitches columns both reach this default, even though
                // other methods in this class accept them. The message reads, for example,
                // "BasicStatsReportColumn 'PitchTypeTotal' is not supported."
                throw new NotSupportedException($"{value.GetType().Name} '{value}' is not supported.");
        }
    }

    /// <summary>
    /// Maps the plate-appearance columns of the basic stats (the Pitches columns) to the
    /// plate-appearance column set the service uses. The box-score columns are not accepted here and
    /// throw; route those through the two box-score methods above.
    /// </summary>
    public static PlateAppearanceReportColumns ToPlateAppearanceInBasicStatsReportStatistic(this BasicStatsReportColumn value) {
        // The target is the plural PlateAppearanceReportColumns type, the same type
        // ToPlateAppearanceStatistic returns, so both methods feed one column set.
        // BasicStatsReportColumn.PitchesH and PlateAppearanceReportColumn.BIPSafeHits both become
        // Hits.
        switch (value) {
            // The bare Pitches column is the total-pitch figure. Every other accepted column has a
            // Pitches prefix followed by a box-score abbreviation.
            case BasicStatsReportColumn.Pitches:
                return PlateAppearanceReportColumns.TotalPitches;
            // PitchesG gives Games. The one-letter abbreviation is expanded to a full word in the
            // target.
            case BasicStatsReportColumn.PitchesG:
                return PlateAppearanceReportColumns.Games;
            // PitchesPabf gives PlateAppearance. This method has no case that returns
            // BattersFaced, which only the other plate-appearance mapping produces.
            case BasicStatsReportColumn.PitchesPabf:
                return PlateAppearanceReportColumns.PlateAppearance;
            // PitchesAb gives Atbat, spelled with a lower-case b in the target enum.
            case BasicStatsReportColumn.PitchesAb:
                return PlateAppearanceReportColumns.Atbat;
            case BasicStatsReportColumn.PitchesBip:
                return PlateAppearanceReportColumns.Bip;
            case BasicStatsReportColumn.PitchesR:
                return PlateAppearanceReportColumns.Run;
            case BasicStatsReportColumn.PitchesH:
                return PlateAppearanceReportColumns.Hits;
            // The base-hit columns become word names: FirstB, SecondB and ThirdB give Single,
            // Double and Triple, and PitchesHr gives HomeRun.
            case BasicStatsReportColumn.PitchesFirstB:
                return PlateAppearanceReportColumns.Single;
            case BasicStatsReportColumn.PitchesSecondB:
                return PlateAppearanceReportColumns.Double;
            case BasicStatsReportColumn.PitchesThirdB:
                return PlateAppearanceReportColumns.Triple;
            case BasicStatsReportColumn.PitchesHr:
                return PlateAppearanceReportColumns.HomeRun;
            case BasicStatsReportColumn.PitchesRbi:
                return PlateAppearanceReportColumns.Rbi;
            // PitchesRoe gives ReachedOnError, the same target that BIPSafeROE reaches in the
            // other method.
            case BasicStatsReportColumn.PitchesRoe:
                return PlateAppearanceReportColumns.ReachedOnError;
            // PitchesBb gives Walks and PitchesIbb gives IntentionalWalk. These are two separate
            // columns in the target, so intentional walks are never folded into Walks here.
            case BasicStatsReportColumn.PitchesBb:
                return PlateAppearanceReportColumns.Walks;
            case BasicStatsReportColumn.PitchesIbb:
                return PlateAppearanceReportColumns.IntentionalWalk;
            // PitchesK gives StrikeOut. In the other method both K and NonBIPOutSO reach this same
            // target.
            case BasicStatsReportColumn.PitchesK:
                return PlateAppearanceReportColumns.StrikeOut;
            case BasicStatsReportColumn.PitchesHbp:
                return PlateAppearanceReportColumns.HitByPitch;
            // PitchesSh gives SacrificeBunt and PitchesSf gives SacrificeFly. No case here returns
            // the plain Sacrifice target.
            case BasicStatsReportColumn.PitchesSh:
                return PlateAppearanceReportColumns.SacrificeBunt;
            case BasicStatsReportColumn.PitchesSf:
                return PlateAppearanceReportColumns.SacrificeFly;
            // The rate columns Avg, Obp, Slg and Ops are passed on as columns of the target set.
            // This method returns only a column, so nothing is computed here.
            case BasicStatsReportColumn.PitchesAvg:
                return PlateAppearanceReportColumns.Avg;
            case BasicStatsReportColumn.PitchesObp:
                return PlateAppearanceReportColumns.Obp;
            case BasicStatsReportColumn.PitchesSlg:
                return PlateAppearanceReportColumns.Slg;
            case BasicStatsReportColumn.PitchesOps:
                return PlateAppearanceReportColumns.Ops;
            default:
                // Any BasicStatsReportColumn outside this Pitches group throws here, including the
                // PitchType and total columns that the two methods above accept.
                throw new NotSupportedException($"{value.GetType().Name} '{value}' is not supported.");
        }
    }

    /// <summary>
    /// Maps a plate-appearance column to the plate-appearance column set the service uses: the safe
    /// and out columns by their result, the short box-score names (AB, G, K, ...) by their meaning.
    /// Error and FieldersChoice have no column of their own there and throw.
    /// </summary>
    public static PlateAppearanceReportColumns ToPlateAppearanceStatistic(this PlateAppearanceReportColumn value) {
        // The columns fall into four blocks: ball-in-play safe and out results, non-ball-in-play
        // safe and out results, box-score abbreviations, and pitch-level counts such as Chase and
        // Miss. Each block's Total column maps to the block's aggregate target, and the others map
        // to single results.
        switch (value) {
            // TotalPitches and PlateAppearance keep their names in the target set.
            case PlateAppearanceReportColumn.TotalPitches:
                return PlateAppearanceReportColumns.TotalPitches;
            case PlateAppearanceReportColumn.PlateAppearance:
                return PlateAppearanceReportColumns.PlateAppearance;
            // BattersFaced is a separate target from PlateAppearance. In the basic-stats mapping,
            // PitchesPabf reaches PlateAppearance, not this one.
            case PlateAppearanceReportColumn.BattersFaced:
                return PlateAppearanceReportColumns.BattersFaced;
            case PlateAppearanceReportColumn.BIP:
                return PlateAppearanceReportColumns.Bip;
            // BIP and NonBIP become Bip and NonBip, with a lower-case ending in the target.
            case PlateAppearanceReportColumn.NonBIP:
                return PlateAppearanceReportColumns.NonBip;
            // Each Total column maps to its block's aggregate. BIPSafeTotal gives BipSafe,
            // BIPOutTotal gives BipOut, NonBIPSafeTotal gives NonBipSafe and NonBIPOutTotal gives
            // NonBipOut.
            case PlateAppearanceReportColumn.BIPSafeTotal:
                return PlateAppearanceReportColumns.BipSafe;
            // BIPSafeHits gives Hits, the same target that PitchesH reaches in the basic-stats
            // mapping.
            case PlateAppearanceReportColumn.BIPSafeHits:
                return PlateAppearanceReportColumns.Hits;
            // As in the basic-stats mapping, FirstB, SecondB and ThirdB give Single, Double and
            // Triple, and HR gives HomeRun.
            case PlateAppearanceReportColumn.BIPSafeFirstB:
                return PlateAppearanceReportColumns.Single;
            case PlateAppearanceReportColumn.BIPSafeSecondB:
                return PlateAppearanceReportColumns.Double;
            case PlateAppearanceReportColumn.BIPSafeThirdB:
                return PlateAppearanceReportColumns.Triple;
            case PlateAppearanceReportColumn.BIPSafeHR:
                return PlateAppearanceReportColumns.HomeRun;
            case PlateAppearanceReportColumn.BIPSafeROE:
                return PlateAppearanceReportColumns.ReachedOnError;
            // BIPSafeFCSafe gives FcSafe. Only the safe half of the fielder's-choice results is in
            // this block; the out half comes under BIPOut.
            case PlateAppearanceReportColumn.BIPSafeFCSafe:
                return PlateAppearanceReportColumns.FcSafe;
            case PlateAppearanceReportColumn.BIPSafeOther:
                return PlateAppearanceReportColumns.BipSafeOther;
            case PlateAppearanceReportColumn.BIPOutTotal:
                return PlateAppearanceReportColumns.BipOut;
            // BIPOutOut gives Out. The doubled word is the block prefix BIPOut followed by the
            // result Out.
            case PlateAppearanceReportColumn.BIPOutOut:
                return PlateAppearanceReportColumns.Out;
            // The column is spelled BIPOutFCout with a lower-case "out", and any reference to it
            // must match that spelling. It gives FcOut.
            case PlateAppearanceReportColumn.BIPOutFCout:
                return PlateAppearanceReportColumns.FcOut;
            // BIPOutSac gives Sacrifice, while SH further down gives SacrificeBunt. They are two
            // separate targets, so the two columns never share a result.
            case PlateAppearanceReportColumn.BIPOutSac:
                return PlateAppearanceReportColumns.Sacrifice;
            // BIPOutSF gives SacrificeFly, the same target as PitchesSf in the basic-stats
            // mapping.
            case PlateAppearanceReportColumn.BIPOutSF:
                return PlateAppearanceReportColumns.SacrificeFly;
            case PlateAppearanceReportColumn.BIPOutOther:
                return PlateAppearanceReportColumns.BipOutOther;
            case PlateAppearanceReportColumn.NonBIPSafeTotal:
                return PlateAppearanceReportColumns.NonBipSafe;
            // NonBIPSafeBB gives Walks and NonBIPSafeHBP gives HitByPitch; these are the
            // non-ball-in-play ways of reaching base.
            case PlateAppearanceReportColumn.NonBIPSafeBB:
                return PlateAppearanceReportColumns.Walks;
            case PlateAppearanceReportColumn.NonBIPSafeHBP:
                return PlateAppearanceReportColumns.HitByPitch;
            case PlateAppearanceReportColumn.NonBIPSafeOther:
                return PlateAppearanceReportColumns.NonBipSafeOther;
            case PlateAppearanceReportColumn.NonBIPOutTotal:
                return PlateAppearanceReportColumns.NonBipOut;
            // NonBIPOutSO gives StrikeOut, and K below returns the same target. Given StrikeOut,
            // the mapping cannot tell which of the two columns asked for it.
            case PlateAppearanceReportColumn.NonBIPOutSO:
                return PlateAppearanceReportColumns.StrikeOut;
            case PlateAppearanceReportColumn.NonBIPOutOther:
                return PlateAppearanceReportColumns.NonBipOutOther;
            // The box-score abbreviations are expanded: AB gives Atbat, G gives Games, RBI gives
            // Rbi and R gives Run.
            case PlateAppearanceReportColumn.AB:
                return PlateAppearanceReportColumns.Atbat;
            case PlateAppearanceReportColumn.G:
                return PlateAppearanceReportColumns.Games;
            case PlateAppearanceReportColumn.RBI:
                return PlateAppearanceReportColumns.Rbi;
            case PlateAppearanceReportColumn.R:
                return PlateAppearanceReportColumns.Run;
            case PlateAppearanceReportColumn.IBB:
                return PlateAppearanceReportColumns.IntentionalWalk;
            // K gives StrikeOut, the same target as NonBIPOutSO above.
            case PlateAppearanceReportColumn.K:
                return PlateAppearanceReportColumns.StrikeOut;
            // SH gives SacrificeBunt. This target differs from the Sacrifice target that BIPOutSac
            // returns.
            case PlateAppearanceReportColumn.SH:
                return PlateAppearanceReportColumns.SacrificeBunt;
            // The rate columns AVG, OBP, SLG and OPS become Avg, Obp, Slg and Ops, matching the
            // targets of the basic-stats rate columns.
            case PlateAppearanceReportColumn.AVG:
                return PlateAppearanceReportColumns.Avg;
            case PlateAppearanceReportColumn.OBP:
                return PlateAppearanceReportColumns.Obp;
            case PlateAppearanceReportColumn.SLG:
                return PlateAppearanceReportColumns.Slg;
            case PlateAppearanceReportColumn.OPS:
                return PlateAppearanceReportColumns.Ops;
            // From Chase through SwingAndMiss the names are the same on both sides, and each
            // column reaches a distinct target.
            case PlateAppearanceReportColumn.Chase:
                return PlateAppearanceReportColumns.Chase;
            case PlateAppearanceReportColumn.Contact:
                return PlateAppearanceReportColumns.Contact;
            case PlateAppearanceReportColumn.FlyOut:
                return PlateAppearanceReportColumns.FlyOut;
            case PlateAppearanceReportColumn.Fouls:
                return PlateAppearanceReportColumns.Fouls;
            case PlateAppearanceReportColumn.GroundOut:
                return PlateAppearanceReportColumns.GroundOut;
            case PlateAppearanceReportColumn.LineOut:
                return PlateAppearanceReportColumns.LineOut;
            case PlateAppearanceReportColumn.Miss:
                return PlateAppearanceReportColumns.Miss;
            case PlateAppearanceReportColumn.PopOut:
                return PlateAppearanceReportColumns.PopOut;
            case PlateAppearanceReportColumn.Swing:
                return PlateAppearanceReportColumns.Swing;
            // Swing, Miss and SwingAndMiss are three separate targets, so a miss counted under one
            // column is not merged with the others.
            case PlateAppearanceReportColumn.SwingAndMiss:
                return PlateAppearanceReportColumns.SwingAndMiss;
            default:
                // An unlisted plate-appearance column throws with PlateAppearanceReportColumn and
                // its value in the message. Nothing is caught here.
                throw new NotSupportedException($"{value.GetType().Name} '{value}' is not supported.");
        }
    }

    /// <summary>
    /// Maps a pitch-summary cell to one statistic: the row's pitch result (None is the overall row)
    /// picks the block of statistics and the column the count split inside it. The ahead and behind
    /// columns depend on the role as in ToPitchReportStatistic. An unknown row throws from the inner
    /// switch and an unknown column from the outer one.
    /// </summary>
    public static PitchSummaryReportStatistic ToPitchSummaryReportStatistic(this PitchSummaryReportColumn value, PitchSummaryReportRow.PitchResult pitchResult, string role) {
        // This is a two-level lookup: the outer switch picks the column and the inner switch picks
        // the row. There are 20 columns (Total, the two ahead columns, HittersCount, Even, the two
        // two-strike columns, FPS and twelve exact counts), each with 7 rows, giving 140 cells.
        // Every cell returns a different statistic for a given role.
        switch (value) {
            case PitchSummaryReportColumn.Total:
                // The inner switch repeats the same seven rows in the same order under every
                // column. A new row must be added to all 20 inner switches, or the columns that
                // lack it throw for that row.
                switch (pitchResult) {
                    // None is the overall row and selects the Overall statistics. The other six
                    // rows select the block named after the pitch result.
                    case PitchSummaryReportRow.PitchResult.None:
                        return PitchSummaryReportStatistic.OverallTotal;
                    case PitchSummaryReportRow.PitchResult.Ball:
                        return PitchSummaryReportStatistic.BallTotal;
                    case PitchSummaryReportRow.PitchResult.Strike:
                        return PitchSummaryReportStatistic.StrikeTotal;
                    case PitchSummaryReportRow.PitchResult.Swing:
                        return PitchSummaryReportStatistic.SwingTotal;
                    case PitchSummaryReportRow.PitchResult.Miss:
                        return PitchSummaryReportStatistic.MissTotal;
                    case PitchSummaryReportRow.PitchResult.Chase:
                        return PitchSummaryReportStatistic.ChaseTotal;
                    case PitchSummaryReportRow.PitchResult.BIP:
                        return PitchSummaryReportStatistic.BipTotal;
                    default:
                        // Type.Name of a nested type leaves out the outer type, so this message
                        // reads "PitchResult 'X' is not supported." without PitchSummaryReportRow
                        // in front.
                        throw new NotSupportedException($"{pitchResult.GetType().Name} '{pitchResult}' is not supported.");
                }
            // Every path of the inner switch above returns or throws, so control can never reach
            // the next case label. C# would reject the outer case section otherwise, so any new
            // inner case must also end in return or throw.
            case PitchSummaryReportColumn.PitcherAhead:
                switch (pitchResult) {
                    case PitchSummaryReportRow.PitchResult.None:
                        // IsPlayerAhead is called once per call, inside the row case that is
                        // taken, and always with the role passed in. The row only decides which
                        // Ahead/Behind pair is offered; the role decides between the two.
                        return PlayerFilter.IsPlayerAhead(role) ? PitchSummaryReportStatistic.OverallAhead : PitchSummaryReportStatistic.OverallBehind;
                    case PitchSummaryReportRow.PitchResult.Ball:
                        return PlayerFilter.IsPlayerAhead(role) ? PitchSummaryReportStatistic.BallAhead : PitchSummaryReportStatistic.BallBehind;
                    case PitchSummaryReportRow.PitchResult.Strike:
                        return PlayerFilter.IsPlayerAhead(role) ? PitchSummaryReportStatistic.StrikeAhead : PitchSummaryReportStatistic.StrikeBehind;
                    case PitchSummaryReportRow.PitchResult.Swing:
                        return PlayerFilter.IsPlayerAhead(role) ? PitchSummaryReportStatistic.SwingAhead : PitchSummaryReportStatistic.SwingBehind;
                    case PitchSummaryReportRow.PitchResult.Miss:
                        return PlayerFilter.IsPlayerAhead(role) ? PitchSummaryReportStatistic.MissAhead : PitchSummaryReportStatistic.MissBehind;
                    case PitchSummaryReportRow.PitchResult.Chase:
                        return PlayerFilter.IsPlayerAhead(role) ? PitchSummaryReportStatistic.ChaseAhead : PitchSummaryReportStatistic.ChaseBehind;
                    case PitchSummaryReportRow.PitchResult.BIP:
                        return PlayerFilter.IsPlayerAhead(role) ? PitchSummaryReportStatistic.BipAhead : PitchSummaryReportStatistic.BipBehind;
                    default:
                        throw new NotSupportedException($"{pitchResult.GetType().Name} '{pitchResult}' is not supported.");
                }
            // This block mirrors the PitcherAhead block with every pair reversed. For example,
            // with a role for which IsPlayerAhead returns false, HitterAhead on the Swing row
            // gives SwingAhead, while PitcherAhead on the same row gives SwingBehind.
            case PitchSummaryReportColumn.HitterAhead:
                switch (pitchResult) {
                    case PitchSummaryReportRow.PitchResult.None:
                        return PlayerFilter.IsPlayerAhead(role) ? PitchSummaryReportStatistic.OverallBehind : PitchSummaryReportStatistic.OverallAhead;
                    case PitchSummaryReportRow.PitchResult.Ball:
                        return PlayerFilter.IsPlayerAhead(role) ? PitchSummaryReportStatistic.BallBehind : PitchSummaryReportStatistic.BallAhead;
                    case PitchSummaryReportRow.PitchResult.Strike:
                        return PlayerFilter.IsPlayerAhead(role) ? PitchSummaryReportStatistic.StrikeBehind : PitchSummaryReportStatistic.StrikeAhead;
                    case PitchSummaryReportRow.PitchResult.Swing:
                        return PlayerFilter.IsPlayerAhead(role) ? PitchSummaryReportStatistic.SwingBehind : PitchSummaryReportStatistic.SwingAhead;
                    case PitchSummaryReportRow.PitchResult.Miss:
                        return PlayerFilter.IsPlayerAhead(role) ? PitchSummaryReportStatistic.MissBehind : PitchSummaryReportStatistic.MissAhead;
                    case PitchSummaryReportRow.PitchResult.Chase:
                        return PlayerFilter.IsPlayerAhead(role) ? PitchSummaryReportStatistic.ChaseBehind : PitchSummaryReportStatistic.ChaseAhead;
                    case PitchSummaryReportRow.PitchResult.BIP:
                        return PlayerFilter.IsPlayerAhead(role) ? PitchSummaryReportStatistic.BipBehind : PitchSummaryReportStatistic.BipAhead;
                    default:
                        throw new NotSupportedException($"{pitchResult.GetType().Name} '{pitchResult}' is not supported.");
                }
            // HittersCount, Even and all the columns after it ignore the role, so IsPlayerAhead is
            // not called for them.
            case PitchSummaryReportColumn.HittersCount:
                switch (pitchResult) {
                    case PitchSummaryReportRow.PitchResult.None:
                        return PitchSummaryReportStatistic.OverallHittersCount;
                    case PitchSummaryReportRow.PitchResult.Ball:
                        return PitchSummaryReportStatistic.BallHittersCount;
                    case PitchSummaryReportRow.PitchResult.Strike:
                        return PitchSummaryReportStatistic.StrikeHittersCount;
                    case PitchSummaryReportRow.PitchResult.Swing:
                        return PitchSummaryReportStatistic.SwingHittersCount;
                    case PitchSummaryReportRow.PitchResult.Miss:
                        return PitchSummaryReportStatistic.MissHittersCount;
                    case PitchSummaryReportRow.PitchResult.Chase:
                        return PitchSummaryReportStatistic.ChaseHittersCount;
                    case PitchSummaryReportRow.PitchResult.BIP:
                        return PitchSummaryReportStatistic.BipHittersCount;
                    default:
                        throw new NotSupportedException($"{pitchResult.GetType().Name} '{pitchResult}' is not supported.");
                }
            case PitchSummaryReportColumn.Even:
                switch (pitchResult) {
                    case PitchSummaryReportRow.PitchResult.None:
                        return PitchSummaryReportStatistic.OverallEven;
                    case PitchSummaryReportRow.PitchResult.Ball:
                        return PitchSummaryReportStatistic.BallEven;
                    case PitchSummaryReportRow.PitchResult.Strike:
                        return PitchSummaryReportStatistic.StrikeEven;
                    case PitchSummaryReportRow.PitchResult.Swing:
                        return PitchSummaryReportStatistic.SwingEven;
                    case PitchSummaryReportRow.PitchResult.Miss:
                        return PitchSummaryReportStatistic.MissEven;
                    case PitchSummaryReportRow.PitchResult.Chase:
                        return PitchSummaryReportStatistic.ChaseEven;
                    case PitchSummaryReportRow.PitchResult.BIP:
                        return PitchSummaryReportStatistic.BipEven;
                    default:
                        throw new NotSupportedException($"{pitchResult.GetType().Name} '{pitchResult}' is not supported.");
                }
            // Strikes2 gives the TwoStrikes statistic of the row's block, for example
            // BallTwoStrikes for the Ball row.
            case PitchSummaryReportColumn.Strikes2:
                switch (pitchResult) {
                    case PitchSummaryReportRow.PitchResult.None:
                        return PitchSummaryReportStatistic.OverallTwoStrikes;
                    case PitchSummaryReportRow.PitchResult.Ball:
                        return PitchSummaryReportStatistic.BallTwoStrikes;
                    case PitchSummaryReportRow.PitchResult.Strike:
                        return PitchSummaryReportStatistic.StrikeTwoStrikes;
                    case PitchSummaryReportRow.PitchResult.Swing:
                        return PitchSummaryReportStatistic.SwingTwoStrikes;
                    case PitchSummaryReportRow.PitchResult.Miss:
                        return PitchSummaryReportStatistic.MissTwoStrikes;
                    case PitchSummaryReportRow.PitchResult.Chase:
                        return PitchSummaryReportStatistic.ChaseTwoStrikes;
                    case PitchSummaryReportRow.PitchResult.BIP:
                        return PitchSummaryReportStatistic.BipTwoStrikes;
                    default:
                        throw new NotSupportedException($"{pitchResult.GetType().Name} '{pitchResult}' is not supported.");
                }
            // The column writes the excluded count as digits. The statistics shorten it to
            // ExclThreeTwo, whereas the pickoff statistic spells it out as ExcludingThreeTwo.
            case PitchSummaryReportColumn.Strikes2Excluding32:
                switch (pitchResult) {
                    case PitchSummaryReportRow.PitchResult.None:
                        return PitchSummaryReportStatistic.OverallTwoStrikesExclThreeTwo;
                    case PitchSummaryReportRow.PitchResult.Ball:
                        return PitchSummaryReportStatistic.BallTwoStrikesExclThreeTwo;
                    case PitchSummaryReportRow.PitchResult.Strike:
                        return PitchSummaryReportStatistic.StrikeTwoStrikesExclThreeTwo;
                    case PitchSummaryReportRow.PitchResult.Swing:
                        return PitchSummaryReportStatistic.SwingTwoStrikesExclThreeTwo;
                    case PitchSummaryReportRow.PitchResult.Miss:
                        return PitchSummaryReportStatistic.MissTwoStrikesExclThreeTwo;
                    case PitchSummaryReportRow.PitchResult.Chase:
                        return PitchSummaryReportStatistic.ChaseTwoStrikesExclThreeTwo;
                    case PitchSummaryReportRow.PitchResult.BIP:
                        return PitchSummaryReportStatistic.BipTwoStrikesExclThreeTwo;
                    default:
                        throw new NotSupportedException($"{pitchResult.GetType().Name} '{pitchResult}' is not supported.");
                }
            // FPS selects the FirstPitchStrikes statistic of each row's block, for example
            // BallFirstPitchStrikes for the Ball row. This column has a full block here.
            case PitchSummaryReportColumn.FPS:
                switch (pitchResult) {
                    case PitchSummaryReportRow.PitchResult.None:
                        return PitchSummaryReportStatistic.OverallFirstPitchStrikes;
                    case PitchSummaryReportRow.PitchResult.Ball:
                        return PitchSummaryReportStatistic.BallFirstPitchStrikes;
                    case PitchSummaryReportRow.PitchResult.Strike:
                        return PitchSummaryReportStatistic.StrikeFirstPitchStrikes;
                    case PitchSummaryReportRow.PitchResult.Swing:
                        return PitchSummaryReportStatistic.SwingFirstPitchStrikes;
                    case PitchSummaryReportRow.PitchResult.Miss:
                        return PitchSummaryReportStatistic.MissFirstPitchStrikes;
                    case PitchSummaryReportRow.PitchResult.Chase:
                        return PitchSummaryReportStatistic.ChaseFirstPitchStrikes;
                    case PitchSummaryReportRow.PitchResult.BIP:
                        return PitchSummaryReportStatistic.BipFirstPitchStrikes;
                    default:
                        throw new NotSupportedException($"{pitchResult.GetType().Name} '{pitchResult}' is not supported.");
                }
            // The exact counts use the same digit-to-word naming as the other mappings. Worked
            // example: Count21 on the Chase row passes the outer case for Count21, then the inner
            // Chase case, and returns ChaseTwoOne.
            case PitchSummaryReportColumn.Count00:
                switch (pitchResult) {
                    case PitchSummaryReportRow.PitchResult.None:
                        return PitchSummaryReportStatistic.OverallZeroZero;
                    case PitchSummaryReportRow.PitchResult.Ball:
                        return PitchSummaryReportStatistic.BallZeroZero;
                    case PitchSummaryReportRow.PitchResult.Strike:
                        return PitchSummaryReportStatistic.StrikeZeroZero;
                    case PitchSummaryReportRow.PitchResult.Swing:
                        return PitchSummaryReportStatistic.SwingZeroZero;
                    case PitchSummaryReportRow.PitchResult.Miss:
                        return PitchSummaryReportStatistic.MissZeroZero;
                    case PitchSummaryReportRow.PitchResult.Chase:
                        return PitchSummaryReportStatistic.ChaseZeroZero;
                    case PitchSummaryReportRow.PitchResult.BIP:
                        return PitchSummaryReportStatistic.BipZeroZero;
                    default:
                        throw new NotSupportedException($"{pitchResult.GetType().Name} '{pitchResult}' is not supported.");
                }
            case PitchSummaryReportColumn.Count01:
                switch (pitchResult) {
                    case PitchSummaryReportRow.PitchResult.None:
                        return PitchSummaryReportStatistic.OverallZeroOne;
                    case PitchSummaryReportRow.PitchResult.Ball:
                        return PitchSummaryReportStatistic.BallZeroOne;
                    case PitchSummaryReportRow.PitchResult.Strike:
                        return PitchSummaryReportStatistic.StrikeZeroOne;
                    case PitchSummaryReportRow.PitchResult.Swing:
                        return PitchSummaryReportStatistic.SwingZeroOne;
                    case PitchSummaryReportRow.PitchResult.Miss:
                        return PitchSummaryReportStatistic.MissZeroOne;
                    case PitchSummaryReportRow.PitchResult.Chase:
                        return PitchSummaryReportStatistic.ChaseZeroOne;
                    case PitchSummaryReportRow.PitchResult.BIP:
                        return PitchSummaryReportStatistic.BipZeroOne;
                    default:
                        throw new NotSupportedException($"{pitchResult.GetType().Name} '{pitchResult}' is not supported.");
                }
            case PitchSummaryReportColumn.Count02:
                switch (pitchResult) {
                    case PitchSummaryReportRow.PitchResult.None:
                        return PitchSummaryReportStatistic.OverallZeroTwo;
                    case PitchSummaryReportRow.PitchResult.Ball:
                        return PitchSummaryReportStatistic.BallZeroTwo;
                    case PitchSummaryReportRow.PitchResult.Strike:
                        return PitchSummaryReportStatistic.StrikeZeroTwo;
                    case PitchSummaryReportRow.PitchResult.Swing:
                        return PitchSummaryReportStatistic.SwingZeroTwo;
                    case PitchSummaryReportRow.PitchResult.Miss:
                        return PitchSummaryReportStatistic.MissZeroTwo;
                    case PitchSummaryReportRow.PitchResult.Chase:
                        return PitchSummaryReportStatistic.ChaseZeroTwo;
                    case PitchSummaryReportRow.PitchResult.BIP:
                        return PitchSummaryReportStatistic.BipZeroTwo;
                    default:
                        throw new NotSupportedException($"{pitchResult.GetType().Name} '{pitchResult}' is not supported.");
                }
            case PitchSummaryReportColumn.Count10:
                switch (pitchResult) {
                    case PitchSummaryReportRow.PitchResult.None:
                        return PitchSummaryReportStatistic.OverallOneZero;
                    case PitchSummaryReportRow.PitchResult.Ball:
                        return PitchSummaryReportStatistic.BallOneZero;
                    case PitchSummaryReportRow.PitchResult.Strike:
                        return PitchSummaryReportStatistic.StrikeOneZero;
                    case PitchSummaryReportRow.PitchResult.Swing:
                        return PitchSummaryReportStatistic.SwingOneZero;
                    case PitchSummaryReportRow.PitchResult.Miss:
                        return PitchSummaryReportStatistic.MissOneZero;
                    case PitchSummaryReportRow.PitchResult.Chase:
                        return PitchSummaryReportStatistic.ChaseOneZero;
                    case PitchSummaryReportRow.PitchResult.BIP:
                        return PitchSummaryReportStatistic.BipOneZero;
                    default:
                        throw new NotSupportedException($"{pitchResult.GetType().Name} '{pitchResult}' is not supported.");
                }
            // Count11 on the None row gives OverallOneOne, and on the BIP row it gives BipOneOne.
            case PitchSummaryReportColumn.Count11:
                switch (pitchResult) {
                    case PitchSummaryReportRow.PitchResult.None:
                        return PitchSummaryReportStatistic.OverallOneOne;
                    case PitchSummaryReportRow.PitchResult.Ball:
                        return PitchSummaryReportStatistic.BallOneOne;
                    case PitchSummaryReportRow.PitchResult.Strike:
                        return PitchSummaryReportStatistic.StrikeOneOne;
                    case PitchSummaryReportRow.PitchResult.Swing:
                        return PitchSummaryReportStatistic.SwingOneOne;
                    case PitchSummaryReportRow.PitchResult.Miss:
                        return PitchSummaryReportStatistic.MissOneOne;
                    case PitchSummaryReportRow.PitchResult.Chase:
                        return PitchSummaryReportStatistic.ChaseOneOne;
                    case PitchSummaryReportRow.PitchResult.BIP:
                        return PitchSummaryReportStatistic.BipOneOne;
                    default:
                        throw new NotSupportedException($"{pitchResult.GetType().Name} '{pitchResult}' is not supported.");
                }
            case PitchSummaryReportColumn.Count12:
                switch (pitchResult) {
                    case PitchSummaryReportRow.PitchResult.None:
                        return PitchSummaryReportStatistic.OverallOneTwo;
                    case PitchSummaryReportRow.PitchResult.Ball:
                        return PitchSummaryReportStatistic.BallOneTwo;
                    case PitchSummaryReportRow.PitchResult.Strike:
                        return PitchSummaryReportStatistic.StrikeOneTwo;
                    case PitchSummaryReportRow.PitchResult.Swing:
                        return PitchSummaryReportStatistic.SwingOneTwo;
                    case PitchSummaryReportRow.PitchResult.Miss:
                        return PitchSummaryReportStatistic.MissOneTwo;
                    case PitchSummaryReportRow.PitchResult.Chase:
                        return PitchSummaryReportStatistic.ChaseOneTwo;
                    case PitchSummaryReportRow.PitchResult.BIP:
                        return PitchSummaryReportStatistic.BipOneTwo;
                    default:
                        throw new NotSupportedException($"{pitchResult.GetType().Name} '{pitchResult}' is not supported.");
                }
            case PitchSummaryReportColumn.Count20:
                switch (pitchResult) {
                    case PitchSummaryReportRow.PitchResult.None:
                        return PitchSummaryReportStatistic.OverallTwoZero;
                    case PitchSummaryReportRow.PitchResult.Ball:
                        return PitchSummaryReportStatistic.BallTwoZero;
                    case PitchSummaryReportRow.PitchResult.Strike:
                        return PitchSummaryReportStatistic.StrikeTwoZero;
                    case PitchSummaryReportRow.PitchResult.Swing:
                        return PitchSummaryReportStatistic.SwingTwoZero;
                    case PitchSummaryReportRow.PitchResult.Miss:
                        return PitchSummaryReportStatistic.MissTwoZero;
                    case PitchSummaryReportRow.PitchResult.Chase:
                        return PitchSummaryReportStatistic.ChaseTwoZero;
                    case PitchSummaryReportRow.PitchResult.BIP:
                        return PitchSummaryReportStatistic.BipTwoZero;
                    default:
                        throw new NotSupportedException($"{pitchResult.GetType().Name} '{pitchResult}' is not supported.");
                }
            case PitchSummaryReportColumn.Count21:
                switch (pitchResult) {
                    case PitchSummaryReportRow.PitchResult.None:
                        return PitchSummaryReportStatistic.OverallTwoOne;
                    case PitchSummaryReportRow.PitchResult.Ball:
                        return PitchSummaryReportStatistic.BallTwoOne;
                    case PitchSummaryReportRow.PitchResult.Strike:
                        return PitchSummaryReportStatistic.StrikeTwoOne;
                    case PitchSummaryReportRow.PitchResult.Swing:
                        return PitchSummaryReportStatistic.SwingTwoOne;
                    case PitchSummaryReportRow.PitchResult.Miss:
                        return PitchSummaryReportStatistic.MissTwoOne;
                    case PitchSummaryReportRow.PitchResult.Chase:
                        return PitchSummaryReportStatistic.ChaseTwoOne;
                    case PitchSummaryReportRow.PitchResult.BIP:
                        return PitchSummaryReportStatistic.BipTwoOne;
                    default:
                        throw new NotSupportedException($"{pitchResult.GetType().Name} '{pitchResult}' is not supported.");
                }
            case PitchSummaryReportColumn.Count22:
                switch (pitchResult) {
                    case PitchSummaryReportRow.PitchResult.None:
                        return PitchSummaryReportStatistic.OverallTwoTwo;
                    case PitchSummaryReportRow.PitchResult.Ball:
                        return PitchSummaryReportStatistic.BallTwoTwo;
                    case PitchSummaryReportRow.PitchResult.Strike:
                        return PitchSummaryReportStatistic.StrikeTwoTwo;
                    case PitchSummaryReportRow.PitchResult.Swing:
                        return PitchSummaryReportStatistic.SwingTwoTwo;
                    case PitchSummaryReportRow.PitchResult.Miss:
                        return PitchSummaryReportStatistic.MissTwoTwo;
                    case PitchSummaryReportRow.PitchResult.Chase:
                        return PitchSummaryReportStatistic.ChaseTwoTwo;
                    case PitchSummaryReportRow.PitchResult.BIP:
                        return PitchSummaryReportStatistic.BipTwoTwo;
                    default:
                        throw new NotSupportedException($"{pitchResult.GetType().Name} '{pitchResult}' is not supported.");
                }
            case PitchSummaryReportColumn.Count30:
                switch (pitchResult) {
                    case PitchSummaryReportRow.PitchResult.None:
                        return PitchSummaryReportStatistic.OverallThreeZero;
                    case PitchSummaryReportRow.PitchResult.Ball:
                        return PitchSummaryReportStatistic.BallThreeZero;
                    case PitchSummaryReportRow.PitchResult.Strike:
                        return PitchSummaryReportStatistic.StrikeThreeZero;
                    case PitchSummaryReportRow.PitchResult.Swing:
                        return PitchSummaryReportStatistic.SwingThreeZero;
                    case PitchSummaryReportRow.PitchResult.Miss:
                        return PitchSummaryReportStatistic.MissThreeZero;
                    case PitchSummaryReportRow.PitchResult.Chase:
                        return PitchSummaryReportStatistic.ChaseThreeZero;
                    case PitchSummaryReportRow.PitchResult.BIP:
                        return PitchSummaryReportStatistic.BipThreeZero;
                    default:
                        throw new NotSupportedException($"{pitchResult.GetType().Name} '{pitchResult}' is not supported.");
                }
            case PitchSummaryReportColumn.Count31:
                switch (pitchResult) {
                    case PitchSummaryReportRow.PitchResult.None:
                        return PitchSummaryReportStatistic.OverallThreeOne;
                    case PitchSummaryReportRow.PitchResult.Ball:
                        return PitchSummaryReportStatistic.BallThreeOne;
                    case PitchSummaryReportRow.PitchResult.Strike:
                        return PitchSummaryReportStatistic.StrikeThreeOne;
                    case PitchSummaryReportRow.PitchResult.Swing:
                        return PitchSummaryReportStatistic.SwingThreeOne;
                    case PitchSummaryReportRow.PitchResult.Miss:
                        return PitchSummaryReportStatistic.MissThreeOne;
                    case PitchSummaryReportRow.PitchResult.Chase:
                        return PitchSummaryReportStatistic.ChaseThreeOne;
                    case PitchSummaryReportRow.PitchResult.BIP:
                        return PitchSummaryReportStatistic.BipThreeOne;
                    default:
                        throw new NotSupportedException($"{pitchResult.GetType().Name} '{pitchResult}' is not supported.");
                }
            // Count32 is the last column. Its block ends the outer switch before the default.
            case PitchSummaryReportColumn.Count32:
                switch (pitchResult) {
                    case PitchSummaryReportRow.PitchResult.None:
                        return PitchSummaryReportStatistic.OverallThreeTwo;
                    case PitchSummaryReportRow.PitchResult.Ball:
                        return PitchSummaryReportStatistic.BallThreeTwo;
                    case PitchSummaryReportRow.PitchResult.Strike:
                        return PitchSummaryReportStatistic.StrikeThreeTwo;
                    case PitchSummaryReportRow.PitchResult.Swing:
                        return PitchSummaryReportStatistic.SwingThreeTwo;
                    case PitchSummaryReportRow.PitchResult.Miss:
                        return PitchSummaryReportStatistic.MissThreeTwo;
                    case PitchSummaryReportRow.PitchResult.Chase:
                        return PitchSummaryReportStatistic.ChaseThreeTwo;
                    case PitchSummaryReportRow.PitchResult.BIP:
                        return PitchSummaryReportStatistic.BipThreeTwo;
                    default:
                        throw new NotSupportedException($"{pitchResult.GetType().Name} '{pitchResult}' is not supported.");
                }
            default:
                // The column is matched before the row is looked at. A call with both an unknown
                // column and an unknown row therefore reports the column, with
                // PitchSummaryReportColumn in the message.
                throw new NotSupportedException($"{value.GetType().Name} '{value}' is not supported.");
        }
    }

    /// <summary>
    /// Maps a throwing column to its statistic: each throw target (first, second or third base, home,
    /// cutoff) by the result of the play.
    /// </summary>
    public static ThrowingReportStatistic ToThrowingReportStatistic(this ThrowingReportColumn value) {
        // There are four result groups (Overall, BIPSafe, BIPOuts and BIPThrowingError), each with
        // six targets: AllThrows, ToFirstBase, ToSecondBase, ToThirdBase, ToHome and ToCutoff.
        // That makes 24 cases, and no role is involved.
        switch (value) {
            case ThrowingReportColumn.OverallAllThrows:
                return ThrowingReportStatistic.OverallAllThrows;
            // The base names become base numbers in the statistic. ToFirstBase gives To1B,
            // ToSecondBase gives To2B and ToThirdBase gives To3B; ToHome and ToCutoff keep their
            // names.
            case ThrowingReportColumn.OverallToFirstBase:
                return ThrowingReportStatistic.OverallTo1B;
            case ThrowingReportColumn.OverallToSecondBase:
                return ThrowingReportStatistic.OverallTo2B;
            case ThrowingReportColumn.OverallToThirdBase:
                return ThrowingReportStatistic.OverallTo3B;
            case ThrowingReportColumn.OverallToHome:
                return ThrowingReportStatistic.OverallToHome;
            case ThrowingReportColumn.OverallToCutoff:
                return ThrowingReportStatistic.OverallToCutoff;
            // BIPSafe becomes BipSafe, with the same casing change as in the other statistics.
            case ThrowingReportColumn.BIPSafeAllThrows:
                return ThrowingReportStatistic.BipSafeAllThrows;
            case ThrowingReportColumn.BIPSafeToFirstBase:
                return ThrowingReportStatistic.BipSafeTo1B;
            case ThrowingReportColumn.BIPSafeToSecondBase:
                return ThrowingReportStatistic.BipSafeTo2B;
            case ThrowingReportColumn.BIPSafeToThirdBase:
                return ThrowingReportStatistic.BipSafeTo3B;
            case ThrowingReportColumn.BIPSafeToHome:
                return ThrowingReportStatistic.BipSafeToHome;
            case ThrowingReportColumn.BIPSafeToCutoff:
                return ThrowingReportStatistic.BipSafeToCutoff;
            // The column group is plural, BIPOuts, and the statistic is singular, BipOut.
            // BIPOutsToHome gives BipOutToHome.
            case ThrowingReportColumn.BIPOutsAllThrows:
                return ThrowingReportStatistic.BipOutAllThrows;
            case ThrowingReportColumn.BIPOutsToFirstBase:
                return ThrowingReportStatistic.BipOutTo1B;
            case ThrowingReportColumn.BIPOutsToSecondBase:
                return ThrowingReportStatistic.BipOutTo2B;
            case ThrowingReportColumn.BIPOutsToThirdBase:
                return ThrowingReportStatistic.BipOutTo3B;
            case ThrowingReportColumn.BIPOutsToHome:
                return ThrowingReportStatistic.BipOutToHome;
            case ThrowingReportColumn.BIPOutsToCutoff:
                return ThrowingReportStatistic.BipOutToCutoff;
            // BIPThrowingError becomes BipThrowingError, the last group; each target maps as in
            // the groups above.
            case ThrowingReportColumn.BIPThrowingErrorAllThrows:
                return ThrowingReportStatistic.BipThrowingErrorAllThrows;
            case ThrowingReportColumn.BIPThrowingErrorToFirstBase:
                return ThrowingReportStatistic.BipThrowingErrorTo1B;
            case ThrowingReportColumn.BIPThrowingErrorToSecondBase:
                return ThrowingReportStatistic.BipThrowingErrorTo2B;
            case ThrowingReportColumn.BIPThrowingErrorToThirdBase:
                return ThrowingReportStatistic.BipThrowingErrorTo3B;
            case ThrowingReportColumn.BIPThrowingErrorToHome:
                return ThrowingReportStatistic.BipThrowingErrorToHome;
            // BIPThrowingErrorToCutoff is the last of the 24 cases.
            case ThrowingReportColumn.BIPThrowingErrorToCutoff:
                return ThrowingReportStatistic.BipThrowingErrorToCutoff;
            default:
                // An unlisted throwing column throws with ThrowingReportColumn and its value in
                // the message.
                throw new NotSupportedException($"{value.GetType().Name} '{value}' is not supported.");
        }
    }

    /// <summary>
    /// Maps a base-running column to its statistic: each count split (the first pitch is the 0-0
    /// count) by attempts, steals, caught stealing, runner going and defensive indifference. The
    /// ahead and behind columns depend on the role as in ToPitchReportStatistic.
    /// </summary>
    public static BaseRunningStatistic ToBaserunningReportStatistic(this BaserunningReportColumn value, string role) {
        // Each column is a count split followed by one of five measures: SBAttempts, SB, CS,
        // RunnerGoing and DefensiveIndifference. The statistic keeps the split and shortens the
        // measure to SbAttempts, Sb, Cs, Rg or Di. There are 19 splits, giving 95 cases.
        switch (value) {
            // The Overall split covers every count and ignores the role.
            case BaserunningReportColumn.OverallSBAttempts:
                return BaseRunningStatistic.OverallSbAttempts;
            case BaserunningReportColumn.OverallSB:
                return BaseRunningStatistic.OverallSb;
            case BaserunningReportColumn.OverallCS:
                return BaseRunningStatistic.OverallCs;
            case BaserunningReportColumn.OverallRunnerGoing:
                return BaseRunningStatistic.OverallRg;
            case BaserunningReportColumn.OverallDefensiveIndifference:
                return BaseRunningStatistic.OverallDi;
            // The PitcherAheadInCount prefix is dropped in the statistic. The role decides whether
            // it becomes Ahead or Behind, so OverallSb and the ahead splits come from different
            // statistics.
            case BaserunningReportColumn.PitcherAheadInCountSBAttempts:
                // The role is read only for the ten PitcherAheadInCount and HitterAheadInCount
                // columns. IsPlayerAhead is called once per call of this method, and only on those
                // paths.
                return PlayerFilter.IsPlayerAhead(role) ? BaseRunningStatistic.AheadSbAttempts : BaseRunningStatistic.BehindSbAttempts;
            case BaserunningReportColumn.PitcherAheadInCountSB:
                return PlayerFilter.IsPlayerAhead(role) ? BaseRunningStatistic.AheadSb : BaseRunningStatistic.BehindSb;
            case BaserunningReportColumn.PitcherAheadInCountCS:
                return PlayerFilter.IsPlayerAhead(role) ? BaseRunningStatistic.AheadCs : BaseRunningStatistic.BehindCs;
            case BaserunningReportColumn.PitcherAheadInCountRunnerGoing:
                return PlayerFilter.IsPlayerAhead(role) ? BaseRunningStatistic.AheadRg : BaseRunningStatistic.BehindRg;
            case BaserunningReportColumn.PitcherAheadInCountDefensiveIndifference:
                return PlayerFilter.IsPlayerAhead(role) ? BaseRunningStatistic.AheadDi : BaseRunningStatistic.BehindDi;
            // The HitterAheadInCount block mirrors the PitcherAheadInCount block with every pair
            // reversed. For one role the two columns of a measure never return the same statistic;
            // for example, HitterAheadInCountCS gives BehindCs when IsPlayerAhead returns true.
            case BaserunningReportColumn.HitterAheadInCountSBAttempts:
                return PlayerFilter.IsPlayerAhead(role) ? BaseRunningStatistic.BehindSbAttempts : BaseRunningStatistic.AheadSbAttempts;
            case BaserunningReportColumn.HitterAheadInCountSB:
                return PlayerFilter.IsPlayerAhead(role) ? BaseRunningStatistic.BehindSb : BaseRunningStatistic.AheadSb;
            case BaserunningReportColumn.HitterAheadInCountCS:
                return PlayerFilter.IsPlayerAhead(role) ? BaseRunningStatistic.BehindCs : BaseRunningStatistic.AheadCs;
            case BaserunningReportColumn.HitterAheadInCountRunnerGoing:
                return PlayerFilter.IsPlayerAhead(role) ? BaseRunningStatistic.BehindRg : BaseRunningStatistic.AheadRg;
            case BaserunningReportColumn.HitterAheadInCountDefensiveIndifference:
                return PlayerFilter.IsPlayerAhead(role) ? BaseRunningStatistic.BehindDi : BaseRunningStatistic.AheadDi;
            // HittersCount and every split after it map straight across, with no role lookup.
            case BaserunningReportColumn.HittersCountSBAttempts:
                return BaseRunningStatistic.HittersCountSbAttempts;
            case BaserunningReportColumn.HittersCountSB:
                return BaseRunningStatistic.HittersCountSb;
            case BaserunningReportColumn.HittersCountCS:
                return BaseRunningStatistic.HittersCountCs;
            case BaserunningReportColumn.HittersCountRunnerGoing:
                return BaseRunningStatistic.HittersCountRg;
            case BaserunningReportColumn.HittersCountDefensiveIndifference:
                return BaseRunningStatistic.HittersCountDi;
            case BaserunningReportColumn.TwoStrikesSBAttempts:
                return BaseRunningStatistic.TwoStrikesSbAttempts;
            case BaserunningReportColumn.TwoStrikesSB:
                return BaseRunningStatistic.TwoStrikesSb;
            case BaserunningReportColumn.TwoStrikesCS:
                return BaseRunningStatistic.TwoStrikesCs;
            case BaserunningReportColumn.TwoStrikesRunnerGoing:
                return BaseRunningStatistic.TwoStrikesRg;
            case BaserunningReportColumn.TwoStrikesDefensiveIndifference:
                return BaseRunningStatistic.TwoStrikesDi;
            // The column writes Excluding32 and the statistic writes ExclThreeTwo, as in the
            // pitch-summary statistics.
            case BaserunningReportColumn.TwoStrikesExcluding32SBAttempts:
                return BaseRunningStatistic.TwoStrikesExclThreeTwoSbAttempts;
            case BaserunningReportColumn.TwoStrikesExcluding32SB:
                return BaseRunningStatistic.TwoStrikesExclThreeTwoSb;
            case BaserunningReportColumn.TwoStrikesExcluding32CS:
                return BaseRunningStatistic.TwoStrikesExclThreeTwoCs;
            case BaserunningReportColumn.TwoStrikesExcluding32RunnerGoing:
                return BaseRunningStatistic.TwoStrikesExclThreeTwoRg;
            case BaserunningReportColumn.TwoStrikesExcluding32DefensiveIndifference:
                return BaseRunningStatistic.TwoStrikesExclThreeTwoDi;
            // Even keeps its name for all five measures.
            case BaserunningReportColumn.EvenSBAttempts:
                return BaseRunningStatistic.EvenSbAttempts;
            case BaserunningReportColumn.EvenSB:
                return BaseRunningStatistic.EvenSb;
            case BaserunningReportColumn.EvenCS:
                return BaseRunningStatistic.EvenCs;
            case BaserunningReportColumn.EvenRunnerGoing:
                return BaseRunningStatistic.EvenRg;
            case BaserunningReportColumn.EvenDefensiveIndifference:
                return BaseRunningStatistic.EvenDi;
            // The first-pitch split maps to the ZeroZero statistics. No case in this method has a
            // Count00 column; only the FirstPitch columns return the ZeroZero statistics.
            case BaserunningReportColumn.FirstPitchSBAttempts:
                return BaseRunningStatistic.ZeroZeroSbAttempts;
            case BaserunningReportColumn.FirstPitchSB:
                return BaseRunningStatistic.ZeroZeroSb;
            case BaserunningReportColumn.FirstPitchCS:
                return BaseRunningStatistic.ZeroZeroCs;
            case BaserunningReportColumn.FirstPitchRunnerGoing:
                return BaseRunningStatistic.ZeroZeroRg;
            case BaserunningReportColumn.FirstPitchDefensiveIndifference:
                return BaseRunningStatistic.ZeroZeroDi;
            // From here on, each exact count turns its digits into words, for example Count01SB
            // gives ZeroOneSb. The eleven counts from 01 to 32 each carry the five measures.
            case BaserunningReportColumn.Count01SBAttempts:
                return BaseRunningStatistic.ZeroOneSbAttempts;
            case BaserunningReportColumn.Count01SB:
                return BaseRunningStatistic.ZeroOneSb;
            case BaserunningReportColumn.Count01CS:
                return BaseRunningStatistic.ZeroOneCs;
            case BaserunningReportColumn.Count01RunnerGoing:
                return BaseRunningStatistic.ZeroOneRg;
            case BaserunningReportColumn.Count01DefensiveIndifference:
                return BaseRunningStatistic.ZeroOneDi;
            case BaserunningReportColumn.Count02SBAttempts:
                return BaseRunningStatistic.ZeroTwoSbAttempts;
            case BaserunningReportColumn.Count02SB:
                return BaseRunningStatistic.ZeroTwoSb;
            case BaserunningReportColumn.Count02CS:
                return BaseRunningStatistic.ZeroTwoCs;
            case BaserunningReportColumn.Count02RunnerGoing:
                return BaseRunningStatistic.ZeroTwoRg;
            case BaserunningReportColumn.Count02DefensiveIndifference:
                return BaseRunningStatistic.ZeroTwoDi;
            case BaserunningReportColumn.Count10SBAttempts:
                return BaseRunningStatistic.OneZeroSbAttempts;
            case BaserunningReportColumn.Count10SB:
                return BaseRunningStatistic.OneZeroSb;
            case BaserunningReportColumn.Count10CS:
                return BaseRunningStatistic.OneZeroCs;
            case BaserunningReportColumn.Count10RunnerGoing:
                return BaseRunningStatistic.OneZeroRg;
            case BaserunningReportColumn.Count10DefensiveIndifference:
                return BaseRunningStatistic.OneZeroDi;
            case BaserunningReportColumn.Count11SBAttempts:
                return BaseRunningStatistic.OneOneSbAttempts;
            case BaserunningReportColumn.Count11SB:
                return BaseRunningStatistic.OneOneSb;
            case BaserunningReportColumn.Count11CS:
                return BaseRunningStatistic.OneOneCs;
            case BaserunningReportColumn.Count11RunnerGoing:
                return BaseRunningStatistic.OneOneRg;
            case BaserunningReportColumn.Count11DefensiveIndifference:
                return BaseRunningStatistic.OneOneDi;
            case BaserunningReportColumn.Count12SBAttempts:
                return BaseRunningStatistic.OneTwoSbAttempts;
            case BaserunningReportColumn.Count12SB:
                return BaseRunningStatistic.OneTwoSb;
            case BaserunningReportColumn.Count12CS:
                return BaseRunningStatistic.OneTwoCs;
            case BaserunningReportColumn.Count12RunnerGoing:
                return BaseRunningStatistic.OneTwoRg;
            case BaserunningReportColumn.Count12DefensiveIndifference:
                return BaseRunningStatistic.OneTwoDi;
            case BaserunningReportColumn.Count20SBAttempts:
                return BaseRunningStatistic.TwoZeroSbAttempts;
            case BaserunningReportColumn.Count20SB:
                return BaseRunningStatistic.TwoZeroSb;
            case BaserunningReportColumn.Count20CS:
                return BaseRunningStatistic.TwoZeroCs;
            case BaserunningReportColumn.Count20RunnerGoing:
                return BaseRunningStatistic.TwoZeroRg;
            case BaserunningReportColumn.Count20DefensiveIndifference:
                return BaseRunningStatistic.TwoZeroDi;
            case BaserunningReportColumn.Count21SBAttempts:
                return BaseRunningStatistic.TwoOneSbAttempts;
            case BaserunningReportColumn.Count21SB:
                return BaseRunningStatistic.TwoOneSb;
            case BaserunningReportColumn.Count21CS:
                return BaseRunningStatistic.TwoOneCs;
            case BaserunningReportColumn.Count21RunnerGoing:
                return BaseRunningStatistic.TwoOneRg;
            case BaserunningReportColumn.Count21DefensiveIndifference:
                return BaseRunningStatistic.TwoOneDi;
            case BaserunningReportColumn.Count22SBAttempts:
                return BaseRunningStatistic.TwoTwoSbAttempts;
            case BaserunningReportColumn.Count22SB:
                return BaseRunningStatistic.TwoTwoSb;
            case BaserunningReportColumn.Count22CS:
                return BaseRunningStatistic.TwoTwoCs;
            case BaserunningReportColumn.Count22RunnerGoing:
                return BaseRunningStatistic.TwoTwoRg;
            case BaserunningReportColumn.Count22DefensiveIndifference:
                return BaseRunningStatistic.TwoTwoDi;
            case BaserunningReportColumn.Count30SBAttempts:
                return BaseRunningStatistic.ThreeZeroSbAttempts;
            case BaserunningReportColumn.Count30SB:
                return BaseRunningStatistic.ThreeZeroSb;
            case BaserunningReportColumn.Count30CS:
                return BaseRunningStatistic.ThreeZeroCs;
            case BaserunningReportColumn.Count30RunnerGoing:
                return BaseRunningStatistic.ThreeZeroRg;
            case BaserunningReportColumn.Count30DefensiveIndifference:
                return BaseRunningStatistic.ThreeZeroDi;
            case BaserunningReportColumn.Count31SBAttempts:
                return BaseRunningStatistic.ThreeOneSbAttempts;
            case BaserunningReportColumn.Count31SB:
                return BaseRunningStatistic.ThreeOneSb;
            case BaserunningReportColumn.Count31CS:
                return BaseRunningStatistic.ThreeOneCs;
            case BaserunningReportColumn.Count31RunnerGoing:
                return BaseRunningStatistic.ThreeOneRg;
            case BaserunningReportColumn.Count31DefensiveIndifference:
                return BaseRunningStatistic.ThreeOneDi;
            // Count32 gives the ThreeTwo statistics. It is the last split before the default.
            case BaserunningReportColumn.Count32SBAttempts:
                return BaseRunningStatistic.ThreeTwoSbAttempts;
            case BaserunningReportColumn.Count32SB:
                return BaseRunningStatistic.ThreeTwoSb;
            case BaserunningReportColumn.Count32CS:
                return BaseRunningStatistic.ThreeTwoCs;
            case BaserunningReportColumn.Count32RunnerGoing:
                return BaseRunningStatistic.ThreeTwoRg;
            case BaserunningReportColumn.Count32DefensiveIndifference:
                return BaseRunningStatistic.ThreeTwoDi;
            default:
                // An unlisted base-running column throws with BaserunningReportColumn and its
                // value in the message, whichever role was passed.
                throw new NotSupportedException($"{value.GetType().Name} '{value}' is not supported.");
        }
    }

    /// <summary>
    /// Maps a bunt-attempt column to its bunt statistic.
    /// </summary>
    public static BuntsReportStatistic ToBuntsAttemptsReportStatistic(this BuntAttemptsReportColumn value) {
        // The columns form three families. Overall has ShowingBunt, Offer, Result and BIP. The
        // sacrifice groups are All, Normal, Safety and Suicide, and the hit groups are All,
        // Standard, Drag and Push. Every case keeps its name apart from BIP becoming Bip.
        switch (value) {
            // The Overall group has its own measures, Offer and Result, which the sacrifice and
            // hit groups do not use.
            case BuntAttemptsReportColumn.OverallShowingBunt:
                return BuntsReportStatistic.OverallShowingBunt;
            case BuntAttemptsReportColumn.OverallOffer:
                return BuntsReportStatistic.OverallOffer;
            case BuntAttemptsReportColumn.OverallResult:
                return BuntsReportStatistic.OverallResult;
            case BuntAttemptsReportColumn.OverallBIP:
                return BuntsReportStatistic.OverallBip;
            // Each sacrifice group has five measures: ShowingBunt, Attempt, BIP, Success and
            // Other. The All group comes first, followed by the three kinds.
            case BuntAttemptsReportColumn.SacrificeBuntAttemptAllShowingBunt:
                return BuntsReportStatistic.SacrificeBuntAttemptAllShowingBunt;
            case BuntAttemptsReportColumn.SacrificeBuntAttemptAllAttempt:
                return BuntsReportStatistic.SacrificeBuntAttemptAllAttempt;
            // BIP becomes Bip in the statistic, as in the other methods:
            // SacrificeBuntAttemptAllBIP gives SacrificeBuntAttemptAllBip.
            case BuntAttemptsReportColumn.SacrificeBuntAttemptAllBIP:
                return BuntsReportStatistic.SacrificeBuntAttemptAllBip;
            case BuntAttemptsReportColumn.SacrificeBuntAttemptAllSuccess:
                return BuntsReportStatistic.SacrificeBuntAttemptAllSuccess;
            case BuntAttemptsReportColumn.SacrificeBuntAttemptAllOther:
                return BuntsReportStatistic.SacrificeBuntAttemptAllOther;
            case BuntAttemptsReportColumn.SacrificeBuntAttemptNormalShowingBunt:
                return BuntsReportStatistic.SacrificeBuntAttemptNormalShowingBunt;
            case BuntAttemptsReportColumn.SacrificeBuntAttemptNormalAttempt:
                return BuntsReportStatistic.SacrificeBuntAttemptNormalAttempt;
            case BuntAttemptsReportColumn.SacrificeBuntAttemptNormalBIP:
                return BuntsReportStatistic.SacrificeBuntAttemptNormalBip;
            case BuntAttemptsReportColumn.SacrificeBuntAttemptNormalSuccess:
                return BuntsReportStatistic.SacrificeBuntAttemptNormalSuccess;
            case BuntAttemptsReportColumn.SacrificeBuntAttemptNormalOther:
                return BuntsReportStatistic.SacrificeBuntAttemptNormalOther;
            case BuntAttemptsReportColumn.SacrificeBuntAttemptSafetyShowingBunt:
                return BuntsReportStatistic.SacrificeBuntAttemptSafetyShowingBunt;
            case BuntAttemptsReportColumn.SacrificeBuntAttemptSafetyAttempt:
                return BuntsReportStatistic.SacrificeBuntAttemptSafetyAttempt;
            case BuntAttemptsReportColumn.SacrificeBuntAttemptSafetyBIP:
                return BuntsReportStatistic.SacrificeBuntAttemptSafetyBip;
            case BuntAttemptsReportColumn.SacrificeBuntAttemptSafetySuccess:
                return BuntsReportStatistic.SacrificeBuntAttemptSafetySuccess;
            case BuntAttemptsReportColumn.SacrificeBuntAttemptSafetyOther:
                return BuntsReportStatistic.SacrificeBuntAttemptSafetyOther;
            // The Suicide group is the last sacrifice kind, and its five measures map the same way
            // as the others.
            case BuntAttemptsReportColumn.SacrificeBuntAttemptSuicideShowingBunt:
                return BuntsReportStatistic.SacrificeBuntAttemptSuicideShowingBunt;
            case BuntAttemptsReportColumn.SacrificeBuntAttemptSuicideAttempt:
                return BuntsReportStatistic.SacrificeBuntAttemptSuicideAttempt;
            case BuntAttemptsReportColumn.SacrificeBuntAttemptSuicideBIP:
                return BuntsReportStatistic.SacrificeBuntAttemptSuicideBip;
            case BuntAttemptsReportColumn.SacrificeBuntAttemptSuicideSuccess:
                return BuntsReportStatistic.SacrificeBuntAttemptSuicideSuccess;
            case BuntAttemptsReportColumn.SacrificeBuntAttemptSuicideOther:
                return BuntsReportStatistic.SacrificeBuntAttemptSuicideOther;
            // Each hit-bunt group has ShowingBunt, Attempt, BIP, Hit and Other. Hit takes the
            // place of the sacrifice groups' Success.
            case BuntAttemptsReportColumn.HitBuntAttemptAllShowingBunt:
                return BuntsReportStatistic.HitBuntAttemptAllShowingBunt;
            case BuntAttemptsReportColumn.HitBuntAttemptAllAttempt:
                return BuntsReportStatistic.HitBuntAttemptAllAttempt;
            case BuntAttemptsReportColumn.HitBuntAttemptAllBIP:
                return BuntsReportStatistic.HitBuntAttemptAllBip;
            case BuntAttemptsReportColumn.HitBuntAttemptAllHit:
                return BuntsReportStatistic.HitBuntAttemptAllHit;
            case BuntAttemptsReportColumn.HitBuntAttemptAllOther:
                return BuntsReportStatistic.HitBuntAttemptAllOther;
            case BuntAttemptsReportColumn.HitBuntAttemptStandardShowingBunt:
                return BuntsReportStatistic.HitBuntAttemptStandardShowingBunt;
            case BuntAttemptsReportColumn.HitBuntAttemptStandardAttempt:
                return BuntsReportStatistic.HitBuntAttemptStandardAttempt;
            case BuntAttemptsReportColumn.HitBuntAttemptStandardBIP:
                return BuntsReportStatistic.HitBuntAttemptStandardBip;
            case BuntAttemptsReportColumn.HitBuntAttemptStandardHit:
                return BuntsReportStatistic.HitBuntAttemptStandardHit;
            case BuntAttemptsReportColumn.HitBuntAttemptStandardOther:
                return BuntsReportStatistic.HitBuntAttemptStandardOther;
            // Drag and Push are the two named hit-bunt kinds after Standard, and each has the same
            // five measures.
            case BuntAttemptsReportColumn.HitBuntAttemptDragShowingBunt:
                return BuntsReportStatistic.HitBuntAttemptDragShowingBunt;
            case BuntAttemptsReportColumn.HitBuntAttemptDragAttempt:
                return BuntsReportStatistic.HitBuntAttemptDragAttempt;
            case BuntAttemptsReportColumn.HitBuntAttemptDragBIP:
                return BuntsReportStatistic.HitBuntAttemptDragBip;
            case BuntAttemptsReportColumn.HitBuntAttemptDragHit:
                return BuntsReportStatistic.HitBuntAttemptDragHit;
            case BuntAttemptsReportColumn.HitBuntAttemptDragOther:
                return BuntsReportStatistic.HitBuntAttemptDragOther;
            case BuntAttemptsReportColumn.HitBuntAttemptPushShowingBunt:
                return BuntsReportStatistic.HitBuntAttemptPushShowingBunt;
            case BuntAttemptsReportColumn.HitBuntAttemptPushAttempt:
                return BuntsReportStatistic.HitBuntAttemptPushAttempt;
            case BuntAttemptsReportColumn.HitBuntAttemptPushBIP:
                return BuntsReportStatistic.HitBuntAttemptPushBip;
            case BuntAttemptsReportColumn.HitBuntAttemptPushHit:
                return BuntsReportStatistic.HitBuntAttemptPushHit;
            case BuntAttemptsReportColumn.HitBuntAttemptPushOther:
                return BuntsReportStatistic.HitBuntAttemptPushOther;
            default:
                // An unlisted bunt column throws with BuntAttemptsReportColumn and its value in
                // the message.
                throw new NotSupportedException($"{value.GetType().Name} '{value}' is not supported.");
        }
    }
    /// <summary>
    /// Converts an at-bat event type to the API event type: the three pickoff kinds are the one
    /// Pickoff event, a lineup change is a Substitution and an intentional walk the automatic one.
    /// Unlike the methods above, an unlisted value throws ArgumentOutOfRangeException carrying the
    /// parameter name and the value.
    /// </summary>
    public static EventType ToEventType(this AtBatEventType value) {
        // Unlike the other methods, each case here assigns the result and breaks, and a single
        // return comes at the end. The default throws before that return, so result is always
        // assigned when it is read, which the compiler's definite-assignment check requires.
        EventType result;
        // Nine of the ten event types keep their meaning one to one. Only the pickoff types are
        // folded together.
        switch (value) {
            case AtBatEventType.Pitch:
                result = EventType.Pitch;
                break;
            // The three stacked labels share one body, so an attempt, a successful pickoff and a
            // pickoff error all become Pickoff. From the result alone a caller cannot tell which
            // of the three it was.
            case AtBatEventType.PickOffAttempt:
            case AtBatEventType.PickOff:
            case AtBatEventType.PickOffError:
                result = EventType.Pickoff;
                break;
            // LineupChange is renamed to Substitution; the two enums use different words for the
            // same case.
            case AtBatEventType.LineupChange:
                result = EventType.Substitution;
                break;
            case AtBatEventType.Balk:
                result = EventType.Balk;
                break;
            // IntentionalWalk gives AutomaticIntentionalWalk. No case here produces any other kind
            // of intentional walk.
            case AtBatEventType.IntentionalWalk:
                result = EventType.AutomaticIntentionalWalk;
                break;
            case AtBatEventType.Challenge:
                result = EventType.Challenge;
                break;
            case AtBatEventType.InterruptionOfPlay:
                result = EventType.InterruptionOfPlay;
                break;
            case AtBatEventType.Replay:
                result = EventType.Replay;
                break;
            case AtBatEventType.Other:
                result = EventType.Other;
                break;
            // RunnerLeftEarly is the last listed type. The default below is the only path that
            // leaves without setting result.
            case AtBatEventType.RunnerLeftEarly:
                result = EventType.RunnerLeftEarly;
                break;
            default:
                // The parameter name is taken from nameof(value), so renaming the parameter keeps
                // it correct. ArgumentOutOfRangeException is not a NotSupportedException, so a
                // caller that catches only NotSupportedException from the other methods will not
                // catch this one; both derive from SystemException.
                throw new ArgumentOutOfRangeException(nameof(value),value,null);
        }
        // Reached only after a case has assigned result, because the default leaves by throwing.
        return result;
    }
}
