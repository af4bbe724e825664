/*
 * Operations annotation that adds an account representative string to the inherited Content.
 */
namespace LanvaLix.Annotation
{
	public class TeamAnnotation : OperationsAnnotation
    {
        public string AccountRepresentative { get; set; }
    }
}
