/*
 * Holds fixed string identifiers for leagues as internal constants, grouped under the section
 * headings below; nothing in this class computes, validates or looks them up.
 */
namespace Pelberia.Editor.ViewModel.ViewModel.Panels.ShotChart.Adapters
{
    /// <summary>
    /// Being static and internal, the class cannot be instantiated, and its constants are reachable
    /// only from within this assembly.
    /// </summary>
    internal static class LeagueIds
    {
        /// <summary>
        /// Each value is a const, so callers can use it directly as a switch case label or in
        /// attribute arguments, and its value is baked into the code that uses it.
        /// </summary>
        public const string NBA = "54457dce300969b132fcfb34";
        public const string InternationalWomen = "544d0415300969b1320155a0";

        // WOMEN LEAGUES
        // =======================================================================
        public const string WNBA = "54457dce300969b132fcfb35";

        // FROM HERE ARE ADMINISTRATIVE LEAGUES
        // =======================================================================
        public const string CollegeMen = "54457dce300969b132fcfb37";
        /// <summary>
        /// Comparing a string with one of these constants using == is ordinal and case-sensitive,
        /// so an incoming id must match the stored characters exactly.
        /// </summary>
        public const string CollegeWomen = "54457dce300969b132fcfb38";
        public const string NationalTeams = "54457dce300969b132fcfb39";
        public const string NationalWomen = "54457dce300969b132fcfb41";
        public const string SummerLeague = "54457dce300969b132fcfb3a";
        public const string NBAPreDraftCamp = "54457dce300969b132fcfb3b";
        public const string NBAGLeague = "54457dce300969b132fcfb36";
        public const string International = "54457dce300969b132fcfb3f";
        public const string TelvaRia = "54457dce300969b132fcfb3c";
        public const string HighSchoolBoys = "54457dce300969b132fcfb40";
        public const string HighSchoolGirls = "565d4542d269224c4b149c63";
        public const string AllStar = "54457dce300969b132fcfb3d";
        public const string Training = "54457dce300969b132fcfb3e";

        // VOLLEYBALL LEAGUES
        // =======================================================================
        public const string CollegeWomenVolleyball = "54457dce300969b132fcfb42";

        // OLD CBCN LEAGUES
        // =======================================================================
        public const string DukeAcademy = "54457dce300969b132fcfb43";
        public const string CollegeMenSoccer = "54457dce300969b132fcfb44";
        public const string CollegeWomenSoccer = "54457dce300969b132fcfb45";
        /// <summary>
        /// If callers switch on several of these constants, any two with the same value would be
        /// duplicate case labels and fail to compile, so each new value must differ from the rest.
        /// </summary>
        public const string NikeEybl = "5526d40e4bc1ea55eb70f4ee";
        public const string NikeGirlsEybl = "571beef550238a1647698b10";
        public const string NikeGirlsOpenCompetition = "5727869b50238a16476a3109";
        public const string AdidasBasketball = "5526d40e4bc1ea55eb70f4ef";
        public const string AdidasGirlsBasketball = "571019cc50238a164768bf93";
        public const string UnderArmourBasketball = "552d1a944bc1ea55eb70fb62";
        public const string JUCOSummerSession = "55a494ee1e31501db4413545";
        public const string JuniorCollegeMen = "584d07c1d95ef3f74c79ab90";
        public const string JuniorCollegeWomen = "584d07c1d95ef3f74c79ab91";
        public const string NBA2kLeague = "5af369329559b26e7e89b71c";
        public const string UnderArmourGirls = "5cc74b677d52cb39ca8f614b";
        public const string NCAAAcademy = "5d38c643f52909811e4f375a";
        public const string HighSchoolBoysSummerSession = "5f5a2894f68e52f827e180d8";
        public const string HighSchoolGirlsSummerSession = "5f88c49df68e52f827500aa2";
        public const string NBAAcademy = "6153354ab0715b36166ec141";
        public const string BAPathwaysBoys = "606de337265ec8b854cb6adf";
        public const string BAPathwaysGirls = "606de348265ec8b854cb6ae0";
        /// <summary>
        /// The class offers no list or lookup over its constants, so a new league added here must
        /// be referenced by name wherever it is handled.
        /// </summary>
        public const string OvertimeElite = "64f0af60365127932a002706";
    }
}
