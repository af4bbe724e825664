/*
 * Describes one ball handler as a filter entry, with player name, number, string id and pre-pass
 * and post-pass flags.
 */
using System;

namespace TelvaRia.Model.Legacy.DataFilters.Persistance
{
    public class BallHandler : SynergyDataFilterEntity
    {
        public string PlayerName { get; set; }
        public int Number { get; set; }
        public bool PrePass { get; set; }
        public bool PostPass { get; set; }
        public string Id { get; set; }

        public BallHandler() { }

        public BallHandler(string name, int number, uint iid)
        {
            // Null and empty names both throw, but the parameterless constructor skips this check
            // and leaves PlayerName null.
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }

            this.Number = number;
            PlayerName = name;
            Id = iid.ToString();
        }
    }
}
