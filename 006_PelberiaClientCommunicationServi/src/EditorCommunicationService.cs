namespace Pelberia.Client.Communication.Services
{
    using System.IO;

    using Microsoft.Win32;

    using Pelberia.Client.Communication.Interfaces;

    using System;
    using System.Text.RegularExpressions;
    using System.Diagnostics;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Threading.Tasks;

    /// <summary>
    /// Provides methods to be called by the Editor.
    /// </summary>
    public class EditorCommunicationService : EditorCommunicationServiceBase
    {
        /// <summary>
        /// The uri scheme.
        /// </summary>
        private readonly string _uriScheme;

        /// <summary>
        /// Initializes a new instance of the <see cref="EditorCommunicationService"/> class.
        /// </summary>
        /// <param name="uriScheme">The uri scheme used for communication with this service. Defaults to daltato-editor</param>
        public EditorCommunicationService(string uriScheme = "daltato-editor") : base(new OpenUrlService(), uriScheme: uriScheme)
        {
            // Kept here because IsApplicationInstalled builds its registry key from the scheme.
            this._uriScheme = uriScheme;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EditorCommunicationService"/> class.
        /// </summary>
        /// <param name="openUrlExecutor">The view main window process executor.</param>
        /// <param name="uriScheme">The uri scheme used for communication with this service. Defaults to daltato-editor</param>
        public EditorCommunicationService(IOpenUrlService openUrlExecutor, string uriScheme = "daltato-editor"): base(openUrlExecutor, uriScheme: uriScheme)
        {
            this._uriScheme = uriScheme;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EditorCommunicationService"/> class.
        /// </summary>
        /// <param name="openUrlExecutor">The view main window process executor.</param>
        /// <param name="dataSerializer">The data serializer.</param>
        /// <param name="uriScheme">The uri scheme used for communication with this service. Defaults to daltato-editor</param>
        public EditorCommunicationService(IOpenUrlService openUrlExecutor, ICommServiceDataSerializer dataSerializer = null, string uriScheme = "daltato-editor") : base(openUrlExecutor, dataSerializer, uriScheme)
        {
            this._uriScheme = uriScheme;
        }

        /// <summary>
        /// The is application installed.
        /// </summary>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        /// <exception cref="NotSupportedException">
        /// </exception>
        public override bool IsApplicationInstalled()
        {
            if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
            {
                try
                {
                    // True as soon as any bundle name matches the wildcard, such as "Synergy Pro
                    // Editor.app". The search covers only the top level of /Applications.
                    return Directory.EnumerateFileSystemEntries("/Applications", "Synergy*Editor*.app").Any();
                }
                catch
                {
                    return true;
                }
            }

            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                // Only the current user's class registrations are read, under the scheme name
                // passed to the constructor.
                var subKeyName = $@"Software\Classes\{this._uriScheme}";
                try
                {
                    using (var subKey = Registry.CurrentUser.OpenSubKey(subKeyName))
                    {
                        if (subKey is null)
                        {
                            return false;
                        }

                        // The handler's default command value must have the form "launcher" "%1".
                        // For example, "C:\Apps\Editor.exe" "%1" yields launcherPath
                        // C:\Apps\Editor.exe. A missing command key or value is treated as an
                        // empty string and fails the match.
                        var match = Regex.Match(subKey.OpenSubKey(@"shell\open\command")?.GetValue(string.Empty) as string ?? string.Empty, "\"(?<launcherPath>.+)\" \"%1\"");
                        if (!match.Success)
                        {
                            return false;
                        }

                        var launcherPath = match.Groups["launcherPath"].Value;
                        if (string.IsNullOrEmpty(launcherPath) || string.IsNullOrWhiteSpace(launcherPath))
                        {
                            return false;
                        }

                        // A registration alone is not enough. The launcher it points to must still
                        // exist on disk, so a leftover registration after uninstall reads as not
                        // installed.
                        return File.Exists(launcherPath);
                    }
                }
                catch { }
            }

            // Reached on any platform other than macOS and Windows, including Linux, even though
            // OpenUrl supports Linux.
            throw new NotSupportedException($"{RuntimeInformation.OSDescription} is not supported.");
        }

        /// <summary>
        /// Service class that opens an URL
        /// </summary>
        private class OpenUrlService : IOpenUrlService
        {
            /// <summary>
            /// Opens the specified URL.
            /// </summary>
            /// <param name="url">The URL to open.</param>
            /// <returns>
            /// The <see cref="Task" />.
            /// </returns>
            public Task OpenUrl(string  url)
            {
                // Relative or malformed URLs are silently ignored, and the caller gets an already
                // completed task with nothing opened.
                if (Uri.IsWellFormedUriString(url, UriKind.Absolute))
                {
                    // The process start runs off the caller's thread. Any failure from
                    // Process.Start surfaces in the returned task, not as a synchronous exception.
                    return Task.Run(
                        () =>
                        {
                            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                            {
                                // .NET Core defaults UseShellExecute to false, which would treat
                                // the URL as an executable path. Setting it to true hands the URL
                                // to the registered scheme handler.
                                Process.Start(new ProcessStartInfo()
                                {
                                    FileName = url,
                                    UseShellExecute = true
                                });
                            }
                            else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                            {
                                var startInfo = new ProcessStartInfo("xdg-open");
                                // ArgumentList passes the URL as one argument, so spaces or quotes
                                // in it are not split or reinterpreted.
                                startInfo.ArgumentList.Add(url);
                                Process.Start(startInfo);
                            }
                            else if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
                            {
                                var startInfo = new ProcessStartInfo("open");
                                startInfo.ArgumentList.Add(url);
                                Process.Start(startInfo);
                            }
                        });
                }

                return Task.CompletedTask;
            }
        }
    }
}
