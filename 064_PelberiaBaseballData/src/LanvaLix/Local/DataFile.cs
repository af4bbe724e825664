using System;
using Pelberia.Data.Entities;

namespace LanvaLix.Local
{
    /// <summary>
	/// A file that contains sensor data and was upload from an offline captured baseball game.
	/// </summary>
    [Serializable]
    public sealed class DataFile : BaseDataEntity
    {
        /// <summary>
        /// Gets unique ID of this data file.
        /// </summary>
        public string? FileId { get; set; }

        /// <summary>
        /// Gets the name of this file, which is from the original file name defined(supported)
        /// by a provider.
        /// </summary>
        public string? SourceFilePath { get; set; }

        /// <summary>
        /// Gets the id of the game that this file are imported from.
        /// </summary>
        public string? GameId { get; set; }

        /// <summary>
        /// Gets the upload status code of this data file.
        /// </summary>
        public int UploadStatus { get; set; }

        /// <summary>
        /// Indicating whether the data file is uploaded successfully.
        /// </summary>
        public bool UploadCompleted { get; set; }

        /// <summary>
        /// 0.00 to 1.00 (0% to 100%) containing the percent progress uploading a data file.
        /// </summary>
        public float UploadProgress { get; set; }

        /// <summary>
        /// Both parts may be null, which string concatenation turns into empty text.
        /// </summary>
        public override string ToString()
        {
            return "Data File " + FileId + ", " + SourceFilePath;
        }

        /// <summary>
        /// The file id is the record key, so entries without one can't be told apart.
        /// </summary>
        public override string Id => FileId;

        public override string GetDescriptor() => ToString();
    }
}
