/*
 * Declares the value codes and property-only interfaces that describe baseball events: pitches,
 * batting stance, fielding, base running, pickoffs, play interruptions and report statistic rows.
 * No type here holds logic. Every enum is int-backed, so a stored or cast number maps to whichever
 * member has that value, and renumbering or inserting a member changes what existing numbers mean.
 * Several report-statistic enums are regular grids of groups times a fixed list of metrics, so a
 * member's value follows from its group index and metric position. Some enums share member names
 * or numbers with others without sharing the same numbering, so a cast between them can change the
 * meaning.
 */
using System.Collections.Generic;

using LanvaLix.Sport;
using LanvaLix.Sport.Baseball;

namespace LanvaLix.Baseball
{
    /// <summary>
    /// Twenty groups of five members, numbered group × 5 + metric, with the metrics in the order
    /// SbAttempts, Sb, Cs, Rg, Di at offsets 0–4. The groups run Overall, Ahead, Behind, Even,
    /// FirstPitchStrike, HittersCount, TwoStrikes, TwoStrikesExclThreeTwo, then twelve count
    /// groups. Example: ThreeTwo is group 19 and Di is offset 4, so ThreeTwoDi = 19 × 5 + 4 = 99.
    /// There is no None member, so default(BaseRunningStatistic) is OverallSbAttempts.
    /// </summary>
    public enum BaseRunningStatistic
    {
        OverallSbAttempts = 0,
        OverallSb = 1,
        OverallCs = 2,
        OverallRg = 3,
        OverallDi = 4,
        AheadSbAttempts = 5,
        AheadSb = 6,
        AheadCs = 7,
        AheadRg = 8,
        AheadDi = 9,
        BehindSbAttempts = 10,
        BehindSb = 11,
        BehindCs = 12,
        BehindRg = 13,
        BehindDi = 14,
        EvenSbAttempts = 15,
        EvenSb = 16,
        EvenCs = 17,
        EvenRg = 18,
        EvenDi = 19,
        FirstPitchStrikeSbAttempts = 20,
        FirstPitchStrikeSb = 21,
        FirstPitchStrikeCs = 22,
        FirstPitchStrikeRg = 23,
        FirstPitchStrikeDi = 24,
        HittersCountSbAttempts = 25,
        HittersCountSb = 26,
        HittersCountCs = 27,
        HittersCountRg = 28,
        HittersCountDi = 29,
        TwoStrikesSbAttempts = 30,
        TwoStrikesSb = 31,
        TwoStrikesCs = 32,
        TwoStrikesRg = 33,
        TwoStrikesDi = 34,
        TwoStrikesExclThreeTwoSbAttempts = 35,
        TwoStrikesExclThreeTwoSb = 36,
        TwoStrikesExclThreeTwoCs = 37,
        TwoStrikesExclThreeTwoRg = 38,
        TwoStrikesExclThreeTwoDi = 39,
        /// <summary>
        /// The count groups start at 40 = 8 × 5, with the first number running 0–3 and the second
        /// 0–2. Example: OneTwo is group 13, so OneTwoSbAttempts = 65.
        /// </summary>
        ZeroZeroSbAttempts = 40,
        ZeroZeroSb = 41,
        ZeroZeroCs = 42,
        ZeroZeroRg = 43,
        ZeroZeroDi = 44,
        ZeroOneSbAttempts = 45,
        ZeroOneSb = 46,
        ZeroOneCs = 47,
        ZeroOneRg = 48,
        ZeroOneDi = 49,
        ZeroTwoSbAttempts = 50,
        ZeroTwoSb = 51,
        ZeroTwoCs = 52,
        ZeroTwoRg = 53,
        ZeroTwoDi = 54,
        OneZeroSbAttempts = 55,
        OneZeroSb = 56,
        OneZeroCs = 57,
        OneZeroRg = 58,
        OneZeroDi = 59,
        OneOneSbAttempts = 60,
        OneOneSb = 61,
        OneOneCs = 62,
        OneOneRg = 63,
        OneOneDi = 64,
        OneTwoSbAttempts = 65,
        OneTwoSb = 66,
        OneTwoCs = 67,
        OneTwoRg = 68,
        OneTwoDi = 69,
        TwoZeroSbAttempts = 70,
        TwoZeroSb = 71,
        TwoZeroCs = 72,
        TwoZeroRg = 73,
        TwoZeroDi = 74,
        TwoOneSbAttempts = 75,
        TwoOneSb = 76,
        TwoOneCs = 77,
        TwoOneRg = 78,
        TwoOneDi = 79,
        TwoTwoSbAttempts = 80,
        TwoTwoSb = 81,
        TwoTwoCs = 82,
        TwoTwoRg = 83,
        TwoTwoDi = 84,
        ThreeZeroSbAttempts = 85,
        ThreeZeroSb = 86,
        ThreeZeroCs = 87,
        ThreeZeroRg = 88,
        ThreeZeroDi = 89,
        ThreeOneSbAttempts = 90,
        ThreeOneSb = 91,
        ThreeOneCs = 92,
        ThreeOneRg = 93,
        ThreeOneDi = 94,
        ThreeTwoSbAttempts = 95,
        ThreeTwoSb = 96,
        ThreeTwoCs = 97,
        ThreeTwoRg = 98,
        ThreeTwoDi = 99,
    }

    /// <summary>
    /// Numbering starts at 0, one below the BaseType member with the matching name, so a plain cast
    /// lands one base off. (BaseType)BaseThrownTo.SecondBase gives BaseType.First, and HomePlate
    /// (3) matches Home (4) only after adding 1.
    /// </summary>
    public enum BaseThrownTo
    {
        FirstBase = 0,
        SecondBase = 1,
        ThirdBase = 2,
        HomePlate = 3,
    }

