using System;
using System.Threading.Tasks;
using BelvoTo.InternalBackend;
using UnityEngine;

namespace BelvoTo.ContentSystem.Viewers
{
    /// <summary>A portal to another space: its frame, and the space it leads to, which clicking it asks to go to.</summary>
    public class PortalViewer : ContentViewerBase
    {
        [SerializeField] private GameObject _portalFrame;

        public GameObject PortalFrame => _portalFrame;

        /// <summary>The portal knows its destination (the space file).</summary>
        public event Action<BackendFileInfo> OnPortalSetupEvent;
        /// <summary>The user clicked the portal to go to its destination.</summary>
        public event Action<BackendFileInfo, string> OnPortalClickedEvent;

        public override Task<(bool, SynergyHttpError)> LoadContentAsync()
        {
            OnPortalSetupEvent?.Invoke(_fileInfo);
            return Task.FromResult((true, (SynergyHttpError)null));
        }

        public void Click()
        {
            OnPortalClickedEvent?.Invoke(_fileInfo, _fileName);
        }

        public override bool Is3DViewer() => true;
    }
}
