/*
 * Creates a directory when it does not exist yet; existing ones are left untouched.
 */
using System.IO;

namespace Pelberia.Asset.DownloadClient
{
    public static class DirectorEx
    {
        public static void EnsureDirectory(string dir)
        {
            if (!Directory.Exists(dir))
                Directory.CreateDirectory(dir);
        }
    }
}
