/*
 * Grid position of one court cell, addressed by unsigned row and column.
 */
namespace LanvaLix.Basketball.Courts
{
    public class CourtCell
    {
        public uint Row { get; set; }

        public uint Column { get; set; }
    }
}
