using System;
using System.Collections.Generic;
using System.Linq;
using BelvoTo.ContentSystem.Viewers;
using BelvoTo.InternalBackend;
using Synergy.SynergyAppState;
using UnityEngine;

namespace BelvoTo.ContentSystem
{
    /// <summary>
    /// The space that is loaded: its file and setup, its environment and the viewers placed in it,
    /// and how it is anchored in a physical room.
    /// </summary>
    public class ContentSpace
    {
        private readonly List<IContentViewer> _permanentViewers = new List<IContentViewer>();
        private readonly List<IContentViewer> _environmentViewers = new List<IContentViewer>();
        private readonly ContentSpaceSetup _setup;

        public event Action<IContentViewer, ViewerCategory> OnContentViewerAdded;
        public event Action<IContentViewer> OnContentViewerDestroyed;

        public ContentSpace(BackendFileInfo spaceFile, ContentSpaceSetup setup)
        {
            SpaceFile = spaceFile;
            _setup = setup ?? new ContentSpaceSetup();
            IsARSpace = _setup.IsAR;
            IsQrSpace = _setup.IsQrSpace;
            QrCodeType = _setup.QrCodeType;
            FloorOffset = _setup.FloorOffset;
        }

        /// <summary>Where the space sits in the scene: its viewers are placed under it, and a physical space is anchored by moving it.</summary>
        public Transform transform { get; internal set; }

        /// <summary>The space's file in the workspace; null for a space not saved yet.</summary>
        public BackendFileInfo SpaceFile { get; set; }
        public string Title
        {
            get => _setup.Title ?? SpaceFile?.GetDisplayTitle();
            set => _setup.Title = value;
        }
        public bool IsARSpace { get; set; }
        public bool IsQrSpace { get; set; }
        public ContentSpaceSetup.EQrCodeType QrCodeType { get; set; }
        /// <summary>A space laid over a physical room: AR, or anchored by a QR code.</summary>
        public bool IsPhysicalSpace => IsARSpace || IsQrSpace;
        /// <summary>Set once the space has been aligned with the room again after loading.</summary>
        public bool ReAligned { get; set; }
        /// <summary>How far the room's floor is below the space's origin, in metres.</summary>
        public float FloorOffset { get; set; }
        public EnvironmentSettings EnvironmentSettings
        {
            get => _setup.EnvironmentSettings ??= EnvironmentSettings.DefaultEnvironmentSettings;
            set => _setup.EnvironmentSettings = value;
        }
        public BackendFileInfo Environment => _setup.Environment;

        public List<IContentViewer> GetPermanentViewers() => _permanentViewers.ToList();

        public List<IContentViewer> GetEnvironmentViewers() => _environmentViewers.ToList();

        /// <summary>The files of the space's scenarios (its saved variants), none when it has none.</summary>
        public List<BackendFileInfo> GetScenarioFiles() => new List<BackendFileInfo>();

        public void AddViewer(IContentViewer viewer, ViewerCategory category)
        {
            var list = category == ViewerCategory.Environment ? _environmentViewers : _permanentViewers;
            if (!list.Contains(viewer))
            {
                list.Add(viewer);
                OnContentViewerAdded?.Invoke(viewer, category);
            }
        }

        public void RemoveViewer(IContentViewer viewer)
        {
            if (_permanentViewers.Remove(viewer) | _environmentViewers.Remove(viewer))
            {
                OnContentViewerDestroyed?.Invoke(viewer);
            }
        }

        /// <summary>The viewers the space's file places in it, to spawn when it loads.</summary>
        internal List<ContentViewerSetup> GetContentSpaceSetupViewers() => (_setup.Viewers ?? new List<ContentViewerSetup>()).ToList();

        /// <summary>The space's setup as it stands now: its viewers with their places and settings.</summary>
        public ContentSpaceSetup GetContentSpaceSetup()
        {
            _setup.IsAR = IsARSpace;
            _setup.IsQrSpace = IsQrSpace;
            _setup.QrCodeType = QrCodeType;
            _setup.FloorOffset = FloorOffset;
            _setup.Viewers = _permanentViewers.Select(viewer => viewer.GenerateSetupBasedOnInputFields()).Where(setup => setup != null).ToList();
            return _setup;
        }

        /// <summary>The box around the active space's environment; false without one.</summary>
        public static bool GetContentBounds(out Bounds bounds)
        {
            bounds = default;
            var space = ContentSpaceManager.SafeInstance?.ActiveContentSpace;
            var renderers = space?._environmentViewers.Select(v => v.GetTransform()).Where(t => t != null)
                .SelectMany(t => t.GetComponentsInChildren<Renderer>()).ToList();
            if (renderers == null || renderers.Count == 0)
            {
                return false;
            }
            bounds = renderers[0].bounds;
            foreach (var renderer in renderers.Skip(1))
            {
                bounds.Encapsulate(renderer.bounds);
            }
            return true;
        }

        /// <summary>Whether a model of the given size fits in the room; if not, the message says why.</summary>
        public static bool CanModelFitInRoom(Bounds modelBounds, Bounds roomBounds, out string message)
        {
            var model = modelBounds.size;
            var room = roomBounds.size;
            if (model.x <= room.x && model.y <= room.y && model.z <= room.z)
            {
                message = null;
                return true;
            }
            message = $"The model ({model.x:0.#} x {model.y:0.#} x {model.z:0.#} m) is larger than the room ({room.x:0.#} x {room.y:0.#} x {room.z:0.#} m).";
            return false;
        }
    }
}
