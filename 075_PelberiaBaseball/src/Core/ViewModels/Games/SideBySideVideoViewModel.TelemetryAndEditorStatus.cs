using System;
using System.Collections.Concurrent;
using System.Reactive;
using System.Reactive.Linq;
using ReactiveUI;
using Pelberia.Baseball.App;
using Pelberia.Baseball.Core.Services.VideoPrerolls;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Core.Services;
using Pelberia.Common;
using Pelberia.Baseball.Core.Services.Telemetry;
using Pelberia.Baseball.Data;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Practice;
using Pelberia.Baseball.Video;
using Pelberia.Baseball.Video.EditorApp;
using Pelberia.Common.ViewModels;

namespace Pelberia.Baseball.Core.ViewModels.Games
{
	public sealed partial class SideBySideVideoViewModel : RoutableViewModelBase, IRootViewModel
	{
		/// <summary>
		/// Camera angle display names come from this service; it must be assigned before
		/// GetLocalizedCameraAngleKey is called.
		/// </summary>
		private readonly ILocalizationService _localizationService;

		#region Telemetry

		/// <summary>
		/// The action context records the player and the new state as "on" or "off", so one event
		/// name covers both directions of the toggle.
		/// </summary>
		private void TrackComparePickoffToggle(int playerId, bool isEnabled) =>
			TrackCompareUserAction(
				"app.videoDisplayPickoffAttempts",
				"User toggled display pickoff attempts in compare video player",
				VideoTelemetryValues.FormatPlayerActionContext(playerId, isEnabled ? "on" : "off"));

		#endregion

		/// <summary>
		/// Represents the default comparison mode for video assets when opening the comparison view.
		/// </summary>
		public static readonly VideoCompareMode DefaultCompareMode = default(VideoCompareMode);


		/// <summary>
		/// The default string value used by the player in the side-by-side video view.
		/// </summary>
		private static readonly string defaultSideBySidePlayerString = "SideBySide Video Player";

		/// <summary>
		/// Defines a function for comparing two instances of <see cref="VideoAsset"/>.
		/// The default behavior uses the <see cref="VideoAssetEqualityComparers.Default"/> comparer.
		/// Overriding this function allows customization of how video assets are determined to be equal.
		/// </summary>
		public static Func<VideoAsset, VideoAsset, bool> AssetComparator = VideoAssetEqualityComparers.Default;

		/// <summary>
		/// Handles the editor launch pipeline's status updates.
		/// </summary>
		private void OnEditorLauncherStatusChanged(EditorLauncherStatus s)
		{
			// Status updates can arrive off the UI thread, so the bound SendToEditorStatus
			// property is set through the UI dispatcher.
			EnsureInvokeOnUI(
				() =>
				{
					this.SendToEditorStatus = s.Message;
				});
		}

		/// <summary>
		/// Clears the editor status text.
		/// </summary>
		private void OnEditorLauncherLegCompleted(long n)
		{
			// The completed-leg and idle notifications clear the status without marshalling to the
			// UI thread, unlike status changes; the counter argument is ignored.
			this.SendToEditorStatus = "";
		}

		/// <summary>
		/// Clears the editor status text.
		/// </summary>
		private void OnEditorLauncherIdle(long n)
		{
			SendToEditorStatus = "";
		}

		/// <summary>
		/// Localizes a video camera angle for display.
		/// </summary>
		private string GetLocalizedCameraAngleKey(VideoCameraAngle a) => _localizationService.Localize(a);
	}
}
