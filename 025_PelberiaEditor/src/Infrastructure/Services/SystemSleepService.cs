/*
 * Tracks which activities need which sleep states and, after every change, sends the platform
 * handler the distinct set of states still in use, all under one lock.
 */
using System.Collections.Generic;
using System.Linq;

namespace Pelberia.Editor.Infrastructure.Services;

public class SystemSleepService(ISystemSleepPlatformHandler systemSleepPlatformHandler) : ISystemSleepService
{
	private readonly HashSet<ActivityKey> _state = new HashSet<ActivityKey>();
	private readonly object _stateSync = new object();
    
	public void RegisterActivity(SleepState state, string activityKey)
	{
		lock (_stateSync)
		{
			// Record equality makes a repeated state and key pair a no-op, so one unregister call
			// removes it.
			_state.Add(new ActivityKey(state, activityKey));
			PublishStates();
		}
	}

	public void UnregisterActivity(SleepState state, string activityKey)
	{
		lock (_stateSync)
		{
			_state.Remove(new ActivityKey(state, activityKey));
			PublishStates();
		}
	}

	private void PublishStates()
	{
		// The full current set is sent each time; when no activities remain, an empty array is
		// sent.
		systemSleepPlatformHandler.SetSleepState(_state.Select(s => s.State).Distinct().ToArray());
	}

	private record ActivityKey(SleepState State, string ActivityName);
}