    /// <summary>
    /// None holds 0, so default(BaseType) means no base, and First through Home occupy 1–4.
    /// </summary>
    public enum BaseType
    {
        None = 0,
        First = 1,
        Second = 2,
        Third = 3,
        Home = 4,
    }

    /// <summary>
    /// Unknown (0) is the default and is separate from None (1), which is an explicit value of its
    /// own.
    /// </summary>
    public enum BatterBody
    {
        Unknown = 0,
        None = 1,
        Crouched = 2,
        Normal = 3,
        Upright = 4,
    }

    public enum BatterFeet
    {
        Unknown = 0,
        None = 1,
        Open = 2,
        StraightAway = 3,
        Closed = 4,
    }

    /// <summary>
    /// Unknown (0) is the default and None (1) is distinct from it. These values differ from the
    /// LegKick columns of HittingLeftGridColumns: SmallStep is 2 here and 9 there.
    /// </summary>
    public enum BatterLegKick
    {
        Unknown = 0,
        None = 1,
        SmallStep = 2,
        Step = 3,
        HighStep = 4,
        HeelRaise = 5,
        ToeTap = 6,

        // Named by the data builders and converters of 077.
        StandardDrift = 7
    }

    /// <summary>
    /// Values run 0–24 with None at 0. BipSafe (9) and BipOut (18) are each followed by finer
    /// outcome members, but that nesting exists only in the order, not in any bit or range
    /// encoding.
    /// </summary>
    public enum BipReportStatistic
    {
        None = 0,
        Pitches = 1,
        Bip = 2,
        GroundBall = 3,
        LineDrive = 4,
        FlyBall = 5,
        Flare = 6,
        PopUp = 7,
        Bunt = 8,
        BipSafe = 9,
        H = 10,
        Single = 11,
        Double = 12,
        Triple = 13,
        Hr = 14,
        Roe = 15,
        FcSafe = 16,
        BipSafeOther = 17,
        BipOut = 18,
        Out = 19,
        FcOut = 20,
        Sac = 21,
        Sf = 22,
        DoublePlay = 23,
        BipOutOther = 24,
    }

    /// <summary>
    /// Unknown (0) is the default. Sacrifice (1) and Hit (2) are numbered apart from the finer
    /// kinds StandardHit (6), DragHit (7), StandardSacrifice (8) and PushHit (9), so the numbers
    /// give no range test for "any sacrifice".
    /// </summary>
    public enum BuntType
    {
        Unknown = 0,
        Sacrifice = 1,
        Hit = 2,
        Fake = 3,
        Squeeze = 4,
        SafetySqueeze = 5,
        StandardHit = 6,
        DragHit = 7,
        StandardSacrifice = 8,
        PushHit = 9,
    }

    /// <summary>
    /// Only None is numbered explicitly, so each later member takes the previous value plus one.
    /// Four Overall members take 1–4, then eight groups of five (ShowingBunt, Attempt, Bip, Success
    /// or Hit, Other) start at 5. Example: HitBuntAttemptDrag is the seventh group, starting at 5 +
    /// 6 × 5 = 35, so HitBuntAttemptDragHit = 38. Inserting a member anywhere shifts every value
    /// after it.
    /// </summary>
    public enum BuntsReportStatistic
    {
        None = 0,
        OverallShowingBunt,
        OverallOffer,
        OverallResult,
        OverallBip,
        SacrificeBuntAttemptAllShowingBunt,
        SacrificeBuntAttemptAllAttempt,
        SacrificeBuntAttemptAllBip,
        SacrificeBuntAttemptAllSuccess,
        SacrificeBuntAttemptAllOther,
        SacrificeBuntAttemptNormalShowingBunt,
        SacrificeBuntAttemptNormalAttempt,
        SacrificeBuntAttemptNormalBip,
        SacrificeBuntAttemptNormalSuccess,
        SacrificeBuntAttemptNormalOther,
        SacrificeBuntAttemptSafetyShowingBunt,
        SacrificeBuntAttemptSafetyAttempt,
        SacrificeBuntAttemptSafetyBip,
        SacrificeBuntAttemptSafetySuccess,
        SacrificeBuntAttemptSafetyOther,
        SacrificeBuntAttemptSuicideShowingBunt,
        SacrificeBuntAttemptSuicideAttempt,
        SacrificeBuntAttemptSuicideBip,
        SacrificeBuntAttemptSuicideSuccess,
        SacrificeBuntAttemptSuicideOther,
        HitBuntAttemptAllShowingBunt,
        HitBuntAttemptAllAttempt,
        HitBuntAttemptAllBip,
        HitBuntAttemptAllHit,
        HitBuntAttemptAllOther,
        HitBuntAttemptStandardShowingBunt,
        HitBuntAttemptStandardAttempt,
        HitBuntAttemptStandardBip,
        HitBuntAttemptStandardHit,
        HitBuntAttemptStandardOther,
        HitBuntAttemptDragShowingBunt,
        HitBuntAttemptDragAttempt,
        HitBuntAttemptDragBip,
        HitBuntAttemptDragHit,
        HitBuntAttemptDragOther,
        HitBuntAttemptPushShowingBunt,
        HitBuntAttemptPushAttempt,
        HitBuntAttemptPushBip,
        HitBuntAttemptPushHit,
        HitBuntAttemptPushOther
    }

    public enum CallType
    {
        None = 0,
        Reversed = 1,
        Stands = 2,
        Upheld = 3,
    }

    /// <summary>
    /// Values 0–6 correspond one to one with CatchDescription; for example, MissedInDirt and
    /// CatchMissedInDirt are both 4. A cast between the two enums therefore keeps the meaning by
    /// position.
    /// </summary>
    public enum Catch
    {
        Unknown = 0,
        ReceivedCleanly = 1,
        Missed = 2,
        MissedOffGlove = 3,
        MissedInDirt = 4,
        MissedBadThrow = 5,
        MissedBadCatch = 6,
    }

