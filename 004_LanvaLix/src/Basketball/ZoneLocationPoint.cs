namespace LanvaLix.Basketball
{
    /// <remarks>
    /// The basketball court is defined as a rectangle that is 94 feet long (28.65 meters long) by 50 feet wide (15.24 meters wide). In our data, the basketball court is recorded with a +-65 meters as the length line, and a +-35 meter as the width line. The answer is within this range: -65 &lt;= x &gt;= 65, -35 &lt;= y &gt;= 35.
    /// </remarks>
    public class ZoneLocationPoint
    {
        /// <summary>
        /// -65..65
        /// </summary>
        public int X { get; set; }
        
        /// <summary>
        /// -35..35
        /// </summary>
        public int Y { get; set; }
    }
}
