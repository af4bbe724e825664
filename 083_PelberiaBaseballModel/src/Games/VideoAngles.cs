/*
 * Maps camera-angle enum values to display names, short codes, localized labels and sort
 * positions, and maps names back to values. The static constructor fills table 0 with each angle's
 * short code and accepted names: English aliases, the localized label, and the space-free form of
 * each. It then builds tables 1 to 3 by copying those names in other orders, and the order in
 * which entries go into a table is their sort position. Lookups pick a table by an angleType from
 * 0 to 3, and any name that begins with the localized As Logged label is folded to that label
 * before matching. Localize turns enum values or English names into resource strings, and
 * UpdateLocalizedAngles refreshes the cached label and every table's name sets after the language
 * changes.
 */
namespace Pelberia.Baseball.Model.Games
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using Pelberia.Baseball.Model.Base;
  using Pelberia.Baseball.Model.Base.Localization;

  /// <summary>
  /// Static, so the four tables and the two label fields are shared by every caller; after type
  /// initialization only UpdateLocalizedAngles changes them.
  /// </summary>
  public static class VideoAngles
  {
    /// <summary>
    /// Resource keys passed to GetAngleNameByKey. Unknown, Broadcast and Defense also serve as
    /// English case labels in Localize(string) and as display names in table 0, because the key and
    /// the English text are the same string.
    /// </summary>
    private const string Unknown = "Unknown";

    private const string Broadcast = "Broadcast";

    private const string OtherBroadcast = "OtherBroadcast";

    /// <summary>
    /// The key for the CF angle is "CFAngle", not "CF", so Localize(string) cannot pass the display
    /// name through as the key.
    /// </summary>
    private const string CFAngle = "CFAngle";

    private const string LHPOpen = "LHPOpen";

    private const string RHHOpen = "RHHOpen";

    private const string RHPOpen = "RHPOpen";

    private const string LHHOpen = "LHHOpen";

    private const string HighHome = "HighHome";

    private const string AboveHomePlate = "AboveHomePlate";

    private const string LowHome = "LowHome";

    /// <summary>
    /// As with CFAngle, the Baserunners key carries an "Angle" suffix that the display name
    /// "Baserunners" lacks.
    /// </summary>
    private const string BaserunnersAngle = "BaserunnersAngle";

    private const string Defense = "Defense";

    private const string Other1BSide = "Other1BSide";

    private const string Other3BSide = "Other3BSide";

    private const string Other1 = "Other1";

    private const string Other2 = "Other2";

    private const string Other3 = "Other3";

    /// <summary>
    /// HomeBroadcast and the Home/Away feed keys belong to enum members that have no entry in any
    /// table. They are reached through Localize(VideoCameraAngle), and the feed keys also through
    /// their "Home Feed n" / "Away Feed n" strings.
    /// </summary>
    private const string HomeBroadcast = "HomeBroadcast";

    private const string HomeFeed1 = "HomeFeed1";

    private const string HomeFeed2 = "HomeFeed2";

    private const string HomeFeed3 = "HomeFeed3";

    private const string HomeFeed4 = "HomeFeed4";

    private const string HomeFeed5 = "HomeFeed5";

    private const string HomeFeed6 = "HomeFeed6";

    private const string AwayBroadcast = "AwayBroadcast";

    private const string AwayFeed1 = "AwayFeed1";

    private const string AwayFeed2 = "AwayFeed2";

    private const string AwayFeed3 = "AwayFeed3";

    private const string AwayFeed4 = "AwayFeed4";

    private const string AwayFeed5 = "AwayFeed5";

    private const string AwayFeed6 = "AwayFeed6";

    /// <summary>
    /// MLBHighHome is reachable from both Localize overloads but has no table entry, so sorting
    /// gives it int.MaxValue.
    /// </summary>
    private const string MLBHighHome = "MLBHighHome";

    private const string AsLogged = "AsLogged";

    /// <summary>
    /// From here on, each key is the enum member's name, split into Home/Away pairs that match the
    /// (Home)/(Away) display names.
    /// </summary>
    private const string BroadcastCF = "BroadcastCF";
    private const string BroadcastHomePlate = "BroadcastHomePlate";

    private const string Other3Home = "Other3Home";
    private const string Other3Away = "Other3Away";

    private const string Other2Home = "Other2Home";
    private const string Other2Away = "Other2Away";

    private const string Other1Home = "Other1Home";
    private const string Other1Away = "Other1Away";

    private const string Other3BSideHome = "Other3BSideHome";
    private const string Other3BSideAway = "Other3BSideAway";

    private const string Other1BSideHome = "Other1BSideHome";
    private const string Other1BSideAway = "Other1BSideAway";

    private const string DefenseHome = "DefenseHome";
    private const string DefenseAway = "DefenseAway";

    private const string BaserunnersHome = "BaserunnersHome";
    private const string BaserunnersAway = "BaserunnersAway";

    private const string LowHomeHome = "LowHomeHome";
    private const string LowHomeAway = "LowHomeAway";

    private const string AboveHomePlateHome = "AboveHomePlateHome";
    private const string AboveHomePlateAway = "AboveHomePlateAway";

    private const string HighHomeHome = "HighHomeHome";
    private const string HighHomeAway = "HighHomeAway";

    private const string LHHOpenHome = "LHHOpenHome";
    private const string LHHOpenAway = "LHHOpenAway";

    private const string RHPOpenHome = "RHPOpenHome";
    private const string RHPOpenAway = "RHPOpenAway";

    private const string RHHOpenHome = "RHHOpenHome";
    private const string RHHOpenAway = "RHHOpenAway";

    private const string LHPOpenHome = "LHPOpenHome";
    private const string LHPOpenAway = "LHPOpenAway";

    private const string CFHome = "CFHome";
    private const string CFAway = "CFAway";

    private const string OtherBroadcastHome = "OtherBroadcastHome";
    private const string OtherBroadcastAway = "OtherBroadcastAway";

    private const string BroadcastHome = "BroadcastHome";
    private const string BroadcastAway = "BroadcastAway";

    private const string BroadcastCFHome = "BroadcastCFHome";
    private const string BroadcastCFAway = "BroadcastCFAway";

    private const string BroadcastHomePlateHome = "BroadcastHomePlateHome";
    private const string BroadcastHomePlateAway = "BroadcastHomePlateAway";

    /// <summary>
    /// Each tuple holds Item1, the sort position (0-based insertion index); Item2, the accepted
    /// names; and Item3, the short code such as "LH_A". Table 0 is the source of names and codes
    /// for all tables.
    /// </summary>
    private static readonly Dictionary<VideoCameraAngle, Tuple<int, HashSet<string>, string>> Angles0 =
      new Dictionary<VideoCameraAngle, Tuple<int, HashSet<string>, string>>();
    /// <summary>
    /// Tables 1 to 3 hold the same 59 angles as table 0 in different orders; each has its own
    /// HashSet instances.
    /// </summary>
    private static readonly Dictionary<VideoCameraAngle, Tuple<int, HashSet<string>, string>> Angles1 =
      new Dictionary<VideoCameraAngle, Tuple<int, HashSet<string>, string>>();
    private static readonly Dictionary<VideoCameraAngle, Tuple<int, HashSet<string>, string>> Angles2 =
      new Dictionary<VideoCameraAngle, Tuple<int, HashSet<string>, string>>();
    private static readonly Dictionary<VideoCameraAngle, Tuple<int, HashSet<string>, string>> Angles3 =
      new Dictionary<VideoCameraAngle, Tuple<int, HashSet<string>, string>>();

    /// <summary>
    /// Selects a table by preset number. The default 0 is the table that GetEnum and IsAngle use,
    /// and any value outside 0..3 throws NotSupportedException.
    /// </summary>
    private static Dictionary<VideoCameraAngle, Tuple<int, HashSet<string>, string>> Angles(int angleType = 0)
    {
      switch (angleType)
      {
        case 0:
          return Angles0;
        case 1:
          return Angles1;
        case 2:
          return Angles2;
        case 3:
          return Angles3;
        default:
          throw new NotSupportedException();
      }
    }

    /// <summary>
    /// The localized As Logged label. SimplifyAngleName and GetAngleFromLocalizedName use it as a
    /// prefix test, and UpdateLocalizedAngles recomputes it.
    /// </summary>
    private static string _asLoggedAngleName;
    /// <summary>
    /// The label followed by " (", which TryGetAsLoggedAngle uses to recognize a label with a
    /// parenthesized angle after it and to strip it off.
    /// </summary>
    private static string _extendedAsLoggedAngleName;

    /// <summary>
    /// Angles0..3 already exist here because field initializers run before this body. Table 0 must
    /// be filled before tables 1 to 3, because the two-argument AddAngle copies from table 0 and
    /// would hit a null tuple otherwise. A duplicate key in any block makes Dictionary.Add throw,
    /// which fails type initialization.
    /// </summary>
    static VideoAngles()
    {
      // Localize(VideoCameraAngle) reads only resources, not the tables, so it can run before any
      // table entry exists.
      _asLoggedAngleName = Localize(VideoCameraAngle.AsLogged);
      _extendedAsLoggedAngleName = _asLoggedAngleName + " (";

      // As the first entry in table 0, AsLogged gets position 0. Its set ends up holding "As
      // Logged", "AsLogged", the localized label and that label with its spaces removed.
      AddAngle(0, VideoCameraAngle.AsLogged, "AL", "As Logged", Localize(VideoCameraAngle.AsLogged));
      AddAngle(0, VideoCameraAngle.Broadcast, "BC", Broadcast, Localize(VideoCameraAngle.Broadcast));
      // Several aliases share one entry. The set gets "Broadcast (Away)", "Broadcast(Away)",
      // "Broadcast Away", "BroadcastAway", "Away Broadcast", "AwayBroadcast" and the localized
      // label, so GetEnum("AwayBroadcast") yields BroadcastAway.
      AddAngle(0, VideoCameraAngle.BroadcastAway, "BC_A", "Broadcast (Away)", "Broadcast Away", "Away Broadcast", Localize(VideoCameraAngle.BroadcastAway));
      AddAngle(0, VideoCameraAngle.BroadcastHome, "BC_H", "Broadcast (Home)", "Broadcast Home", "Home Broadcast", Localize(VideoCameraAngle.BroadcastHome));
      AddAngle(0, VideoCameraAngle.OtherBroadcast, "OthBC", "Other Broadcast", Localize(VideoCameraAngle.OtherBroadcast));
      AddAngle(0, VideoCameraAngle.OtherBroadcastAway, "OthBC_A", "Other Broadcast (Away)", Localize(VideoCameraAngle.OtherBroadcastAway));
      AddAngle(0, VideoCameraAngle.OtherBroadcastHome, "OthBC_H", "Other Broadcast (Home)", Localize(VideoCameraAngle.OtherBroadcastHome));
      // "CF" has no spaces, so stripping adds nothing and the set holds one English entry plus the
      // localized one.
      AddAngle(0, VideoCameraAngle.CF, "CF", "CF", Localize(VideoCameraAngle.CF));
      AddAngle(0, VideoCameraAngle.CFAway, "CF_A", "CF (Away)", Localize(VideoCameraAngle.CFAway));
      AddAngle(0, VideoCameraAngle.CFHome, "CF_H", "CF (Home)", Localize(VideoCameraAngle.CFHome));
      // Counting from AsLogged at 0, LowHome lands at position 10 in table 0, LowHomeAway at 11
      // and LowHomeHome at 12.
      AddAngle(0, VideoCameraAngle.LowHome, "LH", "Low Home", Localize(VideoCameraAngle.LowHome));
      AddAngle(0, VideoCameraAngle.LowHomeAway, "LH_A", "Low Home (Away)", Localize(VideoCameraAngle.LowHomeAway));
      AddAngle(0, VideoCameraAngle.LowHomeHome, "LH_H", "Low Home (Home)", Localize(VideoCameraAngle.LowHomeHome));
      AddAngle(0, VideoCameraAngle.HighHome, "HH", "High Home", Localize(VideoCameraAngle.HighHome));
      AddAngle(0, VideoCameraAngle.HighHomeAway, "HH_A", "High Home (Away)", Localize(VideoCameraAngle.HighHomeAway));
      AddAngle(0, VideoCameraAngle.HighHomeHome, "HH_H", "High Home (Home)", Localize(VideoCameraAngle.HighHomeHome));
      AddAngle(0, VideoCameraAngle.AboveHomePlate, "AHP", "Above Home Plate", Localize(VideoCameraAngle.AboveHomePlate));
      AddAngle(0, VideoCameraAngle.AboveHomePlateAway, "AHP_A", "Above Home Plate (Away)", Localize(VideoCameraAngle.AboveHomePlateAway));
      AddAngle(0, VideoCameraAngle.AboveHomePlateHome, "AHP_H", "Above Home Plate (Home)", Localize(VideoCameraAngle.AboveHomePlateHome));
      AddAngle(0, VideoCameraAngle.LHPOpen, "LHP", "LHP Open", Localize(VideoCameraAngle.LHPOpen));
      AddAngle(0, VideoCameraAngle.LHPOpenAway, "LHP_A", "LHP Open (Away)", Localize(VideoCameraAngle.LHPOpenAway));
      AddAngle(0, VideoCameraAngle.LHPOpenHome, "LHP_H", "LHP Open (Home)", Localize(VideoCameraAngle.LHPOpenHome));
      AddAngle(0, VideoCameraAngle.RHHOpen, "RHH", "RHH Open", Localize(VideoCameraAngle.RHHOpen));
      AddAngle(0, VideoCameraAngle.RHHOpenAway, "RHH_A", "RHH Open (Away)", Localize(VideoCameraAngle.RHHOpenAway));
      AddAngle(0, VideoCameraAngle.RHHOpenHome, "RHH_H", "RHH Open (Home)", Localize(VideoCameraAngle.RHHOpenHome));
      AddAngle(0, VideoCameraAngle.Other1BSide, "1B", "Other 1B Side", Localize(VideoCameraAngle.Other1BSide));
      AddAngle(0, VideoCameraAngle.Other1BSideAway, "1B_A", "Other 1B Side (Away)", Localize(VideoCameraAngle.Other1BSideAway));
      AddAngle(0, VideoCameraAngle.Other1BSideHome, "1B_H", "Other 1B Side (Home)", Localize(VideoCameraAngle.Other1BSideHome));
      AddAngle(0, VideoCameraAngle.RHPOpen, "RHP", "RHP Open", Localize(VideoCameraAngle.RHPOpen));
      AddAngle(0, VideoCameraAngle.RHPOpenAway, "RHP_A", "RHP Open (Away)", Localize(VideoCameraAngle.RHPOpenAway));
      AddAngle(0, VideoCameraAngle.RHPOpenHome, "RHP_H", "RHP Open (Home)", Localize(VideoCameraAngle.RHPOpenHome));
      AddAngle(0, VideoCameraAngle.LHHOpen, "LHH", "LHH Open", Localize(VideoCameraAngle.LHHOpen));
      AddAngle(0, VideoCameraAngle.LHHOpenAway, "LHH_A", "LHH Open (Away)", Localize(VideoCameraAngle.LHHOpenAway));
      AddAngle(0, VideoCameraAngle.LHHOpenHome, "LHH_H", "LHH Open (Home)", Localize(VideoCameraAngle.LHHOpenHome));
      AddAngle(0, VideoCameraAngle.Other3BSide, "3B", "Other 3B Side", Localize(VideoCameraAngle.Other3BSide));
      AddAngle(0, VideoCameraAngle.Other3BSideAway, "3B_A", "Other 3B Side (Away)", Localize(VideoCameraAngle.Other3BSideAway));
      AddAngle(0, VideoCameraAngle.Other3BSideHome, "3B_H", "Other 3B Side (Home)", Localize(VideoCameraAngle.Other3BSideHome));
      AddAngle(0, VideoCameraAngle.Baserunners, "BR", "Baserunners", Localize(VideoCameraAngle.Baserunners));
      AddAngle(0, VideoCameraAngle.BaserunnersAway, "BR_A", "Baserunners (Away)", Localize(VideoCameraAngle.BaserunnersAway));
      AddAngle(0, VideoCameraAngle.BaserunnersHome, "BR_H", "Baserunners (Home)", Localize(VideoCameraAngle.BaserunnersHome));
      AddAngle(0, VideoCameraAngle.Defense, "Def", Defense, Localize(VideoCameraAngle.Defense));
      AddAngle(0, VideoCameraAngle.DefenseAway, "Def_A", "Defense (Away)", Localize(VideoCameraAngle.DefenseAway));
      AddAngle(0, VideoCameraAngle.DefenseHome, "Def_H", "Defense (Home)", Localize(VideoCameraAngle.DefenseHome));
      AddAngle(0, VideoCameraAngle.Other1, "Oth1", "Other 1", Localize(VideoCameraAngle.Other1));
      AddAngle(0, VideoCameraAngle.Other1Away, "Oth1_A", "Other 1 (Away)", Localize(VideoCameraAngle.Other1Away));
      AddAngle(0, VideoCameraAngle.Other1Home, "Oth1_H", "Other 1 (Home)", Localize(VideoCameraAngle.Other1Home));
      AddAngle(0, VideoCameraAngle.Other2, "Oth2", "Other 2", Localize(VideoCameraAngle.Other2));
      AddAngle(0, VideoCameraAngle.Other2Away, "Oth2_A", "Other 2 (Away)", Localize(VideoCameraAngle.Other2Away));
      AddAngle(0, VideoCameraAngle.Other2Home, "Oth2_H", "Other 2 (Home)", Localize(VideoCameraAngle.Other2Home));
      AddAngle(0, VideoCameraAngle.Other3, "Oth3", "Other 3", Localize(VideoCameraAngle.Other3));
      AddAngle(0, VideoCameraAngle.Other3Away, "Oth3_A", "Other 3 (Away)", Localize(VideoCameraAngle.Other3Away));
      AddAngle(0, VideoCameraAngle.Other3Home, "Oth3_H", "Other 3 (Home)", Localize(VideoCameraAngle.Other3Home));
      // Broadcast - CF and Broadcast - Home Plate keep the dash, so their space-free forms are
      // "Broadcast-CF" and "Broadcast-HomePlate".
      AddAngle(0, VideoCameraAngle.BroadcastCF, "BC_CF", "Broadcast - CF", Localize(VideoCameraAngle.BroadcastCF));
      AddAngle(0, VideoCameraAngle.BroadcastCFAway, "BC_CF_A", "Broadcast - CF (Away)", Localize(VideoCameraAngle.BroadcastCFAway));
      AddAngle(0, VideoCameraAngle.BroadcastCFHome, "BC_CF_H", "Broadcast - CF (Home)", Localize(VideoCameraAngle.BroadcastCFHome));
      AddAngle(0, VideoCameraAngle.BroadcastHomePlate, "BC_HP", "Broadcast - Home Plate", Localize(VideoCameraAngle.BroadcastHomePlate));
      AddAngle(0, VideoCameraAngle.BroadcastHomePlateAway, "BC_HP_A", "Broadcast - Home Plate (Away)", Localize(VideoCameraAngle.BroadcastHomePlateAway));
      AddAngle(0, VideoCameraAngle.BroadcastHomePlateHome, "BC_HP_H", "Broadcast - Home Plate (Home)", Localize(VideoCameraAngle.BroadcastHomePlateHome));
      // Unknown is inserted last, at position 58. It sorts after every other angle but ahead of
      // names that match nothing, which get int.MaxValue.
      AddAngle(0, VideoCameraAngle.Unknown, "UN", Unknown, Localize(VideoCameraAngle.Unknown));

      // Table 1 starts with the home-plate views, so LowHome is 0, HighHome 3, AboveHomePlate 6
      // and Broadcast 9; names and short codes are copied from table 0.
      AddAngle(1, VideoCameraAngle.LowHome);
      AddAngle(1, VideoCameraAngle.LowHomeAway);
      AddAngle(1, VideoCameraAngle.LowHomeHome);
      AddAngle(1, VideoCameraAngle.HighHome);
      AddAngle(1, VideoCameraAngle.HighHomeAway);
      AddAngle(1, VideoCameraAngle.HighHomeHome);
      AddAngle(1, VideoCameraAngle.AboveHomePlate);
      AddAngle(1, VideoCameraAngle.AboveHomePlateAway);
      AddAngle(1, VideoCameraAngle.AboveHomePlateHome);
      AddAngle(1, VideoCameraAngle.Broadcast);
      AddAngle(1, VideoCameraAngle.BroadcastAway);
      AddAngle(1, VideoCameraAngle.BroadcastHome);
      AddAngle(1, VideoCameraAngle.CF);
      AddAngle(1, VideoCameraAngle.CFAway);
      AddAngle(1, VideoCameraAngle.CFHome);
      AddAngle(1, VideoCameraAngle.OtherBroadcast);
      AddAngle(1, VideoCameraAngle.OtherBroadcastAway);
      AddAngle(1, VideoCameraAngle.OtherBroadcastHome);
      AddAngle(1, VideoCameraAngle.LHPOpen);
      AddAngle(1, VideoCameraAngle.LHPOpenAway);
      AddAngle(1, VideoCameraAngle.LHPOpenHome);
      AddAngle(1, VideoCameraAngle.RHHOpen);
      AddAngle(1, VideoCameraAngle.RHHOpenAway);
      AddAngle(1, VideoCameraAngle.RHHOpenHome);
      AddAngle(1, VideoCameraAngle.RHPOpen);
      AddAngle(1, VideoCameraAngle.RHPOpenAway);
      AddAngle(1, VideoCameraAngle.RHPOpenHome);
      AddAngle(1, VideoCameraAngle.LHHOpen);
      AddAngle(1, VideoCameraAngle.LHHOpenAway);
      AddAngle(1, VideoCameraAngle.LHHOpenHome);
      // AsLogged sits at position 30 in this table, compared with 0 in table 0, so it sorts among
      // the later angles under this preset.
      AddAngle(1, VideoCameraAngle.AsLogged);
      AddAngle(1, VideoCameraAngle.Other1BSide);
      AddAngle(1, VideoCameraAngle.Other1BSideAway);
      AddAngle(1, VideoCameraAngle.Other1BSideHome);
      AddAngle(1, VideoCameraAngle.Other3BSide);
      AddAngle(1, VideoCameraAngle.Other3BSideAway);
      AddAngle(1, VideoCameraAngle.Other3BSideHome);
      AddAngle(1, VideoCameraAngle.Baserunners);
      AddAngle(1, VideoCameraAngle.BaserunnersAway);
      AddAngle(1, VideoCameraAngle.BaserunnersHome);
      AddAngle(1, VideoCameraAngle.Defense);
      AddAngle(1, VideoCameraAngle.DefenseAway);
      AddAngle(1, VideoCameraAngle.DefenseHome);
      AddAngle(1, VideoCameraAngle.Other1);
      AddAngle(1, VideoCameraAngle.Other1Away);
      AddAngle(1, VideoCameraAngle.Other1Home);
      AddAngle(1, VideoCameraAngle.Other2);
      AddAngle(1, VideoCameraAngle.Other2Away);
      AddAngle(1, VideoCameraAngle.Other2Home);
      AddAngle(1, VideoCameraAngle.Other3);
      AddAngle(1, VideoCameraAngle.Other3Away);
      AddAngle(1, VideoCameraAngle.Other3Home);
      AddAngle(1, VideoCameraAngle.BroadcastCF);
      AddAngle(1, VideoCameraAngle.BroadcastCFAway);
      AddAngle(1, VideoCameraAngle.BroadcastCFHome);
      AddAngle(1, VideoCameraAngle.BroadcastHomePlate);
      AddAngle(1, VideoCameraAngle.BroadcastHomePlateAway);
      AddAngle(1, VideoCameraAngle.BroadcastHomePlateHome);
      // Unknown stays last at 58 in every table, because each block ends with it.
      AddAngle(1, VideoCameraAngle.Unknown);

      // Table 2 begins with the LHPOpen and RHPOpen groups (positions 0 to 5), then LHHOpen and
      // RHHOpen (6 to 11), before the home-plate views.
      AddAngle(2, VideoCameraAngle.LHPOpen);
      AddAngle(2, VideoCameraAngle.LHPOpenAway);
      AddAngle(2, VideoCameraAngle.LHPOpenHome);
      AddAngle(2, VideoCameraAngle.RHPOpen);
      AddAngle(2, VideoCameraAngle.RHPOpenAway);
      AddAngle(2, VideoCameraAngle.RHPOpenHome);
      AddAngle(2, VideoCameraAngle.LHHOpen);
      AddAngle(2, VideoCameraAngle.LHHOpenAway);
      AddAngle(2, VideoCameraAngle.LHHOpenHome);
      AddAngle(2, VideoCameraAngle.RHHOpen);
      AddAngle(2, VideoCameraAngle.RHHOpenAway);
      AddAngle(2, VideoCameraAngle.RHHOpenHome);
      AddAngle(2, VideoCameraAngle.LowHome);
      AddAngle(2, VideoCameraAngle.LowHomeAway);
      AddAngle(2, VideoCameraAngle.LowHomeHome);
      AddAngle(2, VideoCameraAngle.HighHome);
      AddAngle(2, VideoCameraAngle.HighHomeAway);
      AddAngle(2, VideoCameraAngle.HighHomeHome);
      AddAngle(2, VideoCameraAngle.AboveHomePlate);
      AddAngle(2, VideoCameraAngle.AboveHomePlateAway);
      AddAngle(2, VideoCameraAngle.AboveHomePlateHome);
      AddAngle(2, VideoCameraAngle.Broadcast);
      AddAngle(2, VideoCameraAngle.BroadcastAway);
      AddAngle(2, VideoCameraAngle.BroadcastHome);
      AddAngle(2, VideoCameraAngle.CF);
      AddAngle(2, VideoCameraAngle.CFAway);
      AddAngle(2, VideoCameraAngle.CFHome);
      AddAngle(2, VideoCameraAngle.OtherBroadcast);
      AddAngle(2, VideoCameraAngle.OtherBroadcastAway);
      AddAngle(2, VideoCameraAngle.OtherBroadcastHome);
      // As in table 1, AsLogged is at position 30 here.
      AddAngle(2, VideoCameraAngle.AsLogged);
      AddAngle(2, VideoCameraAngle.Other1BSide);
      AddAngle(2, VideoCameraAngle.Other1BSideAway);
      AddAngle(2, VideoCameraAngle.Other1BSideHome);
      AddAngle(2, VideoCameraAngle.Other3BSide);
      AddAngle(2, VideoCameraAngle.Other3BSideAway);
      AddAngle(2, VideoCameraAngle.Other3BSideHome);
      AddAngle(2, VideoCameraAngle.Baserunners);
      AddAngle(2, VideoCameraAngle.BaserunnersAway);
      AddAngle(2, VideoCameraAngle.BaserunnersHome);
      AddAngle(2, VideoCameraAngle.Defense);
      AddAngle(2, VideoCameraAngle.DefenseAway);
      AddAngle(2, VideoCameraAngle.DefenseHome);
      AddAngle(2, VideoCameraAngle.Other1);
      AddAngle(2, VideoCameraAngle.Other1Away);
      AddAngle(2, VideoCameraAngle.Other1Home);
      AddAngle(2, VideoCameraAngle.Other2);
      AddAngle(2, VideoCameraAngle.Other2Away);
      AddAngle(2, VideoCameraAngle.Other2Home);
      AddAngle(2, VideoCameraAngle.Other3);
      AddAngle(2, VideoCameraAngle.Other3Away);
      AddAngle(2, VideoCameraAngle.Other3Home);
      AddAngle(2, VideoCameraAngle.BroadcastCF);
      AddAngle(2, VideoCameraAngle.BroadcastCFAway);
      AddAngle(2, VideoCameraAngle.BroadcastCFHome);
      AddAngle(2, VideoCameraAngle.BroadcastHomePlate);
      AddAngle(2, VideoCameraAngle.BroadcastHomePlateAway);
      AddAngle(2, VideoCameraAngle.BroadcastHomePlateHome);
      AddAngle(2, VideoCameraAngle.Unknown);

      // Table 3 swaps the first two groups of table 2: LHHOpen and RHHOpen take positions 0 to 5,
      // then LHPOpen and RHPOpen take 6 to 11.
      AddAngle(3, VideoCameraAngle.LHHOpen);
      AddAngle(3, VideoCameraAngle.LHHOpenAway);
      AddAngle(3, VideoCameraAngle.LHHOpenHome);
      AddAngle(3, VideoCameraAngle.RHHOpen);
      AddAngle(3, VideoCameraAngle.RHHOpenAway);
      AddAngle(3, VideoCameraAngle.RHHOpenHome);
      AddAngle(3, VideoCameraAngle.LHPOpen);
      AddAngle(3, VideoCameraAngle.LHPOpenAway);
      AddAngle(3, VideoCameraAngle.LHPOpenHome);
      AddAngle(3, VideoCameraAngle.RHPOpen);
      AddAngle(3, VideoCameraAngle.RHPOpenAway);
      AddAngle(3, VideoCameraAngle.RHPOpenHome);
      AddAngle(3, VideoCameraAngle.LowHome);
      AddAngle(3, VideoCameraAngle.LowHomeAway);
      AddAngle(3, VideoCameraAngle.LowHomeHome);
      AddAngle(3, VideoCameraAngle.HighHome);
      AddAngle(3, VideoCameraAngle.HighHomeAway);
      AddAngle(3, VideoCameraAngle.HighHomeHome);
      AddAngle(3, VideoCameraAngle.AboveHomePlate);
      AddAngle(3, VideoCameraAngle.AboveHomePlateAway);
      AddAngle(3, VideoCameraAngle.AboveHomePlateHome);
      AddAngle(3, VideoCameraAngle.Broadcast);
      AddAngle(3, VideoCameraAngle.BroadcastAway);
      AddAngle(3, VideoCameraAngle.BroadcastHome);
      AddAngle(3, VideoCameraAngle.CF);
      AddAngle(3, VideoCameraAngle.CFAway);
      AddAngle(3, VideoCameraAngle.CFHome);
      AddAngle(3, VideoCameraAngle.OtherBroadcast);
      AddAngle(3, VideoCameraAngle.OtherBroadcastAway);
      AddAngle(3, VideoCameraAngle.OtherBroadcastHome);
      AddAngle(3, VideoCameraAngle.AsLogged);
      AddAngle(3, VideoCameraAngle.Other1BSide);
      AddAngle(3, VideoCameraAngle.Other1BSideAway);
      AddAngle(3, VideoCameraAngle.Other1BSideHome);
      AddAngle(3, VideoCameraAngle.Other3BSide);
      AddAngle(3, VideoCameraAngle.Other3BSideAway);
      AddAngle(3, VideoCameraAngle.Other3BSideHome);
      AddAngle(3, VideoCameraAngle.Baserunners);
      AddAngle(3, VideoCameraAngle.BaserunnersAway);
      AddAngle(3, VideoCameraAngle.BaserunnersHome);
      AddAngle(3, VideoCameraAngle.Defense);
      AddAngle(3, VideoCameraAngle.DefenseAway);
      AddAngle(3, VideoCameraAngle.DefenseHome);
      AddAngle(3, VideoCameraAngle.Other1);
      AddAngle(3, VideoCameraAngle.Other1Away);
      AddAngle(3, VideoCameraAngle.Other1Home);
      AddAngle(3, VideoCameraAngle.Other2);
      AddAngle(3, VideoCameraAngle.Other2Away);
      AddAngle(3, VideoCameraAngle.Other2Home);
      AddAngle(3, VideoCameraAngle.Other3);
      AddAngle(3, VideoCameraAngle.Other3Away);
      AddAngle(3, VideoCameraAngle.Other3Home);
      AddAngle(3, VideoCameraAngle.BroadcastCF);
      AddAngle(3, VideoCameraAngle.BroadcastCFAway);
      AddAngle(3, VideoCameraAngle.BroadcastCFHome);
      AddAngle(3, VideoCameraAngle.BroadcastHomePlate);
      AddAngle(3, VideoCameraAngle.BroadcastHomePlateAway);
      AddAngle(3, VideoCameraAngle.BroadcastHomePlateHome);
      AddAngle(3, VideoCameraAngle.Unknown);
    }

    /// <summary>
    /// Copies an angle's short code and full name set from table 0 into another table. The value
    /// must already be in table 0, or angleInfo is null and reading Item3 throws.
    /// </summary>
    private static void AddAngle(int angleType, VideoCameraAngle value)
    {
      var angleInfo = GetAngleInfo(0, value);
      // ToArray gives the copy a new HashSet. Labels added later to one table's set therefore do
      // not appear in the others, which is why UpdateLocalizedAngles visits every table.
      AddAngle(angleType, value, angleInfo.Item3, angleInfo.Item2.ToArray());
    }

    /// <summary>
    /// Registers one angle in the chosen table. Its sort position is the table's size before the
    /// insert, so the calls in the static constructor number each table 0, 1, 2 and so on.
    /// </summary>
    private static void AddAngle(int angleType, VideoCameraAngle value, string angleShortName, params string[] names)
    {
      var angleNames = new HashSet<string>();
      // Every name must be non-null, because Replace is called on it. Names that repeat, or that
      // have no spaces, collapse in the set.
      foreach (var name in names)
      {
        angleNames.Add(name);
        // The space-free copy lets stored forms such as "LowHome(Away)" match "Low Home (Away)".
        angleNames.Add(name.Replace(" ", string.Empty));
      }

      var angles = Angles(angleType);
      // Dictionary.Add throws on a key that is already present, so each angle can appear at most
      // once per table.
      angles.Add(value, new Tuple<int, HashSet<string>, string>(angles.Count, angleNames, angleShortName));
    }

    /// <summary>
    /// Exact, case-sensitive lookup in table 0's names. The indexer throws KeyNotFoundException if
    /// expected has no table 0 entry; the only caller passes AsLogged, which has one.
    /// </summary>
    private static bool IsAngle(VideoCameraAngle expected, string angleName)
    {
      var angleNames = Angles()[expected].Item2;
      return angleNames.Contains(angleName);
    }

    /// <summary>
    /// Unlike SimplifyAngleName, this matches only whole names, so the label followed by " (Low
    /// Home)" returns false.
    /// </summary>
    public static bool IsAsLogged(string angleName)
    {
      return IsAngle(VideoCameraAngle.AsLogged, angleName);
    }

    /// <summary>
    /// Scans table 0 in the dictionary's enumeration order and returns the first key whose set
    /// holds the exact name.
    /// </summary>
    public static VideoCameraAngle GetEnum(string angleName)
    {
      var result = Angles()
        .Where(p => p.Value.Item2.Contains(angleName))
        .Select(p => p.Key);

      // When nothing matches, FirstOrDefault yields default(VideoCameraAngle), the enum's zero
      // value, not an error.
      return result.FirstOrDefault();
    }

    /// <summary>
    /// Returns null rather than throwing when the table has no entry for value, and both GetName
    /// and GetShortName rely on that. An angleType outside 0..3 still throws from Angles.
    /// </summary>
    private static Tuple<int, HashSet<string>, string> GetAngleInfo(int angleType, VideoCameraAngle value)
    {
      Angles(angleType).TryGetValue(value, out var result);
      return result;
    }

    /// <summary>
    /// Table 0's name for a value: the first entry its set yields, which starts with the English
    /// name passed to AddAngle, for example "Low Home".
    /// </summary>
    public static string GetName(VideoCameraAngle value)
    {
      var angleInfo = GetAngleInfo(0, value);
      // Members with no table entry fall back to the enum name, so HomeFeed1 gives "HomeFeed1".
      return angleInfo != null ? angleInfo.Item2.First() : value.ToString();
    }

    /// <summary>
    /// Extension method. LowHomeAway gives "LH_A", and a member with no table entry, such as
    /// MLBHighHome, gives "MLBHighHome".
    /// </summary>
    public static string GetShortName(this VideoCameraAngle value)
    {
      var angleInfo = GetAngleInfo(0, value);
      return angleInfo != null ? angleInfo.Item3 : value.ToString();
    }

    /// <summary>
    /// Sort position of an enum value in the chosen table. In table 0 LowHome is 10, while in table
    /// 1 it is 0.
    /// </summary>
    internal static int GetAngleOrder(VideoCameraAngle angle, int angleType = 0)
    {
      var result = GetAngleInfo(angleType, angle);
      // A missing entry becomes int.MaxValue, so values not in the table sort after all listed
      // ones.
      return result?.Item1 ?? int.MaxValue;
    }

    /// <summary>
    /// Sort position of a name. The name is first folded by SimplifyAngleName, so the As Logged
    /// label followed by any suffix takes AsLogged's position.
    /// </summary>
    internal static int GetAngleOrder(string angleName, int angleType = 0)
    {
      var result = Angles(angleType)
        .Values
        .FirstOrDefault(t => t.Item2.Contains(SimplifyAngleName(angleName)));

      return result?.Item1 ?? int.MaxValue;
    }

    /// <summary>
    /// Turns a localized name, alias or space-free form back into the set's first name. For
    /// example, "LowHome(Away)" gives "Low Home (Away)", and any text beginning with the As Logged
    /// label gives "As Logged".
    /// </summary>
    public static string GetAngleName(string localizedAngleName, int angleType = 0)
    {
      var result = Angles(angleType)
        .Values
        .FirstOrDefault(t => t.Item2.Contains(SimplifyAngleName(localizedAngleName)));

      // Unmatched input is returned unchanged, including null, since a null name simplifies to
      // null and matches nothing.
      return result != null ? result.Item2.First() : localizedAngleName;
    }

    /// <summary>
    /// Folds every name that starts with the current As Logged label to the label alone, so the
    /// label followed by " (Low Home)" becomes the bare label. Empty strings come back as null, not
    /// as empty.
    /// </summary>
    public static string SimplifyAngleName(this string angleName)
    {
      if (string.IsNullOrEmpty(angleName))
      {
        return null;
      }

      // Prefix test against the label recomputed by UpdateLocalizedAngles, so the result follows
      // the current language.
      if (!angleName.StartsWith(_asLoggedAngleName))
      {
        return angleName;
      }

      return _asLoggedAngleName;
    }

    /// <summary>
    /// Extension that extracts the angle from the As Logged label followed by a bracketed angle:
    /// the label followed by " (Low Home)" gives "Low Home". angleName must not be null, because
    /// StartsWith is called on it directly.
    /// </summary>
    public static string TryGetAsLoggedAngle(this string angleName)
    {
      if (angleName.StartsWith(_extendedAsLoggedAngleName))
      {
        // Every ')' in the remainder is removed, not only the final one.
        return angleName.Substring(_extendedAsLoggedAngleName.Length).Replace(")", string.Empty);
      }

      // Names without the "label (" prefix, including the bare label, give null.
      return null;
    }

    /// <summary>
    /// Orders two names by their positions in the chosen table. Two unmatched names both get
    /// int.MaxValue and compare as equal.
    /// </summary>
    private static int Compare(string angleName1, string angleName2, int angleType)
    {
      var v1 = GetAngleOrder(angleName1, angleType);
      var v2 = GetAngleOrder(angleName2, angleType);

      return v1.CompareTo(v2);
    }

    /// <summary>
    /// Sorts by table position, then alphabetically within ties. In table 0, ["Zeta", "Unknown",
    /// "Low Home", "Alpha"] becomes Low Home (10), Unknown (58), Alpha, Zeta.
    /// </summary>
    public static IEnumerable<string> Order(IEnumerable<string> angles, int angleType = 0)
    {
      ModelContract.RequiresArgumentNotNull(angles != null, nameof(angles));
      // OrderBy is deferred, so positions are looked up when the result is enumerated. An
      // unsupported angleType surfaces only then, if at all, and labels added by
      // UpdateLocalizedAngles before enumeration are already matched.
      return angles.OrderBy(a => a, new FuncComparer<string>((s1, s2) => Compare(s1, s2, angleType))).ThenBy(a => a);
    }

    /// <summary>
    /// Maps English display names, and a few alternate spellings, to localized resource text.
    /// Matching is exact and case-sensitive, so space-free forms such as "LowHome" fall to the
    /// default case.
    /// </summary>
    public static string Localize(string angleName)
    {
      switch (angleName)
      {
        case "As Logged":
          return GetAngleNameByKey(AsLogged);
        case Unknown:
          return GetAngleNameByKey(Unknown);
        case Broadcast:
          return GetAngleNameByKey(Broadcast);
        case "Other Broadcast":
          return GetAngleNameByKey(OtherBroadcast);
        // The display name "CF" maps to the "CFAngle" key, not to a key with the same text.
        case "CF":
          return GetAngleNameByKey(CFAngle);
        case "LHP Open":
          return GetAngleNameByKey(LHPOpen);
        case "RHH Open":
          return GetAngleNameByKey(RHHOpen);
        case "RHP Open":
          return GetAngleNameByKey(RHPOpen);
        case "LHH Open":
          return GetAngleNameByKey(LHHOpen);
        case "High Home":
          return GetAngleNameByKey(HighHome);
        case "Above Home Plate":
          return GetAngleNameByKey(AboveHomePlate);
        case "Low Home":
          return GetAngleNameByKey(LowHome);
        case "Baserunners":
          return GetAngleNameByKey(BaserunnersAngle);
        case Defense:
          return GetAngleNameByKey(Defense);
        // Both the "Other 1B Side" names registered in table 0 and the older "Other 1 BSide"
        // spelling resolve to the same key.
        case "Other 1B Side":
        case "Other 1 BSide":
          return GetAngleNameByKey(Other1BSide);
        case "Other 3B Side":
        case "Other 3 BSide":
          return GetAngleNameByKey(Other3BSide);
        case "Other 1":
          return GetAngleNameByKey(Other1);
        case "Other 2":
          return GetAngleNameByKey(Other2);
        case "Other 3":
          return GetAngleNameByKey(Other3);
        // The Home/Away Feed and "MLB High Home" strings have no table entries; only this method
        // and the enum overload know them.
        case "Home Feed 1":
          return GetAngleNameByKey(HomeFeed1);
        case "Home Feed 2":
          return GetAngleNameByKey(HomeFeed2);
        case "Home Feed 3":
          return GetAngleNameByKey(HomeFeed3);
        case "Home Feed 4":
          return GetAngleNameByKey(HomeFeed4);
        case "Home Feed 5":
          return GetAngleNameByKey(HomeFeed5);
        case "Home Feed 6":
          return GetAngleNameByKey(HomeFeed6);
        case "Away Feed 1":
          return GetAngleNameByKey(AwayFeed1);
        case "Away Feed 2":
          return GetAngleNameByKey(AwayFeed2);
        case "Away Feed 3":
          return GetAngleNameByKey(AwayFeed3);
        case "Away Feed 4":
          return GetAngleNameByKey(AwayFeed4);
        case "Away Feed 5":
          return GetAngleNameByKey(AwayFeed5);
        case "Away Feed 6":
          return GetAngleNameByKey(AwayFeed6);
        case "MLB High Home":
          return GetAngleNameByKey(MLBHighHome);
        case "Broadcast - CF":
          return GetAngleNameByKey(BroadcastCF);
        case "Broadcast - Home Plate":
          return GetAngleNameByKey(BroadcastHomePlate);

        // The same three spellings registered for BroadcastAway in table 0 all resolve to one key.
        case "Broadcast (Away)":
        case "Broadcast Away":
        case "Away Broadcast":
          return GetAngleNameByKey(BroadcastAway);
        case "Broadcast (Home)":
        // "Home Broadcast" maps to the BroadcastHome key, while the enum member HomeBroadcast uses
        // the separate HomeBroadcast key in the other overload.
        case "Home Broadcast":
        case "Broadcast Home":
          return GetAngleNameByKey(BroadcastHome);
        case "Other Broadcast (Away)":
          return GetAngleNameByKey(OtherBroadcastAway);
        case "Other Broadcast (Home)":
          return GetAngleNameByKey(OtherBroadcastHome);
        case "CF (Away)":
          return GetAngleNameByKey(CFAway);
        case "CF (Home)":
          return GetAngleNameByKey(CFHome);
        case "LHP Open (Away)":
          return GetAngleNameByKey(LHPOpenAway);
        case "LHP Open (Home)":
          return GetAngleNameByKey(LHPOpenHome);
        case "RHH Open (Away)":
          return GetAngleNameByKey(RHHOpenAway);
        case "RHH Open (Home)":
          return GetAngleNameByKey(RHHOpenHome);
        case "RHP Open (Away)":
          return GetAngleNameByKey(RHPOpenAway);
        case "RHP Open (Home)":
          return GetAngleNameByKey(RHPOpenHome);
        case "LHH Open (Away)":
          return GetAngleNameByKey(LHHOpenAway);
        case "LHH Open (Home)":
          return GetAngleNameByKey(LHHOpenHome);
        case "High Home (Away)":
          return GetAngleNameByKey(HighHomeAway);
        case "High Home (Home)":
          return GetAngleNameByKey(HighHomeHome);
        case "Above Home Plate (Away)":
          return GetAngleNameByKey(AboveHomePlateAway);
        case "Above Home Plate (Home)":
          return GetAngleNameByKey(AboveHomePlateHome);
        case "Low Home (Away)":
          return GetAngleNameByKey(LowHomeAway);
        case "Low Home (Home)":
          return GetAngleNameByKey(LowHomeHome);
        case "Baserunners (Away)":
          return GetAngleNameByKey(BaserunnersAway);
        case "Baserunners (Home)":
          return GetAngleNameByKey(BaserunnersHome);
        case "Defense (Away)":
          return GetAngleNameByKey(DefenseAway);
        case "Defense (Home)":
          return GetAngleNameByKey(DefenseHome);
        case "Other 1B Side (Away)":
          return GetAngleNameByKey(Other1BSideAway);
        case "Other 1B Side (Home)":
          return GetAngleNameByKey(Other1BSideHome);
        case "Other 3B Side (Away)":
          return GetAngleNameByKey(Other3BSideAway);
        case "Other 3B Side (Home)":
          return GetAngleNameByKey(Other3BSideHome);
        case "Other 1 (Away)":
          return GetAngleNameByKey(Other1Away);
        case "Other 1 (Home)":
          return GetAngleNameByKey(Other1Home);
        case "Other 2 (Away)":
          return GetAngleNameByKey(Other2Away);
        case "Other 2 (Home)":
          return GetAngleNameByKey(Other2Home);
        case "Other 3 (Away)":
          return GetAngleNameByKey(Other3Away);
        case "Other 3 (Home)":
          return GetAngleNameByKey(Other3Home);
        case "Broadcast - CF (Away)":
          return GetAngleNameByKey(BroadcastCFAway);
        case "Broadcast - CF (Home)":
          return GetAngleNameByKey(BroadcastCFHome);
        case "Broadcast - Home Plate (Away)":
          return GetAngleNameByKey(BroadcastHomePlateAway);
        case "Broadcast - Home Plate (Home)":
          return GetAngleNameByKey(BroadcastHomePlateHome);
        // Strings not listed, such as space-free forms or text that is already localized, are
        // returned exactly as given.
        default:
          return angleName;
      }
    }

    /// <summary>
    /// Localized label for an enum value. The static constructor and UpdateLocalizedAngles call it
    /// for every table entry, and it also covers members that have no table entry, such as the
    /// feeds.
    /// </summary>
    public static string Localize(VideoCameraAngle angle)
    {
      switch (angle)
      {
        case VideoCameraAngle.AsLogged:
          return GetAngleNameByKey(AsLogged);
        case VideoCameraAngle.Unknown:
          return GetAngleNameByKey(Unknown);
        case VideoCameraAngle.Broadcast:
          return GetAngleNameByKey(Broadcast);
        case VideoCameraAngle.OtherBroadcast:
          return GetAngleNameByKey(OtherBroadcast);
        case VideoCameraAngle.CF:
          return GetAngleNameByKey(CFAngle);
        case VideoCameraAngle.LHPOpen:
          return GetAngleNameByKey(LHPOpen);
        case VideoCameraAngle.RHHOpen:
          return GetAngleNameByKey(RHHOpen);
        case VideoCameraAngle.RHPOpen:
          return GetAngleNameByKey(RHPOpen);
        case VideoCameraAngle.LHHOpen:
          return GetAngleNameByKey(LHHOpen);
        case VideoCameraAngle.HighHome:
          return GetAngleNameByKey(HighHome);
        case VideoCameraAngle.AboveHomePlate:
          return GetAngleNameByKey(AboveHomePlate);
        case VideoCameraAngle.LowHome:
          return GetAngleNameByKey(LowHome);
        case VideoCameraAngle.Baserunners:
          return GetAngleNameByKey(BaserunnersAngle);
        case VideoCameraAngle.Defense:
          return GetAngleNameByKey(Defense);
        case VideoCameraAngle.Other1BSide:
          return GetAngleNameByKey(Other1BSide);
        case VideoCameraAngle.Other3BSide:
          return GetAngleNameByKey(Other3BSide);
        case VideoCameraAngle.Other1:
          return GetAngleNameByKey(Other1);
        case VideoCameraAngle.Other2:
          return GetAngleNameByKey(Other2);
        case VideoCameraAngle.Other3:
          return GetAngleNameByKey(Other3);
        case VideoCameraAngle.HomeBroadcast:
          return GetAngleNameByKey(HomeBroadcast);
        case VideoCameraAngle.HomeFeed1:
          return GetAngleNameByKey(HomeFeed1);
        case VideoCameraAngle.HomeFeed2:
          return GetAngleNameByKey(HomeFeed2);
        case VideoCameraAngle.HomeFeed3:
          return GetAngleNameByKey(HomeFeed3);
        case VideoCameraAngle.HomeFeed4:
          return GetAngleNameByKey(HomeFeed4);
        case VideoCameraAngle.HomeFeed5:
          return GetAngleNameByKey(HomeFeed5);
        case VideoCameraAngle.HomeFeed6:
          return GetAngleNameByKey(HomeFeed6);
        case VideoCameraAngle.AwayBroadcast:
          return GetAngleNameByKey(AwayBroadcast);
        case VideoCameraAngle.AwayFeed1:
          return GetAngleNameByKey(AwayFeed1);
        case VideoCameraAngle.AwayFeed2:
          return GetAngleNameByKey(AwayFeed2);
        case VideoCameraAngle.AwayFeed3:
          return GetAngleNameByKey(AwayFeed3);
        case VideoCameraAngle.AwayFeed4:
          return GetAngleNameByKey(AwayFeed4);
        case VideoCameraAngle.AwayFeed5:
          return GetAngleNameByKey(AwayFeed5);
        case VideoCameraAngle.AwayFeed6:
          return GetAngleNameByKey(AwayFeed6);
        case VideoCameraAngle.MLBHighHome:
          return GetAngleNameByKey(MLBHighHome);
        case VideoCameraAngle.BroadcastAway:
          return GetAngleNameByKey(BroadcastAway);
        case VideoCameraAngle.BroadcastHome:
          return GetAngleNameByKey(BroadcastHome);
        case VideoCameraAngle.OtherBroadcastAway:
          return GetAngleNameByKey(OtherBroadcastAway);
        case VideoCameraAngle.OtherBroadcastHome:
          return GetAngleNameByKey(OtherBroadcastHome);
        case VideoCameraAngle.CFAway:
          return GetAngleNameByKey(CFAway);
        case VideoCameraAngle.CFHome:
          return GetAngleNameByKey(CFHome);
        case VideoCameraAngle.LHPOpenAway:
          return GetAngleNameByKey(LHPOpenAway);
        case VideoCameraAngle.LHPOpenHome:
          return GetAngleNameByKey(LHPOpenHome);
        case VideoCameraAngle.RHHOpenAway:
          return GetAngleNameByKey(RHHOpenAway);
        case VideoCameraAngle.RHHOpenHome:
          return GetAngleNameByKey(RHHOpenHome);
        case VideoCameraAngle.RHPOpenAway:
          return GetAngleNameByKey(RHPOpenAway);
        case VideoCameraAngle.RHPOpenHome:
          return GetAngleNameByKey(RHPOpenHome);
        case VideoCameraAngle.LHHOpenAway:
          return GetAngleNameByKey(LHHOpenAway);
        case VideoCameraAngle.LHHOpenHome:
          return GetAngleNameByKey(LHHOpenHome);
        case VideoCameraAngle.HighHomeAway:
          return GetAngleNameByKey(HighHomeAway);
        case VideoCameraAngle.HighHomeHome:
          return GetAngleNameByKey(HighHomeHome);
        case VideoCameraAngle.AboveHomePlateAway:
          return GetAngleNameByKey(AboveHomePlateAway);
        case VideoCameraAngle.AboveHomePlateHome:
          return GetAngleNameByKey(AboveHomePlateHome);
        case VideoCameraAngle.LowHomeAway:
          return GetAngleNameByKey(LowHomeAway);
        case VideoCameraAngle.LowHomeHome:
          return GetAngleNameByKey(LowHomeHome);
        case VideoCameraAngle.BaserunnersAway:
          return GetAngleNameByKey(BaserunnersAway);
        case VideoCameraAngle.BaserunnersHome:
          return GetAngleNameByKey(BaserunnersHome);
        case VideoCameraAngle.DefenseAway:
          return GetAngleNameByKey(DefenseAway);
        case VideoCameraAngle.DefenseHome:
          return GetAngleNameByKey(DefenseHome);
        case VideoCameraAngle.Other1BSideAway:
          return GetAngleNameByKey(Other1BSideAway);
        case VideoCameraAngle.Other1BSideHome:
          return GetAngleNameByKey(Other1BSideHome);
        case VideoCameraAngle.Other3BSideAway:
          return GetAngleNameByKey(Other3BSideAway);
        case VideoCameraAngle.Other3BSideHome:
          return GetAngleNameByKey(Other3BSideHome);
        case VideoCameraAngle.Other1Away:
          return GetAngleNameByKey(Other1Away);
        case VideoCameraAngle.Other1Home:
          return GetAngleNameByKey(Other1Home);
        case VideoCameraAngle.Other2Away:
          return GetAngleNameByKey(Other2Away);
        case VideoCameraAngle.Other2Home:
          return GetAngleNameByKey(Other2Home);
        case VideoCameraAngle.Other3Away:
          return GetAngleNameByKey(Other3Away);
        case VideoCameraAngle.Other3Home:
          return GetAngleNameByKey(Other3Home);
        case VideoCameraAngle.BroadcastCF:
          return GetAngleNameByKey(BroadcastCF);
        case VideoCameraAngle.BroadcastCFAway:
          return GetAngleNameByKey(BroadcastCFAway);
        case VideoCameraAngle.BroadcastCFHome:
          return GetAngleNameByKey(BroadcastCFHome);
        case VideoCameraAngle.BroadcastHomePlate:
          return GetAngleNameByKey(BroadcastHomePlate);
        case VideoCameraAngle.BroadcastHomePlateAway:
          return GetAngleNameByKey(BroadcastHomePlateAway);
        case VideoCameraAngle.BroadcastHomePlateHome:
          return GetAngleNameByKey(BroadcastHomePlateHome);
        // Enum members not listed return their member name through ToString; a value with no
        // defined member prints as its number.
        default:
          return angle.ToString();
      }
    }

    /// <summary>
    /// Both Localize overloads route through here, so the resource set used for angle labels is
    /// chosen in one place.
    /// </summary>
    private static string GetAngleNameByKey(string key)
    {
      return SharedResourcesManager.VideoAngles.SafeGetString(key);
    }

    /// <summary>
    /// Resolves a display string to an enum value. Any string that starts with the probe counts as
    /// AsLogged; otherwise table 0's sets are searched for an exact match.
    /// </summary>
    public static VideoCameraAngle? GetAngleFromLocalizedName(
      string angleName,
      string localizedAsLoggedWithAngleProbe = null)
    {
      // By default the probe is the current localized As Logged label. A caller can pass a
      // different prefix to test against instead.
      if (localizedAsLoggedWithAngleProbe == null)
      {
        localizedAsLoggedWithAngleProbe = _asLoggedAngleName;
      }

      // angleName must not be null, because StartsWith is called on it directly.
      if (angleName.StartsWith(localizedAsLoggedWithAngleProbe))
      {
        return VideoCameraAngle.AsLogged;
      }

      // FirstOrDefault on no match gives a default pair whose Key is the enum's zero value. The
      // result therefore always has a value, never null.
      return Angles0.FirstOrDefault(kvp => kvp.Value.Item2.Contains(angleName)).Key;
    }

    /// <summary>
    /// Refreshes the cached label fields and adds the current localized labels to every table's
    /// name sets.
    /// </summary>
    public static void UpdateLocalizedAngles()
    {
      // The label fields are updated first, so SimplifyAngleName, TryGetAsLoggedAngle and
      // GetAngleFromLocalizedName use the new prefix from now on.
      _asLoggedAngleName = Localize(VideoCameraAngle.AsLogged);
      _extendedAsLoggedAngleName = _asLoggedAngleName + " (";

      // Earlier labels stay in the sets, so names stored under a previous language still resolve.
      // Tables 1 to 3 hold copies made at startup, so the new label is added to every table's
      // set, and sorting and GetAngleName match it with any preset.
      foreach (var angle in Enum.GetValues(typeof(VideoCameraAngle)).Cast<VideoCameraAngle>())
      {
        // The enum includes members with no table entry; TryGetValue skips those instead of
        // throwing.
        for (var angleType = 0; angleType <= 3; angleType++)
        {
          if (Angles(angleType).TryGetValue(angle, out var t))
          {
            // Only the label itself is added, not its space-free form as AddAngle adds. Sort
            // positions and short codes stay as they were.
            t.Item2.Add(Localize(angle));
          }
        }
      }
    }
  }
}