    public enum CatchDescription
    {
        CannotIdentify = 0,
        ReceivedCleanly = 1,
        CatchMissedCannotIdentify = 2,
        CatchMissedBallOffGlove = 3,
        CatchMissedInDirt = 4,
        CatchMissedBadThrow = 5,
        CatchMissedBadCatch = 6,
    }

    /// <summary>
    /// The property type defaults to EventVideoCameraAngle.Unknown (0), and the interface adds no
    /// other constraint.
    /// </summary>
    public interface IAngleContainer
    {
        EventVideoCameraAngle VideoCameraAngleModifier { get; set; }
    }
    
    /// <summary>
    /// A single settable timestamp; nothing here fixes its DateTimeKind.
    /// </summary>
    public interface IBatballMetadata
    {
        System.DateTime Created { get; set; }
    }

    /// <summary>
    /// Fielders is a settable List, so callers can replace the whole list as well as edit it in
    /// place. The interface does not require it to be non-null.
    /// </summary>
    public interface IFieldingEvent
    {
        List<Fielder> Fielders { get; set; }
    }

    /// <summary>
    /// The element type is reached through the Consolidated.Source qualifier, resolved from the
    /// enclosing namespaces rather than from the using directives.
    /// </summary>
    public interface IRunnerAdvancedTagsEvent
    {
        List<Consolidated.Source.RunnerAdvancedTags> RunnersTags { get; set; }
    }

    /// <summary>
    /// Two independent settable int run counts; the interface places no range or relation on them.
    /// </summary>
    public interface IScoringEvent
    {
        int HomeTeamRuns { get; set; }
        int AwayTeamRuns { get; set; }
    }

    /// <summary>
    /// The members are distinct single bits (1, 2, 4, 8), so OR-ing them gives values such as Block
    /// | Throw = 3 that match no named member. Without a Flags attribute, ToString on 3 prints "3"
    /// rather than a list of names. Test a bit with a mask, as in (a &amp; CatcherAction.Throw) !=
    /// 0.
    /// </summary>
    public enum CatcherAction
    {
        None = 0x00,
        Block = 0x01,
        Throw = 0x02,
        Frame = 0x04,
        Drop = 0x08,
    }

    /// <summary>
    /// Pitcher through RightFielder use 1–9, the same numbers as the corresponding FieldPosition
    /// members, so casts agree for 1–9. Value 0 differs: it is CannotIdentify here and
    /// DesignatedHitter in FieldPosition.
    /// </summary>
    public enum DefensePosition
    {
        CannotIdentify = 0,
        Pitcher = 1,
        Catcher = 2,
        FirstBaseman = 3,
        SecondBaseman = 4,
        ThirdBaseman = 5,
        Shortstop = 6,
        LeftFielder = 7,
        CenterFielder = 8,
        RightFielder = 9,
    }

    /// <summary>
    /// Total is 1 here, whereas PitchBoxscoreStatistic places its Total last at 6.
    /// </summary>
    public enum EventBoxscoreStatistic
    {
        None = 0,
        Total = 1,
    }

    /// <summary>
    /// These numbers are unrelated to PitchCameraLocation, even for shared names. HighHome is 8
    /// here and 3 there, and LowHome is 10 here and 2 there.
    /// </summary>
    public enum EventVideoCameraAngle
    {
        Unknown = 0,
        Broadcast = 1,
        OtherBroadcast = 2,
        CF = 3,
        LHPOpen = 4,
        RHHOpen = 5,
        RHPOpen = 6,
        LHHOpen = 7,
        HighHome = 8,
        AboveHomePlate = 9,
        LowHome = 10,
        Baserunners = 11,
        Defense = 12,
        Other1BSide = 13,
        Other3BSide = 14,
        Other1 = 15,
        Other2 = 16,
        Other3 = 17,
    }

