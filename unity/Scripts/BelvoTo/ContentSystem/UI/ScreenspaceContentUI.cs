using UnityEngine;

namespace BelvoTo.ContentSystem.UI
{
    /// <summary>Marks a screen-space panel as content UI (see IContentUI).</summary>
    public class ScreenspaceContentUI : MonoBehaviour
    {
    }
}
