/*
 * One non-game upload: its game and league ids, upload job, the upload system that handled it,
 * name, date and the customer who uploaded it.
 */
using System;
using Pelberia.Video.Express.Models;

namespace Pelberia.Video.Express.Models
{

    public class NonGameUpload
    {
        public uint GameId { get; set; }
        public uint LeagueId { get; set; }
        public uint UploadJobId { get; set; }
        /// <summary>
        /// Uploader and UploadService are the same value, so either name yields 1.
        /// </summary>
        public UploadSystem UploadSystem { get; set; }
        public string Name { get; set; }
        public DateTime Date { get; set; }
        public CustomerRef UploadedBy { get; set; }
    }
    
}