    /// <summary>
    /// Eight groups of twelve metrics starting at 1, numbered 1 + group × 12 + metric. The groups
    /// run Overall, FlyBall, LineDrive, PopUp, GroundBall, Flare, Bunt, Other. The metrics run
    /// AllFieldingTouches (0), BipOut, AllOut, FCOut, Sacrifice, DoubleOrTriplePlay, OtherOut,
    /// BipSafe, Hits (8), FCSafe, FieldingErrors, OtherSafe (11). Example: BuntHits = 1 + 6 × 12 +
    /// 8 = 81.
    /// </summary>
    public enum FieldingReportStatistic
    {
        None = 0,
        OverallAllFieldingTouches = 1,
        OverallBipOut = 2,
        OverallAllOut = 3,
        OverallFCOut = 4,
        OverallSacrifice = 5,
        OverallDoubleOrTriplePlay = 6,
        OverallOtherOut = 7,
        OverallBipSafe = 8,
        OverallHits = 9,
        OverallFCSafe = 10,
        OverallFieldingErrors = 11,
        OverallOtherSafe = 12,
        FlyBallAllFieldingTouches = 13,
        FlyBallBipOut = 14,
        FlyBallAllOut = 15,
        FlyBallFCOut = 16,
        FlyBallSacrifice = 17,
        FlyBallDoubleOrTriplePlay = 18,
        FlyBallOtherOut = 19,
        FlyBallBipSafe = 20,
        FlyBallHits = 21,
        FlyBallFCSafe = 22,
        FlyBallFieldingErrors = 23,
        FlyBallOtherSafe = 24,
        LineDriveAllFieldingTouches = 25,
        LineDriveBipOut = 26,
        LineDriveAllOut = 27,
        LineDriveFCOut = 28,
        LineDriveSacrifice = 29,
        LineDriveDoubleOrTriplePlay = 30,
        LineDriveOtherOut = 31,
        LineDriveBipSafe = 32,
        LineDriveHits = 33,
        LineDriveFCSafe = 34,
        LineDriveFieldingErrors = 35,
        LineDriveOtherSafe = 36,
        PopUpAllFieldingTouches = 37,
        PopUpBipOut = 38,
        PopUpAllOut = 39,
        PopUpFCOut = 40,
        PopUpSacrifice = 41,
        PopUpDoubleOrTriplePlay = 42,
        PopUpOtherOut = 43,
        PopUpBipSafe = 44,
        PopUpHits = 45,
        PopUpFCSafe = 46,
        PopUpFieldingErrors = 47,
        PopUpOtherSafe = 48,
        GroundBallAllFieldingTouches = 49,
        GroundBallBipOut = 50,
        GroundBallAllOut = 51,
        GroundBallFCOut = 52,
        GroundBallSacrifice = 53,
        GroundBallDoubleOrTriplePlay = 54,
        GroundBallOtherOut = 55,
        GroundBallBipSafe = 56,
        GroundBallHits = 57,
        GroundBallFCSafe = 58,
        GroundBallFieldingErrors = 59,
        GroundBallOtherSafe = 60,
        FlareAllFieldingTouches = 61,
        FlareBipOut = 62,
        FlareAllOut = 63,
        FlareFCOut = 64,
        FlareSacrifice = 65,
        FlareDoubleOrTriplePlay = 66,
        FlareOtherOut = 67,
        FlareBipSafe = 68,
        FlareHits = 69,
        FlareFCSafe = 70,
        FlareFieldingErrors = 71,
        FlareOtherSafe = 72,
        BuntAllFieldingTouches = 73,
        BuntBipOut = 74,
        BuntAllOut = 75,
        BuntFCOut = 76,
        BuntSacrifice = 77,
        BuntDoubleOrTriplePlay = 78,
        BuntOtherOut = 79,
        BuntBipSafe = 80,
        BuntHits = 81,
        BuntFCSafe = 82,
        BuntFieldingErrors = 83,
        BuntOtherSafe = 84,
        OtherAllFieldingTouches = 85,
        OtherBipOut = 86,
        OtherAllOut = 87,
        OtherFCOut = 88,
        OtherSacrifice = 89,
        OtherDoubleOrTriplePlay = 90,
        OtherOtherOut = 91,
        OtherBipSafe = 92,
        OtherHits = 93,
        OtherFCSafe = 94,
        OtherFieldingErrors = 95,
        OtherOtherSafe = 96,
    }

    /// <summary>
    /// Unknown (0) is the default. Barehanded also appears in FieldingExtraEffort, where its value
    /// is 3 rather than 8.
    /// </summary>
    public enum FieldingType
    {
        Unknown = 0,
        Clean = 1,
        Stop = 2,
        Deflected = 3,
        KnockedDown = 4,
        PickedUp = 5,
        Bobbled = 6,
        NotFieldedCleanly = 7,
        Barehanded = 8,
        Standard = 9,
    }

    /// <summary>
    /// The numbers do not follow hit strength. Hard = 1, Soft = 2, VeryHard = 3, Medium = 4 and
    /// VerySoft = 5, so a comparison such as value &gt; Medium does not mean "harder than medium".
    /// </summary>
    public enum HardSoft
    {
        None = 0,
        Hard = 1,
        Soft = 2,
        VeryHard = 3,
        Medium = 4,
        VerySoft = 5,
        /// <summary>
        /// Naming BrokenBat in code produces an obsolete-member warning, but the value 6 stays
        /// defined, so stored 6s still convert to this member.
        /// </summary>
        [System.Obsolete("Broken bat is now a separate property of pitch event.")]
        BrokenBat = 6 
    }

    /// <summary>
    /// Values run 0–16 with no gaps. Hands, StrideTotal, LegKick and SwingType each lead the
    /// members that follow them. Normal, ChokedUp and ShowingBunt share their numbers (1–3) with
    /// HandPosition. The LegKick group's None, SmallStep, Step and HighStep (8–11) do not match
    /// BatterLegKick's numbers.
    /// </summary>
    public enum HittingLeftGridColumns
    {
        Hands = 0,
        Normal = 1,
        ChokedUp = 2,
        ShowingBunt = 3,
        StrideTotal = 4,
        Stride = 5,
        NoStride = 6,
        LegKick = 7,
        None = 8,
        SmallStep = 9,
        Step = 10,
        HighStep = 11,
        SwingType = 12,
        Full = 13,
        ExcuseMe = 14,
        Slap = 15,
        Check = 16,
    }
    
