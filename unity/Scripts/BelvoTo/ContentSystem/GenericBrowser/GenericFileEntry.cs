using BelvoTo.InternalBackend;
using UnityEngine;

namespace BelvoTo.ContentSystem.GenericBrowser
{
    /// <summary>
    /// An entry of a browser that lists files: the file's information, and the text a search
    /// matches against, which each kind of entry builds from it.
    /// </summary>
    public abstract class GenericFileEntry : BaseDataEntry
    {
        public BackendFileInfo FileInfo { get; private set; }

        public void Init(BackendFileInfo fileInfo, Vector2 size)
        {
            Init(size);
            FileInfo = fileInfo;
            BuildSearchString();
        }

        public override string GetUniqueId()
        {
            return FileInfo?.id ?? base.GetUniqueId();
        }

        protected abstract void BuildSearchString();
    }
}
