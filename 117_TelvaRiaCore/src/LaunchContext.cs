/*
 * Turns the process's launch arguments into an immutable description of which app component to
 * open and for which league, season and team. FromArgs is the only public entry. TryParse reads
 * only the first argument and matches it against a prefix:command?query pattern. It then maps the
 * command through TryParseComponent and fills the ids, the defense flag and the leftover query
 * pairs through TryParseParameters. A recognised command with bad or missing parameters still
 * yields a context with zero ids, Defense false and empty OptionalParams, while an unrecognised
 * command or empty input yields a blank context whose IsSet is false.
 */
using Pelberia;
using TelvaRia.Model;
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;

namespace TelvaRia.Core
{
    public class LaunchContext
    {
        private static bool TryParse(string[] launchArgs, out LaunchContext launchContext)
        {
            if (launchArgs == null || !Helpers.Any(launchArgs))
            {
                launchContext = null;
                return false;
            }

            // For "app:openpcla?league=1&season=2&team=3" this captures prefix "app:", command
            // "openpcla" and params "league=1&season=2&team=3"; an argument with no '?' after a
            // colon does not match, and TryParseComponent then rejects it.
            var regex = new Regex(@"^(?<prefix>.*:)(?<command>.*)\?(?<params>.*)$");
            var parseMatch = regex.Match(launchArgs.First());

            if (!TryParseComponent(parseMatch, out var openComponent))
            {
                launchContext = null;
                return false;
            }

            launchContext = new LaunchContext
            {
                LaunchArgs = launchArgs,
                TargetComponent = openComponent,
                LeagueIid = 0,
                SeasonIid = 0,
                TeamIid = 0,
                Defense = false,
                OptionalParams = new NameValueCollection()
            };
            // The parameter outputs are copied only when all three ids parsed; otherwise the
            // defaults set above stay, and any defense value or extra pairs are discarded with
            // them.
            if (TryParseParameters(parseMatch, out var leagueIid, out var seasonIid, out var teamIid, out var defense, out var optionalParams))
            {
                launchContext.LeagueIid = leagueIid;
                launchContext.SeasonIid = seasonIid;
                launchContext.TeamIid = teamIid;
                launchContext.Defense = defense;
                launchContext.OptionalParams = optionalParams;
            }

            return true;
        }

        public NameValueCollection OptionalParams { get; private set; } = new NameValueCollection();

        private static bool TryParseComponent(Match parseMatch, out AppComponent component)
        {
            // Command matching ignores case, so "OpenMGSC" maps to MyGameStatistics.
            if (parseMatch.Success && parseMatch.Groups["command"].Success)
            {
                switch (parseMatch.Groups["command"].Value.ToLower())
                {
                    case "openpcla":
                        component = AppComponent.MyTeams;
                        return true;
                    case "openmgsc":
                        component = AppComponent.MyGameStatistics;
                        return true;
                }
            }

            component = AppComponent.None;
            return false;
        }

        private static bool TryParseParameters(Match parseMatch, out int leagueIid, out int seasonIid, out int teamIid, out bool defense, out NameValueCollection optionalParams)
        {
            leagueIid = 0;
            seasonIid = 0;
            teamIid = 0;
            defense = false;
            optionalParams = new NameValueCollection();

            if (parseMatch.Success && parseMatch.Groups["params"].Success)
            {
                // Lowercasing the whole query lets keys like "League" match, and it also
                // lowercases every value kept in OptionalParams.
                var parameters = HttpUtility.ParseQueryString(parseMatch.Groups["params"].Value.ToLower());

                // The && chain stops at the first failure, so with "league=1&season=2&team=x"
                // leagueIid is written as 1 but the false result makes the caller discard it.
                var parametersParsed = parameters["league"] != null && parameters["season"] != null && parameters["team"] != null &&
                    int.TryParse(parameters["league"], out leagueIid) && int.TryParse(parameters["season"], out seasonIid) && int.TryParse(parameters["team"], out teamIid);

                //defense is optional parameter, in some of our apps mistakenly defined as lowered and in some not
                bool.TryParse(parameters["defense"], out defense);

                parameters.Remove("league");
                parameters.Remove("season");
                parameters.Remove("team");
                parameters.Remove("defense");
                optionalParams = parameters;
                return parametersParsed;
            }

            return false;
        }
        private LaunchContext()
        {
        }

        public string[] LaunchArgs { get; private set; }


        /// <summary>
        /// False for a context from the failure path of FromArgs, because LaunchArgs is never set
        /// there.
        /// </summary>
        public bool IsSet => LaunchArgs != null && Helpers.Any(LaunchArgs);

        public AppComponent TargetComponent { get; private set; }

        public int LeagueIid { get; private set; }

        public int SeasonIid { get; private set; }

        public int TeamIid { get; private set; }

        public bool Defense { get; private set; }

        public static LaunchContext FromArgs(string[] launchArgs)
        {
            // The fallback uses the private constructor, so TargetComponent keeps its default
            // value and OptionalParams is the empty collection from the property initializer.
            return TryParse(launchArgs, out var context) ? context : new LaunchContext();
        }
    }

}
