/*
 * Mutable builders collect the settings for an asset upload and then turn them into definition
 * records. AddFile, SetMetadata and AddDirectory each return the same instance, so calls can be
 * chained before Build. Build checks that the required strings are present and throws
 * InvalidOperationException naming the first one that is null. Each file and directory entry is
 * built in list order, and the results are wrapped as read-only lists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Pelberia.Asset.UploadService.Models.V3;

namespace Pelberia.Asset.UploadService.Client
{
    public class UploadConfiguration
    {
        /// <summary>
        /// Starts out empty so that SetMetadata can merge entries into it without a null check.
        /// </summary>
        public Dictionary<string, string> Metadata { get; set; } = new Dictionary<string, string>();
        public UploadType UploadType { get; set; }
        public string? UploadId { get; set; }
        public int? UploadJobId { get; set; }
        public string? AssetId { get; set; }
        public string? Destination { get; set; }
        public bool IsLive { get; set; }
        /// <summary>
        /// Both lists are get-only; entries are added through AddFile and AddDirectory or directly
        /// on the list.
        /// </summary>
        public List<FileUploadConfiguration> Files { get; } = new List<FileUploadConfiguration>();
        public List<DirectoryUploadConfiguration> Directories { get; } = new List<DirectoryUploadConfiguration>();

        public UploadConfiguration AddFile(string sourceFilename, string destinationRelativePath)
        {
            Files.Add(new FileUploadConfiguration
            {
                SourceFilename = sourceFilename,
                DestinationRelativePath = destinationRelativePath
            });
            return this;
        }

        /// <summary>
        /// Entries are merged through the indexer, so a repeated key overwrites the earlier value
        /// and the later call wins. A null argument leaves Metadata unchanged.
        /// </summary>
        public UploadConfiguration SetMetadata(IReadOnlyDictionary<string, string>? metadata)
        {
            if (metadata != null)
            {
                foreach (var field in metadata)
                {
                    Metadata[field.Key] = field.Value;
                }
            }

            return this;
        }

        public UploadConfiguration AddDirectory(
            string sourcePath,
            string searchPattern,
            SearchOption searchOption,
            string destinationRelativePath,
            bool isLive)
        {
            Directories.Add(new DirectoryUploadConfiguration
            {
                SourcePath = sourcePath,
                SearchPattern = searchPattern,
                SearchOption = searchOption,
                DestinationRelativePath = destinationRelativePath,
                IsLive = isLive
            });

            return this;
        }

        /// <summary>
        /// UploadId is the only required field at this level. IsLiveCompleted always starts as
        /// false. A null field inside any file or directory entry throws from that entry's Build,
        /// so no definition is returned.
        /// </summary>
        public AssetUploadDefinition Build()
        {
            if (UploadId == null)
            {
                throw new InvalidOperationException(nameof(UploadId) + " is null");
            }

            return new AssetUploadDefinition(
                UploadType: UploadType,
                UploadId: UploadId,
                UploadJobId: UploadJobId,
                AssetId: AssetId,
                Destination: Destination,
                IsLive: IsLive,
                IsLiveCompleted: false,
                Metadata: Metadata,
                Files: new List<FileUploadDefinition>(Files.Select(f => f.Build())).AsReadOnly(),
                Directories: new List<DirectoryUploadDefinition>(Directories.Select(dir => dir.Build())).AsReadOnly());
        }
    }

    public class FileUploadConfiguration
    {
        public string? SourceFilename { get; set; }
        public string? DestinationRelativePath { get; set; }

        /// <summary>
        /// SourceFilename is checked before DestinationRelativePath, so when both are null the
        /// error names SourceFilename.
        /// </summary>
        public FileUploadDefinition Build()
        {
            if (SourceFilename == null)
            {
                throw new InvalidOperationException(nameof(SourceFilename) + " is null");
            }

            if (DestinationRelativePath == null)
            {
                throw new InvalidOperationException(nameof(DestinationRelativePath) + " is null");
            }

            return new FileUploadDefinition(SourceFilename, DestinationRelativePath);
        }
    }

    public class DirectoryUploadConfiguration
    {
        public string? SourcePath { get; set; }
        public string? SearchPattern { get; set; }
        /// <summary>
        /// If it is never set, this keeps the enum default, TopDirectoryOnly.
        /// </summary>
        public SearchOption SearchOption { get; set; }
        public string? DestinationRelativePath { get; set; }
        /// <summary>
        /// This flag is set per directory and is separate from the upload-level IsLive on
        /// UploadConfiguration.
        /// </summary>
        public bool IsLive { get; set; }

        /// <summary>
        /// The three strings are checked in declaration order. SearchOption and IsLive need no
        /// check because they always hold a value.
        /// </summary>
        public DirectoryUploadDefinition Build()
        {
            if (SourcePath == null)
            {
                throw new InvalidOperationException(nameof(SourcePath) + " is null");
            }

            if (SearchPattern == null)
            {
                throw new InvalidOperationException(nameof(SearchPattern) + " is null");
            }

            if (DestinationRelativePath == null)
            {
                throw new InvalidOperationException(nameof(DestinationRelativePath) + " is null");
            }

            return new DirectoryUploadDefinition(SourcePath, SearchPattern, SearchOption, DestinationRelativePath, IsLive);
        }
    }
}
