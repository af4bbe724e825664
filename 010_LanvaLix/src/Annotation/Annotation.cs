/*
 * Abstract base for API entities attached to a required parent document reference.
 */
using System.ComponentModel.DataAnnotations;

namespace LanvaLix.Annotation
{
	public abstract class Annotation : ApiEntity
	{
		[Required]
		public DocumentRef Document { get; set; }
	}
}
