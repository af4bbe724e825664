using UnityEngine.UI;

namespace Common.CVI
{
    /// <summary>The scroll view of the app's UI kit.</summary>
    public class SynergyScrollRect : ScrollRect
    {
    }
}
