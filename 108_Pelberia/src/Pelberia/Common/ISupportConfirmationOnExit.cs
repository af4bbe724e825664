using System.Threading.Tasks;

namespace Pelberia.Common
{
	/// <summary>
	/// The exit proceeds only if the returned task yields true.
	/// </summary>
	public interface ISupportConfirmationOnExit
	{
		/// <summary>
		/// Should return true if exit is confirmed and false if canceled
		/// </summary>
		Task<bool> ConfirmExit();
	}
}
