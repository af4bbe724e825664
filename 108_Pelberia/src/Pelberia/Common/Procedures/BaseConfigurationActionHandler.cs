using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    /// <summary>
    /// A Base class for configuration actions.
    /// </summary>
    public abstract class BaseConfigurationActionHandler
    {
        /// <summary>
        /// When true, the action is driven by UpdateProgress, and any configured Delay is skipped.
        /// </summary>
        public bool UseProgress;

        /// <summary>
        /// Id counter for generating unique IDs.
        /// </summary>
        private static int _handlerCounter = 0;

        /// <summary>
        /// Assigned once per instance from a static counter, so handlers get increasing numbers in
        /// creation order. The counter is not thread safe.
        /// </summary>
        private int _myHandlerCount = _handlerCounter++;

        /// <summary>
        /// Unique id of the generated number for current action.
        /// </summary>
        public int HandlerCount => _myHandlerCount;

        /// <summary>
        /// The configuration of the action to be handled.
        /// </summary>
        public ConfigurationAction Configuration { get; }

        /// <summary>
        /// Task completion source to wait for the action handler to be completed.
        /// </summary>
        /// <remarks>
        /// This action is needed to await for composite actions, e.g. MultiSimultaneousConfigurationAction.
        /// </remarks>
        protected TaskCompletionSource<bool> TaskCompletionSource = new TaskCompletionSource<bool>();

        /// <summary>
        /// Composites await this to know when the action has finished, with false meaning failure.
        /// </summary>
        public Task CompletedTask => TaskCompletionSource?.Task;

        /// <summary>
        /// A cancellation token if the playback has to abort / interrupt current playback though all those actions.
        /// </summary>
        protected CancellationToken FinishQuickly;

        /// <summary>
        /// Creates a new instance of <see cref="BaseConfigurationActionHandler"/>.
        /// </summary>
        /// <param name="configuration">The action configuration related with the action handler.</param>
        protected BaseConfigurationActionHandler(ConfigurationAction configuration)
        {
            Configuration = configuration;
        }

        /// <summary>
        /// Invokes the appropriated delegate depending on the current state of the puppeteering,
        /// i.e. normal, quick or simulate.
        /// </summary>
        /// <param name="procedurePlayer">The procedure player item.</param>
        public async void Invoke(ProcedurePlayer procedurePlayer, CancellationToken finishQuickly)
        {
            FinishQuickly = finishQuickly;

            // Delay is in seconds. It is skipped in Quick autoplay, and cancelling FinishQuickly
            // cuts it short, after which the action still runs.
            if (Configuration.Delay != null && procedurePlayer.IsAutoPlaying != ProcedurePlayer.AutoPlayMode.Quick && !UseProgress)
            {
                try
                {
                    await Task.Delay((int)(Configuration.Delay * 1000f), FinishQuickly);
                }
                catch (TaskCanceledException)
                {
                }
            }

            try
            {
                await InvokeAction(procedurePlayer);
            }
            catch (System.Exception e)
            {
                Debug.LogError($"Error invoking action: {Configuration.GetType()}");
                Debug.LogException(e);
                // Throws again if the handler already set a result before the exception.
                TaskCompletionSource.SetResult(false);
            }
        }

        protected abstract System.Threading.Tasks.Task InvokeAction(ProcedurePlayer procedurePlayer);

        public virtual void UpdateProgress(float progress, bool completeInstantly)
        {

        }

        public virtual string SilentExecute(ProcedurePlayer player, RevertRecord record, float progress)
        {
            Debug.LogError($"BaseConfigurationActionHandler version of SilentExecute called for type {GetType()}");
            return null;
        }
    }
}
