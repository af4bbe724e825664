/*
 * Lists the basketball play types a possession filter can pick, each tagged with a Display
 * attribute whose single string is its label. Most sub-case labels are paths whose levels are
 * joined by " > ", such as "Hand Off > From Dribble > Left". Members are declared depth-first, so
 * a parent comes right before its children and each major group takes one unbroken range of
 * numbers: Cut 3–10, Hand Off 11–49, ISO 50–84, Off Screen 85–135, P&R Ball Handler 136–234, P&R
 * Roll Man 235–258, Post-Up 259–399, Spot-Up 400–414, Offensive Rebound 415–417 and Transition
 * 418–451. Nothing here maps a parent to its children; the hierarchy exists only in the label text
 * and in the declaration order.
 */
using TelvaRia.Model.Utils;

namespace TelvaRia.Model.DataFilters.PlayTypes
{
    /// <summary>
    /// Catalogue of play types a possession filter can select. No member sets an explicit value, so
    /// each takes its declaration index: None is 0 and ShotByDefenseCommits is 460, giving 461
    /// members. Inserting, removing or reordering a member shifts the number of every member after
    /// it. Any place that stores these as integers, including Newtonsoft.Json's default enum
    /// output, would then read back a different play type, so new members belong at the end unless
    /// stored data is migrated too. The count is above 255, so the values do not fit in a byte.
    /// </summary>
    public enum FiltrationPlayType
    {
        /// <summary>
        /// Because None has the value 0, any field, array slot or default(FiltrationPlayType) of
        /// this type holds None until it is assigned. None therefore has to stay the first member
        /// to remain the zero value.
        /// </summary>
        [Display("None")]
        None,

        /// <summary>
        /// Possession is 1, and its label "All Plays" does not match the member name, so searching
        /// the code for the label text will not lead to this member.
        /// </summary>
        [Display("All Plays")]
        Possession,

        /// <summary>
        /// NonPossession is 2, labelled "All Non Plays". It is the last of the three ungrouped
        /// members at the top; the Cut group begins right after it at 3.
        /// </summary>
        [Display("All Non Plays")]
        NonPossession,

        /// <summary>
        /// The Cut group runs from 3 to 10 with eight members. The three children at 4–6 use " &gt;
        /// " labels, while the four "Cut From …" members at 7–10 carry flat labels but still sit in
        /// the same numeric block.
        /// </summary>
        [Display("Cut")]
        Cut,

        [Display("Cut > Flash")]
        CutFlash,

        [Display("Cut > Screen")]
        CutScreen,

        [Display("Cut > Basket")]
        CutBasket,

        /// <summary>
        /// The four "From" members follow the same order as the Spot-Up "From" members: Post-Up,
        /// P&amp;R Ball Handler, ISO, Other Man-To-Man Defense. Worked pair: CutFromISO is 9 and
        /// SpotUpFromISO is 413, and both are third in their "From" run.
        /// </summary>
        [Display("Cut From Post-Up")]
        CutFromPostUp,

        [Display("Cut From P&R Ball Handler")]
        CutFromPandRBallHandler,

        [Display("Cut From ISO")]
        CutFromISO,

        [Display("Cut From Other Man-To-Man Defense")]
        CutFromOtherDefense,

        /// <summary>
        /// The Hand Off group spans 11 to 49, which is 39 members. It has two starts (From Dribble,
        /// From Stationary), each with three spots (Left, Right, Top), and each spot has six
        /// members: 2 × 3 × 6 = 36, plus the two start members and Hand Off itself, gives 39.
        /// </summary>
        [Display("Hand Off")]
        HandOff,

        /// <summary>
        /// HandOffFromDribble is 12 and its subtree covers 12 to 30, which is 19 members: the start
        /// member plus three six-member spots.
        /// </summary>
        [Display("Hand Off > From Dribble")]
        HandOffFromDribble,

        /// <summary>
        /// Each Hand Off spot uses fixed offsets from the spot member: +1 Dribble Jumper, +2 No
        /// Dribble Jumper, +3 Guarded, +4 Open, +5 To Basket. Here Left is 13, so
        /// HandOffFromDribbleLeftToBasket is 13 + 5 = 18.
        /// </summary>
        [Display("Hand Off > From Dribble > Left")]
        HandOffFromDribbleLeft,

        [Display("Hand Off > From Dribble > Left > Dribble Jumper")]
        HandOffFromDribbleLeftDribbleJumper,

        [Display("Hand Off > From Dribble > Left > No Dribble Jumper")]
        HandOffFromDribbleLeftNoDribbleJumper,

        /// <summary>
        /// Guarded and Open are children of No Dribble Jumper, one level deeper in the label path,
        /// not its siblings. Here the parent is 15 and these two are 16 and 17.
        /// </summary>
        [Display("Hand Off > From Dribble > Left > No Dribble Jumper > Guarded")]
        HandOffFromDribbleLeftNoDribbleJumperGuarded,

        [Display("Hand Off > From Dribble > Left > No Dribble Jumper > Open")]
        HandOffFromDribbleLeftNoDribbleJumperOpen,

        [Display("Hand Off > From Dribble > Left > To Basket")]
        HandOffFromDribbleLeftToBasket,

        /// <summary>
        /// Right comes after Left and before Top within each Hand Off start.
        /// HandOffFromDribbleRight is 19 and its five children fill 20–24, so Top begins at 25.
        /// </summary>
        [Display("Hand Off > From Dribble > Right")]
        HandOffFromDribbleRight,

        [Display("Hand Off > From Dribble > Right > Dribble Jumper")]
        HandOffFromDribbleRightDribbleJumper,

        [Display("Hand Off > From Dribble > Right > No Dribble Jumper")]
        HandOffFromDribbleRightNoDribbleJumper,

        [Display("Hand Off > From Dribble > Right > No Dribble Jumper > Guarded")]
        HandOffFromDribbleRightNoDribbleJumperGuarded,

        [Display("Hand Off > From Dribble > Right > No Dribble Jumper > Open")]
        HandOffFromDribbleRightNoDribbleJumperOpen,

        [Display("Hand Off > From Dribble > Right > To Basket")]
        HandOffFromDribbleRightToBasket,

        /// <summary>
        /// HandOffFromDribbleTop is 25 and its children fill 26–30. That ends the From Dribble
        /// subtree just before From Stationary at 31.
        /// </summary>
        [Display("Hand Off > From Dribble > Top")]
        HandOffFromDribbleTop,

        [Display("Hand Off > From Dribble > Top > Dribble Jumper")]
        HandOffFromDribbleTopDribbleJumper,

        [Display("Hand Off > From Dribble > Top > No Dribble Jumper")]
        HandOffFromDribbleTopNoDribbleJumper,

        [Display("Hand Off > From Dribble > Top > No Dribble Jumper > Guarded")]
        HandOffFromDribbleTopNoDribbleJumperGuarded,

        [Display("Hand Off > From Dribble > Top > No Dribble Jumper > Open")]
        HandOffFromDribbleTopNoDribbleJumperOpen,

        [Display("Hand Off > From Dribble > Top > To Basket")]
        HandOffFromDribbleTopToBasket,

        /// <summary>
        /// From Stationary mirrors From Dribble exactly, 19 numbers higher. For example,
        /// HandOffFromDribbleTopNoDribbleJumperOpen is 29 and
        /// HandOffFromStationaryTopNoDribbleJumperOpen is 48. A member inserted in one subtree but
        /// not the other breaks that fixed gap.
        /// </summary>
        [Display("Hand Off > From Stationary")]
        HandOffFromStationary,

        [Display("Hand Off > From Stationary > Left")]
        HandOffFromStationaryLeft,

        [Display("Hand Off > From Stationary > Left > Dribble Jumper")]
        HandOffFromStationaryLeftDribbleJumper,

        [Display("Hand Off > From Stationary > Left > No Dribble Jumper")]
        HandOffFromStationaryLeftNoDribbleJumper,

        [Display("Hand Off > From Stationary > Left > No Dribble Jumper > Guarded")]
        HandOffFromStationaryLeftNoDribbleJumperGuarded,

        [Display("Hand Off > From Stationary > Left > No Dribble Jumper > Open")]
        HandOffFromStationaryLeftNoDribbleJumperOpen,

        [Display("Hand Off > From Stationary > Left > To Basket")]
        HandOffFromStationaryLeftToBasket,

        [Display("Hand Off > From Stationary > Right")]
        HandOffFromStationaryRight,

        [Display("Hand Off > From Stationary > Right > Dribble Jumper")]
        HandOffFromStationaryRightDribbleJumper,

        [Display("Hand Off > From Stationary > Right > No Dribble Jumper")]
        HandOffFromStationaryRightNoDribbleJumper,

        [Display("Hand Off > From Stationary > Right > No Dribble Jumper > Guarded")]
        HandOffFromStationaryRightNoDribbleJumperGuarded,

        [Display("Hand Off > From Stationary > Right > No Dribble Jumper > Open")]
        HandOffFromStationaryRightNoDribbleJumperOpen,

        [Display("Hand Off > From Stationary > Right > To Basket")]
        HandOffFromStationaryRightToBasket,

        [Display("Hand Off > From Stationary > Top")]
        HandOffFromStationaryTop,

        [Display("Hand Off > From Stationary > Top > Dribble Jumper")]
        HandOffFromStationaryTopDribbleJumper,

        [Display("Hand Off > From Stationary > Top > No Dribble Jumper")]
        HandOffFromStationaryTopNoDribbleJumper,

