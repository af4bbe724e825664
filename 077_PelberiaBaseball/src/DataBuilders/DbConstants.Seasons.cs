/*
 * Builds Season objects for a league, a year and an environment name. Get picks a per-league class
 * by exact abbreviation, and that class's GetId returns the string id for the year and
 * environment. Get then wraps the id, using the year as iid and the League from Leagues.GetByAbbr.
 * CCBL instead returns one of its two ready Season objects and ignores the environment. The
 * per-environment ids are also exposed as constants in Green, Orange and Yellow; where they
 * overlap with GetId's results, they are repeated as separate literals.
 */
using System;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.DataBuilders
{
    public static partial class DbConstants
    {
        public static class Seasons
        {
            /// <summary>
            /// Example: Get("NCAA", 2018, "orange") calls NCAA.GetId, which returns the same value
            /// as NCAA.Orange.Season2018Id. Get then builds new EntityId(thatId, 2018u) with the
            /// name "2018" and Leagues.College. Every call except a CCBL one creates a new Season.
            /// </summary>
            public static Season Get(string leagueAbbr, int year, string database)
            {
                string seasonId;
                // Only MLB, MILB, NCAA, CCBL and NPB are handled here. JUCO and SBT, which
                // Leagues.GetByAbbr accepts, throw here.
                switch (leagueAbbr)
                {
                    case "MLB":
                        seasonId = MLB.GetId(year, database);
                        break;

                    case "MILB":
                        seasonId = MILB.GetId(year, database);
                        break;

                    case "NCAA":
                        seasonId = NCAA.GetId(year, database);
                        break;

                    case "CCBL":
                        // Returns early with a static Season and never reads database.
                        return CCBL.Get(year);

                    case "NPB":
                        seasonId = NPB.GetId(year, database);
                        break;

                    default:
                        throw new NotSupportedException($"League {leagueAbbr} season {year} in database {database} is not supported.");
                }

                // Every label that reaches this line also has a case in Leagues.GetByAbbr, so this
                // call does not throw.
                var league = Leagues.GetByAbbr(leagueAbbr);
                // The iid is the year cast to uint. Each GetId throws for years it does not list,
                // so only listed years, such as 2016 or 2018, reach the cast.
                return new Season(new EntityId(seasonId, (uint)year), year.ToString(), league);
            }

            public static class MLB
            {
                public const string Season2015Id = "573d688d080cc2cbe8aecbb1";

                public const string Season2016Id = "573d688d080cc2cbe8aecbb2";

                public const string Season2017Id = "589de09b86dad228a8ab9133";

                /// <summary>
                /// Resolves only 2016, to Season2016Id. The database argument appears only in the
                /// error message, and the 2015, 2017 and per-environment 2018 ids cannot be reached
                /// from here.
                /// </summary>
                internal static string GetId(int year, string database)
                {
                    switch (year)
                    {
                        case 2016:
                            return Season2016Id;
                    }

                    throw new NotSupportedException($"Season {year} in database {database} is not supported.");
                }

                /// <summary>
                /// These ready objects follow the same scheme as Get: the year is both the iid and
                /// the name.
                /// </summary>
                public static readonly Season Season2015 = new Season(new EntityId(Season2015Id, 2015), "2015", Leagues.Mlb);

                public static readonly Season Season2016 = new Season(new EntityId(Season2016Id, 2016), "2016", Leagues.Mlb);

                public static readonly Season Season2017 = new Season(new EntityId(Season2017Id, 2017), "2017", Leagues.Mlb);

                /// <summary>
                /// Per-environment 2018 MLB ids, available only as constants; GetId does not return
                /// them.
                /// </summary>
                public static class Green
                {
                    public const string Season2018Id = "5a4b51fe2408e82600d5d809";
                }

                public static class Orange
                {
                    public const string Season2018Id = "5a4b51a72408e814b89caa9b";
                }

                public static class Yellow
                {
                    public const string Season2018Id = "5a4b50842408e820f849b509";
                }
            }

            public static class NCAA
            {
                /// <summary>
                /// Switches on year, then on database matched exactly, so "Orange" or " orange"
                /// fails, unlike the trimmed and lower-cased GetByName lookups. An inner miss
                /// breaks out to the throw; for example, (2017, "green") matches nothing and ends
                /// in NotSupportedException.
                /// </summary>
                internal static string GetId(int year, string database)
                {
                    switch (year)
                    {
                        case 2019:
                            switch (database)
                            {
                                case "yellow":
                                    return "5c474e528e614a03003c8c97";
                            }
                            break;

                        case 2018:
                            switch (database)
                            {
                                case "yellow":
                                    return "5a6628a18e614c140c2045f3";

                                case "orange":
                                    return "5a8596f24b8b5039a8ea8830";

                                case "green":
                                    return "5a69d7f74b8b501794d026dc";
                            }
                            break;

                        case 2017:
                            switch (database)
                            {
                                case "orange":
                                    return "589de09b86dad228a8ab9135";
                            }
                            break;
                    }

                    throw new NotSupportedException($"Season {year} in database {database} is not supported.");
                }

                /// <summary>
                /// Same id as Yellow.Season2019Id and as GetId's 2019 "yellow" result, each written
                /// as its own literal; Games.CvGame uses this object.
                /// </summary>
                public static readonly Season YellowSeason2019 = new Season(new EntityId("5c474e528e614a03003c8c97", 2019), "2019", Leagues.College);

                public static class Green
                {
                    public const string Season2018Id = "5a69d7f74b8b501794d026dc";
                }

                public static class Orange
                {
                    public const string Season2017Id = "589de09b86dad228a8ab9135";

                    public const string Season2018Id = "5a8596f24b8b5039a8ea8830";
                }

                public static class Yellow
                {
                    public const string Season2018Id = "5a6628a18e614c140c2045f3";

                    public const string Season2019Id = "5c474e528e614a03003c8c97";
                }
            }

            public static class MILB
            {
                /// <summary>
                /// Only 2018 resolves, for all three environment names.
                /// </summary>
                internal static string GetId(int year, string database)
                {
                    switch (year)
                    {
                        case 2018:
                            switch (database)
                            {
                                case "yellow":
                                    return "5a4b50cd2408e820f849b50a";

                                case "orange":
                                    return "5a4b51c12408e814b89caa9c";

                                case "green":
                                    return "5a4b52182408e82600d5d80a";
                            }
                            break;
                    }

                    throw new NotSupportedException($"Season {year} in database {database} is not supported.");
                }

                public static class Green
                {
                    public const string Season2018Id = "5a4b52182408e82600d5d80a";
                }

                public static class Orange
                {
                    public const string Season2018Id = "5a4b51c12408e814b89caa9c";
                }

                public static class Yellow
                {
                    public const string Season2018Id = "5a4b50cd2408e820f849b50a";
                }
            }

            public static class CCBL
            {
                /// <summary>
                /// Ignores environments: 2016 and 2018 return the ready objects below, the same
                /// field on every call, and any other year throws.
                /// </summary>
                internal static Season Get(int year)
                {
                    switch (year)
                    {
                        case 2016:
                            return Season2016;

                        case 2018:
                            return Season2018;
                    }

                    throw new NotSupportedException($"Season {year} is not supported.");
                }

                /// <summary>
                /// Declared after Get, but the runtime initializes static fields before their first
                /// read, so Get never returns an unset field.
                /// </summary>
                public static readonly Season Season2016 = new Season(new EntityId("5ae96a7c4b8b51304830811a", 2016), "2016", Leagues.CapeCode);

                public static readonly Season Season2018 = new Season(new EntityId("5acf1ab24b8b5360a8122fe7", 2018), "2018", Leagues.CapeCode);
            }

            public static class NPB
            {
                /// <summary>
                /// 2017 resolves only for "orange", and 2018 only for "yellow" or "orange". There
                /// is no "green" id here, so Get("NPB", year, "green") always throws.
                /// </summary>
                internal static string GetId(int year, string database)
                {
                    switch (year)
                    {
                        case 2017:
                            switch (database)
                            {
                                case "orange":
                                    return "589de09b86dad228a8ab9132";
                            }
                            break;

                        case 2018:
                            switch (database)
                            {
                                case "yellow":
                                    return "5a734e778e614c0fa8fed8d9";

                                case "orange":
                                    return "5a8598904b8b5039a8ea8835";
                            }
                            break;
                    }

                    throw new NotSupportedException($"Season {year} in database {database} is not supported.");
                }

                /// <summary>
                /// Its id matches neither per-environment 2018 id, so Get("NPB", 2018, ...) never
                /// returns this object or its id; Games.NpbGame uses this object directly.
                /// </summary>
                public static readonly Season Season2018 = new Season(new EntityId("5a859a87d2b61a12e072b96d", 2018), "2018", Leagues.Npb);

                public static class Orange
                {
                    public const string Season2017Id = "589de09b86dad228a8ab9132";

                    public const string Season2018Id = "5a8598904b8b5039a8ea8835";
                }

                public static class Yellow
                {
                    public const string Season2018Id = "5a734e778e614c0fa8fed8d9";
                }
            }
        }
    }
}
