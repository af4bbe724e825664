using UnityEngine;

namespace BelvoTo.UnityUtil
{
    public static class OpenUrlHelper
    {
        /// <summary>Opens the address in the system's browser; an empty address is ignored.</summary>
        public static void OpenUrl(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
            {
                Debug.LogWarning("OpenUrlHelper: no url to open");
                return;
            }
            Application.OpenURL(url);
        }
    }
}
