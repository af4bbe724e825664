using UnityEngine;

namespace BelvoTo.ContentSystem.GenericBrowser
{
    /// <summary>
    /// An entry of a browser's list: the size its tile takes and the lower-case text a search
    /// matches against.
    /// </summary>
    public abstract class BaseDataEntry
    {
        public Vector2 Size;
        public string SearchString = "";

        public virtual void Init(Vector2 size)
        {
            Size = size;
        }

        /// <summary>
        /// Tells entries apart when a list is refreshed; an entry without search text (a meeting's) is one of its own.
        /// </summary>
        public virtual string GetUniqueId()
        {
            return string.IsNullOrEmpty(SearchString) ? "entry " + System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this) : SearchString;
        }

        /// <summary>
        /// Whether the entry is content of the workspace (not a button or heading).
        /// </summary>
        public virtual bool CountsAsContent => true;
    }
}
