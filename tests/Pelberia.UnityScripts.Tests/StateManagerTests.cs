/*
 * Checks the state manager's rules on small state types declared next to each test. A state
 * awaited before it exists is handed over once it is published. A subscriber is called on
 * subscribing and on real changes, and is called once for changes made together. A field locked by
 * several keys stays locked while any key holds it.
 */
using System.Threading.Tasks;
using Synergy.StateManager;

namespace Pelberia.UnityScripts.Tests
{
    /// <summary>
    /// The state rules the app's scripts rest on: a published state reaches the scripts that wait
    /// for it, and its fields' changes reach the scripts subscribed to them. Each test has state
    /// types of its own, since the state manager is shared.
    /// </summary>
    public class StateManagerTests
    {
        private class AwaitedState : StateHolder<AwaitedState>
        {
            public StateField<int> Count = new StateField<int>(1);
        }

        [Fact]
        public async Task AScriptAwaitingAStateGetsItWhenItIsPublished()
        {
            // Both the task and the callback are set up before any AwaitedState exists, so they
            // can only complete on a publish.
            var waiting = SynergyStateManager.GetSingletonAsync<AwaitedState>(this);
            int waitedFor = 0;
            SynergyStateManager.WaitForSingleton<AwaitedState>(this, () => waitedFor++);
            Assert.False(waiting.IsCompleted);
            Assert.Null(SynergyStateManager.GetSingleton<AwaitedState>(expectedToExist: false));

            var state = new AwaitedState();
            state.Publish();
            // A second state of the same type is published after the first; the task must still
            // yield the first, and the callback must have run once.
            new AwaitedState().Publish();

            Assert.Same(state, await waiting);
            Assert.Equal(1, waitedFor);
        }

        private class LoginState : StateHolder<LoginState>
        {
            public StateField<string> Name = new StateField<string>("");
            public StateField<bool> LoggedIn = new StateField<bool>(false);
            public StateField<string> Error = new StateField<string>();
        }

        [Fact]
        public void ASubscriberStartsFromTheCurrentValueAndHearsEachChange()
        {
            var state = new LoginState();
            var seen = new System.Collections.Generic.List<string>();
            // Subscribing calls the callback at once with the current value "", which is the first
            // entry expected in seen.
            SynergyStateManager.Subscribe(this, () => seen.Add(state.Name.Value), state.Name);
            int errors = 0;
            // Error has no starting value and is expected to call only on its one Set, giving
            // errors = 1.
            SynergyStateManager.Subscribe(this, () => errors++, state.Error);

            state.Name.Set("ann");
            // Setting the same value again calls no one, while the true argument forces the call,
            // so seen gets "ann" twice, not three times.
            state.Name.Set("ann");
            state.Name.Set("ann", true);
            state.Error.Set("wrong password");

            Assert.Equal(new[] { "", "ann", "ann" }, seen);
            Assert.Equal(1, errors);

            SynergyStateManager.ClearAllSubscriptions(this);
            state.Name.Set("bob");
            // After ClearAllSubscriptions the "bob" change reaches no callback, so seen keeps its
            // 3 entries.
            Assert.Equal(3, seen.Count);
        }

        [Fact]
        public void ChangesMadeAsOneReachASubscriberOnceWithAllOfThem()
        {
            var state = new LoginState();
            var seen = new System.Collections.Generic.List<(string, bool)>();
            SynergyStateManager.Subscribe(this, () => seen.Add((state.Name.Value, state.LoggedIn.Value)), state.Name, state.LoggedIn);
            // The call made on subscribing is cleared, so only the batched changes are counted.
            seen.Clear();

            SynergyStateManager.CallbackAsOne(() =>
            {
                state.Name.Set("ann");
                state.LoggedIn.Set(true);
                // Inside CallbackAsOne the sets call no one yet; afterwards one call sees both new
                // values.
                Assert.Empty(seen);
            });

            Assert.Equal(new[] { ("ann", true) }, seen);
        }

        [Fact]
        public void ALockedFieldStaysLockedUntilTheLastKeyLetsGo()
        {
            var field = new AggregatedLockedStateField();
            var menu = field.CreateKey();
            var dialog = field.CreateKey();

            field.LockForKey(menu);
            field.LockForKey(dialog);
            field.UnlockForKey(menu);
            // With the dialog's key still locked, unlocking the menu's key leaves the value true.
            Assert.True(field.Value);

            field.UnlockForKey(dialog);
            Assert.False(field.Value);
        }
    }
}
