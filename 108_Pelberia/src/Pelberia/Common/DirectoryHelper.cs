/*
 * Recursively copies a directory tree, creating each target folder and overwriting files that
 * already exist at the target. A missing source returns without touching the target.
 */
using System.IO;

namespace Pelberia.Common
{
    public static class DirectoryHelper
    {
        public static void CopyAll(DirectoryInfo source, DirectoryInfo target)
        {
            if (!source.Exists)
                return;

            Directory.CreateDirectory(target.FullName);

            foreach (FileInfo file in source.GetFiles())
            {
                file.CopyTo(Path.Combine(target.FullName, file.Name), true);
            }

            foreach (DirectoryInfo subDirectory in source.GetDirectories())
            {
                DirectoryInfo nextTargetSubDir = target.CreateSubdirectory(subDirectory.Name);
                CopyAll(subDirectory, nextTargetSubDir);
            }
        }
    }
}