        [Display("Hand Off > From Stationary > Top > No Dribble Jumper > Guarded")]
        HandOffFromStationaryTopNoDribbleJumperGuarded,

        [Display("Hand Off > From Stationary > Top > No Dribble Jumper > Open")]
        HandOffFromStationaryTopNoDribbleJumperOpen,

        [Display("Hand Off > From Stationary > Top > To Basket")]
        HandOffFromStationaryTopToBasket,

        /// <summary>
        /// The ISO group spans 50 to 84, which is 35 members. Six flat-labelled entries at 51–56
        /// come before the directional subtrees, so ISOLeft starts at 57 rather than 51.
        /// </summary>
        [Display("ISO")]
        ISO,

        [Display("ISO Derived Offense")]
        ISODerivedOffense,

        [Display("ISO Player Offense")]
        ISOPlayerOffense,

        [Display("ISO Player Passes")]
        ISOPlayerPasses,

        [Display("ISO To Spot-Up")]
        ISOToSpotUp,

        [Display("ISO To Cut")]
        ISOToCut,

        [Display("ISO Single Covered")]
        ISOSingleCovered,

        /// <summary>
        /// Each ISO side has eight members: the side, Drives Left with Dribble Jumper and To
        /// Basket, Drives Right with the same two children, then Early Jumper. Left covers 57–64,
        /// and ISORight follows at 65 with 66–72.
        /// </summary>
        [Display("ISO > Left")]
        ISOLeft,

        [Display("ISO > Left > Drives Left")]
        ISOLeftDrivesLeft,

        [Display("ISO > Left > Drives Left > Dribble Jumper")]
        ISOLeftDrivesLeftDribbleJumper,

        [Display("ISO > Left > Drives Left > To Basket")]
        ISOLeftDrivesLeftToBasket,

        [Display("ISO > Left > Drives Right")]
        ISOLeftDrivesRight,

        [Display("ISO > Left > Drives Right > Dribble Jumper")]
        ISOLeftDrivesRightDribbleJumper,

        [Display("ISO > Left > Drives Right > To Basket")]
        ISOLeftDrivesRightToBasket,

        [Display("ISO > Left > Early Jumper")]
        ISOLeftEarlyJumper,

        /// <summary>
        /// ISORight is 65, exactly eight above ISOLeft, so its members match Left's offsets. For
        /// example, ISORightEarlyJumper is 72 and ISOLeftEarlyJumper is 64.
        /// </summary>
        [Display("ISO > Right")]
        ISORight,

        [Display("ISO > Right > Drives Left")]
        ISORightDrivesLeft,

        [Display("ISO > Right > Drives Left > Dribble Jumper")]
        ISORightDrivesLeftDribbleJumper,

        [Display("ISO > Right > Drives Left > To Basket")]
        ISORightDrivesLeftToBasket,

        [Display("ISO > Right > Drives Right")]
        ISORightDrivesRight,

        [Display("ISO > Right > Drives Right > DribbleJumper")]
        ISORightDrivesRightDribbleJumper,

        [Display("ISO > Right > Drives Right > To Basket")]
        ISORightDrivesRightToBasket,

        [Display("ISO > Right > Early Jumper")]
        ISORightEarlyJumper,

        /// <summary>
        /// ISOTop has ten members, not eight, because two "From" entries at 74 and 75 come before
        /// the drives. Its drives therefore start at 76 and its Early Jumper is 82, so Left/Right
        /// offsets cannot be applied to Top.
        /// </summary>
        [Display("ISO > Top")]
        ISOTop,

        [Display("ISO > Top > From P&R Defensive Switch")]
        ISOTopFromPRDefensiveSwitch,

        [Display("ISO > Top > From Other Man-To-Man Defense")]
        ISOTopFromOtherManToManDefense,

        [Display("ISO > Top > Drives Left")]
        ISOTopDrivesLeft,

        [Display("ISO > Top > Drives Left > Dribble Jumper")]
        ISOTopDrivesLeftDribbleJumper,

        [Display("ISO > Top > Drives Left > To Basket")]
        ISOTopDrivesLeftToBasket,

        [Display("ISO > Top > Drives Right")]
        ISOTopDrivesRight,

        [Display("ISO > Top > Drives Right > Dribble Jumper")]
        ISOTopDrivesRightDribbleJumper,

        [Display("ISO > Top > Drives Right > To Basket")]
        ISOTopDrivesRightToBasket,

        [Display("ISO > Top > Early Jumper")]
        ISOTopEarlyJumper,

        /// <summary>
        /// ISODefenseCommits (83) and the next member (84) join their labels with " - " rather than
        /// " &gt; ", so label-path parsing would not place them under ISO. They close the ISO block
        /// at 84.
        /// </summary>
        [Display("Overall ISO - Defense Commits")]
        ISODefenseCommits,

        [Display("ISO - Defense Commits Turnover/Fouled")]
        ISODefenseCommitsPlayerTurnoverFouled,

        /// <summary>
        /// The Off Screen group spans 85 to 135, which is 51 members: the group member plus two
        /// shooter directions of 25 each. Each direction holds four movements (Straight, Curl,
        /// Fade, Flare), and each movement has six members.
        /// </summary>
        [Display("Off Screen")]
        OffScreen,

        /// <summary>
        /// ToShootersLeft is 86, and its movements start at 87, 93, 99 and 105, which is the
        /// direction plus 1 + 6k for k = 0 to 3. Within a movement, the same six-member offsets as
        /// Hand Off apply; for example, Curl 93 + 5 gives CurlToBasket 98.
        /// </summary>
        [Display("Off Screen > To Shooters Left")]
        OffScreenToShootersLeft,

        [Display("Off Screen > To Shooters Left > Straight")]
        OffScreenToShootersLeftStraight,

        [Display("Off Screen > To Shooters Left > Straight > Dribble Jumper")]
        OffScreenToShootersLeftStraightDribbleJumper,

        [Display("Off Screen > To Shooters Left > Straight > No Dribble Jumper")]
        OffScreenToShootersLeftStraightNoDribbleJumper,

        [Display("Off Screen > To Shooters Left > Straight > No Dribble Jumper > Guarded")]
        OffScreenToShootersLeftStraightNoDribbleJumperGuarded,

        [Display("Off Screen > To Shooters Left > Straight > No Dribble Jumper > Open")]
        OffScreenToShootersLeftStraightNoDribbleJumperOpen,

        [Display("Off Screen > To Shooters Left > Straight > To Basket")]
        OffScreenToShootersLeftStraightToBasket,

        [Display("Off Screen > To Shooters Left > Curl")]
        OffScreenToShootersLeftCurl,

        [Display("Off Screen > To Shooters Left > Curl > Dribble Jumper")]
        OffScreenToShootersLeftCurlDribbleJumper,

        [Display("Off Screen > To Shooters Left > Curl > No Dribble Jumper")]
        OffScreenToShootersLeftCurlNoDribbleJumper,

        [Display("Off Screen > To Shooters Left > Curl > No Dribble Jumper > Guarded")]
        OffScreenToShootersLeftCurlNoDribbleJumperGuarded,

        [Display("Off Screen > To Shooters Left > Curl > No Dribble Jumper > Open")]
        OffScreenToShootersLeftCurlNoDribbleJumperOpen,

        [Display("Off Screen > To Shooters Left > Curl > To Basket")]
        OffScreenToShootersLeftCurlToBasket,

        [Display("Off Screen > To Shooters Left > Fade")]
        OffScreenToShootersLeftFade,

        [Display("Off Screen > To Shooters Left > Fade > Dribble Jumper")]
        OffScreenToShootersLeftFadeDribbleJumper,

        [Display("Off Screen > To Shooters Left > Fade > No Dribble Jumper")]
        OffScreenToShootersLeftFadeNoDribbleJumper,

        [Display("Off Screen > To Shooters Left > Fade > No Dribble Jumper > Guarded")]
        OffScreenToShootersLeftFadeNoDribbleJumperGuarded,

        [Display("Off Screen > To Shooters Left > Fade > No Dribble Jumper > Open")]
        OffScreenToShootersLeftFadeNoDribbleJumperOpen,

        [Display("Off Screen > To Shooters Left > Fade > To Basket")]
        OffScreenToShootersLeftFadeToBasket,

        /// <summary>
        /// OffScreenToShootersLeftFlare is 105 and its last child is 110. That ends the Left
        /// direction one number before ToShootersRight.
        /// </summary>
        [Display("Off Screen > To Shooters Left > Flare")]
        OffScreenToShootersLeftFlare,

        [Display("Off Screen > To Shooters Left > Flare > Dribble Jumper")]
        OffScreenToShootersLeftFlareDribbleJumper,

        [Display("Off Screen > To Shooters Left > Flare > No Dribble Jumper")]
        OffScreenToShootersLeftFlareNoDribbleJumper,

        [Display("Off Screen > To Shooters Left > Flare > No Dribble Jumper > Guarded")]
        OffScreenToShootersLeftFlareNoDribbleJumperGuarded,

        [Display("Off Screen > To Shooters Left > Flare > No Dribble Jumper > Open")]
        OffScreenToShootersLeftFlareNoDribbleJumperOpen,

        [Display("Off Screen > To Shooters Left > Flare > To Basket")]
        OffScreenToShootersLeftFlareToBasket,

        /// <summary>
        /// ToShootersRight is 111, which is 86 + 25, so each Right member is its Left counterpart
        /// plus 25. For example, OffScreenToShootersLeftFlareToBasket is 110 and
        /// OffScreenToShootersRightFlareToBasket is 135, the last Off Screen value.
        /// </summary>
        [Display("Off Screen > To Shooters Right")]
        OffScreenToShootersRight,

