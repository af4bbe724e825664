/*
 * Maps a host, share and location under a configured root directory to a master.m3u8 playlist on
 * disk and creates a file-system context for the directory holding it. The three-part overload
 * builds the path and rejects anything that resolves outside the root. It then hands the path to
 * the single-path overload, which checks the file name.
 */
using System;
using System.IO;
using Pelberia.Vid.Vmp4Net.Core.Abstractions;

namespace Pelberia.Vid.Vmp4Net.Core
{
    public class HlsContextFactoryFileSystem : IHlsContextFactory
    {
        private readonly string _rootPath;

        public HlsContextFactoryFileSystem(HlsContextFactoryFileSystemOptions options)
        {
            // Root is required at construction, so a null or empty value fails here.
            if (string.IsNullOrEmpty(options.RootPath))
            {
                throw new ArgumentException("Options RootPath is required", nameof(options));
            }

            _rootPath = options.RootPath;
        }
        

        public IHlsContext CreateContext(string host, string share, string location)
        {
            if (string.IsNullOrEmpty(_rootPath))
            {
                throw new InvalidOperationException("Root path is not set");
            }

            // Path.Combine drops earlier parts when a later one is rooted, and ".." segments can
            // climb upward; the root check below catches both.
            var m3U8Path = Path.Combine(_rootPath, host, share, location);
            if (!IsInsideRoot(m3U8Path))
            {
                throw new ArgumentException("Location must stay within the root path", nameof(location));
            }

            return CreateContext(m3U8Path);
        }

        private bool IsInsideRoot(string path)
        {
            var fullRoot = Path.GetFullPath(_rootPath);
            // The trailing separator keeps a sibling such as "/data/root2" from matching root
            // "/data/root" by prefix.
            if (!fullRoot.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
            {
                fullRoot += Path.DirectorySeparatorChar;
            }

            // Ordinal comparison, so the match is case-sensitive.
            return Path.GetFullPath(path).StartsWith(fullRoot, StringComparison.Ordinal);
        }

        public IHlsContext CreateContext(string m3U8Path)
        {
            if (m3U8Path == null)
            {
                throw new ArgumentNullException(nameof(m3U8Path), nameof(m3U8Path) + " is null");
            }

            if (m3U8Path == string.Empty)
            {
                throw new ArgumentException(nameof(m3U8Path) + " is empty", nameof(m3U8Path));
            }

            // Only paths ending in "/master.m3u8" are accepted; the context receives the
            // containing directory, e.g. "/r/h/s/x" for "/r/h/s/x/master.m3u8".
            if (!m3U8Path.EndsWith("/master.m3u8"))
            {
                throw new ArgumentException(nameof(m3U8Path) + " should end with master.m3u8", nameof(m3U8Path));
            }

            return new Internal.HlsContextFs(Path.GetDirectoryName(m3U8Path) ?? throw new Exception("GetDirectoryName(m3U8Path) returned null"));
        }
    }

    public class HlsContextFactoryFileSystemOptions
    {
        public string RootPath { get; set; }
    }
}
