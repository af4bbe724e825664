/*
 * Strips each character that Path.GetInvalidFileNameChars reports for the current platform, one
 * Replace per character, and returns the shortened name.
 */
using System.IO;
using Pelberia;

namespace TelvaRia.Core.Utilities
{
    public static class FilesHelper
    {
        public static string RemoveInvalidFileNameChars(string fileName)
        {
            Helpers.DoNow(Path.GetInvalidFileNameChars(), invalidChar => fileName = fileName.Replace(invalidChar.ToString(), string.Empty));

            return fileName;
        }
    }
}