    /// <summary>
    /// Eight groups of six starting at 1, numbered 1 + group × 6 + metric. The metrics are AllBIP,
    /// HardHit, MediumHit, SoftHit, VerySoftHit, OtherHit. The group order Overall, GroundBall,
    /// LineDrive, FlyBall, Flare, PopUp, Bunt, Other differs from FieldingReportStatistic, so group
    /// indexes do not carry over between the two enums. Example: FlareSoftHit = 1 + 4 × 6 + 3 = 28.
    /// </summary>
    public enum HittingReportStatistic
    {
        None = 0,
        OverallAllBIP = 1,
        OverallHardHit = 2,
        OverallMediumHit = 3,
        OverallSoftHit = 4,
        OverallVerySoftHit = 5,
        OverallOtherHit = 6,
        GroundBallAllBIP = 7,
        GroundBallHardHit = 8,
        GroundBallMediumHit = 9,
        GroundBallSoftHit = 10,
        GroundBallVerySoftHit = 11,
        GroundBallOtherHit = 12,
        LineDriveAllBIP = 13,
        LineDriveHardHit = 14,
        LineDriveMediumHit = 15,
        LineDriveSoftHit = 16,
        LineDriveVerySoftHit = 17,
        LineDriveOtherHit = 18,
        FlyBallAllBIP = 19,
        FlyBallHardHit = 20,
        FlyBallMediumHit = 21,
        FlyBallSoftHit = 22,
        FlyBallVerySoftHit = 23,
        FlyBallOtherHit = 24,
        FlareAllBIP = 25,
        FlareHardHit = 26,
        FlareMediumHit = 27,
        FlareSoftHit = 28,
        FlareVerySoftHit = 29,
        FlareOtherHit = 30,
        PopUpAllBIP = 31,
        PopUpHardHit = 32,
        PopUpMediumHit = 33,
        PopUpSoftHit = 34,
        PopUpVerySoftHit = 35,
        PopUpOtherHit = 36,
        BuntAllBIP = 37,
        BuntHardHit = 38,
        BuntMediumHit = 39,
        BuntSoftHit = 40,
        BuntVerySoftHit = 41,
        BuntOtherHit = 42,
        OtherAllBIP = 43,
        OtherHardHit = 44,
        OtherMediumHit = 45,
        OtherSoftHit = 46,
        OtherVerySoftHit = 47,
        OtherOtherHit = 48,
    }

    /// <summary>
    /// There is no Unknown member, so default(HoldingRunner) is OnTheBase (0) rather than None,
    /// which is 3.
    /// </summary>
    public enum HoldingRunner
    {
        OnTheBase = 0,
        InFrontOfRunner = 1,
        BehindRunner = 2,
        None = 3,

        // Named by the data builders and converters of 077.
        LeadOff = 4,
        NotDestroyedNotOut = 5,
        Pickoff = 6,
        Yes = 7
    }

    /// <summary>
    /// None (0) is the default, while Unknown sits at the end as 7, so the two are different
    /// values.
    /// </summary>
    public enum HomeRunKind
    {
        None = 0,
        Homer = 1,
        GrandSlam = 2,
        InsideThePark = 3,
        InsideTheParkGrandSlam = 4,
        HomeRun = 5,

        // Named by the data builders and converters of 077.
        InsideTheParkWithError = 6,
        Unknown = 7
    }

    /// <summary>
    /// No member is numbered explicitly, so the values are positional: None 0 through Trainer 4,
    /// then BattingTeam 5 through Trainers 11. Trainer (4) and Trainers (11) are separate values.
    /// Reordering or inserting renumbers every member after the change.
    /// </summary>
    public enum InterruptionOfPlayMoundVisit
    {
        None,
        ManagerAndOrCoach,
        Catcher,
        OtherPlayer,
        Trainer,

        // Named by the data builders and converters of 077.
        BattingTeam,
        EquipmentProblem,
        FieldingTeam,
        Injury,
        Other,
        Substitution,
        Trainers
    }

    /// <summary>
    /// The values are positional as well: None 0, BatterStepOut 1, PitcherStepOff 2, GameTimeout 3,
    /// then BattingTeam 4 through Umpires 9.
    /// </summary>
    public enum InterruptionOfPlayTimeout
    {
        None,
        BatterStepOut,
        PitcherStepOff,
        GameTimeout,

        // Named by the data builders and converters of 077.
        BattingTeam,
        EquipmentProblem,
        FieldingTeam,
        Injury,
        Other,
        Umpires
    }

    /// <summary>
    /// Only some numbers agree with FieldPosition. FirstBase is 3 in both enums, but ShortStop is 9
    /// here and 6 there, so a cast between them is not a mapping.
    /// </summary>
    public enum Location
    {
        CannotIdentify = 0,
        Mound = 1,
        HomePlate = 2,
        FirstBase = 3,
        SecondBase = 4,
        ThirdBase = 5,
        LeftField = 6,
        CenterField = 7,
        RightFielder = 8,
        ShortStop = 9,
    }

    public enum MoundPosition
    {
        Unknown = 0,
        FirstBaseSide = 1,
        CenterOfRubber = 2,
        ThirdBaseSide = 3,
    }

    /// <summary>
    /// None (0) is the default. The remaining seven kinds take 1–7 with no gaps.
    /// </summary>
    public enum PickOffAttemptThrowType
    {
        None = 0,
        StepOff = 1,
        DirectStep = 2,
        JumpTurn = 3,
        NoStep = 4,
        FromKnees = 5,
        Standing = 6,
        Running = 7,
    }

    /// <summary>
    /// The layout is Total (1); outs 0–2 at 2–4; Errors (5); the twelve counts ZeroZero (6) through
    /// ThreeTwo (17); then count situations 18–23. The count members use the same numbers 6–17 as
    /// in PitchReportStatistic.
    /// </summary>
    public enum PickoffReportStatistic
    {
        None = 0,
        Total = 1,
        ZeroOut = 2,
        OneOut = 3,
        TwoOut = 4,
        Errors = 5,
        ZeroZero = 6,
        ZeroOne = 7,
        ZeroTwo = 8,
        OneZero = 9,
        OneOne = 10,
        OneTwo = 11,
        TwoZero = 12,
        TwoOne = 13,
        TwoTwo = 14,
        ThreeZero = 15,
        ThreeOne = 16,
        ThreeTwo = 17,
        PitcherAhead = 18,
        HitterAhead = 19,
        HittersCount = 20,
        Even = 21,
        TwoStrikes = 22,
        TwoStrikesExcludingThreeTwo = 23,
    }

