using Pelberia.Editor.Model.Interfaces;
using LanvaLix.Editor;
using System;

namespace Pelberia.Editor.Data
{
    /// <summary>
    /// A file-based media source
    /// </summary>
    public class ResourceMediaSource : MediaSourceEx, IResourceMediaSource
    {
        /// <summary>
        /// The location of the media source
        /// </summary>
        public Uri Location { get; protected set; }

        /// <summary>
        /// The name of the relative video file
        /// </summary>
        public string FileName => Location.GetComponents(UriComponents.Path, UriFormat.UriEscaped)[(Location.GetComponents(UriComponents.Path, UriFormat.UriEscaped).LastIndexOf('/') + 1)..].ToLowerInvariant();

        /// <summary>
        /// The file extension of the relative file
        /// </summary>
        protected string FileExtension => FileName?[(FileName.LastIndexOf('.') + 1)..].ToLower();

        /// <summary>
        /// Initialize a file-based media source with a <see cref="MediaSource"/>
        /// </summary>
        /// <param name="source"></param>
        public ResourceMediaSource(MediaSource source)
        {
            SourceType = source.SourceType;
            // A non-absolute identifier leaves Location null, and FileName then throws.
            if (Uri.TryCreate(source.MediaIdentifier, UriKind.Absolute, out Uri uri))
            {
                Location = uri;
            }
            MediaIdentifier = source.MediaIdentifier;
        }

        /// <summary>
        /// Initialize a file-based media source with a <see cref="System.Uri"/>
        /// </summary>
        /// <param name="uri"></param>
        public ResourceMediaSource(Uri uri)
        {
            Location = uri;
            SourceType = MediaSourceType.File;
            MediaIdentifier = uri.AbsoluteUri;
        }

        /// <summary>
        /// Only an "mp4" extension counts as File; any other extension, including a stored File
        /// with another extension, is written back as Image. A relative identifier keeps its type.
        /// </summary>
        public override MediaSourceBase AsBase()
        {
            return new MediaSourceBase()
            {
                SourceType = Location == null ? SourceType : FileExtension == "mp4" ? MediaSourceType.File : MediaSourceType.Image,
                MediaIdentifier = Location?.AbsoluteUri ?? MediaIdentifier
            };
        }
    }
}
