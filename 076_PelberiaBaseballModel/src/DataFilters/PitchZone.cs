/*
 * Lists pitch-zone grid cells. None is 0 and each ZoneN member gets the value N through implicit
 * numbering, up to Zone33.
 */
namespace Pelberia.Baseball.Model.DataFilters
{
    /// <summary>
    /// Represents zone-grid pitch placement options.
    /// </summary>
    public enum PitchZone : int
    {
        None = 0,
        /// <summary>
        /// Reordering or inserting members changes these numbers, because the values come only from
        /// declaration order.
        /// </summary>
        Zone1,
        Zone2,
        Zone3,
        Zone4,
        Zone5,
        Zone6,
        Zone7,
        Zone8,
        Zone9,
        Zone10,
        Zone11,
        Zone12,
        Zone13,
        Zone14,
        Zone15,
        Zone16,
        Zone17,
        Zone18,
        Zone19,
        Zone20,
        Zone21,
        Zone22,
        Zone23,
        Zone24,
        Zone25,
        Zone26,
        Zone27,
        Zone28,
        Zone29,
        Zone30,
        Zone31,
        Zone32,
        Zone33
    }
}
