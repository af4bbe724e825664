using Pelberia.VideoExpress.Model.Services;

namespace Pelberia.VideoExpress.Model.Services
{
	/// <summary>
	/// Defines behavior for directing access for camera angle services.
	/// </summary>
	public interface ICameraAngleServiceFactory
	{
		/// <summary>
		/// Returns the camera angle service for the current sport.
		/// </summary>
		ICameraAngleService GetService();
	}
}