        [Display("Off Screen > To Shooters Right > Straight")]
        OffScreenToShootersRightStraight,

        [Display("Off Screen > To Shooters Right > Straight > Dribble Jumper")]
        OffScreenToShootersRightStraightDribbleJumper,

        [Display("Off Screen > To Shooters Right > Straight > No Dribble Jumper")]
        OffScreenToShootersRightStraightNoDribbleJumper,

        [Display("Off Screen > To Shooters Right > Straight > No Dribble Jumper > Guarded")]
        OffScreenToShootersRightStraightNoDribbleJumperGuarded,

        [Display("Off Screen > To Shooters Right > Straight > No Dribble Jumper > Open")]
        OffScreenToShootersRightStraightNoDribbleJumperOpen,

        [Display("Off Screen > To Shooters Right > Straight > To Basket")]
        OffScreenToShootersRightStraightToBasket,

        [Display("Off Screen > To Shooters Right > Curl")]
        OffScreenToShootersRightCurl,

        [Display("Off Screen > To Shooters Right > Curl > Dribble Jumper")]
        OffScreenToShootersRightCurlDribbleJumper,

        [Display("Off Screen > To Shooters Right > Curl > No Dribble Jumper")]
        OffScreenToShootersRightCurlNoDribbleJumper,

        [Display("Off Screen > To Shooters Right > Curl > No Dribble Jumper > Guarded")]
        OffScreenToShootersRightCurlNoDribbleJumperGuarded,

        [Display("Off Screen > To Shooters Right > Curl > No Dribble Jumper > Open")]
        OffScreenToShootersRightCurlNoDribbleJumperOpen,

        [Display("Off Screen > To Shooters Right > Curl > To Basket")]
        OffScreenToShootersRightCurlToBasket,

        [Display("Off Screen > To Shooters Right > Fade")]
        OffScreenToShootersRightFade,

        [Display("Off Screen > To Shooters Right > Fade > Dribble Jumper")]
        OffScreenToShootersRightFadeDribbleJumper,

        [Display("Off Screen > To Shooters Right > Fade > No Dribble Jumper")]
        OffScreenToShootersRightFadeNoDribbleJumper,

        [Display("Off Screen > To Shooters Right > Fade > No Dribble Jumper > Guarded")]
        OffScreenToShootersRightFadeNoDribbleJumperGuarded,

        [Display("Off Screen > To Shooters Right > Fade > No Dribble Jumper > Open")]
        OffScreenToShootersRightFadeNoDribbleJumperOpen,

        [Display("Off Screen > To Shooters Right > Fade > To Basket")]
        OffScreenToShootersRightFadeToBasket,

        [Display("Off Screen > To Shooters Right > Flare")]
        OffScreenToShootersRightFlare,

        [Display("Off Screen > To Shooters Right > Flare > Dribble Jumper")]
        OffScreenToShootersRightFlareDribbleJumper,

        [Display("Off Screen > To Shooters Right > Flare > No Dribble Jumper")]
        OffScreenToShootersRightFlareNoDribbleJumper,

        [Display("Off Screen > To Shooters Right > Flare > No Dribble Jumper > Guarded")]
        OffScreenToShootersRightFlareNoDribbleJumperGuarded,

        [Display("Off Screen > To Shooters Right > Flare > No Dribble Jumper > Open")]
        OffScreenToShootersRightFlareNoDribbleJumperOpen,

        [Display("Off Screen > To Shooters Right > Flare > To Basket")]
        OffScreenToShootersRightFlareToBasket,

        /// <summary>
        /// The P&amp;R Ball Handler group spans 136 to 234, which is 99 members: eleven general
        /// entries at 136–146, then Left (30), Right (30) and High (28). 11 + 30 + 30 + 28 = 99.
        /// </summary>
        [Display("P&R Ball Handler")]
        PandRBallHandler,

        [Display("P&R Ball Handler Derived Offense")]
        PandRBallHandlerDerivedOffense,

        [Display("P&R Ball Handler Player Offense")]
        PandRBallHandlerPlayerOffense,

        [Display("P&R Ball Handler Player Passes")]
        PandRBallHandlerPlayerPasses,

        /// <summary>
        /// The "To …" entries here have three targets (P&amp;R Roll Man, Spot-Up, Cut), while ISO
        /// and Post-Up have only Spot-Up and Cut. So the Single Covered entry is 143 here but 56 in
        /// ISO and 265 in Post-Up, even though each is the seventh member of its group counting
        /// from 0.
        /// </summary>
        [Display("P&R Ball Handler To P&R Roll Man")]
        PandRBallHandlerToPandRRollMan,

        [Display("P&R Ball Handler To Spot-Up")]
        PandRBallHandlerToSpotUp,

        [Display("P&R Ball Handler To Cut")]
        PandRBallHandlerToCut,

        /// <summary>
        /// PandRBallHandlerSingleCovered is 143, with the three defender outcomes Over, Under and
        /// Into at 144–146. The same three outcomes, in the same order, appear again under each
        /// P&amp;R side.
        /// </summary>
        [Display("P&R Ball Handler Single Covered")]
        PandRBallHandlerSingleCovered,

        [Display("P&R Ball Handler Single Covered > Defender Over Pick")]
        PandRBallHandlerSingleCoveredDefenderOverPick,

        [Display("P&R Ball Handler Single Covered > Defender Under Pick")]
        PandRBallHandlerSingleCoveredDefenderUnderPick,

        [Display("P&R Ball Handler Single Covered > Defender Into Pick")]
        PandRBallHandlerSingleCoveredDefenderIntoPick,

        /// <summary>
        /// The Left P&amp;R subtree spans 147 to 176. It has the three defender outcomes at
        /// 148–150, then Baseline and Side with 13 members each: the location plus four actions,
        /// each with a Dribble Jumper and a To Basket child. 1 + 3 + 13 + 13 = 30.
        /// </summary>
        [Display("P&R Ball Handler > Left P&R")]
        PandRBallHandlerLeft,

        [Display("P&R Ball Handler > Left P&R > Defender Over Pick")]
        PandRBallHandlerLeftDefenderOverPick,

        [Display("P&R Ball Handler > Left P&R > Defender Under Pick")]
        PandRBallHandlerLeftDefenderUnderPick,

        [Display("P&R Ball Handler > Left P&R > Defender Into Pick")]
        PandRBallHandlerLeftDefenderIntoPick,

        /// <summary>
        /// Baseline is 151, and its actions start at 152, 155, 158 and 161 in the order Dribble Off
        /// Pick, Go Away from Pick, Takes Early Jump Shot, Split. Each action is followed by its
        /// Dribble Jumper (+1) and To Basket (+2).
        /// </summary>
        [Display("P&R Ball Handler > Left P&R > Baseline")]
        PandRBallHandlerLeftBaseline,

        [Display("P&R Ball Handler > Left P&R > Baseline > Dribble Off Pick")]
        PandRBallHandlerLeftBaselineDribbleOffPick,

        [Display("P&R Ball Handler > Left P&R > Baseline > Dribble Off Pick > Dribble Jumper")]
        PandRBallHandlerLeftBaselineDribbleOffPickDribbleJumper,

        [Display("P&R Ball Handler > Left P&R > Baseline > Dribble Off Pick > To Basket")]
        PandRBallHandlerLeftBaselineDribbleOffPickToBasket,

        [Display("P&R Ball Handler > Left P&R > Baseline > Go Away from Pick")]
        PandRBallHandlerLeftBaselineGoAwayFromPick,

        [Display("P&R Ball Handler > Left P&R > Baseline > Go Away from Pick > Dribble Jumper")]
        PandRBallHandlerLeftBaselineGoAwayFromPickDribbleJumper,

        [Display("P&R Ball Handler > Left P&R > Baseline > Go Away from Pick > To Basket")]
        PandRBallHandlerLeftBaselineGoAwayFromPickToBasket,

        [Display("P&R Ball Handler > Left P&R > Baseline > Takes Early Jump Shot")]
        PandRBallHandlerLeftBaselineTakesEarlyJumpShot,

        [Display("P&R Ball Handler > Left P&R > Baseline > Takes Early Jump Shot > Dribble Jumper")]
        PandRBallHandlerLeftBaselineTakesEarlyJumpShotDribbleJumper,

        [Display("P&R Ball Handler > Left P&R > Baseline > Takes Early Jump Shot > To Basket")]
        PandRBallHandlerLeftBaselineTakesEarlyJumpShotToBasket,

        [Display("P&R Ball Handler > Left P&R > Baseline > Split")]
        PandRBallHandlerLeftBaselineSplit,

        [Display("P&R Ball Handler > Left P&R > Baseline > Split > Dribble Jumper")]
        PandRBallHandlerLeftBaselineSplitDribbleJumper,

        [Display("P&R Ball Handler > Left P&R > Baseline > Split > To Basket")]
        PandRBallHandlerLeftBaselineSplitToBasket,

        /// <summary>
        /// Side is 164, which is Baseline + 13, and it repeats Baseline's action layout. For
        /// example, PandRBallHandlerLeftSideSplitToBasket is 176, the last Left member.
        /// </summary>
        [Display("P&R Ball Handler > Left P&R > Side")]
        PandRBallHandlerLeftSide,

        [Display("P&R Ball Handler > Left P&R > Side > Dribble Off Pick")]
        PandRBallHandlerLeftSideDribbleOffPick,

        [Display("P&R Ball Handler > Left P&R > Side > Dribble Off Pick > Dribble Jumper")]
        PandRBallHandlerLeftSideDribbleOffPickDribbleJumper,

