/*
 * Returns the looked-up resource, or the key itself when the manager is null or the resource is
 * missing or empty.
 */
using System.Resources;

namespace Pelberia.Baseball.Model.Base.Localization
{
    public static class ResourceManagerExtensions
    {
        public static string SafeGetString(this ResourceManager resourceManager, string key)
        {
            string result = resourceManager?.GetString(key);
            return string.IsNullOrEmpty(result) ? key : result;
        }
    }
}
