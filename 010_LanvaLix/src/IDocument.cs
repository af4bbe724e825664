using System.ComponentModel.DataAnnotations;

namespace LanvaLix
{
	/// <summary>
	/// Base interface for all Synergy-Api DTOs.
	/// </summary>
	public interface IDocument
	{
		/// <summary>
		/// Eight digit hexadecimal string document identifier
		/// </summary>
		string Id { get; set; }
		/// <summary>
		/// Six to twelve digit numeric document identifier
		/// </summary>
		uint Iid { get; set; }
	}
}