        [Display("P&R Ball Handler > Left P&R > Side > Dribble Off Pick > To Basket")]
        PandRBallHandlerLeftSideDribbleOffPickToBasket,

        [Display("P&R Ball Handler > Left P&R > Side > Go Away from Pick")]
        PandRBallHandlerLeftSideGoAwayFromPick,

        [Display("P&R Ball Handler > Left P&R > Side > Go Away from Pick > Dribble Jumper")]
        PandRBallHandlerLeftSideGoAwayFromPickDribbleJumper,

        [Display("P&R Ball Handler > Left P&R > Side > Go Away from Pick > To Basket")]
        PandRBallHandlerLeftSideGoAwayFromPickToBasket,

        [Display("P&R Ball Handler > Left P&R > Side > Takes Early Jump Shot")]
        PandRBallHandlerLeftSideTakesEarlyJumpShot,

        [Display("P&R Ball Handler > Left P&R > Side > Takes Early Jump Shot > Dribble Jumper")]
        PandRBallHandlerLeftSideTakesEarlyJumpShotDribbleJumper,

        [Display("P&R Ball Handler > Left P&R > Side > Takes Early Jump Shot > To Basket")]
        PandRBallHandlerLeftSideTakesEarlyJumpShotToBasket,

        [Display("P&R Ball Handler > Left P&R > Side > Split")]
        PandRBallHandlerLeftSideSplit,

        [Display("P&R Ball Handler > Left P&R > Side > Split > Dribble Jumper")]
        PandRBallHandlerLeftSideSplitDribbleJumper,

        [Display("P&R Ball Handler > Left P&R > Side > Split > To Basket")]
        PandRBallHandlerLeftSideSplitToBasket,

        /// <summary>
        /// Right P&amp;R is 177, which is Left + 30, and it keeps Left's exact layout. For example,
        /// PandRBallHandlerLeftSideSplitToBasket is 176 and PandRBallHandlerRightSideSplitToBasket
        /// is 206.
        /// </summary>
        [Display("P&R Ball Handler > Right P&R")]
        PandRBallHandlerRight,

        [Display("P&R Ball Handler > Right P&R > Defender Over Pick")]
        PandRBallHandlerRightDefenderOverPick,

        [Display("P&R Ball Handler > Right P&R > Defender Under Pick")]
        PandRBallHandlerRightDefendeUnderPick,

        [Display("P&R Ball Handler > Right P&R > Defender Into Pick")]
        PandRBallHandlerRightDefendeIntoPick,

        /// <summary>
        /// PandRBallHandlerRightBaseline is 181 and PandRBallHandlerRightSide is 194, which matches
        /// Left's 151 and 164 shifted by 30.
        /// </summary>
        [Display("P&R Ball Handler > Right P&R > Baseline")]
        PandRBallHandlerRightBaseline,

        [Display("P&R Ball Handler > Right P&R > Baseline > Dribble Off Pick")]
        PandRBallHandlerRightBaselineDribbleOffPick,

        [Display("P&R Ball Handler > Right P&R > Baseline > Dribble Off Pick > Dribble Jumper")]
        PandRBallHandlerRightBaselineDribbleOffPickDribbleJumper,

        [Display("P&R Ball Handler > Right P&R > Baseline > Dribble Off Pick > To Basket")]
        PandRBallHandlerRightBaselineDribbleOffPickToBasket,

        [Display("P&R Ball Handler > Right P&R > Baseline > Go Away from Pick")]
        PandRBallHandlerRightBaselineGoAwayFromPick,

        [Display("P&R Ball Handler > Right P&R > Baseline > Go Away from Pick > Dribble Jumper")]
        PandRBallHandlerRightBaselineGoAwayFromPickDribbleJumper,

        [Display("P&R Ball Handler > Right P&R > Baseline > Go Away from Pick > To Basket")]
        PandRBallHandlerRightBaselineGoAwayFromPickToBasket,

        [Display("P&R Ball Handler > Right P&R > Baseline > Takes Early Jump Shot")]
        PandRBallHandlerRightBaselineTakesEarlyJumpShot,

        [Display("P&R Ball Handler > Right P&R > Baseline > Takes Early Jump Shot > Dribble Jumper")]
        PandRBallHandlerRightBaselineTakesEarlyJumpShotDribbleJumper,

        [Display("P&R Ball Handler > Right P&R > Baseline > Takes Early Jump Shot > To Basket")]
        PandRBallHandlerRightBaselineTakesEarlyJumpShotToBasket,

        [Display("P&R Ball Handler > Right P&R > Baseline > Split")]
        PandRBallHandlerRightBaselineSplit,

        [Display("P&R Ball Handler > Right P&R > Baseline > Split > Dribble Jumper")]
        PandRBallHandlerRightBaselineSplitDribbleJumper,

        [Display("P&R Ball Handler > Right P&R > Baseline > Split > To Basket")]
        PandRBallHandlerRightBaselineSplitToBasket,

        [Display("P&R Ball Handler > Right P&R > Side")]
        PandRBallHandlerRightSide,

        [Display("P&R Ball Handler > Right P&R > Side > Dribble Off Pick")]
        PandRBallHandlerRightSideDribbleOffPick,

        [Display("P&R Ball Handler > Right P&R > Side > Dribble Off Pick > Dribble Jumper")]
        PandRBallHandlerRightSideDribbleOffPickDribbleJumper,

        [Display("P&R Ball Handler > Right P&R > Side > Dribble Off Pick > To Basket")]
        PandRBallHandlerRightSideDribbleOffPickToBasket,

        [Display("P&R Ball Handler > Right P&R > Side > Go Away from Pick")]
        PandRBallHandlerRightSideGoAwayFromPick,

        [Display("P&R Ball Handler > Right P&R > Side > Go Away from Pick > Dribble Jumper")]
        PandRBallHandlerRightSideGoAwayFromPickDribbleJumper,

        [Display("P&R Ball Handler > Right P&R > Side > Go Away from Pick > To Basket")]
        PandRBallHandlerRightSideGoAwayFromPickToBasket,

        [Display("P&R Ball Handler > Right P&R > Side > Takes Early Jump Shot")]
        PandRBallHandlerRightSideTakesEarlyJumpShot,

        [Display("P&R Ball Handler > Right P&R > Side > Takes Early Jump Shot > Dribble Jumper")]
        PandRBallHandlerRightSideTakesEarlyJumpShotDribbleJumper,

        [Display("P&R Ball Handler > Right P&R > Side > Takes Early Jump Shot > To Basket")]
        PandRBallHandlerRightSideTakesEarlyJumpShotToBasket,

        [Display("P&R Ball Handler > Right P&R > Side > Split")]
        PandRBallHandlerRightSideSplit,

        [Display("P&R Ball Handler > Right P&R > Side > Split > Dribble Jumper")]
        PandRBallHandlerRightSideSplitDribbleJumper,

        [Display("P&R Ball Handler > Right P&R > Side > Split > To Basket")]
        PandRBallHandlerRightSideSplitToBasket,

        /// <summary>
        /// High P&amp;R is laid out differently from Left and Right. It has no Baseline or Side
        /// level; its four actions each have six members: the action, three defender outcomes, then
        /// Dribble Jumper and To Basket. It spans 207 to 234, which is 1 + 3 + 4 × 6 = 28, so
        /// Left's offsets land on the wrong members here.
        /// </summary>
        [Display("P&R Ball Handler > High P&R")]
        PandRBallHandlerHigh,

        [Display("P&R Ball Handler > High P&R > Defender Over Pick")]
        PandRBallHandlerHighDefenderOverPick,

        [Display("P&R Ball Handler > High P&R > Defender Under Pick")]
        PandRBallHandlerHighDefenderUnderPick,

        [Display("P&R Ball Handler > High P&R > Defender Into Pick")]
        PandRBallHandlerHighDefenderIntoPick,

        /// <summary>
        /// PandRBallHandlerHighDribbleOffPick is 211, and its children fill 212–216. The High
        /// actions start at 211, 217, 223 and 229; for example, Split 229 + 5 gives
        /// PandRBallHandlerHighSplitToBasket 234.
        /// </summary>
        [Display("P&R Ball Handler > High P&R > Dribble Off Pick")]
        PandRBallHandlerHighDribbleOffPick,

        [Display("P&R Ball Handler > High P&R > Dribble Off Pick > Defender Over Pick")]
        PandRBallHandlerHighDribbleOffPickDefenderOverPick,

        [Display("P&R Ball Handler > High P&R > Dribble Off Pick > Defender Under Pick")]
        PandRBallHandlerHighDribbleOffPickDefenderUnderPick,

        [Display("P&R Ball Handler > High P&R > Dribble Off Pick > Defender Into Pick")]
        PandRBallHandlerHighDribbleOffPickDefenderIntoPick,

        [Display("P&R Ball Handler > High P&R > Dribble Off Pick > Dribble Jumper")]
        PandRBallHandlerHighDribbleOffPickDribbleJumper,

        [Display("P&R Ball Handler > High P&R > Dribble Off Pick > To Basket")]
        PandRBallHandlerHighDribbleOffPickToBasket,

        [Display("P&R Ball Handler > High P&R > Go Away from Pick")]
        PandRBallHandlerHighGoAwayFromPick,

        [Display("P&R Ball Handler > High P&R > Go Away from Pick > Defender Over Pick")]
        PandRBallHandlerHighGoAwayFromPickDefenderOverPick,

