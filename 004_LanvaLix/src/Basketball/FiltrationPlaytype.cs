/*
 * Defines the fixed set of basketball play categories a filter can pick, each tagged with a
 * readable label through DisplayAttribute. The labels hold a tree, with " > " between levels. The
 * numbers walk that tree depth-first, so each parent comes right before its descendants and most
 * subtrees fill one unbroken numeric range. Values run without gaps from 0 to 459. None is zero
 * and the default. The last three values sit in a "Not Playtypes" region. Regions and nesting
 * exist only in source text and label strings, so code that groups members must work from the
 * integer values or parse the labels.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace LanvaLix.Basketball
{
    /// <summary>
    /// The underlying type is int and each member has an explicit number, so reordering source
    /// lines changes no value. Casting any int compiles, even one outside 0..459, so only
    /// Enum.IsDefined tells defined values from others. A new member added inside a tree either
    /// takes a free number above 459, which breaks that tree's contiguous range, or forces
    /// renumbering. Renumbering makes any integer already stored or exchanged elsewhere map to a
    /// different member.
    /// </summary>
    public enum FiltrationPlaytype
    {
        /// <summary>
        /// Zero is default(FiltrationPlaytype). An unassigned field, a fresh array element, or the
        /// out value of a failed Enum.TryParse all come back as None. It therefore also stands for
        /// "nothing chosen".
        /// </summary>
        [Display(Name = "None")]
        None = 0,

        #region Playtypes

        /// <summary>
        /// The label "All Plays" shares no words with the member name, so a search by label text
        /// will not find "Possession". The Playtypes region spans 1..456, but regions are editor
        /// folding only. Telling playtypes apart needs a numeric test such as 1 &lt;= v &lt;= 456:
        /// ToBasket (456) passes and CatchAndShootOpen (459) fails.
        /// </summary>
        [Display(Name = "All Plays")]
        Possession = 1,

        /// <summary>
        /// Paired with value 1 as the other top-level catch-all. Neither label contains " &gt; ",
        /// so a tree built from labels places both at the root, beside the play families that
        /// follow.
        /// </summary>
        [Display(Name = "All Non Plays")]
        NonPossession = 2,

        /// <summary>
        /// Cut owns the numeric range 3..10, but only 4..6 use the "Cut &gt; " prefix. Values 7..10
        /// have flat labels starting "Cut From". Splitting labels on " &gt; " therefore puts 7..10
        /// at the root, while a range test 3 &lt;= v &lt;= 10 keeps them with Cut.
        /// </summary>
        [Display(Name = "Cut")]
        Cut = 3,

        [Display(Name = "Cut > Flash")]
        CutFlash = 4,

        [Display(Name = "Cut > Screen")]
        CutScreen = 5,

        [Display(Name = "Cut > Basket")]
        CutBasket = 6,

        /// <summary>
        /// These four "From" labels (7..10) list the same four sources, in the same order, as the
        /// Spot-Up members 411..414. The offset between matching members is 404: 7 + 404 = 411 and
        /// 10 + 404 = 414.
        /// </summary>
        [Display(Name = "Cut From Post-Up")]
        CutFromPostUp = 7,

        [Display(Name = "Cut From P&R Ball Handler")]
        CutFromPandRBallHandler = 8,

        [Display(Name = "Cut From ISO")]
        CutFromISO = 9,

        [Display(Name = "Cut From Other Man-To-Man Defense")]
        CutFromOtherDefense = 10,

        /// <summary>
        /// The Hand Off subtree spans 11..49, which is 39 members. It holds two sources, each with
        /// three court spots of six members, plus the two source nodes and this root: 1 + 2 × (1 +
        /// 3 × 6) = 39, and 11 + 38 = 49.
        /// </summary>
        [Display(Name = "Hand Off")]
        HandOff = 11,

        /// <summary>
        /// From Dribble spans 12..30, which is 19 members: this node plus Left (13), Right (19) and
        /// Top (25). Each spot block has six members, so the spots start at node + 1, + 7 and + 13.
        /// </summary>
        [Display(Name = "Hand Off > From Dribble")]
        HandOffFromDribble = 12,

        /// <summary>
        /// A six-member spot block has fixed offsets from its node: +1 Dribble Jumper, +2 No
        /// Dribble Jumper, +3 its Guarded child, +4 its Open child, +5 To Basket. For Left at 13
        /// these are 14..18, and for Right at 19 they are 20..24. The Off Screen movement blocks
        /// and the Transition lanes after Ballhandler use the same layout.
        /// </summary>
        [Display(Name = "Hand Off > From Dribble > Left")]
        HandOffFromDribbleLeft = 13,

        [Display(Name = "Hand Off > From Dribble > Left > Dribble Jumper")]
        HandOffFromDribbleLeftDribbleJumper = 14,

        /// <summary>
        /// No Dribble Jumper is the only child in the spot block with children of its own (Guarded
        /// and Open). A filter at this level (15) and one at Guarded (16) sit at depths four and
        /// five, even though their labels share the first four segments.
        /// </summary>
        [Display(Name = "Hand Off > From Dribble > Left > No Dribble Jumper")]
        HandOffFromDribbleLeftNoDribbleJumper = 15,

        /// <summary>
        /// This is one of the deepest labels in the enum, five " &gt; " segments. Code that sizes
        /// or indents by depth has to allow for five levels.
        /// </summary>
        [Display(Name = "Hand Off > From Dribble > Left > No Dribble Jumper > Guarded")]
        HandOffFromDribbleLeftNoDribbleJumperGuarded = 16,

        [Display(Name = "Hand Off > From Dribble > Left > No Dribble Jumper > Open")]
        HandOffFromDribbleLeftNoDribbleJumperOpen = 17,

        /// <summary>
        /// To Basket (18) is a sibling of Dribble Jumper (14) at depth four, not a child of No
        /// Dribble Jumper, though it comes right after Open (17). In depth-first order the next
        /// value can climb back up levels, so "value + 1" does not mean "next sibling".
        /// </summary>
        [Display(Name = "Hand Off > From Dribble > Left > To Basket")]
        HandOffFromDribbleLeftToBasket = 18,

        /// <summary>
        /// The Right block repeats the Left block six values higher: 13→19, 15→21, 18→24.
        /// </summary>
        [Display(Name = "Hand Off > From Dribble > Right")]
        HandOffFromDribbleRight = 19,

        [Display(Name = "Hand Off > From Dribble > Right > Dribble Jumper")]
        HandOffFromDribbleRightDribbleJumper = 20,

        [Display(Name = "Hand Off > From Dribble > Right > No Dribble Jumper")]
        HandOffFromDribbleRightNoDribbleJumper = 21,

        [Display(Name = "Hand Off > From Dribble > Right > No Dribble Jumper > Guarded")]
        HandOffFromDribbleRightNoDribbleJumperGuarded = 22,

        [Display(Name = "Hand Off > From Dribble > Right > No Dribble Jumper > Open")]
        HandOffFromDribbleRightNoDribbleJumperOpen = 23,

        [Display(Name = "Hand Off > From Dribble > Right > To Basket")]
        HandOffFromDribbleRightToBasket = 24,

        /// <summary>
        /// Top is the last spot under From Dribble. Its block 25..30 ends the From Dribble range,
        /// and 30 + 1 = 31 starts From Stationary.
        /// </summary>
        [Display(Name = "Hand Off > From Dribble > Top")]
        HandOffFromDribbleTop = 25,

        [Display(Name = "Hand Off > From Dribble > Top > Dribble Jumper")]
        HandOffFromDribbleTopDribbleJumper = 26,

        [Display(Name = "Hand Off > From Dribble > Top > No Dribble Jumper")]
        HandOffFromDribbleTopNoDribbleJumper = 27,

        [Display(Name = "Hand Off > From Dribble > Top > No Dribble Jumper > Guarded")]
        HandOffFromDribbleTopNoDribbleJumperGuarded = 28,

        [Display(Name = "Hand Off > From Dribble > Top > No Dribble Jumper > Open")]
        HandOffFromDribbleTopNoDribbleJumperOpen = 29,

        [Display(Name = "Hand Off > From Dribble > Top > To Basket")]
        HandOffFromDribbleTopToBasket = 30,

        /// <summary>
        /// From Stationary (31..49) mirrors From Dribble (12..30) at an offset of 19. For example,
        /// HandOffFromDribbleLeftToBasket 18 maps to HandOffFromStationaryLeftToBasket 37, and
        /// HandOffFromDribbleTopToBasket 30 maps to HandOffFromStationaryTopToBasket 49.
        /// </summary>
        [Display(Name = "Hand Off > From Stationary")]
        HandOffFromStationary = 31,

        [Display(Name = "Hand Off > From Stationary > Left")]
        HandOffFromStationaryLeft = 32,

        [Display(Name = "Hand Off > From Stationary > Left > Dribble Jumper")]
        HandOffFromStationaryLeftDribbleJumper = 33,

        [Display(Name = "Hand Off > From Stationary > Left > No Dribble Jumper")]
        HandOffFromStationaryLeftNoDribbleJumper = 34,

        [Display(Name = "Hand Off > From Stationary > Left > No Dribble Jumper > Guarded")]
        HandOffFromStationaryLeftNoDribbleJumperGuarded = 35,

        [Display(Name = "Hand Off > From Stationary > Left > No Dribble Jumper > Open")]
        HandOffFromStationaryLeftNoDribbleJumperOpen = 36,

        [Display(Name = "Hand Off > From Stationary > Left > To Basket")]
        HandOffFromStationaryLeftToBasket = 37,

        [Display(Name = "Hand Off > From Stationary > Right")]
        HandOffFromStationaryRight = 38,

        [Display(Name = "Hand Off > From Stationary > Right > Dribble Jumper")]
        HandOffFromStationaryRightDribbleJumper = 39,

        [Display(Name = "Hand Off > From Stationary > Right > No Dribble Jumper")]
        HandOffFromStationaryRightNoDribbleJumper = 40,

        [Display(Name = "Hand Off > From Stationary > Right > No Dribble Jumper > Guarded")]
        HandOffFromStationaryRightNoDribbleJumperGuarded = 41,

        [Display(Name = "Hand Off > From Stationary > Right > No Dribble Jumper > Open")]
        HandOffFromStationaryRightNoDribbleJumperOpen = 42,

        [Display(Name = "Hand Off > From Stationary > Right > To Basket")]
        HandOffFromStationaryRightToBasket = 43,

        /// <summary>
        /// The last spot block of the Hand Off tree (44..49). The next value, 50, starts an
        /// unrelated family, so the range test for all of Hand Off is 11 &lt;= v &lt;= 49.
        /// </summary>
        [Display(Name = "Hand Off > From Stationary > Top")]
        HandOffFromStationaryTop = 44,

        [Display(Name = "Hand Off > From Stationary > Top > Dribble Jumper")]
        HandOffFromStationaryTopDribbleJumper = 45,

        [Display(Name = "Hand Off > From Stationary > Top > No Dribble Jumper")]
        HandOffFromStationaryTopNoDribbleJumper = 46,

        [Display(Name = "Hand Off > From Stationary > Top > No Dribble Jumper > Guarded")]
        HandOffFromStationaryTopNoDribbleJumperGuarded = 47,

        [Display(Name = "Hand Off > From Stationary > Top > No Dribble Jumper > Open")]
        HandOffFromStationaryTopNoDribbleJumperOpen = 48,

        [Display(Name = "Hand Off > From Stationary > Top > To Basket")]
        HandOffFromStationaryTopToBasket = 49,

        /// <summary>
        /// The ISO family spans 50..84, but its labels take three forms. Values 51..56 are flat
        /// "ISO ..." labels, 57..82 are nested under "ISO &gt; ", and 83..84 use " - ". A prefix
        /// test on "ISO &gt; " catches only 57..82, while the numeric range 50..84 catches all of
        /// them.
        /// </summary>
        [Display(Name = "ISO")]
        ISO = 50,

        /// <summary>
        /// The same six flat labels (Derived Offense, Player Offense, Player Passes, To Spot-Up, To
        /// Cut, Single Covered) appear in this order after Post-Up at 260..265, an offset of 209:
        /// 51 + 209 = 260 and 56 + 209 = 265. P&amp;R Ball Handler has seven (137..143), with "To
        /// P&amp;R Roll Man" placed before To Spot-Up.
        /// </summary>
        [Display(Name = "ISO Derived Offense")]
        ISODerivedOffense = 51,

        [Display(Name = "ISO Player Offense")]
        ISOPlayerOffense = 52,

        [Display(Name = "ISO Player Passes")]
        ISOPlayerPasses = 53,

        [Display(Name = "ISO To Spot-Up")]
        ISOToSpotUp = 54,

        [Display(Name = "ISO To Cut")]
        ISOToCut = 55,

        /// <summary>
        /// ISO Single Covered (56) has no children. P&amp;R Ball Handler Single Covered (143) is
        /// the only Single Covered label followed by " &gt; " children.
        /// </summary>
        [Display(Name = "ISO Single Covered")]
        ISOSingleCovered = 56,

        /// <summary>
        /// ISO &gt; Left spans 57..64, which is 8 members. Each drive direction takes three values
        /// (node, Dribble Jumper, To Basket), and Early Jumper comes last. ISO &gt; Right (65..72)
        /// repeats the layout eight values higher: 58→66 and 64→72.
        /// </summary>
        [Display(Name = "ISO > Left")]
        ISOLeft = 57,

        [Display(Name = "ISO > Left > Drives Left")]
        ISOLeftDrivesLeft = 58,

        [Display(Name = "ISO > Left > Drives Left > Dribble Jumper")]
        ISOLeftDrivesLeftDribbleJumper = 59,

        [Display(Name = "ISO > Left > Drives Left > To Basket")]
        ISOLeftDrivesLeftToBasket = 60,

        [Display(Name = "ISO > Left > Drives Right")]
        ISOLeftDrivesRight = 61,

        [Display(Name = "ISO > Left > Drives Right > Dribble Jumper")]
        ISOLeftDrivesRightDribbleJumper = 62,

        [Display(Name = "ISO > Left > Drives Right > To Basket")]
        ISOLeftDrivesRightToBasket = 63,

        /// <summary>
        /// Early Jumper is a leaf at depth three with no Dribble Jumper or To Basket split. The
        /// value after it, 65, jumps back to depth two for ISO &gt; Right.
        /// </summary>
        [Display(Name = "ISO > Left > Early Jumper")]
        ISOLeftEarlyJumper = 64,

        [Display(Name = "ISO > Right")]
        ISORight = 65,

        [Display(Name = "ISO > Right > Drives Left")]
        ISORightDrivesLeft = 66,

        [Display(Name = "ISO > Right > Drives Left > Dribble Jumper")]
        ISORightDrivesLeftDribbleJumper = 67,

        [Display(Name = "ISO > Right > Drives Left > To Basket")]
        ISORightDrivesLeftToBasket = 68,

        [Display(Name = "ISO > Right > Drives Right")]
        ISORightDrivesRight = 69,

        [Display(Name = "ISO > Right > Drives Right > Dribble Jumper")]
        ISORightDrivesRightDribbleJumper = 70,

        [Display(Name = "ISO > Right > Drives Right > To Basket")]
        ISORightDrivesRightToBasket = 71,

        [Display(Name = "ISO > Right > Early Jumper")]
        ISORightEarlyJumper = 72,

        /// <summary>
        /// ISO &gt; Top (73..82) inserts two leaf children, 74 and 75, before its drives. Its
        /// Drives Left is therefore node + 3 (76), while under Left and Right it is node + 1 (58,
        /// 66). Offsets learned from one spot do not carry over to Top.
        /// </summary>
        [Display(Name = "ISO > Top")]
        ISOTop = 73,

        /// <summary>
        /// Member names here write P&amp;R as "PR", while the P&amp;R families below write it as
        /// "PandR". Code matching on member-name text has to accept both spellings. The labels use
        /// "P&amp;R" throughout.
        /// </summary>
        [Display(Name = "ISO > Top > From P&R Defensive Switch")]
        ISOTopFromPRDefensiveSwitch = 74,

        [Display(Name = "ISO > Top > From Other Man-To-Man Defense")]
        ISOTopFromOtherManToManDefense = 75,

        [Display(Name = "ISO > Top > Drives Left")]
        ISOTopDrivesLeft = 76,

        [Display(Name = "ISO > Top > Drives Left > Dribble Jumper")]
        ISOTopDrivesLeftDribbleJumper = 77,

        [Display(Name = "ISO > Top > Drives Left > To Basket")]
        ISOTopDrivesLeftToBasket = 78,

        [Display(Name = "ISO > Top > Drives Right")]
        ISOTopDrivesRight = 79,

        [Display(Name = "ISO > Top > Drives Right > Dribble Jumper")]
        ISOTopDrivesRightDribbleJumper = 80,

        [Display(Name = "ISO > Top > Drives Right > To Basket")]
        ISOTopDrivesRightToBasket = 81,

        [Display(Name = "ISO > Top > Early Jumper")]
        ISOTopEarlyJumper = 82,

        /// <summary>
        /// The label begins "Overall ISO -". So do only a few labels in the enum, which use " - "
        /// rather than " &gt; ", and a label-based tree treats 83 and 84 as separate root entries
        /// even though their numbers sit inside the ISO range.
        /// </summary>
        [Display(Name = "Overall ISO - Defense Commits")]
        ISODefenseCommits = 83,

        /// <summary>
        /// The member name contains "Player", which the label lacks. For display text, read the
        /// attribute, not the member name.
        /// </summary>
        [Display(Name = "ISO - Defense Commits Turnover/Fouled")]
        ISODefenseCommitsPlayerTurnoverFouled = 84,

        /// <summary>
        /// Off Screen spans 85..135, which is 51 members. Each side has 25 members: its node plus
        /// four movements of six. Right mirrors Left at +25: 86→111 and 110→135.
        /// </summary>
        [Display(Name = "Off Screen")]
        OffScreen = 85,

        [Display(Name = "Off Screen > To Shooters Left")]
        OffScreenToShootersLeft = 86,

        /// <summary>
        /// The four movements under a side have a stride of six: Straight 87, Curl 93, Fade 99,
        /// Flare 105. Each block uses the spot-block offsets (+1 Dribble Jumper … +5 To Basket), so
        /// Curl To Basket is 93 + 5 = 98.
        /// </summary>
        [Display(Name = "Off Screen > To Shooters Left > Straight")]
        OffScreenToShootersLeftStraight = 87,

        [Display(Name = "Off Screen > To Shooters Left > Straight > Dribble Jumper")]
        OffScreenToShootersLeftStraightDribbleJumper = 88,

        [Display(Name = "Off Screen > To Shooters Left > Straight > No Dribble Jumper")]
        OffScreenToShootersLeftStraightNoDribbleJumper = 89,

        [Display(Name = "Off Screen > To Shooters Left > Straight > No Dribble Jumper > Guarded")]
        OffScreenToShootersLeftStraightNoDribbleJumperGuarded = 90,

        [Display(Name = "Off Screen > To Shooters Left > Straight > No Dribble Jumper > Open")]
        OffScreenToShootersLeftStraightNoDribbleJumperOpen = 91,

        [Display(Name = "Off Screen > To Shooters Left > Straight > To Basket")]
        OffScreenToShootersLeftStraightToBasket = 92,

        [Display(Name = "Off Screen > To Shooters Left > Curl")]
        OffScreenToShootersLeftCurl = 93,

        [Display(Name = "Off Screen > To Shooters Left > Curl > Dribble Jumper")]
        OffScreenToShootersLeftCurlDribbleJumper = 94,

        [Display(Name = "Off Screen > To Shooters Left > Curl > No Dribble Jumper")]
        OffScreenToShootersLeftCurlNoDribbleJumper = 95,

        [Display(Name = "Off Screen > To Shooters Left > Curl > No Dribble Jumper > Guarded")]
        OffScreenToShootersLeftCurlNoDribbleJumperGuarded = 96,

        [Display(Name = "Off Screen > To Shooters Left > Curl > No Dribble Jumper > Open")]
        OffScreenToShootersLeftCurlNoDribbleJumperOpen = 97,

        [Display(Name = "Off Screen > To Shooters Left > Curl > To Basket")]
        OffScreenToShootersLeftCurlToBasket = 98,

        [Display(Name = "Off Screen > To Shooters Left > Fade")]
        OffScreenToShootersLeftFade = 99,

        [Display(Name = "Off Screen > To Shooters Left > Fade > Dribble Jumper")]
        OffScreenToShootersLeftFadeDribbleJumper = 100,

        [Display(Name = "Off Screen > To Shooters Left > Fade > No Dribble Jumper")]
        OffScreenToShootersLeftFadeNoDribbleJumper = 101,

        [Display(Name = "Off Screen > To Shooters Left > Fade > No Dribble Jumper > Guarded")]
        OffScreenToShootersLeftFadeNoDribbleJumperGuarded = 102,

        [Display(Name = "Off Screen > To Shooters Left > Fade > No Dribble Jumper > Open")]
        OffScreenToShootersLeftFadeNoDribbleJumperOpen = 103,

        [Display(Name = "Off Screen > To Shooters Left > Fade > To Basket")]
        OffScreenToShootersLeftFadeToBasket = 104,

        [Display(Name = "Off Screen > To Shooters Left > Flare")]
        OffScreenToShootersLeftFlare = 105,

        [Display(Name = "Off Screen > To Shooters Left > Flare > Dribble Jumper")]
        OffScreenToShootersLeftFlareDribbleJumper = 106,

        [Display(Name = "Off Screen > To Shooters Left > Flare > No Dribble Jumper")]
        OffScreenToShootersLeftFlareNoDribbleJumper = 107,

        [Display(Name = "Off Screen > To Shooters Left > Flare > No Dribble Jumper > Guarded")]
        OffScreenToShootersLeftFlareNoDribbleJumperGuarded = 108,

        [Display(Name = "Off Screen > To Shooters Left > Flare > No Dribble Jumper > Open")]
        OffScreenToShootersLeftFlareNoDribbleJumperOpen = 109,

        [Display(Name = "Off Screen > To Shooters Left > Flare > To Basket")]
        OffScreenToShootersLeftFlareToBasket = 110,

        /// <summary>
        /// The Right side node (111) is Left's node plus 25. Its movements then start at 112, 118,
        /// 124 and 130.
        /// </summary>
        [Display(Name = "Off Screen > To Shooters Right")]
        OffScreenToShootersRight = 111,

        [Display(Name = "Off Screen > To Shooters Right > Straight")]
        OffScreenToShootersRightStraight = 112,

        [Display(Name = "Off Screen > To Shooters Right > Straight > Dribble Jumper")]
        OffScreenToShootersRightStraightDribbleJumper = 113,

        [Display(Name = "Off Screen > To Shooters Right > Straight > No Dribble Jumper")]
        OffScreenToShootersRightStraightNoDribbleJumper = 114,

        [Display(Name = "Off Screen > To Shooters Right > Straight > No Dribble Jumper > Guarded")]
        OffScreenToShootersRightStraightNoDribbleJumperGuarded = 115,

        [Display(Name = "Off Screen > To Shooters Right > Straight > No Dribble Jumper > Open")]
        OffScreenToShootersRightStraightNoDribbleJumperOpen = 116,

        [Display(Name = "Off Screen > To Shooters Right > Straight > To Basket")]
        OffScreenToShootersRightStraightToBasket = 117,

        [Display(Name = "Off Screen > To Shooters Right > Curl")]
        OffScreenToShootersRightCurl = 118,

        [Display(Name = "Off Screen > To Shooters Right > Curl > Dribble Jumper")]
        OffScreenToShootersRightCurlDribbleJumper = 119,

        [Display(Name = "Off Screen > To Shooters Right > Curl > No Dribble Jumper")]
        OffScreenToShootersRightCurlNoDribbleJumper = 120,

        [Display(Name = "Off Screen > To Shooters Right > Curl > No Dribble Jumper > Guarded")]
        OffScreenToShootersRightCurlNoDribbleJumperGuarded = 121,

        [Display(Name = "Off Screen > To Shooters Right > Curl > No Dribble Jumper > Open")]
        OffScreenToShootersRightCurlNoDribbleJumperOpen = 122,

        [Display(Name = "Off Screen > To Shooters Right > Curl > To Basket")]
        OffScreenToShootersRightCurlToBasket = 123,

        [Display(Name = "Off Screen > To Shooters Right > Fade")]
        OffScreenToShootersRightFade = 124,

        [Display(Name = "Off Screen > To Shooters Right > Fade > Dribble Jumper")]
        OffScreenToShootersRightFadeDribbleJumper = 125,

        [Display(Name = "Off Screen > To Shooters Right > Fade > No Dribble Jumper")]
        OffScreenToShootersRightFadeNoDribbleJumper = 126,

        [Display(Name = "Off Screen > To Shooters Right > Fade > No Dribble Jumper > Guarded")]
        OffScreenToShootersRightFadeNoDribbleJumperGuarded = 127,

        [Display(Name = "Off Screen > To Shooters Right > Fade > No Dribble Jumper > Open")]
        OffScreenToShootersRightFadeNoDribbleJumperOpen = 128,

        [Display(Name = "Off Screen > To Shooters Right > Fade > To Basket")]
        OffScreenToShootersRightFadeToBasket = 129,

        [Display(Name = "Off Screen > To Shooters Right > Flare")]
        OffScreenToShootersRightFlare = 130,

        [Display(Name = "Off Screen > To Shooters Right > Flare > Dribble Jumper")]
        OffScreenToShootersRightFlareDribbleJumper = 131,

        [Display(Name = "Off Screen > To Shooters Right > Flare > No Dribble Jumper")]
        OffScreenToShootersRightFlareNoDribbleJumper = 132,

        [Display(Name = "Off Screen > To Shooters Right > Flare > No Dribble Jumper > Guarded")]
        OffScreenToShootersRightFlareNoDribbleJumperGuarded = 133,

        [Display(Name = "Off Screen > To Shooters Right > Flare > No Dribble Jumper > Open")]
        OffScreenToShootersRightFlareNoDribbleJumperOpen = 134,

        [Display(Name = "Off Screen > To Shooters Right > Flare > To Basket")]
        OffScreenToShootersRightFlareToBasket = 135,

        /// <summary>
        /// P&amp;R Ball Handler spans 136..234, which is 99 members and the largest single range.
        /// It holds seven flat labels (137..143), Single Covered's children (144..146), then Left
        /// (147..176), Right (177..206) and High (207..234).
        /// </summary>
        [Display(Name = "P&R Ball Handler")]
        PandRBallHandler = 136,

        [Display(Name = "P&R Ball Handler Derived Offense")]
        PandRBallHandlerDerivedOffense = 137,

        [Display(Name = "P&R Ball Handler Player Offense")]
        PandRBallHandlerPlayerOffense = 138,

        [Display(Name = "P&R Ball Handler Player Passes")]
        PandRBallHandlerPlayerPasses = 139,

        /// <summary>
        /// This is the only "To ..." option in the flat list that names another family, the roll
        /// man. That family begins at 235, directly after this range ends.
        /// </summary>
        [Display(Name = "P&R Ball Handler To P&R Roll Man")]
        PandRBallHandlerToPandRRollMan = 140,

        [Display(Name = "P&R Ball Handler To Spot-Up")]
        PandRBallHandlerToSpotUp = 141,

        [Display(Name = "P&R Ball Handler To Cut")]
        PandRBallHandlerToCut = 142,

        [Display(Name = "P&R Ball Handler Single Covered")]
        PandRBallHandlerSingleCovered = 143,

        /// <summary>
        /// The three Defender labels (Over, Under, Into Pick) recur at several depths: under Single
        /// Covered, under each direction node, and under each High P&amp;R action. Matching on the
        /// last label segment alone therefore collects members from many branches.
        /// </summary>
        [Display(Name = "P&R Ball Handler Single Covered > Defender Over Pick")]
        PandRBallHandlerSingleCoveredDefenderOverPick = 144,

        [Display(Name = "P&R Ball Handler Single Covered > Defender Under Pick")]
        PandRBallHandlerSingleCoveredDefenderUnderPick = 145,

        [Display(Name = "P&R Ball Handler Single Covered > Defender Into Pick")]
        PandRBallHandlerSingleCoveredDefenderIntoPick = 146,

        /// <summary>
        /// Left P&amp;R spans 147..176, which is 30 members: the node, three Defender leaves
        /// (148..150), then Baseline (151..163) and Side (164..176) with 13 each. Right P&amp;R
        /// repeats this thirty higher: 147→177 and 176→206.
        /// </summary>
        [Display(Name = "P&R Ball Handler > Left P&R")]
        PandRBallHandlerLeft = 147,

        [Display(Name = "P&R Ball Handler > Left P&R > Defender Over Pick")]
        PandRBallHandlerLeftDefenderOverPick = 148,

        [Display(Name = "P&R Ball Handler > Left P&R > Defender Under Pick")]
        PandRBallHandlerLeftDefenderUnderPick = 149,

        [Display(Name = "P&R Ball Handler > Left P&R > Defender Into Pick")]
        PandRBallHandlerLeftDefenderIntoPick = 150,

        /// <summary>
        /// Baseline's four actions have a stride of three: Dribble Off Pick 152, Go Away from Pick
        /// 155, Takes Early Jump Shot 158, Split 161. Each action has only Dribble Jumper (+1) and
        /// To Basket (+2), so 151 + 12 = 163 closes the block.
        /// </summary>
        [Display(Name = "P&R Ball Handler > Left P&R > Baseline")]
        PandRBallHandlerLeftBaseline = 151,

        [Display(Name = "P&R Ball Handler > Left P&R > Baseline > Dribble Off Pick")]
        PandRBallHandlerLeftBaselineDribbleOffPick = 152,

        [Display(Name = "P&R Ball Handler > Left P&R > Baseline > Dribble Off Pick > Dribble Jumper")]
        PandRBallHandlerLeftBaselineDribbleOffPickDribbleJumper = 153,

        [Display(Name = "P&R Ball Handler > Left P&R > Baseline > Dribble Off Pick > To Basket")]
        PandRBallHandlerLeftBaselineDribbleOffPickToBasket = 154,

        [Display(Name = "P&R Ball Handler > Left P&R > Baseline > Go Away from Pick")]
        PandRBallHandlerLeftBaselineGoAwayFromPick = 155,

        [Display(Name = "P&R Ball Handler > Left P&R > Baseline > Go Away from Pick > Dribble Jumper")]
        PandRBallHandlerLeftBaselineGoAwayFromPickDribbleJumper = 156,

        [Display(Name = "P&R Ball Handler > Left P&R > Baseline > Go Away from Pick > To Basket")]
        PandRBallHandlerLeftBaselineGoAwayFromPickToBasket = 157,

        [Display(Name = "P&R Ball Handler > Left P&R > Baseline > Takes Early Jump Shot")]
        PandRBallHandlerLeftBaselineTakesEarlyJumpShot = 158,

        [Display(Name = "P&R Ball Handler > Left P&R > Baseline > Takes Early Jump Shot > Dribble Jumper")]
        PandRBallHandlerLeftBaselineTakesEarlyJumpShotDribbleJumper = 159,

        [Display(Name = "P&R Ball Handler > Left P&R > Baseline > Takes Early Jump Shot > To Basket")]
        PandRBallHandlerLeftBaselineTakesEarlyJumpShotToBasket = 160,

        [Display(Name = "P&R Ball Handler > Left P&R > Baseline > Split")]
        PandRBallHandlerLeftBaselineSplit = 161,

        [Display(Name = "P&R Ball Handler > Left P&R > Baseline > Split > Dribble Jumper")]
        PandRBallHandlerLeftBaselineSplitDribbleJumper = 162,

        [Display(Name = "P&R Ball Handler > Left P&R > Baseline > Split > To Basket")]
        PandRBallHandlerLeftBaselineSplitToBasket = 163,

        /// <summary>
        /// Side (164) is Baseline's node plus 13 and has the same four three-member actions, ending
        /// at 176.
        /// </summary>
        [Display(Name = "P&R Ball Handler > Left P&R > Side")]
        PandRBallHandlerLeftSide = 164,

        [Display(Name = "P&R Ball Handler > Left P&R > Side > Dribble Off Pick")]
        PandRBallHandlerLeftSideDribbleOffPick = 165,

        [Display(Name = "P&R Ball Handler > Left P&R > Side > Dribble Off Pick > Dribble Jumper")]
        PandRBallHandlerLeftSideDribbleOffPickDribbleJumper = 166,

        [Display(Name = "P&R Ball Handler > Left P&R > Side > Dribble Off Pick > To Basket")]
        PandRBallHandlerLeftSideDribbleOffPickToBasket = 167,

        [Display(Name = "P&R Ball Handler > Left P&R > Side > Go Away from Pick")]
        PandRBallHandlerLeftSideGoAwayFromPick = 168,

        [Display(Name = "P&R Ball Handler > Left P&R > Side > Go Away from Pick > Dribble Jumper")]
        PandRBallHandlerLeftSideGoAwayFromPickDribbleJumper = 169,

        [Display(Name = "P&R Ball Handler > Left P&R > Side > Go Away from Pick > To Basket")]
        PandRBallHandlerLeftSideGoAwayFromPickToBasket = 170,

        [Display(Name = "P&R Ball Handler > Left P&R > Side > Takes Early Jump Shot")]
        PandRBallHandlerLeftSideTakesEarlyJumpShot = 171,

        [Display(Name = "P&R Ball Handler > Left P&R > Side > Takes Early Jump Shot > Dribble Jumper")]
        PandRBallHandlerLeftSideTakesEarlyJumpShotDribbleJumper = 172,

        [Display(Name = "P&R Ball Handler > Left P&R > Side > Takes Early Jump Shot > To Basket")]
        PandRBallHandlerLeftSideTakesEarlyJumpShotToBasket = 173,

        [Display(Name = "P&R Ball Handler > Left P&R > Side > Split")]
        PandRBallHandlerLeftSideSplit = 174,

        [Display(Name = "P&R Ball Handler > Left P&R > Side > Split > Dribble Jumper")]
        PandRBallHandlerLeftSideSplitDribbleJumper = 175,

        [Display(Name = "P&R Ball Handler > Left P&R > Side > Split > To Basket")]
        PandRBallHandlerLeftSideSplitToBasket = 176,

        /// <summary>
        /// Right P&amp;R is Left P&amp;R plus 30. For example,
        /// PandRBallHandlerLeftSideSplitToBasket 176 maps to PandRBallHandlerRightSideSplitToBasket
        /// 206.
        /// </summary>
        [Display(Name = "P&R Ball Handler > Right P&R")]
        PandRBallHandlerRight = 177,

        [Display(Name = "P&R Ball Handler > Right P&R > Defender Over Pick")]
        PandRBallHandlerRightDefenderOverPick = 178,

        [Display(Name = "P&R Ball Handler > Right P&R > Defender Under Pick")]
        PandRBallHandlerRightDefendeUnderPick = 179,

        [Display(Name = "P&R Ball Handler > Right P&R > Defender Into Pick")]
        PandRBallHandlerRightDefendeIntoPick = 180,

        [Display(Name = "P&R Ball Handler > Right P&R > Baseline")]
        PandRBallHandlerRightBaseline = 181,

        [Display(Name = "P&R Ball Handler > Right P&R > Baseline > Dribble Off Pick")]
        PandRBallHandlerRightBaselineDribbleOffPick = 182,

        [Display(Name = "P&R Ball Handler > Right P&R > Baseline > Dribble Off Pick > Dribble Jumper")]
        PandRBallHandlerRightBaselineDribbleOffPickDribbleJumper = 183,

        [Display(Name = "P&R Ball Handler > Right P&R > Baseline > Dribble Off Pick > To Basket")]
        PandRBallHandlerRightBaselineDribbleOffPickToBasket = 184,

        [Display(Name = "P&R Ball Handler > Right P&R > Baseline > Go Away from Pick")]
        PandRBallHandlerRightBaselineGoAwayFromPick = 185,

        [Display(Name = "P&R Ball Handler > Right P&R > Baseline > Go Away from Pick > Dribble Jumper")]
        PandRBallHandlerRightBaselineGoAwayFromPickDribbleJumper = 186,

        [Display(Name = "P&R Ball Handler > Right P&R > Baseline > Go Away from Pick > To Basket")]
        PandRBallHandlerRightBaselineGoAwayFromPickToBasket = 187,

        [Display(Name = "P&R Ball Handler > Right P&R > Baseline > Takes Early Jump Shot")]
        PandRBallHandlerRightBaselineTakesEarlyJumpShot = 188,

        [Display(Name = "P&R Ball Handler > Right P&R > Baseline > Takes Early Jump Shot > Dribble Jumper")]
        PandRBallHandlerRightBaselineTakesEarlyJumpShotDribbleJumper = 189,

        [Display(Name = "P&R Ball Handler > Right P&R > Baseline > Takes Early Jump Shot > To Basket")]
        PandRBallHandlerRightBaselineTakesEarlyJumpShotToBasket = 190,

        [Display(Name = "P&R Ball Handler > Right P&R > Baseline > Split")]
        PandRBallHandlerRightBaselineSplit = 191,

        [Display(Name = "P&R Ball Handler > Right P&R > Baseline > Split > Dribble Jumper")]
        PandRBallHandlerRightBaselineSplitDribbleJumper = 192,

        [Display(Name = "P&R Ball Handler > Right P&R > Baseline > Split > To Basket")]
        PandRBallHandlerRightBaselineSplitToBasket = 193,

        [Display(Name = "P&R Ball Handler > Right P&R > Side")]
        PandRBallHandlerRightSide = 194,

        [Display(Name = "P&R Ball Handler > Right P&R > Side > Dribble Off Pick")]
        PandRBallHandlerRightSideDribbleOffPick = 195,

        [Display(Name = "P&R Ball Handler > Right P&R > Side > Dribble Off Pick > Dribble Jumper")]
        PandRBallHandlerRightSideDribbleOffPickDribbleJumper = 196,

        [Display(Name = "P&R Ball Handler > Right P&R > Side > Dribble Off Pick > To Basket")]
        PandRBallHandlerRightSideDribbleOffPickToBasket = 197,

        [Display(Name = "P&R Ball Handler > Right P&R > Side > Go Away from Pick")]
        PandRBallHandlerRightSideGoAwayFromPick = 198,

        [Display(Name = "P&R Ball Handler > Right P&R > Side > Go Away from Pick > Dribble Jumper")]
        PandRBallHandlerRightSideGoAwayFromPickDribbleJumper = 199,

        [Display(Name = "P&R Ball Handler > Right P&R > Side > Go Away from Pick > To Basket")]
        PandRBallHandlerRightSideGoAwayFromPickToBasket = 200,

        [Display(Name = "P&R Ball Handler > Right P&R > Side > Takes Early Jump Shot")]
        PandRBallHandlerRightSideTakesEarlyJumpShot = 201,

        [Display(Name = "P&R Ball Handler > Right P&R > Side > Takes Early Jump Shot > Dribble Jumper")]
        PandRBallHandlerRightSideTakesEarlyJumpShotDribbleJumper = 202,

        [Display(Name = "P&R Ball Handler > Right P&R > Side > Takes Early Jump Shot > To Basket")]
        PandRBallHandlerRightSideTakesEarlyJumpShotToBasket = 203,

        [Display(Name = "P&R Ball Handler > Right P&R > Side > Split")]
        PandRBallHandlerRightSideSplit = 204,

        [Display(Name = "P&R Ball Handler > Right P&R > Side > Split > Dribble Jumper")]
        PandRBallHandlerRightSideSplitDribbleJumper = 205,

        [Display(Name = "P&R Ball Handler > Right P&R > Side > Split > To Basket")]
        PandRBallHandlerRightSideSplitToBasket = 206,

        /// <summary>
        /// High P&amp;R (207..234) has no Baseline or Side level. Its actions sit directly under
        /// it, and each action has six members: node, Over, Under, Into, Dribble Jumper, To Basket.
        /// Dribble Off Pick is 211, Go Away 217, Early Jump Shot 223 and Split 229, and 207 + 3 + 4
        /// × 6 = 234.
        /// </summary>
        [Display(Name = "P&R Ball Handler > High P&R")]
        PandRBallHandlerHigh = 207,

        [Display(Name = "P&R Ball Handler > High P&R > Defender Over Pick")]
        PandRBallHandlerHighDefenderOverPick = 208,

        [Display(Name = "P&R Ball Handler > High P&R > Defender Under Pick")]
        PandRBallHandlerHighDefenderUnderPick = 209,

        [Display(Name = "P&R Ball Handler > High P&R > Defender Into Pick")]
        PandRBallHandlerHighDefenderIntoPick = 210,

        /// <summary>
        /// Here the Defender choices sit one level deeper than at 208..210. "Defender Over Pick"
        /// appears under High P&amp;R at 208, 212, 218, 224 and 230.
        /// </summary>
        [Display(Name = "P&R Ball Handler > High P&R > Dribble Off Pick")]
        PandRBallHandlerHighDribbleOffPick = 211,

        [Display(Name = "P&R Ball Handler > High P&R > Dribble Off Pick > Defender Over Pick")]
        PandRBallHandlerHighDribbleOffPickDefenderOverPick = 212,

        [Display(Name = "P&R Ball Handler > High P&R > Dribble Off Pick > Defender Under Pick")]
        PandRBallHandlerHighDribbleOffPickDefenderUnderPick = 213,

        [Display(Name = "P&R Ball Handler > High P&R > Dribble Off Pick > Defender Into Pick")]
        PandRBallHandlerHighDribbleOffPickDefenderIntoPick = 214,

        [Display(Name = "P&R Ball Handler > High P&R > Dribble Off Pick > Dribble Jumper")]
        PandRBallHandlerHighDribbleOffPickDribbleJumper = 215,

        [Display(Name = "P&R Ball Handler > High P&R > Dribble Off Pick > To Basket")]
        PandRBallHandlerHighDribbleOffPickToBasket = 216,

        [Display(Name = "P&R Ball Handler > High P&R > Go Away from Pick")]
        PandRBallHandlerHighGoAwayFromPick = 217,

        [Display(Name = "P&R Ball Handler > High P&R > Go Away from Pick > Defender Over Pick")]
        PandRBallHandlerHighGoAwayFromPickDefenderOverPick = 218,

        [Display(Name = "P&R Ball Handler > High P&R > Go Away from Pick > Defender Under Pick")]
        PandRBallHandlerHighGoAwayFromPickDefenderUnderPick = 219,

        [Display(Name = "P&R Ball Handler > High P&R > Go Away from Pick > Defender Into Pick")]
        PandRBallHandlerHighGoAwayFromPickDefenderIntoPick = 220,

        [Display(Name = "P&R Ball Handler > High P&R > Go Away from Pick > Dribble Jumper")]
        PandRBallHandlerHighGoAwayFromPickDribbleJumper = 221,

        [Display(Name = "P&R Ball Handler > High P&R > Go Away from Pick > To Basket")]
        PandRBallHandlerHighGoAwayFromPickToBasket = 222,

        [Display(Name = "P&R Ball Handler > High P&R > Takes Early Jump Shot")]
        PandRBallHandlerHighTakesEarlyJumpShot = 223,

        [Display(Name = "P&R Ball Handler > High P&R > Takes Early Jump Shot > Defender Over Pick")]
        PandRBallHandlerHighTakesEarlyJumpShotDefenderOverPick = 224,

        [Display(Name = "P&R Ball Handler > High P&R > Takes Early Jump Shot > Defender Under Pick")]
        PandRBallHandlerHighTakesEarlyJumpShotDefenderUnderPick = 225,

        [Display(Name = "P&R Ball Handler > High P&R > Takes Early Jump Shot > Defender Into Pick")]
        PandRBallHandlerHighTakesEarlyJumpShotDefenderIntoPick = 226,

        [Display(Name = "P&R Ball Handler > High P&R > Takes Early Jump Shot > Dribble Jumper")]
        PandRBallHandlerHighTakesEarlyJumpShotDribbleJumper = 227,

        [Display(Name = "P&R Ball Handler > High P&R > Takes Early Jump Shot > To Basket")]
        PandRBallHandlerHighTakesEarlyJumpShotToBasket = 228,

        [Display(Name = "P&R Ball Handler > High P&R > Split")]
        PandRBallHandlerHighSplit = 229,

        [Display(Name = "P&R Ball Handler > High P&R > Split > Defender Over Pick")]
        PandRBallHandlerHighSplitDefenderOverPick = 230,

        [Display(Name = "P&R Ball Handler > High P&R > Split > Defender Under Pick")]
        PandRBallHandlerHighSplitDefenderUnderPick = 231,

        [Display(Name = "P&R Ball Handler > High P&R > Split > Defender Into Pick")]
        PandRBallHandlerHighSplitDefenderIntoPick = 232,

        [Display(Name = "P&R Ball Handler > High P&R > Split > Dribble Jumper")]
        PandRBallHandlerHighSplitDribbleJumper = 233,

        [Display(Name = "P&R Ball Handler > High P&R > Split > To Basket")]
        PandRBallHandlerHighSplitToBasket = 234,

        /// <summary>
        /// Roll Man spans 235..258. The direction nodes Left, Right and High (236..238) are leaves,
        /// unlike the Ball Handler's, which have deep subtrees. Detail lives under Pick and Pops
        /// (239..251) and Slips the Pick (253..258).
        /// </summary>
        [Display(Name = "P&R Roll Man")]
        PandRRollMan = 235,

        [Display(Name = "P&R Roll Man > Left P&R")]
        PandRRollManLeft = 236,

        [Display(Name = "P&R Roll Man > Right P&R")]
        PandRRollManRight = 237,

        [Display(Name = "P&R Roll Man > High P&R")]
        PandRRollManHigh = 238,

        /// <summary>
        /// Pick and Pops has three drive directions of three members each (240..248), in the order
        /// Left, Right, Straight. No Dribble Jumper follows at 249 with Guarded and Open children
        /// at 250 and 251.
        /// </summary>
        [Display(Name = "P&R Roll Man > Pick and Pops")]
        PandRRollManPickAndPops = 239,

        [Display(Name = "P&R Roll Man > Pick and Pops > Drives Left")]
        PandRRollManPickAndPopsDrivesLeft = 240,

        [Display(Name = "P&R Roll Man > Pick and Pops > Drives Left > Dribble Jumper")]
        PandRRollManPickAndPopsDrivesLeftDribbleJumper = 241,

        [Display(Name = "P&R Roll Man > Pick and Pops > Drives Left > To Basket")]
        PandRRollManPickAndPopsDrivesLeftToBasket = 242,

        [Display(Name = "P&R Roll Man > Pick and Pops > Drives Right")]
        PandRRollManPickAndPopsDrivesRight = 243,

        [Display(Name = "P&R Roll Man > Pick and Pops > Drives Right > Dribble Jumper")]
        PandRRollManPickAndPopsDrivesRightDribbleJumper = 244,

        [Display(Name = "P&R Roll Man > Pick and Pops > Drives Right > To Basket")]
        PandRRollManPickAndPopsDrivesRightToBasket = 245,

        [Display(Name = "P&R Roll Man > Pick and Pops > Drives Straight")]
        PandRRollManPickAndPopsDrivesStraight = 246,

        [Display(Name = "P&R Roll Man > Pick and Pops > Drives Straight > Dribble Jumper")]
        PandRRollManPickAndPopsDrivesStraightDribbleJumper = 247,

        [Display(Name = "P&R Roll Man > Pick and Pops > Drives Straight > To Basket")]
        PandRRollManPickAndPopsDrivesStraightToBasket = 248,

        [Display(Name = "P&R Roll Man > Pick and Pops > No Dribble Jumper")]
        PandRRollManPickAndPopsNoDribbleJumper = 249,

        [Display(Name = "P&R Roll Man > Pick and Pops > No Dribble Jumper > Guarded")]
        PandRRollManPickAndPopsNoDribbleJumperGuarded = 250,

        [Display(Name = "P&R Roll Man > Pick and Pops > No Dribble Jumper > Open")]
        PandRRollManPickAndPopsNoDribbleJumperOpen = 251,

        /// <summary>
        /// Rolls to Basket is a leaf with no finish breakdown, between two branches that have one.
        /// </summary>
        [Display(Name = "P&R Roll Man > Rolls to Basket")]
        PandRRollManRollsToBasket = 252,

        /// <summary>
        /// Slips the Pick (253..258) has the same six-member layout as a spot block: +1 Dribble
        /// Jumper, +2 No Dribble Jumper, +3 Guarded, +4 Open, +5 To Basket.
        /// </summary>
        [Display(Name = "P&R Roll Man > Slips the Pick")]
        PandRRollManSlipsThePick = 253,

        [Display(Name = "P&R Roll Man > Slips the Pick > Dribble Jumper")]
        PandRRollManSlipsThePickDribbleJumper = 254,

        [Display(Name = "P&R Roll Man > Slips the Pick > No Dribble Jumper")]
        PandRRollManSlipsThePickNoDribbleJumper = 255,

        [Display(Name = "P&R Roll Man > Slips the Pick > No Dribble Jumper > Guarded")]
        PandRRollManSlipsThePickNoDribbleJumperGuarded = 256,

        [Display(Name = "P&R Roll Man > Slips the Pick > No Dribble Jumper > Open")]
        PandRRollManSlipsThePickNoDribbleJumperOpen = 257,

        [Display(Name = "P&R Roll Man > Slips the Pick > To Basket")]
        PandRRollManSlipsThePickToBasket = 258,

        /// <summary>
        /// Post-Up spans 259..399, which is 141 members. After its six flat labels (260..265) come
        /// Left Block (266..309, 44 members), Right Block (310..353, Left Block + 44) and Flash
        /// Middle (354..399, 46 members).
        /// </summary>
        [Display(Name = "Post-Up")]
        PostUp = 259,

        [Display(Name = "Post-Up Derived Offense")]
        PostUpDerivedOffense = 260,

        [Display(Name = "Post-Up Player Offense")]
        PostUpPlayerOffense = 261,

        [Display(Name = "Post-Up Player Passes")]
        PostUpPlayerPasses = 262,

        [Display(Name = "Post-Up To Spot-Up")]
        PostUpToSpotUp = 263,

        [Display(Name = "Post-Up To Cut")]
        PostUpToCut = 264,

        [Display(Name = "Post-Up Single Covered")]
        PostUpSingleCovered = 265,

        /// <summary>
        /// Within a block, the offsets from the block node are: Left Shoulder +1, Right Shoulder
        /// +14, Face-up +27, Post Pin +31. For Left Block that gives 267, 280, 293 and 297, and for
        /// Right Block (310) 311, 324, 337 and 341.
        /// </summary>
        [Display(Name = "Post-Up > Left Block")]
        PostUpLeftBlock = 266,

        /// <summary>
        /// A shoulder subtree has 13 members: the node, Dribble Move plus five finishes, and No
        /// Dribble Move plus five finishes. The finishes run Basket, Drop Step, Hook, Jumper, Up
        /// and Under. Here that is 268 with 269..273 and 274 with 275..279.
        /// </summary>
        [Display(Name = "Post-Up > Left Block > Left Shoulder")]
        PostUpLeftBlockLeftShoulder = 267,

        /// <summary>
        /// Member names say "Dribble", "NoDribble" and "UpandUnder", while labels say "Dribble
        /// Move", "No Dribble Move" and "Up and Under". The mapping between name and label is not
        /// mechanical, so derive display text from the attribute.
        /// </summary>
        [Display(Name = "Post-Up > Left Block > Left Shoulder > Dribble Move")]
        PostUpLeftBlockLeftShoulderDribble = 268,

        [Display(Name = "Post-Up > Left Block > Left Shoulder > Dribble Move > To Basket")]
        PostUpLeftBlockLeftShoulderDribbleToBasket = 269,

        [Display(Name = "Post-Up > Left Block > Left Shoulder > Dribble Move > To Drop Step")]
        PostUpLeftBlockLeftShoulderDribbleToDropStep = 270,

        [Display(Name = "Post-Up > Left Block > Left Shoulder > Dribble Move > To Hook")]
        PostUpLeftBlockLeftShoulderDribbleToHook = 271,

        [Display(Name = "Post-Up > Left Block > Left Shoulder > Dribble Move > To Jumper")]
        PostUpLeftBlockLeftShoulderDribbleToJumper = 272,

        [Display(Name = "Post-Up > Left Block > Left Shoulder > Dribble Move > To Up and Under")]
        PostUpLeftBlockLeftShoulderDribbleToUpandUnder = 273,

        /// <summary>
        /// No Dribble Move sits at shoulder node + 7. Its five finishes keep the same order as
        /// under Dribble Move, so a finish is at the same offset from either move node: To Hook is
        /// 271 = 268 + 3 and 277 = 274 + 3.
        /// </summary>
        [Display(Name = "Post-Up > Left Block > Left Shoulder > No Dribble Move")]
        PostUpLeftBlockLeftShoulderNoDribble = 274,

        [Display(Name = "Post-Up > Left Block > Left Shoulder > No Dribble Move > To Basket")]
        PostUpLeftBlockLeftShoulderNoDribbleToBasket = 275,

        [Display(Name = "Post-Up > Left Block > Left Shoulder > No Dribble Move > To Drop Step")]
        PostUpLeftBlockLeftShoulderNoDribbleToDropStep = 276,

        [Display(Name = "Post-Up > Left Block > Left Shoulder > No Dribble Move > To Hook")]
        PostUpLeftBlockLeftShoulderNoDribbleToHook = 277,

        [Display(Name = "Post-Up > Left Block > Left Shoulder > No Dribble Move > To Jumper")]
        PostUpLeftBlockLeftShoulderNoDribbleToJumper = 278,

        [Display(Name = "Post-Up > Left Block > Left Shoulder > No Dribble Move > To Up and Under")]
        PostUpLeftBlockLeftShoulderNoDribbleToUpandUnder = 279,

        [Display(Name = "Post-Up > Left Block > Right Shoulder")]
        PostUpLeftBlockRightShoulder = 280,

        [Display(Name = "Post-Up > Left Block > Right Shoulder > Dribble Move")]
        PostUpLeftBlockRightShoulderDribble = 281,

        [Display(Name = "Post-Up > Left Block > Right Shoulder > Dribble Move > To Basket")]
        PostUpLeftBlockRightShoulderDribbleToBasket = 282,

        [Display(Name = "Post-Up > Left Block > Right Shoulder > Dribble Move > To Drop Step")]
        PostUpLeftBlockRightShoulderDribbleToDropStep = 283,

        [Display(Name = "Post-Up > Left Block > Right Shoulder > Dribble Move > To Hook")]
        PostUpLeftBlockRightShoulderDribbleToHook = 284,

        [Display(Name = "Post-Up > Left Block > Right Shoulder > Dribble Move > To Jumper")]
        PostUpLeftBlockRightShoulderDribbleToJumper = 285,

        [Display(Name = "Post-Up > Left Block > Right Shoulder > Dribble Move > To Up and Under")]
        PostUpLeftBlockRightShoulderDribbleToUpandUnder = 286,

        [Display(Name = "Post-Up > Left Block > Right Shoulder > No Dribble Move")]
        PostUpLeftBlockRightShoulderNoDribble = 287,

        [Display(Name = "Post-Up > Left Block > Right Shoulder > No Dribble Move > To Basket")]
        PostUpLeftBlockRightShoulderNoDribbleToBasket = 288,

        [Display(Name = "Post-Up > Left Block > Right Shoulder > No Dribble Move > To Drop Step")]
        PostUpLeftBlockRightShoulderNoDribbleToDropStep = 289,

        [Display(Name = "Post-Up > Left Block > Right Shoulder > No Dribble Move > To Hook")]
        PostUpLeftBlockRightShoulderNoDribbleToHook = 290,

        [Display(Name = "Post-Up > Left Block > Right Shoulder > No Dribble Move > To Jumper")]
        PostUpLeftBlockRightShoulderNoDribbleToJumper = 291,

        [Display(Name = "Post-Up > Left Block > Right Shoulder > No Dribble Move > To Up and Under")]
        PostUpLeftBlockRightShoulderNoDribbleToUpandUnder = 292,

        /// <summary>
        /// Face-up (293..296) has three leaf children: Drive Baseline, Drive Middle, Jumper. Under
        /// Flash Middle (383..386), the same positions are labelled Drives Left and Drives Right
        /// instead. Offsets line up across the two, but the first two labels do not.
        /// </summary>
        [Display(Name = "Post-Up > Left Block > Face-up")]
        PostUpLeftBlockFaceUp = 293,

        [Display(Name = "Post-Up > Left Block > Face-up > Drive Baseline")]
        PostUpLeftBlockFaceUpDriveBaseline = 294,

        [Display(Name = "Post-Up > Left Block > Face-up > Drive Middle")]
        PostUpLeftBlockFaceUpDriveMiddle = 295,

        [Display(Name = "Post-Up > Left Block > Face-up > Jumper")]
        PostUpLeftBlockFaceUpJumper = 296,

        /// <summary>
        /// Post Pin has the same 13-member shape as a shoulder subtree (297..309). Left Block
        /// therefore closes at 297 + 12 = 309, and Right Block starts at 310.
        /// </summary>
        [Display(Name = "Post-Up > Left Block > Post Pin")]
        PostUpLeftBlockPostPin = 297,

        [Display(Name = "Post-Up > Left Block > Post Pin > Dribble Move")]
        PostUpLeftBlockPostPinDribble = 298,

        [Display(Name = "Post-Up > Left Block > Post Pin > Dribble Move > To Basket")]
        PostUpLeftBlockPostPinDribbleToBasket = 299,

        [Display(Name = "Post-Up > Left Block > Post Pin > Dribble Move > To Drop Step")]
        PostUpLeftBlockPostPinDribbleToDropStep = 300,

        [Display(Name = "Post-Up > Left Block > Post Pin > Dribble Move > To Hook")]
        PostUpLeftBlockPostPinDribbleToHook = 301,

        [Display(Name = "Post-Up > Left Block > Post Pin > Dribble Move > To Jumper")]
        PostUpLeftBlockPostPinDribbleToJumper = 302,

        [Display(Name = "Post-Up > Left Block > Post Pin > Dribble Move > To Up and Under")]
        PostUpLeftBlockPostPinDribbleToUpandUnder = 303,

        [Display(Name = "Post-Up > Left Block > Post Pin > No Dribble Move")]
        PostUpLeftBlockPostPinNoDribble = 304,

        [Display(Name = "Post-Up > Left Block > Post Pin > No Dribble Move > To Basket")]
        PostUpLeftBlockPostPinNoDribbleToBasket = 305,

        [Display(Name = "Post-Up > Left Block > Post Pin > No Dribble Move > To Drop Step")]
        PostUpLeftBlockPostPinNoDribbleToDropStep = 306,

        [Display(Name = "Post-Up > Left Block > Post Pin > No Dribble Move > To Hook")]
        PostUpLeftBlockPostPinNoDribbleToHook = 307,

        [Display(Name = "Post-Up > Left Block > Post Pin > No Dribble Move > To Jumper")]
        PostUpLeftBlockPostPinNoDribbleToJumper = 308,

        [Display(Name = "Post-Up > Left Block > Post Pin > No Dribble Move > To Up and Under")]
        PostUpLeftBlockPostPinNoDribbleToUpandUnder = 309,

        /// <summary>
        /// Right Block repeats Left Block exactly, 44 values higher. For example,
        /// PostUpLeftBlockPostPinNoDribbleToUpandUnder 309 maps to
        /// PostUpRightBlockPostPinNoDribbleToUpandUnder 353.
        /// </summary>
        [Display(Name = "Post-Up > Right Block")]
        PostUpRightBlock = 310,

        [Display(Name = "Post-Up > Right Block > Left Shoulder")]
        PostUpRightBlockLeftShoulder = 311,

        [Display(Name = "Post-Up > Right Block > Left Shoulder > Dribble Move")]
        PostUpRightBlockLeftShoulderDribble = 312,

        [Display(Name = "Post-Up > Right Block > Left Shoulder > Dribble Move > To Basket")]
        PostUpRightBlockLeftShoulderDribbleToBasket = 313,

        [Display(Name = "Post-Up > Right Block > Left Shoulder > Dribble Move > To Drop Step")]
        PostUpRightBlockLeftShoulderDribbleToDropStep = 314,

        [Display(Name = "Post-Up > Right Block > Left Shoulder > Dribble Move > To Hook")]
        PostUpRightBlockLeftShoulderDribbleToHook = 315,

        [Display(Name = "Post-Up > Right Block > Left Shoulder > Dribble Move > To Jumper")]
        PostUpRightBlockLeftShoulderDribbleToJumper = 316,

        [Display(Name = "Post-Up > Right Block > Left Shoulder > Dribble Move > To Up and Under")]
        PostUpRightBlockLeftShoulderDribbleToUpandUnder = 317,

        [Display(Name = "Post-Up > Right Block > Left Shoulder > No Dribble Move")]
        PostUpRightBlockLeftShoulderNoDribble = 318,

        [Display(Name = "Post-Up > Right Block > Left Shoulder > No Dribble Move > To Basket")]
        PostUpRightBlockLeftShoulderNoDribbleToBasket = 319,

        [Display(Name = "Post-Up > Right Block > Left Shoulder > No Dribble Move > To Drop Step")]
        PostUpRightBlockLeftShoulderNoDribbleToDropStep = 320,

        [Display(Name = "Post-Up > Right Block > Left Shoulder > No Dribble Move > To Hook")]
        PostUpRightBlockLeftShoulderNoDribbleToHook = 321,

        [Display(Name = "Post-Up > Right Block > Left Shoulder > No Dribble Move > To Jumper")]
        PostUpRightBlockLeftShoulderNoDribbleToJumper = 322,

        [Display(Name = "Post-Up > Right Block > Left Shoulder > No Dribble Move > To Up and Under")]
        PostUpRightBlockLeftShoulderNoDribbleToUpandUnder = 323,

        [Display(Name = "Post-Up > Right Block > Right Shoulder")]
        PostUpRightBlockRightShoulder = 324,

        [Display(Name = "Post-Up > Right Block > Right Shoulder > Dribble Move")]
        PostUpRightBlockRightShoulderDribble = 325,

        [Display(Name = "Post-Up > Right Block > Right Shoulder > Dribble Move > To Basket")]
        PostUpRightBlockRightShoulderDribbleToBasket = 326,

        [Display(Name = "Post-Up > Right Block > Right Shoulder > Dribble Move > To Drop Step")]
        PostUpRightBlockRightShoulderDribbleToDropStep = 327,

        [Display(Name = "Post-Up > Right Block > Right Shoulder > Dribble Move > To Hook")]
        PostUpRightBlockRightShoulderDribbleToHook = 328,

        [Display(Name = "Post-Up > Right Block > Right Shoulder > Dribble Move > To Jumper")]
        PostUpRightBlockRightShoulderDribbleToJumper = 329,

        [Display(Name = "Post-Up > Right Block > Right Shoulder > Dribble Move > To Up and Under")]
        PostUpRightBlockRightShoulderDribbleToUpandUnder = 330,

        [Display(Name = "Post-Up > Right Block > Right Shoulder > No Dribble Move")]
        PostUpRightBlockRightShoulderNoDribble = 331,

        [Display(Name = "Post-Up > Right Block > Right Shoulder > No Dribble Move > To Basket")]
        PostUpRightBlockRightShoulderNoDribbleToBasket = 332,

        [Display(Name = "Post-Up > Right Block > Right Shoulder > No Dribble Move > To Drop Step")]
        PostUpRightBlockRightShoulderNoDribbleToDropStep = 333,

        [Display(Name = "Post-Up > Right Block > Right Shoulder > No Dribble Move > To Hook")]
        PostUpRightBlockRightShoulderNoDribbleToHook = 334,

        [Display(Name = "Post-Up > Right Block > Right Shoulder > No Dribble Move > To Jumper")]
        PostUpRightBlockRightShoulderNoDribbleToJumper = 335,

        [Display(Name = "Post-Up > Right Block > Right Shoulder > No Dribble Move > To Up and Under")]
        PostUpRightBlockRightShoulderNoDribbleToUpandUnder = 336,

        [Display(Name = "Post-Up > Right Block > Face-up")]
        PostUpRightBlockFaceUp = 337,

        [Display(Name = "Post-Up > Right Block > Face-up > Drive Baseline")]
        PostUpRightBlockFaceUpDriveBaseline = 338,

        [Display(Name = "Post-Up > Right Block > Face-up > Drive Middle")]
        PostUpRightBlockFaceUpDriveMiddle = 339,

        [Display(Name = "Post-Up > Right Block > Face-up > Jumper")]
        PostUpRightBlockFaceUpJumper = 340,

        [Display(Name = "Post-Up > Right Block > Post Pin")]
        PostUpRightBlockPostPin = 341,

        [Display(Name = "Post-Up > Right Block > Post Pin > Dribble Move")]
        PostUpRightBlockPostPinDribble = 342,

        [Display(Name = "Post-Up > Right Block > Post Pin > Dribble Move > To Basket")]
        PostUpRightBlockPostPinDribbleToBasket = 343,

        [Display(Name = "Post-Up > Right Block > Post Pin > Dribble Move > To Drop Step")]
        PostUpRightBlockPostPinDribbleToDropStep = 344,

        [Display(Name = "Post-Up > Right Block > Post Pin > Dribble Move > To Hook")]
        PostUpRightBlockPostPinDribbleToHook = 345,

        [Display(Name = "Post-Up > Right Block > Post Pin > Dribble Move > To Jumper")]
        PostUpRightBlockPostPinDribbleToJumper = 346,

        [Display(Name = "Post-Up > Right Block > Post Pin > Dribble Move > To Up and Under")]
        PostUpRightBlockPostPinDribbleToUpandUnder = 347,

        [Display(Name = "Post-Up > Right Block > Post Pin > No Dribble Move")]
        PostUpRightBlockPostPinNoDribble = 348,

        [Display(Name = "Post-Up > Right Block > Post Pin > No Dribble Move > To Basket")]
        PostUpRightBlockPostPinNoDribbleToBasket = 349,

        [Display(Name = "Post-Up > Right Block > Post Pin > No Dribble Move > To Drop Step")]
        PostUpRightBlockPostPinNoDribbleToDropStep = 350,

        [Display(Name = "Post-Up > Right Block > Post Pin > No Dribble Move > To Hook")]
        PostUpRightBlockPostPinNoDribbleToHook = 351,

        [Display(Name = "Post-Up > Right Block > Post Pin > No Dribble Move > To Jumper")]
        PostUpRightBlockPostPinNoDribbleToJumper = 352,

        [Display(Name = "Post-Up > Right Block > Post Pin > No Dribble Move > To Up and Under")]
        PostUpRightBlockPostPinNoDribbleToUpandUnder = 353,

        /// <summary>
        /// Flash Middle places two leaf children at 355 and 356 before the shoulders, so its
        /// offsets differ from a block's: Left Shoulder +3 (357), Right Shoulder +16 (370), Face-up
        /// +29 (383), Post Pin +33 (387). Post Pin's 13 members end the Post-Up range at 399.
        /// </summary>
        [Display(Name = "Post-Up > Flash Middle")]
        PostUpFlashMiddle = 354,

        /// <summary>
        /// This pair of "From ..." labels also appears under ISO &gt; Top (74, 75). In both places
        /// the two are leaves placed right after their parent node.
        /// </summary>
        [Display(Name = "Post-Up > Flash Middle > From P&R Defensive Switch")]
        PostUpFlashMiddleFromPRDefensiveSwitch = 355,

        [Display(Name = "Post-Up > Flash Middle > From Other Man-To-Man Defense")]
        PostUpFlashMiddleFromOtherManToManDefense = 356,

        [Display(Name = "Post-Up > Flash Middle > Left Shoulder")]
        PostUpFlashMiddleLeftShoulder = 357,

        [Display(Name = "Post-Up > Flash Middle > Left Shoulder > Dribble Move")]
        PostUpFlashMiddleLeftShoulderDribble = 358,

        [Display(Name = "Post-Up > Flash Middle > Left Shoulder > Dribble Move > To Basket")]
        PostUpFlashMiddleLeftShoulderDribbleToBasket = 359,

        [Display(Name = "Post-Up > Flash Middle > Left Shoulder > Dribble Move > To Drop Step")]
        PostUpFlashMiddleLeftShoulderDribbleToDropStep = 360,

        [Display(Name = "Post-Up > Flash Middle > Left Shoulder > Dribble Move > To Hook")]
        PostUpFlashMiddleLeftShoulderDribbleToHook = 361,

        [Display(Name = "Post-Up > Flash Middle > Left Shoulder > Dribble Move > To Jumper")]
        PostUpFlashMiddleLeftShoulderDribbleToJumper = 362,

        [Display(Name = "Post-Up > Flash Middle > Left Shoulder > Dribble Move > To Up and Under")]
        PostUpFlashMiddleLeftShoulderDribbleToUpandUnder = 363,

        [Display(Name = "Post-Up > Flash Middle > Left Shoulder > No Dribble Move")]
        PostUpFlashMiddleLeftShoulderNoDribble = 364,

        [Display(Name = "Post-Up > Flash Middle > Left Shoulder > No Dribble Move > To Basket")]
        PostUpFlashMiddleLeftShoulderNoDribbleToBasket = 365,

        [Display(Name = "Post-Up > Flash Middle > Left Shoulder > No Dribble Move > To Drop Step")]
        PostUpFlashMiddleLeftShoulderNoDribbleToDropStep = 366,

        [Display(Name = "Post-Up > Flash Middle > Left Shoulder > No Dribble Move > To Hook")]
        PostUpFlashMiddleLeftShoulderNoDribbleToHook = 367,

        [Display(Name = "Post-Up > Flash Middle > Left Shoulder > No Dribble Move > To Jumper")]
        PostUpFlashMiddleLeftShoulderNoDribbleToJumper = 368,

        [Display(Name = "Post-Up > Flash Middle > Left Shoulder > No Dribble Move > To Up and Under")]
        PostUpFlashMiddleLeftShoulderNoDribbleToUpandUnder = 369,

        [Display(Name = "Post-Up > Flash Middle > Right Shoulder")]
        PostUpFlashMiddleRightShoulder = 370,

        [Display(Name = "Post-Up > Flash Middle > Right Shoulder > Dribble Move")]
        PostUpFlashMiddleRightShoulderDribble = 371,

        [Display(Name = "Post-Up > Flash Middle > Right Shoulder > Dribble Move > To Basket")]
        PostUpFlashMiddleRightShoulderDribbleToBasket = 372,

        [Display(Name = "Post-Up > Flash Middle > Right Shoulder > Dribble Move > To Drop Step")]
        PostUpFlashMiddleRightShoulderDribbleToDropStep = 373,

        [Display(Name = "Post-Up > Flash Middle > Right Shoulder > Dribble Move > To Hook")]
        PostUpFlashMiddleRightShoulderDribbleToHook = 374,

        [Display(Name = "Post-Up > Flash Middle > Right Shoulder > Dribble Move > To Jumper")]
        PostUpFlashMiddleRightShoulderDribbleToJumper = 375,

        [Display(Name = "Post-Up > Flash Middle > Right Shoulder > Dribble Move > To Up and Under")]
        PostUpFlashMiddleRightShoulderDribbleToUpandUnder = 376,

        [Display(Name = "Post-Up > Flash Middle > Right Shoulder > No Dribble Move")]
        PostUpFlashMiddleRightShoulderNoDribble = 377,

        [Display(Name = "Post-Up > Flash Middle > Right Shoulder > No Dribble Move > To Basket")]
        PostUpFlashMiddleRightShoulderNoDribbleToBasket = 378,

        [Display(Name = "Post-Up > Flash Middle > Right Shoulder > No Dribble Move > To Drop Step")]
        PostUpFlashMiddleRightShoulderNoDribbleToDropStep = 379,

        [Display(Name = "Post-Up > Flash Middle > Right Shoulder > No Dribble Move > To Hook")]
        PostUpFlashMiddleRightShoulderNoDribbleToHook = 380,

        [Display(Name = "Post-Up > Flash Middle > Right Shoulder > No Dribble Move > To Jumper")]
        PostUpFlashMiddleRightShoulderNoDribbleToJumper = 381,

        [Display(Name = "Post-Up > Flash Middle > Right Shoulder > No Dribble Move > To Up and Under")]
        PostUpFlashMiddleRightShoulderNoDribbleToUpandUnder = 382,

        /// <summary>
        /// Face-up under Flash Middle keeps the three-leaf shape (384..386), but its first two
        /// labels name left and right drives rather than baseline and middle.
        /// </summary>
        [Display(Name = "Post-Up > Flash Middle > Face-up")]
        PostUpFlashMiddleFaceUp = 383,

        [Display(Name = "Post-Up > Flash Middle > Face-up > Drives Left")]
        PostUpFlashMiddleFaceUpDrivesLeft = 384,

        [Display(Name = "Post-Up > Flash Middle > Face-up > Drives Right")]
        PostUpFlashMiddleFaceUpDrivesRight = 385,

        [Display(Name = "Post-Up > Flash Middle > Face-up > Jumper")]
        PostUpFlashMiddleFaceUpJumper = 386,

        [Display(Name = "Post-Up > Flash Middle > Post Pin")]
        PostUpFlashMiddlePostPin = 387,

        [Display(Name = "Post-Up > Flash Middle > Post Pin > Dribble Move")]
        PostUpFlashMiddlePostPinDribble = 388,

        [Display(Name = "Post-Up > Flash Middle > Post Pin > Dribble Move > To Basket")]
        PostUpFlashMiddlePostPinDribbleToBasket = 389,

        [Display(Name = "Post-Up > Flash Middle > Post Pin > Dribble Move > To Drop Step")]
        PostUpFlashMiddlePostPinDribbleToDropStep = 390,

        [Display(Name = "Post-Up > Flash Middle > Post Pin > Dribble Move > To Hook")]
        PostUpFlashMiddlePostPinDribbleToHook = 391,

        [Display(Name = "Post-Up > Flash Middle > Post Pin > Dribble Move > To Jumper")]
        PostUpFlashMiddlePostPinDribbleToJumper = 392,

        [Display(Name = "Post-Up > Flash Middle > Post Pin > Dribble Move > To Up and Under")]
        PostUpFlashMiddlePostPinDribbleToUpandUnder = 393,

        [Display(Name = "Post-Up > Flash Middle > Post Pin > No Dribble Move")]
        PostUpFlashMiddlePostPinNoDribble = 394,

        [Display(Name = "Post-Up > Flash Middle > Post Pin > No Dribble Move > To Basket")]
        PostUpFlashMiddlePostPinNoDribbleToBasket = 395,

        [Display(Name = "Post-Up > Flash Middle > Post Pin > No Dribble Move > To Drop Step")]
        PostUpFlashMiddlePostPinNoDribbleToDropStep = 396,

        [Display(Name = "Post-Up > Flash Middle > Post Pin > No Dribble Move > To Hook")]
        PostUpFlashMiddlePostPinNoDribbleToHook = 397,

        [Display(Name = "Post-Up > Flash Middle > Post Pin > No Dribble Move > To Jumper")]
        PostUpFlashMiddlePostPinNoDribbleToJumper = 398,

        [Display(Name = "Post-Up > Flash Middle > Post Pin > No Dribble Move > To Up and Under")]
        PostUpFlashMiddlePostPinNoDribbleToUpandUnder = 399,

        /// <summary>
        /// Spot-Up spans 400..414. Its drive order is Right (401), Left (404), Straight (407),
        /// which differs from Pick and Pops, where Left comes first. Spot-Up Drives Left is node +
        /// 4, while Pick and Pops Drives Left is node + 1.
        /// </summary>
        [Display(Name = "Spot-Up")]
        SpotUp = 400,

        [Display(Name = "Spot-Up > Drives Right")]
        SpotUpDrivesRight = 401,

        [Display(Name = "Spot-Up > Drives Right > Dribble Jumper")]
        SpotUpDrivesRightDribbleJumper = 402,

        [Display(Name = "Spot-Up > Drives Right > To Basket")]
        SpotUpDrivesRightToBasket = 403,

        [Display(Name = "Spot-Up > Drives Left")]
        SpotUpDrivesLeft = 404,

        [Display(Name = "Spot-Up > Drives Left > Dribble Jumper")]
        SpotUpDrivesLeftDribbleJumper = 405,

        [Display(Name = "Spot-Up > Drives Left > To Basket")]
        SpotUpDrivesLeftToBasket = 406,

        [Display(Name = "Spot-Up > Drives Straight")]
        SpotUpDrivesStraight = 407,

        [Display(Name = "Spot-Up > Drives Straight > Dribble Jumper")]
        SpotUpDrivesStraightDribbleJumper = 408,

        [Display(Name = "Spot-Up > Drives Straight > To Basket")]
        SpotUpDrivesStraightToBasket = 409,

        /// <summary>
        /// Unlike Pick and Pops (249), this No Dribble Jumper has no Guarded or Open children. The
        /// value after it, 411, starts the flat "From" labels.
        /// </summary>
        [Display(Name = "Spot-Up > No Dribble Jumper")]
        SpotUpNoDribbleJumper = 410,

        /// <summary>
        /// Values 411..414 mirror the Cut "From" labels 7..10 at an offset of 404, with the same
        /// four sources in the same order. They are flat labels, so a label tree puts them at the
        /// root.
        /// </summary>
        [Display(Name = "Spot-Up From Post-Up")]
        SpotUpFromPostUp = 411,

        [Display(Name = "Spot-Up From P&R Ball Handler")]
        SpotUpFromPandRBallHandler = 412,

        [Display(Name = "Spot-Up From ISO")]
        SpotUpFromISO = 413,

        [Display(Name = "Spot-Up From Other Man-To-Man Defense")]
        SpotUpFromOtherDefense = 414,

        /// <summary>
        /// Offensive Rebound spans 415..417, with two leaf children, Long and Short.
        /// </summary>
        [Display(Name = "Offensive Rebound")]
        OffensiveRebound = 415,

        [Display(Name = "Offensive Rebound > Long")]
        OffensiveReboundLong = 416,

        [Display(Name = "Offensive Rebound > Short")]
        OffensiveReboundShort = 417,

        /// <summary>
        /// Transition spans 418..451. Ballhandler (419..421) has only Dribble Jumper and To Basket.
        /// The five lanes after it have six members each, at a stride of six: First Middle 422,
        /// Leak Outs 428, Left Wing 434, Right Wing 440, Trailer 446, and 446 + 5 = 451 closes the
        /// family.
        /// </summary>
        [Display(Name = "Transition")]
        Transition = 418,

        /// <summary>
        /// With three members, Ballhandler is the one Transition lane without a No Dribble Jumper
        /// branch, so the six-member offsets only start at 422.
        /// </summary>
        [Display(Name = "Transition > Ballhandler")]
        TransitionBallhandler = 419,

        [Display(Name = "Transition > Ballhandler > Dribble Jumper")]
        TransitionBallhandlerDribbleJumper = 420,

        [Display(Name = "Transition > Ballhandler > To Basket")]
        TransitionBallhandlerToBasket = 421,

        [Display(Name = "Transition > First Middle")]
        TransitionFirstMiddle = 422,

        [Display(Name = "Transition > First Middle > Dribble Jumper")]
        TransitionFirstMiddleDribbleJumper = 423,

        [Display(Name = "Transition > First Middle > No Dribble Jumper")]
        TransitionFirstMiddleNoDribbleJumper = 424,

        [Display(Name = "Transition > First Middle > No Dribble Jumper > Guarded")]
        TransitionFirstMiddleNoDribbleJumperGuarded = 425,

        [Display(Name = "Transition > First Middle > No Dribble Jumper > Open")]
        TransitionFirstMiddleNoDribbleJumperOpen = 426,

        [Display(Name = "Transition > First Middle > To Basket")]
        TransitionFirstMiddleToBasket = 427,

        [Display(Name = "Transition > Leak Outs")]
        TransitionLeakOuts = 428,

        [Display(Name = "Transition > Leak Outs > Dribble Jumper")]
        TransitionLeakOutsDribbleJumper = 429,

        [Display(Name = "Transition > Leak Outs > No Dribble Jumper")]
        TransitionLeakOutsNoDribbleJumper = 430,

        [Display(Name = "Transition > Leak Outs > No Dribble Jumper > Guarded")]
        TransitionLeakOutsNoDribbleJumperGuarded = 431,

        [Display(Name = "Transition > Leak Outs > No Dribble Jumper > Open")]
        TransitionLeakOutsNoDribbleJumperOpen = 432,

        [Display(Name = "Transition > Leak Outs > To Basket")]
        TransitionLeakOutsToBasket = 433,

        [Display(Name = "Transition > Left Wing")]
        TransitionLeftWing = 434,

        [Display(Name = "Transition > Left Wing > Dribble Jumper")]
        TransitionLeftWingDribbleJumper = 435,

        [Display(Name = "Transition > Left Wing > No Dribble Jumper")]
        TransitionLeftWingNoDribbleJumper = 436,

        [Display(Name = "Transition > Left Wing > No Dribble Jumper > Guarded")]
        TransitionLeftWingNoDribbleJumperGuarded = 437,

        [Display(Name = "Transition > Left Wing > No Dribble Jumper > Open")]
        TransitionLeftWingNoDribbleJumperOpen = 438,

        [Display(Name = "Transition > Left Wing > To Basket")]
        TransitionLeftWingToBasket = 439,

        [Display(Name = "Transition > Right Wing")]
        TransitionRightWing = 440,

        [Display(Name = "Transition > Right Wing > Dribble Jumper")]
        TransitionRightWingDribbleJumper = 441,

        [Display(Name = "Transition > Right Wing > No Dribble Jumper")]
        TransitionRightWingNoDribbleJumper = 442,

        [Display(Name = "Transition > Right Wing > No Dribble Jumper > Guarded")]
        TransitionRightWingNoDribbleJumperGuarded = 443,

        [Display(Name = "Transition > Right Wing > No Dribble Jumper > Open")]
        TransitionRightWingNoDribbleJumperOpen = 444,

        [Display(Name = "Transition > Right Wing > To Basket")]
        TransitionRightWingToBasket = 445,

        /// <summary>
        /// Trailer (446..451) is the last six-member block in the enum. Its To Basket, 451, is the
        /// final nested member before the flat labels that follow.
        /// </summary>
        [Display(Name = "Transition > Trailer")]
        TransitionTrailer = 446,

        [Display(Name = "Transition > Trailer > Dribble Jumper")]
        TransitionTrailerDribbleJumper = 447,

        [Display(Name = "Transition > Trailer > No Dribble Jumper")]
        TransitionTrailerNoDribbleJumper = 448,

        [Display(Name = "Transition > Trailer > No Dribble Jumper > Guarded")]
        TransitionTrailerNoDribbleJumperGuarded = 449,

        [Display(Name = "Transition > Trailer > No Dribble Jumper > Open")]
        TransitionTrailerNoDribbleJumperOpen = 450,

        [Display(Name = "Transition > Trailer > To Basket")]
        TransitionTrailerToBasket = 451,

        /// <summary>
        /// Values 452..456 are root-level leaves with no " &gt; " in their labels, and none of them
        /// has children.
        /// </summary>
        [Display(Name = "Miscellaneous")]
        Miscellaneous = 452,

        [Display(Name = "Half Court")]
        HalfCourt = 453,

        /// <summary>
        /// "Jump Shot" and "Jump Shot off Dribble" do not share text with the nested "Dribble
        /// Jumper" and "No Dribble Jumper" segments. Matching these members by label words will not
        /// link them to those branches.
        /// </summary>
        [Display(Name = "Jump Shot")]
        JumpShot = 454,

        [Display(Name = "Jump Shot off Dribble")]
        JumpShotOffDribble = 455,

        /// <summary>
        /// The whole label "To Basket" equals the last segment of many nested labels, such as 18,
        /// 92 and 421. Matching on the full label finds only 456, while matching on the last
        /// segment finds all of them. This is also the highest value in the Playtypes region, so
        /// 456 is the upper bound of the 1..456 test.
        /// </summary>
        [Display(Name = "To Basket")]
        ToBasket = 456,

        #endregion

        #region Not Playtypes

        #region Catch & Shoot

        /// <summary>
        /// Values 457..459 sit in the Catch &amp; Shoot region, nested inside "Not Playtypes". All
        /// three carry the same label, so only the member or its number tells them apart. A lookup
        /// keyed by label, such as one built with ToDictionary, throws ArgumentException on the
        /// second of them.
        /// </summary>
        [Display(Name = "Catch and Shoot")]
        CatchAndShoot = 457,

        /// <summary>
        /// The member name carries "Guarded", but the label has no " &gt; " segment. A tree built
        /// from labels shows this as a third identical root entry rather than a child of 457.
        /// </summary>
        [Display(Name = "Catch and Shoot")]
        CatchAndShootGuarded = 458,

        /// <summary>
        /// 459 is the highest defined value. The next free number for a new member is 460, unless
        /// existing numbers are changed, which shifts the meaning of any stored integers.
        /// </summary>
        [Display(Name = "Catch and Shoot")]
        CatchAndShootOpen = 459,

        #endregion

        #endregion
    }
}
