/*
 * Base entry data holding the title of a single UI element; it sets the size through the base Init
 * and reports itself as not counting as content.
 */
#region Usings

using System.Runtime.InteropServices.ComTypes;
using UnityEngine;
using UnityEngine.Events;
using BelvoTo.ContentSystem.GenericBrowser;
using BelvoTo.InternalBackend;

#endregion

namespace Pelberia.Common
{
    public class SingleElementData : BaseDataEntry
    {
        public string Title = "";

        public virtual void Init(Vector2 size, string title)
        {
            base.Init(size);
            Title = title;
        }

        public override bool CountsAsContent => false;
    }
}
