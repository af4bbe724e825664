/*
 * Locates an ffprobe executable under a configured folder and uses it to read media information
 * from files. The probe is set up lazily on the first GetMediaInfo call, so FFToolPath must be
 * assigned before then. The resulting success flag and FFProbe instance are cached for the
 * object's lifetime, and a failed setup makes every later call return null.
 */
using System;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Pelberia.Client.Media.Core.Utilities.VideoInfo;

namespace Pelberia.Client.Media.Core.Utilities
{
    public class MediaFileAnalyzer : IMediaFileAnalyzer
    {
        private readonly Lazy<Tuple<bool, FFProbe>> _probeInstance;

        public string  FFToolPath { get; set; } = string.Empty;

        public MediaFileAnalyzer()
        {
            _probeInstance = new Lazy<Tuple<bool, FFProbe>>(InitializeFFProbe);
        }

        /// <summary>
        /// Searches recursively for ffprobe.exe first and only then for a bare ffprobe. Any
        /// exception leaves initialized false, such as the ArgumentException that
        /// Directory.GetFiles throws for the default empty path.
        /// </summary>
        private Tuple<bool, FFProbe> InitializeFFProbe()
        {
            var initialized = false;
            var media = new FFProbe();

            try
            {
                var initialToolPath = FFToolPath;

                var probeFilePath = GetWindowsToolPath(initialToolPath);
                if (!string.IsNullOrEmpty(probeFilePath))
                {
                    // ToolPath takes the folder that holds the found file, so
                    // tools/bin/ffprobe.exe yields the full path of tools/bin.
                    media.ToolPath = new DirectoryInfo(probeFilePath).Parent.FullName;
                    initialized = true;
                }
                else
                {
                    probeFilePath = GetOsxToolPath(initialToolPath);
                    if (!string.IsNullOrEmpty(probeFilePath))
                    {
                        media.FFProbeExeName = "ffprobe";
                        media.ToolPath = new DirectoryInfo(probeFilePath).Parent.FullName;
                        initialized = true;
                    }
                }
            }
            catch { }

            return Tuple.Create(initialized, media);
        }

        private static string GetWindowsToolPath(string initialToolPath)
        {
            var ffprobeFile = Directory.GetFiles(initialToolPath, "ffprobe.exe", SearchOption.AllDirectories);

            return ffprobeFile.FirstOrDefault();
        }

        private static string GetOsxToolPath(string initialToolPath)
        {
            var ffprobeFile = Directory.GetFiles(initialToolPath, "ffprobe", SearchOption.AllDirectories);

            return ffprobeFile.FirstOrDefault();
        }

        public async Task<IMediaInfo?> GetMediaInfo(string filePath)
        {
            if (!_probeInstance.Value.Item1)
            {
                return null;
            }

            return await Task.Run(() =>
            {
                var ffprobe = _probeInstance.Value.Item2;
                // The timeout is set on the shared instance on every call, and the blocking probe
                // runs on a thread-pool thread.
                ffprobe.ExecutionTimeout = TimeSpan.FromSeconds(2);
                return ffprobe.GetMediaInfo(filePath);
            });
        }
    }
}
