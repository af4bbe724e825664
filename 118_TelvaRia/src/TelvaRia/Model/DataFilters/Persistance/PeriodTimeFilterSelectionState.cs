/*
 * Holds the saved period/time selection with its team context, and parses one period definition
 * from a compact text form.
 */
using System.Text.RegularExpressions;

namespace TelvaRia.Model.DataFilters.Persistance
{
    public class PeriodTimeFilterSelectionState : ITeamDependentSelectionState
    {
        public PeriodTimeDefinitionState[] PeriodTimeDefinitions { get; set; }
        public TeamFilterSelectionState Team { get; set; }
    }

    public class PeriodTimeDefinitionState
    {
        public int Period { get; set; }
        /// <summary>
        /// Null bounds mean "not given"; when loading, PeriodTimeFilter replaces them with the
        /// model's Min or Max.
        /// </summary>
        public int? SelectionStart { get; set; }
        public int? SelectionEnd { get; set; }

        /// <summary>
        /// Every part is optional and the match is not anchored. "2:5-10" yields Period 2, Start 5
        /// and End 10; "3" yields Period 3 only; "3:-10" yields Period 3 and End 10.
        /// </summary>
        static Regex _urlRegex = new Regex(@"(?<Period>\d*):?(?<Start>\d*)-?(?<End>\d*)");

        public static PeriodTimeDefinitionState FromUrlString(string value)
        {
            var match = _urlRegex.Match(value);
            // Returns null when no period digits are captured.
            if (!match.Success || !match.Groups["Period"].Success || string.IsNullOrEmpty(match.Groups["Period"].Value))
                return null;

            var result = new PeriodTimeDefinitionState
            {
                Period = int.Parse(match.Groups["Period"].Value),
            };

            if (match.Groups["Start"].Success && !string.IsNullOrEmpty(match.Groups["Start"].Value))
            {
                result.SelectionStart = int.Parse(match.Groups["Start"].Value);
            }

            if (match.Groups["End"].Success && !string.IsNullOrEmpty(match.Groups["End"].Value))
            {
                result.SelectionEnd = int.Parse(match.Groups["End"].Value);
            }

            return result;
        }
    }
}