    /// <summary>
    /// Each underscore-prefixed name is an alias with the same value as its Pickoff name; for
    /// example, _2BAttempt and PickoffAttempt2B are both 6. Enum.Parse accepts either name. For a
    /// value with two names, ToString's choice between them is not guaranteed, so compare by value
    /// rather than by string.
    /// </summary>
    public enum PickoffType
    {
        None = 0,
        Unknown = 1,
        Pickoff1B = 2,
        PickoffAttempt1B = 3,
        PickoffError1B = 4,
        Pickoff2B = 5,
        PickoffAttempt2B = 6,
        PickoffError2B = 7,
        Pickoff3B = 8,
        PickoffAttempt3B = 9,
        PickoffError3B = 10,
        _1BPick = Pickoff1B,
        _1BAttempt = PickoffAttempt1B,
        _1BPickError = PickoffError1B,
        _2BPick = Pickoff2B,
        _2BAttempt = PickoffAttempt2B,
        _2BPickError = PickoffError2B,
        _3BPick = Pickoff3B,
        _3BAttempt = PickoffAttempt3B,
        _3BPickError = PickoffError3B,
        /// <summary>
        /// The uppercase members continue after the highest aliased value 10 and take 11–19, so
        /// they do not collide with the aliases.
        /// </summary>
        FIRST_BASE_FULL_SPIN = 11,
        FIRST_BASE_THREE_SIXTY_FORM_JUKE = 12,
        POST_FIRST_BASE_SPIN = 13,
        SECOND_BASE_FAKE_THROW = 14,
        SECOND_BASE_SPIN = 15,
        SECOND_BASE_BREAK_BUT_STAY = 16,
        SEAL_OFF_MOVE = 17,
        SEAL_OFF_SPIN = 18,
        SEAL_OFF_BREAK_BUT_STAY = 19,
    }


    /// <summary>
    /// Total is the last member, 6, after the five pitch outcomes 1–5.
    /// </summary>
    public enum PitchBoxscoreStatistic
    {
        None = 0,
        Ball = 1,
        Strike = 2,
        Swing = 3,
        Miss = 4,
        Chase = 5,
        Total = 6,
    }

    /// <summary>
    /// NotSet (0) is the default.
    /// </summary>
    public enum PitchCameraLocation
    {
        NotSet = 0,
        CenterField = 1,
        LowHome = 2,
        HighHome = 3,
        Overhead = 4,
        SideView = 5,
        Other = 6,
    }

    /// <summary>
    /// Unknown (0) is the default, and None is a separate explicit value, 4.
    /// </summary>
    public enum PitchDelivery
    {
        Unknown = 0,
        WindUp = 1,
        Stretch = 2,
        Irregular = 3,

        // Named by the data builders and converters of 077.
        None = 4
    }

    /// <summary>
    /// None (0) is the default; the shift variants take 2–7.
    /// </summary>
    public enum PitchInfieldAlignment
    {
        None = 0,
        StraightUp = 1,
        ShiftLeft = 2,
        ExtremeShiftLeft = 3,
        ShiftRight = 4,
        ExtremeShiftRight = 5,
        OverShift = 6,
        ExtremeShift = 7,
    }

    /// <summary>
    /// None (0) is the default and differs from Normal (1).
    /// </summary>
    public enum PitchInfieldDepth
    {
        None = 0,
        Normal = 1,
        BuntDefense = 2,
        InfieldIn = 3,
        HalfwayIn = 4,
        CornersIn = 5,
        ThirdBaseIn = 6,
        FirstBaseIn = 7,
        GuardingTheLines = 8,
        DoublePlayDepth = 9,
    }

    /// <summary>
    /// Some names also appear in PitchType with other numbers. AutomaticBall is 16 here and 2
    /// there, and IntentionalBall is 17 here and 15 there. Only Pitchout is 18 in both, so a cast
    /// between the enums is not a mapping.
    /// </summary>
    public enum PitchKind
    {
        None = 0,
        Unknown = 1,
        Changeup = 2,
        Curveball = 3,
        Cutter = 4,
        EephusPitch = 5,
        Fastball = 6,
        Forkball = 7,
        FourSeam = 8,
        KnuckleCurve = 9,
        Knuckleball = 10,
        Screwball = 11,
        Sinker = 12,
        Slider = 13,
        Splitter = 14,
        TwoSeam = 15,
        AutomaticBall = 16,
        IntentionalBall = 17,
        Pitchout = 18,
        Gyroball = 19,
        Riseball = 20,
        DropBall = 21,
        BackdoorCurve = 22,
        DropCurve = 23,
        OffSpeed = 24,
        Slurve = 25,
        Sweeper = 26,
    }

    public enum PitcherLegKick
    {
        Unknown = 0,
        LegKick = 1,
        SideStep = 2,
    }

    public enum PitchOutfieldAlignment
    {
        None = 0,
        StraightUp = 1,
        ShadeLeft = 2,
        ShadeRight = 3,
    }

    /// <summary>
    /// None (0) is the default, and the three depths take 1–3.
    /// </summary>
    public enum PitchOutfieldDepth
    {
        None = 0,
        Normal = 1,
        NoDoubles = 2,
        Shallow = 3
    }

    /// <summary>
    /// Situation members take 1–5 and the twelve counts take 6–17. Unlike
    /// PitchSummaryReportStatistic, there is no per-outcome grouping.
    /// </summary>
    public enum PitchReportStatistic
    {
        None = 0,
        Total = 1,
        Ahead = 2,
        Behind = 3,
        Even = 4,
        TwoStrikes = 5,
        ZeroZero = 6,
        ZeroOne = 7,
        ZeroTwo = 8,
        OneZero = 9,
        OneOne = 10,
        OneTwo = 11,
        TwoZero = 12,
        TwoOne = 13,
        TwoTwo = 14,
        ThreeZero = 15,
        ThreeOne = 16,
        ThreeTwo = 17,
    }

