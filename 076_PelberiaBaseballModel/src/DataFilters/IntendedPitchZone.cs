/*
 * Lists intended pitch-zone targets on a numbered grid. None is 0 and each IntendedZoneN member
 * gets the value N through implicit numbering, ending with IntendedZone45 at 45.
 */
using Pelberia.Baseball.Model.Games;
namespace Pelberia.Baseball.Model.DataFilters
{
    /// <summary>
    /// Represents intended pitch-zone grid targets.
    /// </summary>
    public enum IntendedPitchZone : int
    {
        None = 0,
        /// <summary>
        /// Values depend only on declaration order, so adding, removing or reordering a member
        /// renumbers every member after it.
        /// </summary>
        IntendedZone1,
        IntendedZone2,
        IntendedZone3,
        IntendedZone4,
        IntendedZone5,
        IntendedZone6,
        IntendedZone7,
        IntendedZone8,
        IntendedZone9,
        IntendedZone10,
        IntendedZone11,
        IntendedZone12,
        IntendedZone13,
        IntendedZone14,
        IntendedZone15,
        IntendedZone16,
        IntendedZone17,
        IntendedZone18,
        IntendedZone19,
        IntendedZone20,
        IntendedZone21,
        IntendedZone22,
        IntendedZone23,
        IntendedZone24,
        IntendedZone25,
        IntendedZone26,
        IntendedZone27,
        IntendedZone28,
        IntendedZone29,
        IntendedZone30,
        IntendedZone31,
        IntendedZone32,
        IntendedZone33,
        IntendedZone34,
        IntendedZone35,
        IntendedZone36,
        IntendedZone37,
        IntendedZone38,
        IntendedZone39,
        IntendedZone40,
        IntendedZone41,
        IntendedZone42,
        IntendedZone43,
        IntendedZone44,
        IntendedZone45,
    }
}
