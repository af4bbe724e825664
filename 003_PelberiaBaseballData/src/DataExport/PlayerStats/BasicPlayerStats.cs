/*
 * Holds a player's basic batting totals as plain settable properties. The integer counts sit
 * alongside double rate statistics, and the class has no behaviour of its own.
 */
namespace Pelberia.Baseball.Data.DataExport.PlayerStats
{
    public class BasicPlayerStats
    {
        public int Count { get; set; }
        public int Games { get; set; }
        public int BF { get; set; }
        public int AB { get; set; }
        public int BIP { get; set; }
        public int H { get; set; }
        public int Single { get; set; }
        public int Double { get; set; }
        public int Triple { get; set; }
        public int HR { get; set; }
        public int RBI { get; set; }
        public int ROE { get; set; }
        public int BB { get; set; }
        public int IBB { get; set; }
        public int K { get; set; }
        public int HBP { get; set; }
        public int SH { get; set; }
        public int SF { get; set; }
        /// <summary>
        /// The four rate properties are stored, not computed. Changing a count here leaves AVG,
        /// OBP, SLG and OPS unchanged.
        /// </summary>
        public double AVG { get; set; }
        public double OBP { get; set; }
        public double SLG { get; set; }
        public double OPS { get; set; }
    }
}
