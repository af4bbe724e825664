using System;
using System.IO;
using System.Linq;
using UnityEngine;

namespace BelvoTo.Utilities
{
    public static class FileUtil
    {
        /// <summary>The name with every character a file name may not hold replaced by '_'.</summary>
        public static string GetSafeFilename(string filename)
        {
            if (string.IsNullOrEmpty(filename)) return filename;
            char[] invalid = Path.GetInvalidFileNameChars().Concat(new[] { '<', '>', ':', '"', '/', '\\', '|', '?', '*' }).ToArray();
            return string.Join("_", filename.Split(invalid));
        }

        /// <summary>
        /// Moves the file if it exists. An existing target is replaced only with overwrite; with logErrors a
        /// missing source or a failed move is logged. Returns whether the file was moved.
        /// </summary>
        public static bool TryMoveFile(string sourcePath, string targetPath, bool overwrite, bool logErrors)
        {
            try
            {
                if (!File.Exists(sourcePath))
                {
                    if (logErrors) Debug.LogError($"FileUtil: cannot move {sourcePath}, it does not exist");
                    return false;
                }
                if (File.Exists(targetPath) && !overwrite)
                {
                    if (logErrors) Debug.LogError($"FileUtil: cannot move {sourcePath}, {targetPath} exists");
                    return false;
                }
                string directory = Path.GetDirectoryName(targetPath);
                if (!string.IsNullOrEmpty(directory)) Directory.CreateDirectory(directory);
                File.Move(sourcePath, targetPath, overwrite);
                return true;
            }
            catch (Exception e)
            {
                if (logErrors) Debug.LogException(e);
                return false;
            }
        }
    }
}
