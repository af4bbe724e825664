/*
 * Lets a path string create its own directory through the given IPathHelper.
 */
using Pelberia.Data.Local;

namespace Pelberia.Data.Local
{
    static class PathExtensions
    {
        public static void EnsureDirectoryExists(this string path, IPathHelper pathHelper)
        {
            pathHelper.CreateDirectory(path);
        }
    }
}
