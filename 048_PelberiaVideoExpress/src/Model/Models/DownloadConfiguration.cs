/*
 * Carries the settings of one download job: type, game, league, time, optional upload job, server,
 * quality flag, directory and video. It can duplicate itself, overwrite itself from another
 * instance and render a short label.
 */
using System;
using Pelberia.VideoExpress.Model.Extensions;

namespace Pelberia.VideoExpress.Model.Models
{
    public class DownloadConfiguration
    {
        public int DownloadJobID { get; set; }
        
        public DownloadType Type { get; set; }
        
        public int GameID { get; set; }
        
        public int LeagueID { get; set; }
        
        public DateTime? GameTime { get; set; }
        
        public int? UploadJobID { get; set; }
        
        public string Server { get; set; }
        
        public bool? IsHD { get; set; }

        public string DirectoryName { get; set; }

        public GameVideoModel GameVideo { get; set; }

        /// <summary>
        /// True only when UploadJobID is positive and Server is null or empty. A null UploadJobID
        /// makes the lifted comparison false, so the result is false.
        /// </summary>
        public bool Incomplete => UploadJobID > 0 && (Server.IsNullOrEmpty());

        #region Copy

        /// <summary>
        /// Produces a new instance with every property assigned from this one.
        /// </summary>
        public DownloadConfiguration Copy()
        {
            return new DownloadConfiguration
            {
                DownloadJobID = this.DownloadJobID,
                Type = this.Type,
                GameID = this.GameID,
                GameTime = this.GameTime,
                UploadJobID = this.UploadJobID,
                IsHD = this.IsHD,
                GameVideo = this.GameVideo,
                Server = this.Server,
                DirectoryName = this.DirectoryName,
                LeagueID = this.LeagueID
            };
        }

        /// <summary>
        /// Overwrites every property of this instance from other and returns other, not this. A
        /// null other throws on the first read.
        /// </summary>
        public DownloadConfiguration CopyFrom(DownloadConfiguration other)
        {
            this.DownloadJobID = other.DownloadJobID;
            this.Type = other.Type;
            this.GameID = other.GameID;
            this.GameTime = other.GameTime;
            this.UploadJobID = other.UploadJobID;
            this.IsHD = other.IsHD;
            this.GameVideo = other.GameVideo;
            this.Server = other.Server;
            this.DirectoryName = other.DirectoryName;
            this.LeagueID = other.LeagueID;

            return other;
        }

        #endregion

        /// <summary>
        /// Label of the form Type-GameID-UploadJobID-quality. A null UploadJobID leaves that
        /// segment empty, and IsHD gives HD, SD, or nothing when null; e.g. game 12, no upload job
        /// and IsHD false give "&lt;Type&gt;-12--SD".
        /// </summary>
        public override string ToString()
        {
            return $"{Type}-{GameID}-{UploadJobID}-{(!IsHD.HasValue ? "" : (IsHD.Value ? "HD" : "SD"))}";
        }
    }
}
