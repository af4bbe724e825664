namespace Pelberia.Video.Express.Models
{
    /// <summary>
    /// Used with Sports.
    /// Note: List represented as CSV is required on the frontend.
    /// </summary>
    public class Angle
    {
        public uint Id { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// SportId is a signed int here, while other models carry sport ids as uint.
        /// </summary>
        public int SportId { get; set; }
    }
}
