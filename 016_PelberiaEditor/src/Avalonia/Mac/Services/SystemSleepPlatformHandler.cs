/*
 * Maps the requested SleepState set onto macOS process activities. Each state holds one
 * NSProcessInfo activity token while it is in the array and ends that token when it is absent.
 * Tokens are begun at most once, so repeated calls with the same states keep the running activity.
 * Display keeps the screen awake, SystemSleep blocks idle system sleep, and AppRunning disables
 * sudden termination.
 */
using System;
using System.Linq;
using Foundation;
using Pelberia.Editor.Infrastructure.Services;

namespace Pelberia.Editor.Avalonia.Mac.Services;

public class SystemSleepPlatformHandler : ISystemSleepPlatformHandler
{
	private NSObject? _displayActivity;
	private NSObject? _mediaSyncActivity;
	private NSObject? _appRunningActivity;
	private NSProcessInfo? _nsProcessInfo;

	public void SetSleepState(SleepState[] states)
	{
		// Created on the first call; BeginActivity and EndActivity rely on it already being set.
		_nsProcessInfo ??= new NSProcessInfo();

		// An empty array ends all three activities.
		if (states.Contains(SleepState.Display))
		{
			BeginActivity(
				NSActivityOptions.IdleDisplaySleepDisabled | NSActivityOptions.UserInitiated |
				NSActivityOptions.LatencyCritical,
				"Playback",
				ref this._displayActivity);
		}
		else
		{
			// enable built-in sleep timer
			EndActivity(ref this._displayActivity);
		}

		if (states.Contains(SleepState.SystemSleep))
		{
			BeginActivity(
				NSActivityOptions.IdleSystemSleepDisabled | NSActivityOptions.Background,
				"Bgr jobs running",
				ref this._mediaSyncActivity);
		}
		else
		{
			// enable built-in sleep timer
			EndActivity(ref this._mediaSyncActivity);
		}

		if (states.Contains(SleepState.AppRunning))
		{
			BeginActivity(
				NSActivityOptions.SuddenTerminationDisabled | NSActivityOptions.Background,
				"Application running", 
				ref this._appRunningActivity);
		}
		else
		{
			// enable built-in sleep timer
			EndActivity(ref _appRunningActivity);
		}
	}

	/// <summary>
	/// Does nothing while a token is held, so a running activity keeps its original options and
	/// reason.
	/// </summary>
	private void BeginActivity(NSActivityOptions options, string reason, ref NSObject? activity)
	{
		if (activity == null)
		{
			activity = this._nsProcessInfo.BeginActivity(options, reason);
		}
	}

	private void EndActivity(ref NSObject? activity)
	{
		if (activity == null)
		{
			return;
		}

		this._nsProcessInfo.EndActivity(activity);
		activity.Dispose();
		activity = null;
	}
}
