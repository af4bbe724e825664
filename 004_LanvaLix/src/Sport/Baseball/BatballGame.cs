/*
 * Adds the fields shared by baseball and softball games: the line score, doubleheader and innings
 * numbers, a practice flag, source info, labels, home and away PitchCom lists, and a creation
 * time.
 */
using System;
using System.Collections.Generic;
using LanvaLix.Baseball;
using LanvaLix.Baseball.Practice;

namespace LanvaLix.Sport.Baseball
{

  public abstract class BatballGame : Game, IBatballMetadata
  {
    public LineScore LineScore { get; set; }
    public int DoubleHeader { get; set; }
    public int InningsNumber { get; set; }
    public bool IsPracticeGame { get; set; }
    public SourceInfo SourceInfo { get; set; }
    public List<TrainingWorkoutLabel> Labels { get; set; }
    public List<string> PitchComHomeTeam { get; set; }
    public List<string> PitchComAwayTeam { get; set; }
    public DateTime Created { get; set; }
  }

}
