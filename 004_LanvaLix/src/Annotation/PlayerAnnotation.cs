/*
 * Operations annotation that ties a note to a league and a team. Both references carry Required,
 * so DataAnnotations validation rejects a null value for either.
 */
using System.ComponentModel.DataAnnotations;
using LanvaLix.Baseball;
using LanvaLix.Sport;

namespace LanvaLix.Annotation
{
	public class PlayerAnnotation : OperationsAnnotation
    {
        [Required]
        public MonikerRef League { get; set; }

        [Required]
        public TeamRef Team { get; set; }
    }
}
