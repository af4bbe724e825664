/*
 * Runs a wait step of a procedure: Start picks what to wait for, and Finish blocks until that wait
 * is done. Completion is signalled through a TaskCompletionSource that MarkComplete sets. It is
 * set after a timed delay, on the voice guidance ClipFinished event, when the voice wait token is
 * cancelled, or at once under quick auto-play or an already cancelled finishQuickly token. Finish
 * cancels any pending delay in quick auto-play and then awaits completion unless only cleanup is
 * asked for. Start must run first, because Finish skips the wait while _completion is null.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Synergy.SynergyAppState;

namespace Pelberia.Common.Procedures
{
    public class WaitOperationHandler : BaseOperationHandler
    {
        public WaitOperation Operation;
        private CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// A new source is made on each Start; SetResult throws if the task has already completed,
        /// so each wait path calls MarkComplete once.
        /// </summary>
        private TaskCompletionSource<bool> _completion;
        private CancellationTokenRegistration _cancellationVoiceWaitRegistration;

        public WaitOperationHandler(WaitOperation operation) : base(operation)
        {
            Operation=operation;
        }

        public override async Task Start(ProcedurePlayer procedurePlayer, CancellationToken finishQuickly)
        {
            Debug.Log("Start Wait Operation ");
            _completion = new TaskCompletionSource<bool>();
            Debug.Log("WaitOperation Start");
            await base.Start(procedurePlayer, finishQuickly);
            // An unset WaitFor defaults to Duration when a Duration value exists, and otherwise to
            // VoiceGuidance.
            Operation.WaitFor = Operation.WaitFor??(Operation.Duration.HasValue? WaitOperation.WaitType.Duration: WaitOperation.WaitType.VoiceGuidance);
            Debug.Log("Starting op wait "+Operation.WaitFor);
            // Quick auto-play or an already cancelled token completes the wait at once;
            // RequestFinish is sent only when FinishAction is GoToNextEventStep.
            if (procedurePlayer.IsAutoPlaying == ProcedurePlayer.AutoPlayMode.Quick
                || finishQuickly.IsCancellationRequested)
            {
                _cancellationTokenSource = null;
                MarkComplete();
                if (Operation.FinishAction == Pelberia.Common.Procedures.Operation.OperationFinishAction.GoToNextEventStep)
                {
                    RequestFinish(true);
                }
                return;
            }
            switch (Operation.WaitFor)
            {
                case WaitOperation.WaitType.VoiceGuidance:

                    // When no voice is playing or loading, the wait completes immediately rather
                    // than waiting for a ClipFinished event.
                    if(procedurePlayer.VoiceGuidancePlayer.IsPlayingOrLoading)
                    {                         
                        Debug.Log(" id "+Operation.ID+ "Waiting for voice guidance");
                        _cancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(FinishStartQuickly);
                        procedurePlayer.VoiceGuidancePlayer.ClipFinished += OnVoiceGuidanceClipFinished;
                        // Cancelling the linked token runs OnVoiceWaitCanceled, which completes
                        // the wait the same way a finished clip does.
                        _cancellationVoiceWaitRegistration =_cancellationTokenSource.Token.Register(OnVoiceWaitCanceled);
                    }else{
                        Debug.Log(" id "+Operation.ID+ "No voice playing. Don't wait");
                        MarkComplete();
                    }
                    break;
                case WaitOperation.WaitType.Duration:
                    if (procedurePlayer.IsAutoPlaying == ProcedurePlayer.AutoPlayMode.Quick)
                    {
                        await WaitForDuration(finishQuickly,false);
                    }
                    else
                    {
                        // The default FinishAction uses legacy mode, which only marks completion;
                        // any other action also calls RequestFinish(true) after the delay.
                        if (Operation.FinishAction == default(Pelberia.Common.Procedures.Operation.OperationFinishAction)) {
                            await WaitForDuration(finishQuickly);
                        }
                        else
                        {
                            await WaitForDuration(finishQuickly,false);
                        }
                    }
                    break;
                default:
                    _cancellationTokenSource = null;
                    MarkComplete();
                    // The unknown wait type is marked complete before throwing, so a later Finish
                    // does not block on it.
                    throw new ArgumentOutOfRangeException();                   

            }
        }

        private async Task WaitForDuration(CancellationToken finishQuickly,bool legacyMode=true)
        {
            _cancellationTokenSource =
                CancellationTokenSource.CreateLinkedTokenSource(finishQuickly);

            try
            {
                // The delay in milliseconds is Duration times 1000, at least 1, capped at
                // int.MaxValue, and 1000 when Duration is null; for example, 2.5 gives 2500.
                int delay = (int)Math.Min(int.MaxValue, (double)Mathf.Max(
                    1f,
                    1000*(Operation.Duration??1f)
                ));
                Debug.Log("Id "+ Operation.ID +" Waiting for duration "+delay+"early cancel? "+ finishQuickly.IsCancellationRequested+", "+_cancellationTokenSource.IsCancellationRequested);
                await Task.Delay(delay, _cancellationTokenSource.Token);
                Debug.Log("Id "+ Operation.ID +" full wait");

            }
            catch (TaskCanceledException)
            {
                Debug.Log("Id "+ Operation.ID +" early cancel ");
            }
            _cancellationTokenSource.Dispose();
            _cancellationTokenSource = null;
            MarkComplete();
            if (!legacyMode)
            {
                RequestFinish(true);
            }
        }

        private void OnVoiceWaitCanceled()
        {
            // This path and OnVoiceGuidanceClipFinished both drop the registration and the event
            // subscription before completing, so later clips do not complete the wait again.
            _cancellationVoiceWaitRegistration.Dispose();
            Player.VoiceGuidancePlayer.ClipFinished -= OnVoiceGuidanceClipFinished;
            MarkComplete();
        }

        private void OnVoiceGuidanceClipFinished()
        {
            _cancellationVoiceWaitRegistration.Dispose();
            Player.VoiceGuidancePlayer.ClipFinished -= OnVoiceGuidanceClipFinished;
            MarkComplete();
        }

        // Call this when the wait conditions are met

        private void MarkComplete()
        {
            Debug.Log("Operation marked complete"+Operation.WaitFor);
            _completion.SetResult(true);
        }

        public override async Task Finish(PlatformState.Type platform, bool onlyCleanup, CancellationToken cancellationToken)
        {
            
            // In quick auto-play, cancelling the pending delay lets the await below finish without
            // waiting out the full duration.
            if (Player.IsAutoPlaying == ProcedurePlayer.AutoPlayMode.Quick )
            {
                _cancellationTokenSource?.Cancel();
             
            }

            // When onlyCleanup is set, the wait is skipped and only the base cleanup runs.
            if(_completion!=null && !onlyCleanup){
                    await _completion.Task;
                    Debug.Log(" Got completion  of operation "+Operation.GetType());
            }
            await base.Finish(platform, onlyCleanup, cancellationToken);
        }

        public override void SilentExecuteMainBody(ProcedurePlayer player)
        {
        }
    }
}
