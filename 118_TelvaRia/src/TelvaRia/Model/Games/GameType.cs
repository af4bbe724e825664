/*
 * A flag set describing games, so its values combine with bitwise or.
 */
namespace TelvaRia.Model.Games;

using System;

[Flags]
public enum GameType
{
    None = 0,
    Win = 1 << 0,
    Loss = 1 << 1,
    Home = 1 << 2,
    Away = 1 << 3,
    Conference = 1 << 4,
    NonConference = 1 << 5,
    /// <summary>
    /// All sets the six single bits, which is 63; Wins and Loses alias Win and Loss.
    /// </summary>
    All = Win | Loss | Home | Away | Conference | NonConference,
    Wins = Win,
    Loses = Loss
}