        [Display("P&R Ball Handler > High P&R > Go Away from Pick > Defender Under Pick")]
        PandRBallHandlerHighGoAwayFromPickDefenderUnderPick,

        [Display("P&R Ball Handler > High P&R > Go Away from Pick > Defender Into Pick")]
        PandRBallHandlerHighGoAwayFromPickDefenderIntoPick,

        [Display("P&R Ball Handler > High P&R > Go Away from Pick > Dribble Jumper")]
        PandRBallHandlerHighGoAwayFromPickDribbleJumper,

        [Display("P&R Ball Handler > High P&R > Go Away from Pick > To Basket")]
        PandRBallHandlerHighGoAwayFromPickToBasket,

        [Display("P&R Ball Handler > High P&R > Takes Early Jump Shot")]
        PandRBallHandlerHighTakesEarlyJumpShot,

        [Display("P&R Ball Handler > High P&R > Takes Early Jump Shot > Defender Over Pick")]
        PandRBallHandlerHighTakesEarlyJumpShotDefenderOverPick,

        [Display("P&R Ball Handler > High P&R > Takes Early Jump Shot > Defender Under Pick")]
        PandRBallHandlerHighTakesEarlyJumpShotDefenderUnderPick,

        [Display("P&R Ball Handler > High P&R > Takes Early Jump Shot > Defender Into Pick")]
        PandRBallHandlerHighTakesEarlyJumpShotDefenderIntoPick,

        [Display("P&R Ball Handler > High P&R > Takes Early Jump Shot > Dribble Jumper")]
        PandRBallHandlerHighTakesEarlyJumpShotDribbleJumper,

        [Display("P&R Ball Handler > High P&R > Takes Early Jump Shot > To Basket")]
        PandRBallHandlerHighTakesEarlyJumpShotToBasket,

        [Display("P&R Ball Handler > High P&R > Split")]
        PandRBallHandlerHighSplit,

        [Display("P&R Ball Handler > High P&R > Split > Defender Over Pick")]
        PandRBallHandlerHighSplitDefenderOverPick,

        [Display("P&R Ball Handler > High P&R > Split > Defender Under Pick")]
        PandRBallHandlerHighSplitDefenderUnderPick,

        [Display("P&R Ball Handler > High P&R > Split > Defender Into Pick")]
        PandRBallHandlerHighSplitDefenderIntoPick,

        [Display("P&R Ball Handler > High P&R > Split > Dribble Jumper")]
        PandRBallHandlerHighSplitDribbleJumper,

        [Display("P&R Ball Handler > High P&R > Split > To Basket")]
        PandRBallHandlerHighSplitToBasket,

        /// <summary>
        /// The P&amp;R Roll Man group spans 235 to 258, which is 24 members. Left, Right and High
        /// at 236–238 are single entries with no children, unlike the large side subtrees under
        /// P&amp;R Ball Handler.
        /// </summary>
        [Display("P&R Roll Man")]
        PandRRollMan,

        [Display("P&R Roll Man > Left P&R")]
        PandRRollManLeft,

        [Display("P&R Roll Man > Right P&R")]
        PandRRollManRight,

        [Display("P&R Roll Man > High P&R")]
        PandRRollManHigh,

        /// <summary>
        /// PickAndPops is 239 and its subtree runs to 251: three drives (Left, Right, Straight) of
        /// three members each at 240–248, then No Dribble Jumper at 249 with Guarded 250 and Open
        /// 251.
        /// </summary>
        [Display("P&R Roll Man > Pick and Pops")]
        PandRRollManPickAndPops,

        [Display("P&R Roll Man > Pick and Pops > Drives Left")]
        PandRRollManPickAndPopsDrivesLeft,

        [Display("P&R Roll Man > Pick and Pops > Drives Left > Dribble Jumper")]
        PandRRollManPickAndPopsDrivesLeftDribbleJumper,

        [Display("P&R Roll Man > Pick and Pops > Drives Left > To Basket")]
        PandRRollManPickAndPopsDrivesLeftToBasket,

        [Display("P&R Roll Man > Pick and Pops > Drives Right")]
        PandRRollManPickAndPopsDrivesRight,

        [Display("P&R Roll Man > Pick and Pops > Drives Right > Dribble Jumper")]
        PandRRollManPickAndPopsDrivesRightDribbleJumper,

        [Display("P&R Roll Man > Pick and Pops > Drives Right > To Basket")]
        PandRRollManPickAndPopsDrivesRightToBasket,

        [Display("P&R Roll Man > Pick and Pops > Drives Straight")]
        PandRRollManPickAndPopsDrivesStraight,

        [Display("P&R Roll Man > Pick and Pops > Drives Straight > Dribble Jumper")]
        PandRRollManPickAndPopsDrivesStraightDribbleJumper,

        [Display("P&R Roll Man > Pick and Pops > Drives Straight > To Basket")]
        PandRRollManPickAndPopsDrivesStraightToBasket,

        [Display("P&R Roll Man > Pick and Pops > No Dribble Jumper")]
        PandRRollManPickAndPopsNoDribbleJumper,

        [Display("P&R Roll Man > Pick and Pops > No Dribble Jumper > Guarded")]
        PandRRollManPickAndPopsNoDribbleJumperGuarded,

        [Display("P&R Roll Man > Pick and Pops > No Dribble Jumper > Open")]
        PandRRollManPickAndPopsNoDribbleJumperOpen,

        /// <summary>
        /// RollsToBasket is 252 and has no children. SlipsThePick follows at 253 and uses the
        /// six-member pattern through 258.
        /// </summary>
        [Display("P&R Roll Man > Rolls to Basket")]
        PandRRollManRollsToBasket,

        [Display("P&R Roll Man > Slips the Pick")]
        PandRRollManSlipsThePick,

        [Display("P&R Roll Man > Slips the Pick > Dribble Jumper")]
        PandRRollManSlipsThePickDribbleJumper,

        /// <summary>
        /// This member is 255, the largest value that fits in an unsigned byte.
        /// </summary>
        [Display("P&R Roll Man > Slips the Pick > No Dribble Jumper")]
        PandRRollManSlipsThePickNoDribbleJumper,

        /// <summary>
        /// This member is 256, the first value that does not fit in a byte; it and every member
        /// after it need a wider type.
        /// </summary>
        [Display("P&R Roll Man > Slips the Pick > No Dribble Jumper > Guarded")]
        PandRRollManSlipsThePickNoDribbleJumperGuarded,

        [Display("P&R Roll Man > Slips the Pick > No Dribble Jumper > Open")]
        PandRRollManSlipsThePickNoDribbleJumperOpen,

        [Display("P&R Roll Man > Slips the Pick > To Basket")]
        PandRRollManSlipsThePickToBasket,

        /// <summary>
        /// The Post-Up group spans 259 to 399, which is 141 members: seven general entries
        /// (259–265), Left Block (44), Right Block (44) and Flash Middle (46). 7 + 44 + 44 + 46 =
        /// 141.
        /// </summary>
        [Display("Post-Up")]
        PostUp,

        [Display("Post-Up Derived Offense")]
        PostUpDerivedOffense,

        [Display("Post-Up Player Offense")]
        PostUpPlayerOffense,

        [Display("Post-Up Player Passes")]
        PostUpPlayerPasses,

        [Display("Post-Up To Spot-Up")]
        PostUpToSpotUp,

        [Display("Post-Up To Cut")]
        PostUpToCut,

        [Display("Post-Up Single Covered")]
        PostUpSingleCovered,

        /// <summary>
        /// Left Block spans 266 to 309. It has four positions: Left Shoulder, Right Shoulder,
        /// Face-up and Post Pin. The shoulders and Post Pin have 13 members each and Face-up has 4,
        /// so 1 + 13 + 13 + 4 + 13 = 44.
        /// </summary>
        [Display("Post-Up > Left Block")]
        PostUpLeftBlock,

        [Display("Post-Up > Left Block > Left Shoulder")]
        PostUpLeftBlockLeftShoulder,

        /// <summary>
        /// In member names, the label's "Dribble Move" appears as just "Dribble". The five finishes
        /// come in the order To Basket, Drop Step, Hook, Jumper, Up and Under. Here Dribble is 268
        /// with finishes 269–273, and No Dribble follows at 268 + 6 = 274.
        /// </summary>
        [Display("Post-Up > Left Block > Left Shoulder > Dribble Move")]
        PostUpLeftBlockLeftShoulderDribble,

        [Display("Post-Up > Left Block > Left Shoulder > Dribble Move > To Basket")]
        PostUpLeftBlockLeftShoulderDribbleToBasket,

        [Display("Post-Up > Left Block > Left Shoulder > Dribble Move > To Drop Step")]
        PostUpLeftBlockLeftShoulderDribbleToDropStep,

        [Display("Post-Up > Left Block > Left Shoulder > Dribble Move > To Hook")]
        PostUpLeftBlockLeftShoulderDribbleToHook,

        [Display("Post-Up > Left Block > Left Shoulder > Dribble Move > To Jumper")]
        PostUpLeftBlockLeftShoulderDribbleToJumper,

        [Display("Post-Up > Left Block > Left Shoulder > Dribble Move > To Up and Under")]
        PostUpLeftBlockLeftShoulderDribbleToUpandUnder,

        [Display("Post-Up > Left Block > Left Shoulder > No Dribble Move")]
        PostUpLeftBlockLeftShoulderNoDribble,

        [Display("Post-Up > Left Block > Left Shoulder > No Dribble Move > To Basket")]
        PostUpLeftBlockLeftShoulderNoDribbleToBasket,

