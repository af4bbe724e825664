/*
 * Holds a report row's plate appearance figures as settable properties: ints for counts, and four
 * doubles (AVG, OBP, SLG and OPS) for rates. The class works nothing out itself, so the doubles
 * hold whatever was stored. An unset double reads 0.0, the same as a real zero.
 */
namespace LanvaLix.Baseball.Consolidated.Reports
{
    /// <summary>
    /// Plate appearance figures of a report row: counts, with the batting averages worked out from them.
    /// </summary>
    public class PlateAppearanceReportData
    {
        public int TP { get; set; }
        public int PA { get; set; }
        public int BF { get; set; }
        public int G { get; set; }
        public int AB { get; set; }
        public int R { get; set; }
        public int H { get; set; }
        public int Single { get; set; }
        public int Double { get; set; }
        public int Triple { get; set; }
        public int HR { get; set; }
        public int RBI { get; set; }
        public int BB { get; set; }
        public int IBB { get; set; }
        public int HBP { get; set; }
        public int SO { get; set; }
        public int K { get; set; }
        public int SH { get; set; }
        public int SF { get; set; }
        public int Sac { get; set; }
        public int ROE { get; set; }
        /// <summary>
        /// BIP and NonBIP each head a group of Safe, SafeOther, Out and OutOther counts, and the
        /// two groups mirror each other. Nothing here checks that a group adds up to its head.
        /// </summary>
        public int BIP { get; set; }
        public int BIPSafe { get; set; }
        public int BIPSafeOther { get; set; }
        public int BIPOut { get; set; }
        public int Out { get; set; }
        public int BIPOutOther { get; set; }
        public int FCSafe { get; set; }
        public int FCOut { get; set; }
        public int NonBIP { get; set; }
        public int NonBIPSafe { get; set; }
        public int NonBIPSafeOther { get; set; }
        public int NonBIPOut { get; set; }
        public int NonBIPOutOther { get; set; }
        /// <summary>
        /// Swing, SwingAndMiss, Miss, Contact and Fouls are separate counts, and the class keeps no
        /// relation between them.
        /// </summary>
        public int Swing { get; set; }
        public int SwingAndMiss { get; set; }
        public int Chase { get; set; }
        public int Miss { get; set; }
        public int Contact { get; set; }
        public int Fouls { get; set; }
        public int FlyOuts { get; set; }
        public int GroundOut { get; set; }
        public int LineOut { get; set; }
        public int PopOut { get; set; }
        public double AVG { get; set; }
        public double OBP { get; set; }
        public double SLG { get; set; }
        public double OPS { get; set; }
    }
}
