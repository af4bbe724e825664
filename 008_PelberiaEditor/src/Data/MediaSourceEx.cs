/*
 * Gives derived sources an overridable AsBase step; the implicit conversion to MediaSource calls
 * it and then goes through MediaSourceBase's own implicit conversion.
 */
using Pelberia.Editor.Model.Interfaces;
using LanvaLix.Editor;
using System;

namespace Pelberia.Editor.Data
{
    public class MediaSourceEx : MediaSourceBase
    {
        public virtual MediaSourceBase AsBase()
        {
            return null;
        }

        /// <summary>
        /// Convert a MediaSourceEx to MediaSource
        /// </summary>
        /// <param name="mediaSourceEx">source</param>
        public static implicit operator MediaSource(MediaSourceEx mediaSourceEx)
        {
            return mediaSourceEx.AsBase();
        }
    }
}
