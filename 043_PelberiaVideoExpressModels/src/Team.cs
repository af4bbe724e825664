/*
 * Team identity with its full name and two abbreviated forms.
 */
namespace Pelberia.Video.Express.Models
{
    public class Team
    {
        public uint Id { get; set; }
        public string Name { get; set; }
        public string Abbr { get; set; }
        public string AbbrShortName { get; set; }
    }
}
