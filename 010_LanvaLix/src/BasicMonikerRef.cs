/*
 * Declares a document reference that also carries the target's name.
 */
namespace LanvaLix
{
	public class BasicMonikerRef : DocumentRef
	{
		public string Name { get; set; }
	}
}
