/*
 * Holds one team-filter choice and builds a comma-separated text summary of it.
 */
using TelvaRia.Model.Games;

namespace TelvaRia.Core.ViewModels.Filters.Team;

public class TeamFilterSelection
{
    public TelvaRia.Model.Games.Team Team { get; set; }

    public Competition Competition { get; set; }

    public Division Division { get; set; }

    public Season Season { get; set; }

    public League League { get; set; }

    public Conference Conference { get; set; }

    public bool Offensive { get; set; }

    public string GetSummary()
    {
        // Array order sets summary order, and null or empty names are dropped, but the offense or
        // defense label is always present: Season S1 and Team A with Offensive false give "S1, A,
        // Defense".
        string[] objs =
        {
            Season?.Name, 
            League?.Name, 
            Team?.Name, 
            Competition?.Name, 
            Division?.Name,
            Conference?.Name,
            (Offensive ? "Offense" : "Defense"),
        };
        
        return string.Join(", ", objs.Where(p => !string.IsNullOrEmpty(p)));
    }
}