        [Display("Post-Up > Left Block > Left Shoulder > No Dribble Move > To Drop Step")]
        PostUpLeftBlockLeftShoulderNoDribbleToDropStep,

        [Display("Post-Up > Left Block > Left Shoulder > No Dribble Move > To Hook")]
        PostUpLeftBlockLeftShoulderNoDribbleToHook,

        [Display("Post-Up > Left Block > Left Shoulder > No Dribble Move > To Jumper")]
        PostUpLeftBlockLeftShoulderNoDribbleToJumper,

        [Display("Post-Up > Left Block > Left Shoulder > No Dribble Move > To Up and Under")]
        PostUpLeftBlockLeftShoulderNoDribbleToUpandUnder,

        /// <summary>
        /// PostUpLeftBlockRightShoulder is 280, which is Left Shoulder 267 + 13. Its Dribble and No
        /// Dribble branches are at 281 and 287.
        /// </summary>
        [Display("Post-Up > Left Block > Right Shoulder")]
        PostUpLeftBlockRightShoulder,

        [Display("Post-Up > Left Block > Right Shoulder > Dribble Move")]
        PostUpLeftBlockRightShoulderDribble,

        [Display("Post-Up > Left Block > Right Shoulder > Dribble Move > To Basket")]
        PostUpLeftBlockRightShoulderDribbleToBasket,

        [Display("Post-Up > Left Block > Right Shoulder > Dribble Move > To Drop Step")]
        PostUpLeftBlockRightShoulderDribbleToDropStep,

        [Display("Post-Up > Left Block > Right Shoulder > Dribble Move > To Hook")]
        PostUpLeftBlockRightShoulderDribbleToHook,

        [Display("Post-Up > Left Block > Right Shoulder > Dribble Move > To Jumper")]
        PostUpLeftBlockRightShoulderDribbleToJumper,

        [Display("Post-Up > Left Block > Right Shoulder > Dribble Move > To Up and Under")]
        PostUpLeftBlockRightShoulderDribbleToUpandUnder,

        [Display("Post-Up > Left Block > Right Shoulder > No Dribble Move")]
        PostUpLeftBlockRightShoulderNoDribble,

        [Display("Post-Up > Left Block > Right Shoulder > No Dribble Move > To Basket")]
        PostUpLeftBlockRightShoulderNoDribbleToBasket,

        [Display("Post-Up > Left Block > Right Shoulder > No Dribble Move > To Drop Step")]
        PostUpLeftBlockRightShoulderNoDribbleToDropStep,

        [Display("Post-Up > Left Block > Right Shoulder > No Dribble Move > To Hook")]
        PostUpLeftBlockRightShoulderNoDribbleToHook,

        [Display("Post-Up > Left Block > Right Shoulder > No Dribble Move > To Jumper")]
        PostUpLeftBlockRightShoulderNoDribbleToJumper,

        [Display("Post-Up > Left Block > Right Shoulder > No Dribble Move > To Up and Under")]
        PostUpLeftBlockRightShoulderNoDribbleToUpandUnder,

        /// <summary>
        /// Face-up is 293 and has just three children: Drive Baseline 294, Drive Middle 295, Jumper
        /// 296. Post Pin then starts at 297.
        /// </summary>
        [Display("Post-Up > Left Block > Face-up")]
        PostUpLeftBlockFaceUp,

        [Display("Post-Up > Left Block > Face-up > Drive Baseline")]
        PostUpLeftBlockFaceUpDriveBaseline,

        [Display("Post-Up > Left Block > Face-up > Drive Middle")]
        PostUpLeftBlockFaceUpDriveMiddle,

        [Display("Post-Up > Left Block > Face-up > Jumper")]
        PostUpLeftBlockFaceUpJumper,

        /// <summary>
        /// Post Pin repeats the shoulder layout of 13 members, 297 to 309, which ends Left Block.
        /// </summary>
        [Display("Post-Up > Left Block > Post Pin")]
        PostUpLeftBlockPostPin,

        [Display("Post-Up > Left Block > Post Pin > Dribble Move")]
        PostUpLeftBlockPostPinDribble,

        [Display("Post-Up > Left Block > Post Pin > Dribble Move > To Basket")]
        PostUpLeftBlockPostPinDribbleToBasket,

        [Display("Post-Up > Left Block > Post Pin > Dribble Move > To Drop Step")]
        PostUpLeftBlockPostPinDribbleToDropStep,

        [Display("Post-Up > Left Block > Post Pin > Dribble Move > To Hook")]
        PostUpLeftBlockPostPinDribbleToHook,

        [Display("Post-Up > Left Block > Post Pin > Dribble Move > To Jumper")]
        PostUpLeftBlockPostPinDribbleToJumper,

        [Display("Post-Up > Left Block > Post Pin > Dribble Move > To Up and Under")]
        PostUpLeftBlockPostPinDribbleToUpandUnder,

        [Display("Post-Up > Left Block > Post Pin > No Dribble Move")]
        PostUpLeftBlockPostPinNoDribble,

        [Display("Post-Up > Left Block > Post Pin > No Dribble Move > To Basket")]
        PostUpLeftBlockPostPinNoDribbleToBasket,

        [Display("Post-Up > Left Block > Post Pin > No Dribble Move > To Drop Step")]
        PostUpLeftBlockPostPinNoDribbleToDropStep,

        [Display("Post-Up > Left Block > Post Pin > No Dribble Move > To Hook")]
        PostUpLeftBlockPostPinNoDribbleToHook,

        [Display("Post-Up > Left Block > Post Pin > No Dribble Move > To Jumper")]
        PostUpLeftBlockPostPinNoDribbleToJumper,

        [Display("Post-Up > Left Block > Post Pin > No Dribble Move > To Up and Under")]
        PostUpLeftBlockPostPinNoDribbleToUpandUnder,

        /// <summary>
        /// Right Block is 310, which is 266 + 44, and it mirrors Left Block member for member. For
        /// example, PostUpLeftBlockPostPinNoDribbleToUpandUnder is 309 and its Right Block
        /// counterpart is 353.
        /// </summary>
        [Display("Post-Up > Right Block")]
        PostUpRightBlock,

        [Display("Post-Up > Right Block > Left Shoulder")]
        PostUpRightBlockLeftShoulder,

        [Display("Post-Up > Right Block > Left Shoulder > Dribble Move")]
        PostUpRightBlockLeftShoulderDribble,

        [Display("Post-Up > Right Block > Left Shoulder > Dribble Move > To Basket")]
        PostUpRightBlockLeftShoulderDribbleToBasket,

        [Display("Post-Up > Right Block > Left Shoulder > Dribble Move > To Drop Step")]
        PostUpRightBlockLeftShoulderDribbleToDropStep,

        [Display("Post-Up > Right Block > Left Shoulder > Dribble Move > To Hook")]
        PostUpRightBlockLeftShoulderDribbleToHook,

        [Display("Post-Up > Right Block > Left Shoulder > Dribble Move > To Jumper")]
        PostUpRightBlockLeftShoulderDribbleToJumper,

        [Display("Post-Up > Right Block > Left Shoulder > Dribble Move > To Up and Under")]
        PostUpRightBlockLeftShoulderDribbleToUpandUnder,

        [Display("Post-Up > Right Block > Left Shoulder > No Dribble Move")]
        PostUpRightBlockLeftShoulderNoDribble,

        [Display("Post-Up > Right Block > Left Shoulder > No Dribble Move > To Basket")]
        PostUpRightBlockLeftShoulderNoDribbleToBasket,

        [Display("Post-Up > Right Block > Left Shoulder > No Dribble Move > To Drop Step")]
        PostUpRightBlockLeftShoulderNoDribbleToDropStep,

        [Display("Post-Up > Right Block > Left Shoulder > No Dribble Move > To Hook")]
        PostUpRightBlockLeftShoulderNoDribbleToHook,

        [Display("Post-Up > Right Block > Left Shoulder > No Dribble Move > To Jumper")]
        PostUpRightBlockLeftShoulderNoDribbleToJumper,

        [Display("Post-Up > Right Block > Left Shoulder > No Dribble Move > To Up and Under")]
        PostUpRightBlockLeftShoulderNoDribbleToUpandUnder,

        [Display("Post-Up > Right Block > Right Shoulder")]
        PostUpRightBlockRightShoulder,

        [Display("Post-Up > Right Block > Right Shoulder > Dribble Move")]
        PostUpRightBlockRightShoulderDribble,

        [Display("Post-Up > Right Block > Right Shoulder > Dribble Move > To Basket")]
        PostUpRightBlockRightShoulderDribbleToBasket,

        [Display("Post-Up > Right Block > Right Shoulder > Dribble Move > To Drop Step")]
        PostUpRightBlockRightShoulderDribbleToDropStep,

        [Display("Post-Up > Right Block > Right Shoulder > Dribble Move > To Hook")]
        PostUpRightBlockRightShoulderDribbleToHook,

        [Display("Post-Up > Right Block > Right Shoulder > Dribble Move > To Jumper")]
        PostUpRightBlockRightShoulderDribbleToJumper,

        [Display("Post-Up > Right Block > Right Shoulder > Dribble Move > To Up and Under")]
        PostUpRightBlockRightShoulderDribbleToUpandUnder,

        [Display("Post-Up > Right Block > Right Shoulder > No Dribble Move")]
        PostUpRightBlockRightShoulderNoDribble,

        [Display("Post-Up > Right Block > Right Shoulder > No Dribble Move > To Basket")]
        PostUpRightBlockRightShoulderNoDribbleToBasket,

