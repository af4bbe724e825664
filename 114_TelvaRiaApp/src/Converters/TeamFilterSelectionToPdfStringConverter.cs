/*
 * Builds the team filter strings shown in a PDF from a TeamFilterSelection. The converter
 * parameter picks the output. "label" gives the team name and side, while "text" gives league,
 * division, conference, competition and season, plus optional extra text. Any other parameter, or
 * a first value that is not a TeamFilterSelection, yields null.
 */
using Avalonia.Data.Converters;
using TelvaRia.Core.Extensions;
using TelvaRia.Core.ViewModels.Filters.Team;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace TelvaRia.App.Converters
{
    public class TeamFilterSelectionToPdfStringConverter : IMultiValueConverter
    {
        public object? Convert(IList<object?> values, Type targetType, object? parameter, CultureInfo culture)
        {
            if(values is not { Count: >= 1 } ||
               values[0] is not TeamFilterSelection teamSelection ||
               parameter is not string stringParameter
            ){
                return null;
            }

            // Lower-casing lets the parameter match regardless of case, so "Label" also works.
            switch(stringParameter.ToLower())
            {
                case "label":
                    return BuildLabel(teamSelection);

                case "text":
                    // Extra text is read only when exactly two values are bound and the second is
                    // a string; it is then appended after a comma.
                    string? additionalInfo = values.Count == 2
                        ? values[1] as string
                        : null;
                    return BuildText(teamSelection, additionalInfo);

                default:
                    return null;
            }
        }

        private string? BuildLabel(TeamFilterSelection teamSelection)
        {
            string sideFilterName = teamSelection.Offensive ? "Offensive" : "Defensive";
            // An offensive selection gives the team name followed by " / Offensive".
            return $"{teamSelection.GetTeamName()} / {sideFilterName}";
        }

        private string? BuildText(TeamFilterSelection teamSelection, string? additionalInfo)
        {
            string textValue = BuildTeamSelectionText(teamSelection);
            return additionalInfo is null
                ? textValue
                : String.Join(", ", textValue, additionalInfo);
        }

        private string BuildTeamSelectionText(TeamFilterSelection teamSelection)
        {
            var partsToJoin = new List<string>();

            partsToJoin.Add(teamSelection.GetLeagueName());
            partsToJoin.Add(teamSelection.GetDivisionName());
            // Conference is left out when it is absent or set to Conference.All, and the text then
            // holds four parts.
            if (teamSelection.Conference is not null && !Equals(teamSelection.Conference, Model.Games.Conference.All))
            {
                partsToJoin.Add(teamSelection.GetConferenceName());
            }
            partsToJoin.Add(teamSelection.GetCompetitonName());
            partsToJoin.Add(teamSelection.GetSeasonName());

            return String.Join(", ", partsToJoin.ToArray());
        }
    }
}
