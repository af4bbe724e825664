/*
 * Builds a playback URI for a MediaFile, optionally moved onto a delivery host, and compares
 * sources by the absolute form of that URI, so any resource source pointing at the same address
 * counts as equal; hashing uses the same string, so hashes agree with equality.
 */
using Pelberia.Editor.Model.Interfaces;
using LanvaLix.Assets;
using System;

namespace Pelberia.Editor.Data
{
    /// <summary>
    /// A dynamic cut resource-based media source
    /// </summary>
    public class DynamicCutVideoSource : IResourceMediaSource
    {
        /// <summary>
        /// Shared with DynamicCutSegmentVideoSource, which reads its fields to copy the file with
        /// new timings.
        /// </summary>
        protected readonly MediaFile _media;
        private readonly string _deliveryHost;

        /// <inheritdoc cref="IResourceMediaSource.Location"/>
        public Uri Location
        {
            get
            {
                // The host comes from the delivery host when one is given, else from RemoteServer;
                // only the path is taken from RemoteServer, so RemoteServer must parse as an
                // absolute URI either way.
                var builder = new UriBuilder(_deliveryHost?.TrimEnd('/') ?? _media.RemoteServer.TrimEnd('/'));
                builder.Path = new Uri(_media.RemoteServer).GetComponents(UriComponents.Path, UriFormat.UriEscaped);
                // The check ignores case. A path such as /media/a has FileName appended directly
                // with no separator added, or /clip.mp4 when FileName is null, giving
                // /media/a/clip.mp4.
                if (!builder.Path.ToLower().EndsWith(".mp4"))
                    builder.Path = builder.Path + (_media.FileName ?? "/clip.mp4");
                return builder.Uri;
            }
        }

        public string FileName => _media.FileName;

        /// <summary>
        /// Initialize a resource-based media source with <see cref="MediaFile"/> and delivery host
        /// </summary>
        /// <param name="source"></param>
        public DynamicCutVideoSource(MediaFile source, string deliveryHost)
        {
            _media = source;
            _deliveryHost = deliveryHost;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            // Sources of the same runtime type compare their recomputed Locations.
            if (obj.GetType() == GetType())
                return Equals(obj as DynamicCutVideoSource);

            // Any other resource source counts as equal when its absolute URI matches, so types
            // may differ.
            return Equals(obj as IResourceMediaSource);
        }

        public bool Equals(DynamicCutVideoSource other)
        {
            if (other == null)
                return false;

            return Location.AbsoluteUri == other.Location.AbsoluteUri;
        }

        public bool Equals(IResourceMediaSource other)
        {
            if (other == null)
                return false;

            return Location.AbsoluteUri == other.Location.AbsoluteUri;
        }

        public bool Equals(IMediaSource other)
        {
            return Equals((object)other);
        }

        public override int GetHashCode()
        {
            return Location.AbsoluteUri.GetHashCode();
        }
    }
}