        [Display("Post-Up > Right Block > Right Shoulder > No Dribble Move > To Drop Step")]
        PostUpRightBlockRightShoulderNoDribbleToDropStep,

        [Display("Post-Up > Right Block > Right Shoulder > No Dribble Move > To Hook")]
        PostUpRightBlockRightShoulderNoDribbleToHook,

        [Display("Post-Up > Right Block > Right Shoulder > No Dribble Move > To Jumper")]
        PostUpRightBlockRightShoulderNoDribbleToJumper,

        [Display("Post-Up > Right Block > Right Shoulder > No Dribble Move > To Up and Under")]
        PostUpRightBlockRightShoulderNoDribbleToUpandUnder,

        [Display("Post-Up > Right Block > Face-up")]
        PostUpRightBlockFaceUp,

        [Display("Post-Up > Right Block > Face-up > Drive Baseline")]
        PostUpRightBlockFaceUpDriveBaseline,

        [Display("Post-Up > Right Block > Face-up > Drive Middle")]
        PostUpRightBlockFaceUpDriveMiddle,

        [Display("Post-Up > Right Block > Face-up > Jumper")]
        PostUpRightBlockFaceUpJumper,

        [Display("Post-Up > Right Block > Post Pin")]
        PostUpRightBlockPostPin,

        [Display("Post-Up > Right Block > Post Pin > Dribble Move")]
        PostUpRightBlockPostPinDribble,

        [Display("Post-Up > Right Block > Post Pin > Dribble Move > To Basket")]
        PostUpRightBlockPostPinDribbleToBasket,

        [Display("Post-Up > Right Block > Post Pin > Dribble Move > To Drop Step")]
        PostUpRightBlockPostPinDribbleToDropStep,

        [Display("Post-Up > Right Block > Post Pin > Dribble Move > To Hook")]
        PostUpRightBlockPostPinDribbleToHook,

        [Display("Post-Up > Right Block > Post Pin > Dribble Move > To Jumper")]
        PostUpRightBlockPostPinDribbleToJumper,

        [Display("Post-Up > Right Block > Post Pin > Dribble Move > To Up and Under")]
        PostUpRightBlockPostPinDribbleToUpandUnder,

        [Display("Post-Up > Right Block > Post Pin > No Dribble Move")]
        PostUpRightBlockPostPinNoDribble,

        [Display("Post-Up > Right Block > Post Pin > No Dribble Move > To Basket")]
        PostUpRightBlockPostPinNoDribbleToBasket,

        [Display("Post-Up > Right Block > Post Pin > No Dribble Move > To Drop Step")]
        PostUpRightBlockPostPinNoDribbleToDropStep,

        [Display("Post-Up > Right Block > Post Pin > No Dribble Move > To Hook")]
        PostUpRightBlockPostPinNoDribbleToHook,

        [Display("Post-Up > Right Block > Post Pin > No Dribble Move > To Jumper")]
        PostUpRightBlockPostPinNoDribbleToJumper,

        [Display("Post-Up > Right Block > Post Pin > No Dribble Move > To Up and Under")]
        PostUpRightBlockPostPinNoDribbleToUpandUnder,

        /// <summary>
        /// Flash Middle spans 354 to 399, which is 46 members. Two "From" entries at 355–356 come
        /// first, as under ISO Top, so its shoulders start at 357 and 370 rather than 355. Its
        /// Face-up children are Drives Left and Drives Right instead of Drive Baseline and Drive
        /// Middle.
        /// </summary>
        [Display("Post-Up > Flash Middle")]
        PostUpFlashMiddle,

        [Display("Post-Up > Flash Middle > From P&R Defensive Switch")]
        PostUpFlashMiddleFromPRDefensiveSwitch,

        [Display("Post-Up > Flash Middle > From Other Man-To-Man Defense")]
        PostUpFlashMiddleFromOtherManToManDefense,

        [Display("Post-Up > Flash Middle > Left Shoulder")]
        PostUpFlashMiddleLeftShoulder,

        [Display("Post-Up > Flash Middle > Left Shoulder > Dribble Move")]
        PostUpFlashMiddleLeftShoulderDribble,

        [Display("Post-Up > Flash Middle > Left Shoulder > Dribble Move > To Basket")]
        PostUpFlashMiddleLeftShoulderDribbleToBasket,

        [Display("Post-Up > Flash Middle > Left Shoulder > Dribble Move > To Drop Step")]
        PostUpFlashMiddleLeftShoulderDribbleToDropStep,

        [Display("Post-Up > Flash Middle > Left Shoulder > Dribble Move > To Hook")]
        PostUpFlashMiddleLeftShoulderDribbleToHook,

        [Display("Post-Up > Flash Middle > Left Shoulder > Dribble Move > To Jumper")]
        PostUpFlashMiddleLeftShoulderDribbleToJumper,

        [Display("Post-Up > Flash Middle > Left Shoulder > Dribble Move > To Up and Under")]
        PostUpFlashMiddleLeftShoulderDribbleToUpandUnder,

        [Display("Post-Up > Flash Middle > Left Shoulder > No Dribble Move")]
        PostUpFlashMiddleLeftShoulderNoDribble,

        [Display("Post-Up > Flash Middle > Left Shoulder > No Dribble Move > To Basket")]
        PostUpFlashMiddleLeftShoulderNoDribbleToBasket,

        [Display("Post-Up > Flash Middle > Left Shoulder > No Dribble Move > To Drop Step")]
        PostUpFlashMiddleLeftShoulderNoDribbleToDropStep,

        [Display("Post-Up > Flash Middle > Left Shoulder > No Dribble Move > To Hook")]
        PostUpFlashMiddleLeftShoulderNoDribbleToHook,

        [Display("Post-Up > Flash Middle > Left Shoulder > No Dribble Move > To Jumper")]
        PostUpFlashMiddleLeftShoulderNoDribbleToJumper,

        [Display("Post-Up > Flash Middle > Left Shoulder > No Dribble Move > To Up and Under")]
        PostUpFlashMiddleLeftShoulderNoDribbleToUpandUnder,

        [Display("Post-Up > Flash Middle > Right Shoulder")]
        PostUpFlashMiddleRightShoulder,

        [Display("Post-Up > Flash Middle > Right Shoulder > Dribble Move")]
        PostUpFlashMiddleRightShoulderDribble,

        [Display("Post-Up > Flash Middle > Right Shoulder > Dribble Move > To Basket")]
        PostUpFlashMiddleRightShoulderDribbleToBasket,

        [Display("Post-Up > Flash Middle > Right Shoulder > Dribble Move > To Drop Step")]
        PostUpFlashMiddleRightShoulderDribbleToDropStep,

        [Display("Post-Up > Flash Middle > Right Shoulder > Dribble Move > To Hook")]
        PostUpFlashMiddleRightShoulderDribbleToHook,

        [Display("Post-Up > Flash Middle > Right Shoulder > Dribble Move > To Jumper")]
        PostUpFlashMiddleRightShoulderDribbleToJumper,

        [Display("Post-Up > Flash Middle > Right Shoulder > Dribble Move > To Up and Under")]
        PostUpFlashMiddleRightShoulderDribbleToUpandUnder,

        [Display("Post-Up > Flash Middle > Right Shoulder > No Dribble Move")]
        PostUpFlashMiddleRightShoulderNoDribble,

        [Display("Post-Up > Flash Middle > Right Shoulder > No Dribble Move > To Basket")]
        PostUpFlashMiddleRightShoulderNoDribbleToBasket,

        [Display("Post-Up > Flash Middle > Right Shoulder > No Dribble Move > To Drop Step")]
        PostUpFlashMiddleRightShoulderNoDribbleToDropStep,

        [Display("Post-Up > Flash Middle > Right Shoulder > No Dribble Move > To Hook")]
        PostUpFlashMiddleRightShoulderNoDribbleToHook,

        [Display("Post-Up > Flash Middle > Right Shoulder > No Dribble Move > To Jumper")]
        PostUpFlashMiddleRightShoulderNoDribbleToJumper,

        [Display("Post-Up > Flash Middle > Right Shoulder > No Dribble Move > To Up and Under")]
        PostUpFlashMiddleRightShoulderNoDribbleToUpandUnder,

        /// <summary>
        /// PostUpFlashMiddleFaceUp is 383 with children 384–386. Post Pin follows at 387 and runs
        /// to 399, the last Post-Up value.
        /// </summary>
        [Display("Post-Up > Flash Middle > Face-up")]
        PostUpFlashMiddleFaceUp,

        [Display("Post-Up > Flash Middle > Face-up > Drives Left")]
        PostUpFlashMiddleFaceUpDrivesLeft,

        [Display("Post-Up > Flash Middle > Face-up > Drives Right")]
        PostUpFlashMiddleFaceUpDrivesRight,

        [Display("Post-Up > Flash Middle > Face-up > Jumper")]
        PostUpFlashMiddleFaceUpJumper,

        [Display("Post-Up > Flash Middle > Post Pin")]
        PostUpFlashMiddlePostPin,

        [Display("Post-Up > Flash Middle > Post Pin > Dribble Move")]
        PostUpFlashMiddlePostPinDribble,

        [Display("Post-Up > Flash Middle > Post Pin > Dribble Move > To Basket")]
        PostUpFlashMiddlePostPinDribbleToBasket,

        [Display("Post-Up > Flash Middle > Post Pin > Dribble Move/To Drop Step")]
        PostUpFlashMiddlePostPinDribbleToDropStep,

        [Display("Post-Up > Flash Middle > Post Pin > Dribble Move/To Hook")]
        PostUpFlashMiddlePostPinDribbleToHook,

