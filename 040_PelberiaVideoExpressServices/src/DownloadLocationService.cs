namespace Pelberia.VideoExpress.Services
{
    using System;
    using System.Globalization;
    using System.IO;
    using Pelberia.VideoExpress.Model.Extensions;
    using Pelberia.VideoExpress.Model.Interfaces;
    using IConfigurationService = Pelberia.VideoExpress.Model.Interfaces.IConfigurationService;
    using Serilog;

    public class DownloadLocationService : IDownloadLocationService
    {
        private readonly IConfigurationService _config;
        private readonly IFileService _fileService;

        /// <summary>
        /// Determines whether a directory exists for the job.
        /// </summary>
        public bool HasLocation(int downloadJobID)
        {
            if (this._fileService.DirectoryExists(this._config.VideoExpressDownloadDirectory))
            {
                foreach (var directory in this._fileService.GetDirectories(this._config
                    .VideoExpressDownloadDirectory))
                {
                    if (IsJobDirectory(directory, downloadJobID))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Gets path to the job download directory, or a default path named after the job ID if none exists.
        /// </summary>
        public string GetLocation(int downloadJobID)
        {
            if (this._fileService.DirectoryExists(this._config.VideoExpressDownloadDirectory))
            {
                foreach (var directory in this._fileService.GetDirectories(this._config
                    .VideoExpressDownloadDirectory))
                {
                    if (IsJobDirectory(directory, downloadJobID))
                    {
                        return directory;
                    }
                }
            }

            // The default "<id>" folder, which IsJobDirectory also finds later.
            return this._fileService.Combine(this._config.VideoExpressDownloadDirectory,
                downloadJobID.ToString());
        }

        /// <summary>
        /// A job's folder is named "&lt;name&gt; (&lt;id&gt;)" (SetLocation) or "&lt;id&gt;" (the default).
        /// </summary>
        private static bool IsJobDirectory(string directory, int downloadJobID)
        {
            var id = downloadJobID.ToString(CultureInfo.InvariantCulture);
            var name = Path.GetFileName(directory);
            return name == id || name.EndsWith($" ({id})", StringComparison.Ordinal);
        }

        /// <summary>
        /// Creates a directory for the job, if one doesn't exist.
        /// </summary>
        public void SetLocation(int downloadJobId, string directoryName)
        {
            if (this.HasLocation(downloadJobId))
            {
                return;
            }

            try
            {
                var folderName = this._fileService.Combine(this._config.VideoExpressDownloadDirectory,
                    $"{directoryName} ({downloadJobId})");

                if (!this._fileService.DirectoryExists(folderName))
                {
                    this._fileService.CreateDirectory(folderName);
                }
            }
            catch (Exception e)
            {
                // Creation failures are only logged; GetLocation then falls back to the default
                // path.
                Log.Error(e, e.FullDetails());
            }
        }

        public DownloadLocationService(
            IConfigurationService config,
            IFileService fileService)
        {
            this._config = config;
            this._fileService = fileService;
        }
    }
}