    /// <summary>
    /// Seven groups of twenty starting at 1, numbered 1 + group × 20 + metric. The groups run
    /// Overall, Ball, Strike, Swing, Miss, Chase, Bip. The metrics run Total (0), Ahead, Behind,
    /// Even, TwoStrikes, TwoStrikesExclThreeTwo (5), the counts ZeroZero (6) through ThreeTwo (17),
    /// HittersCount (18) and FirstPitchStrikes (19). Example: MissOneTwo = 1 + 4 × 20 + 11 = 92.
    /// </summary>
    public enum PitchSummaryReportStatistic
    {
        None = 0,
        OverallTotal = 1,
        OverallAhead = 2,
        OverallBehind = 3,
        OverallEven = 4,
        OverallTwoStrikes = 5,
        OverallTwoStrikesExclThreeTwo = 6,
        OverallZeroZero = 7,
        OverallZeroOne = 8,
        OverallZeroTwo = 9,
        OverallOneZero = 10,
        OverallOneOne = 11,
        OverallOneTwo = 12,
        OverallTwoZero = 13,
        OverallTwoOne = 14,
        OverallTwoTwo = 15,
        OverallThreeZero = 16,
        OverallThreeOne = 17,
        OverallThreeTwo = 18,
        OverallHittersCount = 19,
        OverallFirstPitchStrikes = 20,
        BallTotal = 21,
        BallAhead = 22,
        BallBehind = 23,
        BallEven = 24,
        BallTwoStrikes = 25,
        BallTwoStrikesExclThreeTwo = 26,
        BallZeroZero = 27,
        BallZeroOne = 28,
        BallZeroTwo = 29,
        BallOneZero = 30,
        BallOneOne = 31,
        BallOneTwo = 32,
        BallTwoZero = 33,
        BallTwoOne = 34,
        BallTwoTwo = 35,
        BallThreeZero = 36,
        BallThreeOne = 37,
        BallThreeTwo = 38,
        BallHittersCount = 39,
        BallFirstPitchStrikes = 40,
        StrikeTotal = 41,
        StrikeAhead = 42,
        StrikeBehind = 43,
        StrikeEven = 44,
        StrikeTwoStrikes = 45,
        StrikeTwoStrikesExclThreeTwo = 46,
        StrikeZeroZero = 47,
        StrikeZeroOne = 48,
        StrikeZeroTwo = 49,
        StrikeOneZero = 50,
        StrikeOneOne = 51,
        StrikeOneTwo = 52,
        StrikeTwoZero = 53,
        StrikeTwoOne = 54,
        StrikeTwoTwo = 55,
        StrikeThreeZero = 56,
        StrikeThreeOne = 57,
        StrikeThreeTwo = 58,
        StrikeHittersCount = 59,
        StrikeFirstPitchStrikes = 60,
        SwingTotal = 61,
        SwingAhead = 62,
        SwingBehind = 63,
        SwingEven = 64,
        SwingTwoStrikes = 65,
        SwingTwoStrikesExclThreeTwo = 66,
        SwingZeroZero = 67,
        SwingZeroOne = 68,
        SwingZeroTwo = 69,
        SwingOneZero = 70,
        SwingOneOne = 71,
        SwingOneTwo = 72,
        SwingTwoZero = 73,
        SwingTwoOne = 74,
        SwingTwoTwo = 75,
        SwingThreeZero = 76,
        SwingThreeOne = 77,
        SwingThreeTwo = 78,
        SwingHittersCount = 79,
        SwingFirstPitchStrikes = 80,
        MissTotal = 81,
        MissAhead = 82,
        MissBehind = 83,
        MissEven = 84,
        MissTwoStrikes = 85,
        MissTwoStrikesExclThreeTwo = 86,
        MissZeroZero = 87,
        MissZeroOne = 88,
        MissZeroTwo = 89,
        MissOneZero = 90,
        MissOneOne = 91,
        MissOneTwo = 92,
        MissTwoZero = 93,
        MissTwoOne = 94,
        MissTwoTwo = 95,
        MissThreeZero = 96,
        MissThreeOne = 97,
        MissThreeTwo = 98,
        MissHittersCount = 99,
        MissFirstPitchStrikes = 100,
        ChaseTotal = 101,
        ChaseAhead = 102,
        ChaseBehind = 103,
        ChaseEven = 104,
        ChaseTwoStrikes = 105,
        ChaseTwoStrikesExclThreeTwo = 106,
        ChaseZeroZero = 107,
        ChaseZeroOne = 108,
        ChaseZeroTwo = 109,
        ChaseOneZero = 110,
        ChaseOneOne = 111,
        ChaseOneTwo = 112,
        ChaseTwoZero = 113,
        ChaseTwoOne = 114,
        ChaseTwoTwo = 115,
        ChaseThreeZero = 116,
        ChaseThreeOne = 117,
        ChaseThreeTwo = 118,
        ChaseHittersCount = 119,
        ChaseFirstPitchStrikes = 120,
        BipTotal = 121,
        BipAhead = 122,
        BipBehind = 123,
        BipEven = 124,
        BipTwoStrikes = 125,
        BipTwoStrikesExclThreeTwo = 126,
        BipZeroZero = 127,
        BipZeroOne = 128,
        BipZeroTwo = 129,
        BipOneZero = 130,
        BipOneOne = 131,
        BipOneTwo = 132,
        BipTwoZero = 133,
        BipTwoOne = 134,
        BipTwoTwo = 135,
        BipThreeZero = 136,
        BipThreeOne = 137,
        BipThreeTwo = 138,
        BipHittersCount = 139,
        BipFirstPitchStrikes = 140,
    }

