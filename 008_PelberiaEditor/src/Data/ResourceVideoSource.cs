using Pelberia.Editor.Model.Interfaces;
using LanvaLix.Assets;
using LanvaLix.Editor;
using System;

namespace Pelberia.Editor.Data
{
    /// <summary>
    /// A resource-based video source
    /// </summary>
    public class ResourceVideoSource : IResourceMediaSource
    {
        protected readonly MediaFile _media;

        /// <summary>
        /// The location of the media file
        /// </summary>
        public Uri Location
        {
            get
            {
                var builder = new UriBuilder(_media.RemoteServer.TrimEnd('/'));
                if (_media.Game > 0)
                    builder.Path = builder.Path.TrimEnd('/') + $"/{_media.Game}";
                builder.Path = builder.Path.TrimEnd('/') + "/" + _media.FileName;
                return builder.Uri;
            }
        }

        /// <summary>
        /// The name of the relative video file
        /// </summary>
        public string FileName => Location.GetComponents(UriComponents.Path, UriFormat.UriEscaped)[(Location.GetComponents(UriComponents.Path, UriFormat.UriEscaped).LastIndexOf('/') + 1)..].ToLowerInvariant();

        /// <summary>
        /// Initialize a resource-based video source with a <see cref="MediaFile"/>
        /// </summary>
        /// <param name="source"></param>
        public ResourceVideoSource(MediaFile source)
        {
            _media = source;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            // Equality requires the exact same runtime type, so a derived class never equals its
            // base.
            if (obj.GetType() != GetType())
                return false;

            return Equals(obj as ResourceVideoSource);
        }

        public bool Equals(ResourceVideoSource other)
        {
            if (other == null)
                return false;

            // Equality rests on the absolute URI.
            return Location.AbsoluteUri == other.Location.AbsoluteUri;
        }

        public override int GetHashCode()
        {
            return Location.AbsoluteUri.GetHashCode();
        }

        /// <summary>
        /// Non-ResourceVideoSource media sources always compare unequal.
        /// </summary>
        public bool Equals(IMediaSource other)
        {
            return Equals((object)other);
        }
    }
}
