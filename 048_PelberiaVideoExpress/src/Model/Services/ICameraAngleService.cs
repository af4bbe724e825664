using Pelberia.VideoExpress.Model.Models;
using System.Collections.Generic;

namespace Pelberia.VideoExpress.Model.Services
{
	/// <summary>
	/// Defines behavior for camera angle consistency rules across files.
	/// </summary>
	public interface ICameraAngleService
	{
		/// <summary>
		/// Get the sport of this object.
		/// </summary>
		Sport Sport { get; }

		/// <summary>
		/// True if we should validate angles and files appear consistent with the available in the associted sport.
		/// </summary>
		bool IsMultiAngle { get; }

		/// <summary>
		/// Upper bound on the number of angles a user can select for this sport.
		/// </summary>
		int MaxCameraAngles { get; }

		/// <summary>
		/// Angle count used before the user has chosen one.
		/// </summary>
		int DefaultCameraAngles { get; }

		/// <summary>
		/// Calculates the camera angle IDs belonging to the file at each index.
		/// <para>If the file name doesn't start with a camera angle, null is given.  An example of this would be a filename of `HU07Uid.mp4` as it starts with the undocumented `HU` camera angle.</para>
		/// </summary>
		/// <param name="files">Files to parse camera angle IDs.</param>
		/// <returns>A readonly list of nullable ints representing camera angle IDs.</returns>
		IReadOnlyList<int?> OrderAngles(IEnumerable<GameRawVideoFileModel> files);

		/// <summary>
		/// Checks to make sure the distribution of camera angles is consistent.
		/// <para>An invalid set of distributions could look like `{BL1,HH2,HH3,BL4}`, `{BH1,HI2,BL3,BL4}`, `{BL1,BL2,BL3,BL4,BL5}`.</para>
		/// </summary>
		/// <param name="filesCountByAngle">Collection of number of single camera angles by camera angle ID.</param>
		/// <returns>Collection filled with true/false where index is where the corrosponding index is perceived as valid, or true for all if valid.</returns>
		bool? Validate(IReadOnlyList<KeyValuePair<int, int>> filesCountByAngle);

		/// <summary>
		/// Get a list of angles allowed for an angle order.
		/// </summary>
		/// <param name="order">Angle order.</param>
		/// <param name="gameAngleIds">The gime's angle ids.</param>
		IEnumerable<int> GetAllowedAngles(int order, IEnumerable<int> gameAngleIds);

		/// <summary>
		/// Checks if an angle is complete.
		/// </summary>
		/// <param name="gameAngles">Game to get the selected file angle IDs from.</param>
		/// <param name="angleId">Angle to check.</param>
		/// <returns>True if the selected angle is known and the required number of files. False if the selected angle is known and the required number of files exist.</returns>
		bool IsUploadComplete(GameAnglesModel gameAngles, int angleId);

		/// <summary>
		/// Checks if an angle is incomplete.
		/// </summary>
		/// <param name="gameAngles">Game to get the selected file angle IDs from.</param>
		/// <param name="angleId">Angle to check for incomplete numbers of files.</param>
		/// <returns>True if the style of the selected angle is incomplete.</returns>
		bool IsUploadIncomplete(GameAnglesModel gameAngles, int angleId);

		/// <summary>
		/// Checks if an angle's game has been Worker Role Encoded.
		/// </summary>
		/// <param name="gameAngles">Game to check the selected file angle IDs from.</param>
		/// <param name="angleId">Angle to check.</param>
		/// <returns>True if the status of the selected angle contains worker role encoded status. False if the status does not contain the status.</returns>
		bool IsAWREAvailable(GameAnglesModel gameAngles, int angleId);

		/// <summary>
		/// Checks if a team id can view another team's camera angle's video.
		/// </summary>
		/// <param name="angleId"></param>
		/// <param name="teamId"></param>
		/// <returns></returns>
		bool CanViewAngle(int angleId, int teamId);

		/// <summary>
		/// Checks if a game has multiangle.
		/// </summary>
		/// <param name="order">Angle order to get allowed angles for.</param>
		/// <param name="angleIds">The gime's angle ids</param>
		IEnumerable<int> GetExpectedOrder(int order, IReadOnlyList<int?> angleIds);

		/// <summary>
		/// Get default angle for an angle order
		/// </summary>
		/// <param name="order">Angle order to get default for</param>
		/// <param name="allowedAngles">Allowed angles for the specified angle order</param>
		/// <returns>AngleID that is the default for an angle order. Will return null if no default angle can be found for the angle order from the allowed angles</returns>
		int? GetDefaultAngle(int order, IEnumerable<int> allowedAngles);

		/// <summary>
		/// Gets the maximum number of files an angle can have
		/// </summary>
		/// <param name="angleId">AngleId to get the maximum number file allowed</param>
		/// <returns>Maximum number of files allowed for an angle</returns>
		int GetMaxFilesForAngle(int angleId);
	}
}