    /// <summary>
    /// None (0) and Unknown (1) are separate values. NoData (22) and VideoNotAvailable (23) follow
    /// the pitch outcomes at the end rather than beside them.
    /// </summary>
    public enum PitchType
    {
        None = 0,
        Unknown = 1,
        AutomaticBall = 2,
        Ball = 3,
        BallInDirt = 4,
        CalledStrike = 5,
        CalledThirdStrike = 6,
        FoulBall = 7,
        FoulBallOnPitchout = 8,
        FoulBunt = 9,
        FoulTip = 10,
        FoulTipOnBunt = 11,
        HitByPitch = 12,
        HitIntoPlay = 13,
        HitIntoPlayOnPitchout = 14,
        IntentionalBall = 15,
        MissedBunt = 16,
        NoPitch = 17,
        Pitchout = 18,
        Strike = 19,
        SwingingPitchout = 20,
        SwingingStrike = 21,
        NoData = 22,
        VideoNotAvailable = 23
    }

    /// <summary>
    /// None (0) is the default. The later members Catcher through Dropped continue the run as 9–15
    /// with no gaps.
    /// </summary>
    public enum FieldingError
    {
        None = 0,
        Throwing = 1,
        Fielding = 2,
        MissedCatch = 3,
        Interference = 4,
        WildPitch = 5,
        PassedBall = 6,
        CaughtStealing = 7,
        FanInterference = 8,

        // Named by the data builders and converters of 077.
        Catcher = 9,
        First = 10,
        Pitcher = 11,
        Second = 12,
        Third = 13,

        // Named by the data builders of 077.
        Both = 14,
        Dropped = 15,
    }

    public enum FieldingModifier
    {
        None = 0,
        Unassisted = 1,
        Deflected = 2,
        FoulTerritory = 3,
        InfieldFlyRule = 4,
    }    

    /// <summary>
    /// There is no None or Unknown member, so default(FieldingExtraEffort), an unset field for
    /// example, reads as Diving (0).
    /// </summary>
    public enum FieldingExtraEffort
    {
        Diving = 0,
        Sliding = 1,
        Jumping = 2,
        Barehanded = 3,
        Lunging = 4,
    }

    /// <summary>
    /// Unknown (0) is the default, and 1–10 run with no gaps.
    /// </summary>
    public enum FieldingDirection
    {
        Unknown = 0,
        ComingIn = 1,
        GoingBack = 2,
        GoingLeft = 3,
        GoingRight = 4,
        AtDefenderCombacker = 5,

        // Named by the data builders and converters of 077.
        Backhand = 6,
        Left = 7,
        Normal = 8,
        Right = 9,
        Short = 10
    }

    public enum FieldZone
    {
        Unknown = 0,

        InfieldLeft = 1,
        InfieldCenter = 2,
        InfieldRight = 3,

        OutfieldLeft = 4,
        OutfieldLeftCenter = 5,
        OutfieldCenter = 6,
        OutfieldRightCenter = 7,
        OutfieldRight = 8,

        FoulTerritoryInfieldLeft = 9,
        FoulTerritoryInfieldRight = 10,

        FoulTerritoryOutfieldLeft = 11,
        FoulTerritoryOutfieldRight = 12,

        InfieldLeftFoulLine = 13,
        InfieldRightFoulLine = 14,

        OutfieldLeftFoulLine = 15,
        OutfieldRightFoulLine = 16,

        HomePlate = 17,
        HomeRunLeft = 18,
        HomeRunLeftCenter = 19,
        HomeRunCenter = 20,
        HomeRunRightCenter = 21,
        HomeRunRight = 22,
        HomeRunLeftFoulLine = 23,
        HomeRunRightFoulLine = 24,
    }

    /// <summary>
    /// Normal, ChokedUp and ShowingBunt have the same numbers (1–3) as in HittingLeftGridColumns.
    /// OnKnob (4) has no column of that name there.
    /// </summary>
    public enum HandPosition
    {
        Unknown = 0,
        Normal = 1,
        ChokedUp = 2,
        ShowingBunt = 3,
        OnKnob = 4
    }

    /// <summary>
    /// None (-2) and Unknown (-1) are negative, so default(FieldPosition) is DesignatedHitter (0),
    /// not a missing value. Positions 1–9 share their numbers with DefensePosition. Infield and
    /// Outfield take 10 and 11, and DesignatedPlayer and ExtraHitter jump to 100 and 200, so the
    /// values are not contiguous.
    /// </summary>
    public enum FieldPosition
    {
        None = -2,
        Unknown = -1,
        DesignatedHitter = 0,
        Pitcher = 1,
        Catcher = 2,
        FirstBase = 3,
        SecondBase = 4,
        ThirdBase = 5,
        ShortStop = 6,
        LeftField = 7,
        CenterField = 8,
        RightField= 9,
        Infield = 10,
        Outfield = 11,
        DesignatedPlayer = 100,
        ExtraHitter = 200,
    }

    /// <summary>
    /// One settable player slot per base, so each base holds at most one player reference.
    /// </summary>
    public interface IOnbaseConfiguration
    {
        BaseballEventPlayer On1B { get; set; }
        BaseballEventPlayer On2B { get; set; }
        BaseballEventPlayer On3B { get; set; }
    }

    /// <summary>
    /// TGame is covariant (out) and appears only in the getter of Item. An IGameReport of a
    /// BatballGame subtype can therefore be used where an IGameReport&lt;BatballGame&gt; is
    /// expected. Both members are read-only here.
    /// </summary>
    public interface IGameReport<out TGame> where TGame : BatballGame
    {
        ReportId id { get; }
        TGame Item { get; }
    }

    /// <summary>
    /// Pending is 0, so a status field that was never assigned reads as Pending rather than Failed.
    /// </summary>
    public enum CopyRequestStatus
    {
        Pending = 0,
        InProgress = 1,
        Completed = 2,
        Failed = 3,
    }
}
