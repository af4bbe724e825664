/*
 * Annotation holding one content string, deriving directly from Annotation rather than from
 * OperationsAnnotation.
 */
using LanvaLix.Baseball;

namespace LanvaLix.Annotation
{
	public class LeagueAnnotation : Annotation
	{
        public string Content { get; set; }
    }
}
