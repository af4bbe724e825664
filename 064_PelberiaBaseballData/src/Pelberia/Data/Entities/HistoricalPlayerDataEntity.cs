using LanvaLix.Baseball.HistoricalPlayerData;

namespace Pelberia.Data.Entities
{
    public class HistoricalPlayerDataEntity : BaseDataEntity
    {
        /// <summary>
        /// The key comes from type, season and player, so it always matches for the same trio and
        /// replaces the earlier row.
        /// </summary>
        public override string? Id => $"{PlayerType}:{Season}:{PlayerId}";

        public override string GetDescriptor() => ToString();
        public int Season { get; set; }
        public PlayerType PlayerType { get; set; }
        public string PlayerId { get; set; }
        public HistoricalPitcherDataResult PitcherData { get; set; }
        public HistoricalBatterDataResult BatterData { get; set; }
        
        public HistoricalPlayerDataEntity() { }

        public HistoricalPlayerDataEntity(PlayerType playerType, int season, string playerId, HistoricalPitcherDataResult pitcherData, HistoricalBatterDataResult batterData = null)
        {
            PlayerType = playerType;
            Season = season;
            PlayerId = playerId;
            PitcherData = pitcherData;
            BatterData = batterData;
        }

        public override string ToString()
        {
            return $"Season:'{Season}', Player Id: '{PlayerId}', Player Type: '{PlayerType}'";
        }

        /// <summary>
        /// Each part is multiplied by 31 and XORed into 17. Parts that hash equally cancel, so
        /// distinct trios may collide. This throws if PlayerId is null; string hashes differ
        /// between process runs, which is why the stored Id is not made from it.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = 17;
            hashCode ^= PlayerType.GetHashCode() * 31;
            hashCode ^= Season.GetHashCode() * 31;
            hashCode ^= PlayerId.GetHashCode() * 31;
            return hashCode;
        }
    }
}
