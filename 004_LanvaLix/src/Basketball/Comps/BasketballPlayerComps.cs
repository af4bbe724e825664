using System.Collections.Generic;

namespace LanvaLix.Basketball.Comps
{
    /// <summary>
    /// Similar-player results. When NotEnoughData is true, Comps may be empty.
    /// </summary>
    public class BasketballPlayerComps : ApiEntity
    {
        public BasicMonikerRef Player { get; set; }

        public BasicMonikerRef League { get; set; }

        public BasicMonikerRef Season { get; set; }

        public Sport.TeamRef Team { get; set; }

        public PlayerCompsCategory Category { get; set; }

        /// <summary>
        /// TRUE when there are not enough data (minutes per game) for particular player to make computation of comps results
        /// </summary>
        public bool NotEnoughData { get; set; }

        /// <summary>
        /// Ordered by score descending
        /// </summary>
        public List<BasketballPlayerSingleComp> Comps { get; set; }
    }
}
