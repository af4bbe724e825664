/*
 * Game reference adding a date, competition, league, season, and home and away team references.
 */
using System;

namespace Pelberia.Asset.Delivery.Models
{
    public class GameRefModel : DocumentRefModel
    {
        public DateTime Date { get; set; }
        public MonikerRefModel Competition { get; set; }
        public MonikerRefModel League { get; set; }
        public MonikerRefModel Season { get; set; }
        public TeamRefModel HomeTeam { get; set; }
        public TeamRefModel AwayTeam { get; set; }
        /// <summary>
        /// Null keeps an unset value distinct from false.
        /// </summary>
        public bool? IsTrainingGame { get; set; }
    }
}
