using System;
using Pelberia.VideoExpress.Model;

namespace Pelberia.VideoExpress.Model.Interfaces
{
	/// <summary>
	/// Handles managing device and user preferences for the app.
	/// </summary>
	public interface IUserPreferencesService
	{
		/// <summary>
		/// The user does not want to see the reminder that they may need to upload more tapes before a deadline time.
		/// </summary>
		bool DoNotShowUploadRemindersAgain { get; set; }
		/// <summary>
		/// The user does not want to see the instructions popup again.
		/// </summary>
		bool DoNotShowUploadInstructionsAgain { get; set; }
		/// <summary>
		/// An unused but persisted value.
		/// </summary>
		[Obsolete("Remove when switch to Identity Server.")]
		string UserName { get; set; }
		/// <summary>
		/// Session token or signin token, used by the VideoExpress Client web services.
		/// </summary>
		[Obsolete("Remove when switch to Identity Server.")]
		string Token { get; set; }
		/// <summary>
		/// The persisted number of camera angles the user has selected the last time each sport was used.
		/// </summary>
		int TotalCameraAngles { get; set; }
		/// <summary>
		/// The last directory the user ripped to.
		/// </summary>
		string RipDirectory { get; set; }
		/// <summary>
		/// A value representing if the last preference saved was to upload through rip.
		/// </summary>
		bool RipFiles { get; set; }
		/// <summary>
		/// The last saved sport the user selected.
		/// </summary>
		Sport Sport { get; set; }

		/// <summary>
		/// Timezone to display date/time values in.
		/// </summary>
		string DisplayTimeZone { get; set; }
	}
}
