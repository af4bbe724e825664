/*
 * Two JSON editor options: a read-only display format and which children get selected.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace Pelberia.Common.JsonEditor
{
    [UsedImplicitly]
    public enum CustomReadOnlyFormat
    {
        None,
        Memory,
    }

    [UsedImplicitly]
    public enum ChildSelectMode
    {
        None,
        OnlyNew,
        All,
    }
}
