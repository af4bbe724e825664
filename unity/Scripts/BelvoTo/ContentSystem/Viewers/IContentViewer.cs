using System.Collections.Generic;
using UnityEngine;

namespace BelvoTo.ContentSystem.Viewers
{
    /// <summary>A piece of content placed in a space, as the space and its lists see it.</summary>
    public interface IContentViewer
    {
        /// <summary>The id the viewer has in the space, the same for every player.</summary>
        string UniqueID { get; }
        /// <summary>The name the viewer is shown by, where it gives one itself; null else.</summary>
        FormattedDisplayState FormattedDisplayState { get; }
        List<ContentSetup> GetContentSetups();
        ContentType GetContentType();
        ContentViewerSetup GetContentViewerSetup();
        /// <summary>The viewer's setup as it stands now (its place and settings), to be saved or sent.</summary>
        ContentViewerSetup GenerateSetupBasedOnInputFields();
        Transform GetTransform();
        void LockViewer(bool locked);
        void DestroyViewer(bool removeForAll = true);
    }

    /// <summary>The name a viewer shows for itself, which may change.</summary>
    public class FormattedDisplayState
    {
        public global::Synergy.StateManager.StateField<string> FormattedDisplayName = new global::Synergy.StateManager.StateField<string>(null, nameof(FormattedDisplayName));
    }
}
