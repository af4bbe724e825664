/*
 * Runs a video configuration action inside a procedure. The handler finds the target object, takes
 * the AbstractVideoController on that object's first child, and hands playback to a
 * ProcedureVideoController. That controller's completion callback resolves the handler's task with
 * true. In progress-driven mode, UpdateProgress starts the video once the configured threshold is
 * reached. SilentExecute prepares the video without playing it and appends a revert action that
 * carries the clamped end time.
 */
using System.Threading.Tasks;
using Synergy.StateManager;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using UnityEngine.Video;
using BelvoTo.ContentSystem.Viewers;
using BelvoTo.Utilities;
using Debug = UnityEngine.Debug;
using Time = UnityEngine.Time;

namespace Pelberia.Common.Procedures
{
    /// <summary>
    /// Turns a PlayVideoConfigurationAction into playback on a target. Its task stays pending until
    /// the ProcedureVideoController reports completion.
    /// </summary>
    public class PlayVideoConfigurationHandler : BaseConfigurationActionHandler
    {
        public PlayVideoConfigurationAction Configuration;

        private ProcedurePlayer _procedurePlayer;
        private bool _progressActionFired;
        private ProcedureVideoController _videoController;
        
        public PlayVideoConfigurationHandler(PlayVideoConfigurationAction configuration) : base(configuration)
        {
            this.Configuration = configuration;
        }

        protected override async Task InvokeAction(ProcedurePlayer procedurePlayer)
        {
            // A missing target resolves the task with false instead of throwing, so the caller
            // sees a failed action rather than an exception.
            var target = procedurePlayer.ReferenceManager.GetGameObject(Configuration.Target, false);
            
            if (target == null)
            {
                Debug.LogError("[PlayVideoConfigurationHandler] Failed to find target " + Configuration.Target);
                TaskCompletionSource.SetResult(false);
                return;
            }

            AbstractVideoController abstractVideoController = null;
            // Only the first child is inspected. A target with no children, or whose first child
            // lacks the component, is treated as not being a video.
            if (target.transform.childCount > 0)
            {
                abstractVideoController = target.transform.GetChild(0).GetComponent<AbstractVideoController>();
            }

            if (abstractVideoController == null)
            {
                Debug.LogError("[PlayVideoConfigurationHandler] Failed to find AbstractVideoController. Target is not a video.");
                TaskCompletionSource.SetResult(false);
                return;
            }

            // The controller is kept in a field so UpdateProgress can start it later.
            // FinishQuickly and UseProgress decide whether playback is skipped, started at once,
            // or left waiting for progress.
            _videoController = ProcedureVideoController.Setup(target, abstractVideoController, 
                Configuration, procedurePlayer, FinishQuickly, UseProgress, () =>
            {
                Debug.Log("Completed videoconfigurationaction " + (_videoController?.transform?.GetInstanceID().ToString() ?? "NULL"));
                // This callback is invoked from ProcedureVideoController.End. That happens on
                // natural end, on a Stop action, in quick mode, or when the same target is set up
                // again.
                TaskCompletionSource.SetResult(true);
            });
        }

        public override void UpdateProgress(float progress, bool completeInstantly)
        {
            // The flag latches so the video starts once. For example, with a fire value of 0.5,
            // progress 0.3 does nothing, 0.5 starts the video, and a later 0.8 is ignored.
            if (_videoController != null && Configuration.OnProgressFireValue.HasValue &&
                progress >= Configuration.OnProgressFireValue.Value &&
                !_progressActionFired)
            {
                _videoController.StartVideo();
                _progressActionFired = true;
            }
        }
        
        private bool Quick()
        {
            return FinishQuickly.IsCancellationRequested || _procedurePlayer.IsAutoPlaying == ProcedurePlayer.AutoPlayMode.Quick || _procedurePlayer.IsAutoPlaying == ProcedurePlayer.AutoPlayMode.Simulate;
        }
        
        public override string SilentExecute(ProcedurePlayer player, RevertRecord record, float progress)
        {          
            // The local flag makes sure only one RevertVideo is added per call, even if the
            // prepare callback runs more than once.
            bool hasPrepared = false;
            var target = player.ReferenceManager.GetGameObject(Configuration.Target, true);
            if (target == null)
            {
               return "Target not valid";
            }
            
            AbstractVideoController abstractVideoController = null;
            if (target.transform.childCount > 0)
            {
                abstractVideoController = target.transform.GetChild(0).GetComponent<AbstractVideoController>();
            }

            if (abstractVideoController == null)
            {
                return "Target does not contain a video";
            }
            
            // The method returns null before this callback runs, so the rollback action is
            // appended to the record asynchronously once preparation finishes.
            abstractVideoController.SetPrepareCompleted(() =>
            {
                Debug.Log("Prepare Completed hasPrepared " + hasPrepared + " IsPrepared " + abstractVideoController.IsPrepared);

                if (hasPrepared)
                {
                    return;
                }
                
                
                hasPrepared = true;

                // The start time is discarded, and any error string is ignored here. Only the end
                // time, clamped to the video length, is used.
                ProcedureVideoController.GetValidStartAndEndTime(abstractVideoController, Configuration, out _, out double endTime);

                var backgroundImage = abstractVideoController.ThumbnailImage.gameObject;
                // The thumbnail's GameObject, the controller and the clamped end time are handed
                // to RevertVideo together.
                record.RollbackActions.Add(new RevertVideo(backgroundImage, abstractVideoController, endTime));
            });

            // The callback is registered before Prepare is called, so completion cannot be missed.
            abstractVideoController.Prepare();

            return null;
        }
        
    }
}
