/*
 * Holds team ids and ready Team objects. Each Team takes an EntityId, two names, an abbreviation
 * and a Division from Divisions, so reading any Team field first initializes Divisions, then
 * Conferences and Leagues. Games reads these fields for the two teams in each game. Some teams
 * have both id and iid constants, some have only an id constant with the iid written inline, and
 * some exist only as ids.
 */
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.DataBuilders
{
    public static partial class DbConstants
    {
        public static class Teams
        {
            /// <summary>
            /// An id with no iid constant and no Team object.
            /// </summary>
            public const string HoustonAstrosId = "573d7055080cc2cbe8bf2c6f";

            /// <summary>
            /// Iid 0, used for the HoustonInternal team placed in Divisions.InternationalShowcase.
            /// </summary>
            public const string HoustonInternalId = "6657433c7171b20770669879";

            public const uint HoustonInternalIid = 0;

            /// <summary>
            /// The Id and Iid constants of a team feed its Team object below, so changing either
            /// changes the object.
            /// </summary>
            public const string AtlantaBravesId = "573d7055080cc2cbe8bf2c7b";

            public const uint AtlantaBravesIid = 5452;

            public const string SanFranciscoGiantsId = "573d7055080cc2cbe8bf2c7d";

            public const uint SanFranciscoGiantsIid = 5440;

            public const string MilwaukeeBrewersId = "573d7055080cc2cbe8bf2c70";

            public const uint MilwaukeeBrewersIid = 5444;

            public const string LosAngelesDodgersId = "573d7055080cc2cbe8bf2c85";

            public const uint LosAngelesDodgersIid = 5439;

            /// <summary>
            /// From here, the id constants have no matching iid constant, and where a Team object
            /// exists it writes the iid inline.
            /// </summary>
            public const string NewYorkYankeesId = "573d7055080cc2cbe8bf2c6c";

            public const string BostonRedSoxId = "573d7055080cc2cbe8bf2c7e";

            public const string ArizonaDiamondbacksId = "573d7055080cc2cbe8bf2c79";

            public const string ClevelandIndiansId = "573d7055080cc2cbe8bf2c72";

            /// <summary>
            /// This id has no Team object.
            /// </summary>
            public const string NewYorkMetsId = "573d7055080cc2cbe8bf2c78";

            public const string FalmouthCommodoresId = "5acf185b4b8b5360a8122dd9";

            public const string BourneBravesId = "5acf17e84b8b5360a8122d6f";

            public const string ChunichiDragonsId = "587025434b8b520f5453bb75";

            public const string HanshinTigersId = "587023ab4b8b520f5453bb72";

            public const string CalStateFullertonId = "582ae8f535be47a9274b8762";

            public const string VanderbiltUniversityId = "582ae8f535be47a9274b8762";

            /// <summary>
            /// Built with iid 0 and the InternationalShowcase division, which leads to
            /// Leagues.InternationalShowcase.
            /// </summary>
            public static readonly Team HoustonInternal = new Team(new EntityId(HoustonInternalId, HoustonInternalIid), "HOU INTL", "HOU INTL", "HOU", Divisions.InternationalShowcase);

            /// <summary>
            /// Has no iid, and takes its id and names from the nested DALTATO constants.
            /// </summary>
            public static readonly Team Pelberia = new Team(new EntityId(DALTATO.Id), DALTATO.Name, DALTATO.Name, "DALTATO", Divisions.Pelberia);

            /// <summary>
            /// Several teams below pass the same Divisions field, so editing that division affects
            /// each of them.
            /// </summary>
            public static readonly Team AtlantaBraves = new Team(new EntityId(AtlantaBravesId, AtlantaBravesIid), "Atlanta Braves", "Braves", "ATL", Divisions.AmericanLeagueEast);

            public static readonly Team SanFranciscoGiants = new Team(new EntityId(SanFranciscoGiantsId, SanFranciscoGiantsIid), "San Francisco Giants", "Giants", "SFG", Divisions.AmericanLeagueEast);

            public static readonly Team MilwaukeeBrewers = new Team(new EntityId(MilwaukeeBrewersId, MilwaukeeBrewersIid), "Milwaukee Brewers", "Brewers", "MLB", Divisions.AmericanLeagueEast);

            public static readonly Team LosAngelesDodgers = new Team(new EntityId(LosAngelesDodgersId, LosAngelesDodgersIid), "Los Angeles Dogders", "Dodgers", "LAD", Divisions.AmericanLeagueEast);

            /// <summary>
            /// From here, the MLB ids and iids are inline literals that can be read only through
            /// the objects.
            /// </summary>
            public static readonly Team ColoradoRockies = new Team(new EntityId("573d7055080cc2cbe8bf2c75", 5437), "Colorado Rockies", "Rockies", "COL", Divisions.AmericanLeagueEast);
            public static readonly Team ChicagoCubs = new Team(new EntityId("573d7055080cc2cbe8bf2c82", 5442), "Chicago Cubs", "Cubs", "CHC", Divisions.AmericanLeagueEast);

            public static readonly Team OaklandAthletics = new Team(new EntityId("573d7055080cc2cbe8bf2c71", 5460), "Oakland Athletics", "Athletics", "OAK", Divisions.AmericanLeagueWest);

            public static readonly Team NewYorkYankees = new Team(new EntityId(NewYorkYankeesId, 5451), "New York Yankees", "Yankees", "NYY", Divisions.AmericanLeagueWest);

            public static readonly Team LosAngelesAngels = new Team(new EntityId("573d7055080cc2cbe8bf2c7f", 5445), "Los Angeles Angels", "Angels", "LAA", Divisions.AmericanLeagueWest);

            public static readonly Team CincinnatiReds = new Team(new EntityId("573d7055080cc2cbe8bf2c87", 5446), "Cincinnati Reds", "Reds", "CIN", Divisions.AmericanLeagueWest);

            public static readonly Team StLouisCardinals = new Team(new EntityId("573d7055080cc2cbe8bf2c6e", 5456), "St. Louis Cardinals", "Cardinals", "STL", Divisions.AmericanLeagueWest);

            public static readonly Team BostonRedSox = new Team(new EntityId(BostonRedSoxId, 5461), "Boston Red Sox", "Red Sox", "BOS", Divisions.AmericanLeagueEast);

            public static readonly Team ArizonaDiamondbacks = new Team(new EntityId(ArizonaDiamondbacksId, 5443), "Arizona Diamondbacks", "D-backs", "ARI", Divisions.NationalLeagueWest);
            public static readonly Team ClevelandIndians = new Team(new EntityId(ClevelandIndiansId, 5441), "Cleveland Indians", "Indians", "CLE", Divisions.AmericanLeagueEast);

            /// <summary>
            /// The Cape Cod teams use Divisions.CCBLWest or Divisions.ECCBL, and Games.TrackManGame
            /// pairs two of them.
            /// </summary>
            public static readonly Team FalmouthCommodores = new Team(new EntityId(FalmouthCommodoresId, 15894), "Falmouth Commodores", "Commodores", "FC", Divisions.CCBLWest);

            public static readonly Team BourneBraves = new Team(new EntityId(BourneBravesId, 15892), "Bourne Braves", "Braves", "BB", Divisions.CCBLWest);

            /// <summary>
            /// The two NPB teams sit in different NPB divisions, and Games.NpbGame pairs them.
            /// </summary>
            public static readonly Team ChunichiDragons = new Team(new EntityId(ChunichiDragonsId, 13852), "Chunichi Dragons", "Dragons", "CD", Divisions.NpbCentral);

            public static readonly Team HanshinTigers = new Team(new EntityId(HanshinTigersId, 13855), "Hanshin Tigers", "Tigers", "HT", Divisions.NpbPacific);

            /// <summary>
            /// Games.CvGame pairs these two college teams.
            /// </summary>
            public static readonly Team CalStateFullerton = new Team(new EntityId(CalStateFullertonId, 13123), "Cal State-Fullerton", "Fullerton", "CS", Divisions.BigWest);

            public static readonly Team VanderbiltUniversity = new Team(new EntityId(VanderbiltUniversityId, 13123), "Vanderbilt University", "Vanderbilt", "VU", Divisions.SouthEastern);

            public static readonly Team WestVirginiaUniversity = new Team(new EntityId("582ae8f735be47a9274b8797", 13176), "West Virginia University", "West Virginia University", "WVU", Divisions.Big12);

            public static readonly Team ChathamAnglers = new Team(new EntityId("5acf191b4b8b5360a8122e79", 15898), "Chatham Anglers", "Chatham", "CA", Divisions.ECCBL);

            /// <summary>
            /// Through their divisions, these teams reach Leagues.Mlb, Leagues.Milb and
            /// Leagues.MexPac.
            /// </summary>
            public static readonly Team KansasCityRoyals = new Team(new EntityId("582ae8e935be47a9274b857c", 12637), "Kansas City Royals", "Royals", "KC", Divisions.AmericanLeagueCentral);

            public static readonly Team OmahaStormChasers = new Team(new EntityId("5834a9f535be47a927637b62", 13701), "Omaha Storm Chasers", "Storm Chasers", "OMA", Divisions.TripleAEast);

            public static readonly Team NorthwestArkansasNaturals = new Team(new EntityId("5834a9fc35be47a927637b9d", 13697), "Northwest Arkansas Naturals", "Naturals", "NWA", Divisions.DoubleACentral);

            public static readonly Team NaranjerosDeHermosillo = new Team(new EntityId("5d9e2cd24b8b507b5489028c", 18529), "Naranjeros de Hermosillo", "Naranjeros de Hermosillo", "NDH", Divisions.LMP);

            public static readonly Team SultanesDeMonterrey = new Team(new EntityId("5834a9eb35be47a927637ad3", 13738), "Sultanes de Monterrey", "Sultanes", "MTY", Divisions.MexicanLeague);

            public static readonly Team GwinnettStripers = new Team(new EntityId("5834a9ec35be47a927637aee", 13652), "Gwinnett Stripers", "Stripers", "GWN", Divisions.TripleAEast);

            /// <summary>
            /// Constants, read while the Pelberia team is built. Being const, they are available
            /// without any initialization order.
            /// </summary>
            public static class DALTATO
            {
                /// <summary>
                /// Same literal as the Pelberia league, conference and division ids, but kept
                /// separately, so an edit here does not reach them.
                /// </summary>
                public const string Id = "54457deb300969b132fd0c07";
                public const string Name = "Pelberia";
            }
        }
    }
}
