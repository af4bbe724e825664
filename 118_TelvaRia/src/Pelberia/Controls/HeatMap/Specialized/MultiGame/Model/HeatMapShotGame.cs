/*
 * Groups the shots of one game and, through Initialize, derives what each shot needs for display.
 * Initialize first builds the period list from PeriodCount, the durations and the highest quarter
 * seen. It then filters attempts, links each shot to its period, and writes per-player whole-game
 * and running field-goal strings onto every attempt. Shots, PeriodCount, PeriodPrefix and both
 * durations must be set before Initialize, and FGAttempts stays null until it runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelberia.Controls.HeatMap.Specialized.MultiGame.Model
{
    public class HeatMapShotGame
    {
        public HeatMapShotGame()
        {
            Shots = new List<HeatMapShot>();
            Players = new List<HeatMapShotPlayer>();
        }

        public string PeriodPrefix { get; set; }
        public TimeSpan PeriodDuration { get; set; }
        public TimeSpan OvertimeDuration { get; set; }
        public uint PeriodCount { get; set; }
        public uint iGameID { get; set; }
        public string strGameName { get; set; }
        public DateTime dtGameDate { get; set; }
        public string Key { get; set; }
        public string strGameDate { get; set; }

        public List<HeatMapShot> Shots { get; set; }
        /// <summary>
        /// Null until Initialize runs. It then holds the entries with either a field-goal or a
        /// free-throw attempt, in Shots order.
        /// </summary>
        public List<HeatMapShot> FGAttempts { get; private set; }

        public uint iLeagueID { get; set; }
        public uint Season { get; set; }
        public uint iTeamIDA { get; set; }
        public uint iTeamIDB { get; set; }
        public string strTeamNameA { get; set; }
        public string strTeamNameB { get; set; }
        public HeatMapShotPeriodInfo[] Periods { get; set; }
        public List<HeatMapShotPlayer> Players { get; set; }

        public bool IsCollege { get; set; }

        public bool IsCanadianCollegeHome { get; set; }

        public void Initialize()
        {
            // Must run first, because the loop below looks each shot up in Periods.
            InitializePeriodDefinitions();
            
            FGAttempts = Shots.Where(s => (s.iFGAttempt > 0 || s.iFTAttempt != 0)).ToList();

            foreach (var s in Shots)
            {
                // Period indices start at 1, so a shot with iGameQuarter 0 finds no period: its
                // QuarterInfo becomes null and its QuarterString keeps its prior value.
                var quarter = Periods.FirstOrDefault(p => p.Index == s.iGameQuarter);
                s.QuarterInfo = quarter;
                
                if (quarter != null)
                {
                    s.QuarterString = quarter.Name;
                }
            }

            foreach (var s in FGAttempts)
            {
                s.TotalFG = GetTotalFG(s);
                s.FGAtShot = GetFGAtShot(s);
            }
        }

        private void InitializePeriodDefinitions()
        {
            // With no shots, no periods are built even when PeriodCount is positive. The early
            // return also keeps Max from throwing on an empty sequence.
            if (!Shots.Any())
            {
                Periods = new HeatMapShotPeriodInfo[0];
                return;
            }

            var maxQuarter = Shots.Max(s => s.iGameQuarter);

            var periods = new List<HeatMapShotPeriodInfo>();

            TimeSpan absoluteTimeSoFar = TimeSpan.Zero;

            // Builds max(highest quarter, PeriodCount) periods. For example, PeriodCount 4 with
            // prefix "Q" and a highest quarter of 6 gives Q1 to Q4, then OT1 and OT2.
            for (int i = 1; i <= Math.Max(maxQuarter, PeriodCount); i++)
            {
                string name;

                TimeSpan quarterDuration;
                if (i > PeriodCount)
                {
                    name = $"{"OT"}{i - PeriodCount}";
                    quarterDuration = OvertimeDuration;
                }
                else
                {
                    name = $"{PeriodPrefix}{i}";
                    quarterDuration = PeriodDuration;
                }

                // MinTime is zero, MaxTime is the period's length, and AbsoluteStartTime is the
                // sum of all earlier lengths. With 12-minute periods and 5-minute overtimes, the
                // starts are 0, 12, 24, 36, 48 and 53 minutes.
                periods.Add(new HeatMapShotPeriodInfo(name, (uint)i, TimeSpan.Zero, quarterDuration, absoluteTimeSoFar));

                absoluteTimeSoFar += quarterDuration;
            }

            Periods = periods.ToArray();
        }


        /// <summary>
        /// A running count over FGAttempts in list order, up to and including this shot, so the
        /// order of Shots defines "at shot". Entries flagged bShootingFoul, or with no field-goal
        /// attempt, are skipped.
        /// </summary>
        private string GetFGAtShot(HeatMapShot shot)
        {
            var game = shot.Game;
            var fgAttempts = FGAttempts;

            double made = 0;
            double taken = 0;
            int j = 0;
            foreach (var item in fgAttempts)
            {
                if (item.iPlayerId == shot.iPlayerId && item.bShootingFoul == false && item.iFGAttempt > 0)
                {
                    if (item.bShotMade)
                    {
                        made++;
                    }

                    taken++;
                }

                j++;
                // Compared by reference; the shot itself is counted before the loop stops.
                if (item == shot)
                {
                    break;
                }
            }
            // Convert.ToInt32 rounds half to even. For example, 2 made of 3 is 66.67, shown as "At
            // Shot - 2/3 67%".
            return string.Format("At Shot - {0}/{1} {2}%", made, taken, taken == 0 ? 0 : Convert.ToInt32((made / taken) * 100));
        }


        /// <summary>
        /// Totals the shot's player over every FGAttempts entry with a field-goal attempt. Unlike
        /// GetFGAtShot, it does not skip bShootingFoul entries. For example, 5 made of 8 is 62.5,
        /// which rounds to even, giving "Game - 5/8 62%".
        /// </summary>
        private string GetTotalFG(HeatMapShot shot)
        {
            var fgAttempts = FGAttempts;

            double made = fgAttempts.Count(s => shot.iPlayerId == s.iPlayerId && s.iFGAttempt > 0 && s.bShotMade);
            double attempts = fgAttempts.Count(s => shot.iPlayerId == s.iPlayerId && s.iFGAttempt > 0);

            return string.Format("Game - {0}/{1} {2}%", made, attempts, attempts == 0 ? 0 : Convert.ToInt32((made / attempts) * 100));
        }
    }

}
