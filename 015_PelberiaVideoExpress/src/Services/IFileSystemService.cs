/*
 * File system contract for picking files under a named extension filter, optionally checking they
 * can be read, and opening folders.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Pelberia.VideoExpress.Services
{
    public interface IFileSystemService
    {
        Task<string[]> OpenFiles(bool verifyFilesCanBeOpenedForRead, string filterName, List<string> filterExtensions);
        void OpenFolder(string path);
    }
}
