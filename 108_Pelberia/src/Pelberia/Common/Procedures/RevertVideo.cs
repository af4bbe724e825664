using UnityEngine;
using BelvoTo.ContentSystem.Viewers;

namespace Pelberia.Common.Procedures
{
    /// <summary>
    /// Revert action for executing the video edit operation. This needs to truncate the video to the end
    /// operation and restore its UI state on revert.
    /// </summary>
    public class RevertVideo : RevertAction
    {
        private GameObject _thumbnail;
        private AbstractVideoController _abstractVideoController;
        private bool _thumbnailState;
        private double _videoTime;

        public RevertVideo(GameObject thumbnail, AbstractVideoController abstractVideoController, double endTime)
        {
            _thumbnail = thumbnail;
            _abstractVideoController = abstractVideoController;
            _thumbnailState = thumbnail.activeSelf;
            _videoTime = _abstractVideoController.CurrentTimeInSeconds;
            // The constructor applies the edit as well: it jumps the video to endTime and hides
            // the thumbnail once the old state is saved.
            _abstractVideoController.SetTime(endTime);
            _thumbnail.SetActive(false);
        }

        public override void Revert(ProcedurePlayer player)
        {
            // Revert restores the saved time and thumbnail state; it assumes neither object was
            // destroyed in between.
            _abstractVideoController.SetTime(_videoTime);
            _thumbnail.SetActive(_thumbnailState);
        }
    }
}