        [Display("Post-Up > Flash Middle > Post Pin > Dribble Move > To Jumper")]
        PostUpFlashMiddlePostPinDribbleToJumper,

        [Display("Post-Up > Flash Middle > Post Pin > Dribble Move > To Up and Under")]
        PostUpFlashMiddlePostPinDribbleToUpandUnder,

        [Display("Post-Up > Flash Middle > Post Pin > No Dribble Move")]
        PostUpFlashMiddlePostPinNoDribble,

        [Display("Post-Up > Flash Middle > Post Pin > No Dribble Move > To Basket")]
        PostUpFlashMiddlePostPinNoDribbleToBasket,

        [Display("Post-Up > Flash Middle > Post Pin > No Dribble Move/To Drop Step")]
        PostUpFlashMiddlePostPinNoDribbleToDropStep,

        [Display("Post-Up > Flash Middle > Post Pin > No Dribble Move > To Hook")]
        PostUpFlashMiddlePostPinNoDribbleToHook,

        [Display("Post-Up > Flash Middle > Post Pin > No Dribble Move > To Jumper")]
        PostUpFlashMiddlePostPinNoDribbleToJumper,

        [Display("Post-Up > Flash Middle > Post Pin > No Dribble Move > To Up and Under")]
        PostUpFlashMiddlePostPinNoDribbleToUpandUnder,

        /// <summary>
        /// The Spot-Up group spans 400 to 414, which is 15 members. Its drives come in the order
        /// Right (401–403), Left (404–406), Straight (407–409); the order differs from ISO, where
        /// Left comes first, so offsets cannot be copied between the two groups.
        /// </summary>
        [Display("Spot-Up")]
        SpotUp,

        [Display("Spot-Up > Drives Right")]
        SpotUpDrivesRight,

        [Display("Spot-Up > Drives Right > Dribble Jumper")]
        SpotUpDrivesRightDribbleJumper,

        [Display("Spot-Up > Drives Right > To Basket")]
        SpotUpDrivesRightToBasket,

        [Display("Spot-Up > Drives Left")]
        SpotUpDrivesLeft,

        [Display("Spot-Up > Drives Left > Dribble Jumper")]
        SpotUpDrivesLeftDribbleJumper,

        [Display("Spot-Up > Drives Left > To Basket")]
        SpotUpDrivesLeftToBasket,

        [Display("Spot-Up > Drives Straight")]
        SpotUpDrivesStraight,

        [Display("Spot-Up > Drives Straight > Dribble Jumper")]
        SpotUpDrivesStraightDribbleJumper,

        [Display("Spot-Up > Drives Straight > ToBasket")]
        SpotUpDrivesStraightToBasket,

        /// <summary>
        /// SpotUpNoDribbleJumper is 410 and has no Guarded or Open children, unlike the No Dribble
        /// Jumper members in other groups. The four flat "From" members at 411–414 complete the
        /// group.
        /// </summary>
        [Display("Spot-Up > No Dribble Jumper")]
        SpotUpNoDribbleJumper,

        [Display("Spot-Up From Post-Up")]
        SpotUpFromPostUp,

        [Display("Spot-Up From P&R Ball Handler")]
        SpotUpFromPandRBallHandler,

        [Display("Spot-Up From ISO")]
        SpotUpFromISO,

        [Display("Spot-Up From Other Man-To-Man Defense")]
        SpotUpFromOtherDefense,

        /// <summary>
        /// Offensive Rebound holds three members, 415 to 417, with Long and Short as its only
        /// children.
        /// </summary>
        [Display("Offensive Rebound")]
        OffensiveRebound,

        [Display("Offensive Rebound > Long")]
        OffensiveReboundLong,

        [Display("Offensive Rebound > Short")]
        OffensiveReboundShort,

        /// <summary>
        /// The Transition group spans 418 to 451, which is 34 members. Ballhandler has 3 members
        /// and is followed by five lanes of six members each: First Middle 422, Leak Outs 428, Left
        /// Wing 434, Right Wing 440, Trailer 446. 1 + 3 + 5 × 6 = 34.
        /// </summary>
        [Display("Transition")]
        Transition,

        /// <summary>
        /// Ballhandler has only Dribble Jumper (420) and To Basket (421), with no No Dribble Jumper
        /// branch. The lanes after it use the full six-member pattern, with offsets +1 to +5 as in
        /// Hand Off.
        /// </summary>
        [Display("Transition > Ballhandler")]
        TransitionBallhandler,

        [Display("Transition > Ballhandler > Dribble Jumper")]
        TransitionBallhandlerDribbleJumper,

        [Display("Transition > Ballhandler > To Basket")]
        TransitionBallhandlerToBasket,

        [Display("Transition > First Middle")]
        TransitionFirstMiddle,

        [Display("Transition > First Middle > Dribble Jumper")]
        TransitionFirstMiddleDribbleJumper,

        [Display("Transition > First Middle > No Dribble Jumper")]
        TransitionFirstMiddleNoDribbleJumper,

        [Display("Transition > First Middle > No Dribble Jumper > Guarded")]
        TransitionFirstMiddleNoDribbleJumperGuarded,

        [Display("Transition > First Middle > No Dribble Jumper > Open")]
        TransitionFirstMiddleNoDribbleJumperOpen,

        [Display("Transition > First Middle > To Basket")]
        TransitionFirstMiddleToBasket,

        [Display("Transition > Leak Outs")]
        TransitionLeakOuts,

        [Display("Transition > Leak Outs > Dribble Jumper")]
        TransitionLeakOutsDribbleJumper,

        [Display("Transition > Leak Outs > No Dribble Jumper")]
        TransitionLeakOutsNoDribbleJumper,

        [Display("Transition > Leak Outs > No Dribble Jumper > Guarded")]
        TransitionLeakOutsNoDribbleJumperGuarded,

        [Display("Transition > Leak Outs > No Dribble Jumper > Open")]
        TransitionLeakOutsNoDribbleJumperOpen,

        [Display("Transition > Leak Outs > To Basket")]
        TransitionLeakOutsToBasket,

        [Display("Transition > Left Wing")]
        TransitionLeftWing,

        [Display("Transition > Left Wing > Dribble Jumper")]
        TransitionLeftWingDribbleJumper,

        [Display("Transition > Left Wing > No Dribble Jumper")]
        TransitionLeftWingNoDribbleJumper,

        [Display("Transition > Left Wing > No Dribble Jumper > Guarded")]
        TransitionLeftWingNoDribbleJumperGuarded,

        [Display("Transition > Left Wing > No Dribble Jumper > Open")]
        TransitionLeftWingNoDribbleJumperOpen,

        [Display("Transition > Left Wing > To Basket")]
        TransitionLeftWingToBasket,

        [Display("Transition > Right Wing")]
        TransitionRightWing,

        [Display("Transition > Right Wing > Dribble Jumper")]
        TransitionRightWingDribbleJumper,

        [Display("Transition > Right Wing > No Dribble Jumper")]
        TransitionRightWingNoDribbleJumper,

        [Display("Transition > Right Wing > No Dribble Jumper > Guarded")]
        TransitionRightWingNoDribbleJumperGuarded,

        [Display("Transition > Right Wing > No Dribble Jumper > Open")]
        TransitionRightWingNoDribbleJumperOpen,

        [Display("Transition > Right Wing > To Basket")]
        TransitionRightWingToBasket,

        /// <summary>
        /// TransitionTrailer is 446 and its children fill 447–451, which ends the Transition block.
        /// </summary>
        [Display("Transition > Trailer")]
        TransitionTrailer,

        [Display("Transition > Trailer > Dribble Jumper")]
        TransitionTrailerDribbleJumper,

        [Display("Transition > Trailer > No Dribble Jumper")]
        TransitionTrailerNoDribbleJumper,

        [Display("Transition > Trailer > No Dribble Jumper > Guarded")]
        TransitionTrailerNoDribbleJumperGuarded,

        [Display("Transition > Trailer > No Dribble Jumper > Open")]
        TransitionTrailerNoDribbleJumperOpen,

        [Display("Transition > Trailer > To Basket")]
        TransitionTrailerToBasket,

        /// <summary>
        /// The nine trailing members from 452 to 460 have no " &gt; " in their labels, so they read
        /// as top-level entries. JumpShot (454) and ToBasket (456) are values of their own,
        /// distinct from every "… &gt; Dribble Jumper" or "… &gt; To Basket" member.
        /// </summary>
        [Display("Miscellaneous")]
        Miscellaneous,

        [Display("Half Court")]
        HalfCourt,

        [Display("Jump Shot")]
        JumpShot,

        [Display("Jump Shot off Dribble")]
        JumpShotOffDribble,

        [Display("To Basket")]
        ToBasket,

        /// <summary>
        /// CatchAndShoot is 457, with CatchAndShootGuarded at 458 and CatchAndShootOpen at 459.
        /// Unlike the other Guarded and Open members, these have no No Dribble Jumper parent in
        /// their names.
        /// </summary>
        [Display("Catch and Shoot")]
        CatchAndShoot,

        [Display("Catch and Shoot")]
        CatchAndShootGuarded,

        [Display("Catch and Shoot")]
        CatchAndShootOpen,

        /// <summary>
        /// Although its label starts with "ISO", this member sits outside the ISO range 50–84, so a
        /// numeric range test for ISO plays will not include it. Casting a stored integer above
        /// this last value gives an undefined value without an exception; Enum.IsDefined can detect
        /// that case.
        /// </summary>
        [Display("ISO - Shot By Defense Commits")]
        ShotByDefenseCommits
    }
}
