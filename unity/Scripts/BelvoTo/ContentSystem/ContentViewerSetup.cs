using System.Collections.Generic;
using System.Linq;
using BelvoTo.ContentSystem.DataManagement;
using BelvoTo.InternalBackend;
using UnityEngine;

namespace BelvoTo.ContentSystem
{
    /// <summary>
    /// A viewer as its space keeps it: the content it shows, its id, where it stands, and whether it
    /// is locked in place or part of the environment. Subclasses add what their kind of viewer keeps.
    /// </summary>
    public class ContentViewerSetup
    {
        public string UniqueId;
        public string Title;
        public List<ContentSetup> ContentSetups = new List<ContentSetup>();
        public Vector3 Position;
        public Vector3 Rotation;
        public Vector3 Scale = Vector3.one;
        public bool LockedState;
        public bool EnvironmentLocked;

        /// <summary>The content kind the setup shows: its first file's.</summary>
        public virtual ContentType GetContentType() => FileUtilities.GetContentTypeFromFileInfo(ContentSetups.FirstOrDefault()?.File);

        /// <summary>A new viewer setup for a workspace file, of the kind its content needs.</summary>
        public static ContentViewerSetup WrapBackendFileInfo(BackendFileInfo fileInfo)
        {
            var contentType = FileUtilities.GetContentTypeFromFileInfo(fileInfo);
            ContentViewerSetup setup = contentType switch
            {
                ContentType.Procedure => new ProcedureViewerSetup(),
                ContentType.Model => new ModelViewerSetup(),
                ContentType.Measurement => new BelvoTo.Utilities.MeasurementViewerSetup
                {
                    // The viewer id the other end names it by.
                    UniqueId = fileInfo.id?.StartsWith(ContentSpaceManager.MeasurementFileIdPrefix) == true ? fileInfo.id.Substring(ContentSpaceManager.MeasurementFileIdPrefix.Length) : null,
                    LinkedViewerIds = fileInfo.FileReferences ?? new List<string>(),
                    AxisLock = fileInfo.Payload,
                },
                _ => new ContentViewerSetup(),
            };
            setup.Title = fileInfo?.GetDisplayTitle();
            setup.ContentSetups.Add(new ContentSetup { File = fileInfo, Title = setup.Title });
            return setup;
        }
    }
}
