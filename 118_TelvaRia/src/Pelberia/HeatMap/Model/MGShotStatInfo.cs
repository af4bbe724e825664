/*
 * Wraps one HeatMapShot as a single-shot stat row tied to its zone. The game, player, clock,
 * result, play string and distance properties pass straight through to the shot. The constructor
 * adds the shot to the inherited AllShots collection and builds ShotResults from the shot-result
 * filters that accept it.
 */
using System;
using System.Linq;
using HeatMap.Model.Entities;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using Pelberia.HeatMap.PivotEx;

namespace Pelberia.HeatMap.Model
{
    public class MGShotStatInfo : MGStatInfo
    {
        public MGShotStatInfo(HeatMapShot shot, HeatMapZone zone)
        {
            HeatMapShot = shot;
            AllShots.Add(shot);
            HeatMapZone = zone;
            // Starting from an empty string means a shot that matches no filter shows "" rather
            // than null.
            ShotResults = "";

            // Only the first five entries, in the dictionary's enumeration order, are tried; the
            // keys of those whose predicate accepts the shot are concatenated in that order with
            // no separator.
            foreach (var forFilterShotResultInfo in HeatMapZoneShotsPredicate.FilterTypeShotResultInfo.Take(5))
            {
                if (forFilterShotResultInfo.Value.Invoke(shot))
                    ShotResults += forFilterShotResultInfo.Key;
            }
        }

        public HeatMapShot HeatMapShot { get; private set; }

        public HeatMapZone HeatMapZone { get; private set; }

        /// <summary>
        /// The game and player properties dereference Game and Player without checks, so they throw
        /// if either is null.
        /// </summary>
        public DateTime GameDate
        {
            get { return HeatMapShot.Game.dtGameDate; }
        }

        public string GameName
        {
            get { return HeatMapShot.Game.strGameName; }
        }

        public string PlayerName
        {
            get { return HeatMapShot.Player.Name; }
        }

        public string GameClock
        {
            get { return HeatMapShot.strGameClock; }
        }

        public string ShotResults { get; private set; }

        public bool ShotMade
        {
            get { return HeatMapShot.bShotMade; }
        }

        public string PlayString
        {
            get { return HeatMapShot.strPlayString; }
        }

        public string DistanceTitle
        {
            get { return HeatMapShot.DistanceTitle; }
        }

        public int Distance
        {
            get { return HeatMapShot.Distance; }
        }
    }
}
