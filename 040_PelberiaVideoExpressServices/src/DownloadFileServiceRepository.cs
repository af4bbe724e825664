/*
 * Chooses which of two download services handles a job and merges their completion events into
 * one. A URL whose path starts with /clip/ goes to the VMP4 service unless the job's location
 * already exists, holds files at its top level and has no temp subfolder. Every other URL, and
 * that case, goes to the other service. Both inner FileComplete events are raised again with their
 * original sender.
 */
using Serilog;
using Pelberia.VideoExpress.Model.Interfaces;
using Pelberia.VideoExpress.Model.Models;
using System;
using System.IO;

namespace Pelberia.VideoExpress.Services
{
   public class DownloadFileServiceRepository : IDownloadFileServiceRepository {
        private IDownloadFileService _vmp4Service;
        private IDownloadFileService _nonVmp4Service;
        private IDownloadLocationService _downloadLocationService;

        public event EventHandler<IDownloadRange> FileComplete;

        public DownloadFileServiceRepository(IDownloadFileService vmp4Service, IDownloadFileService nonVMP4Service, IDownloadLocationService downloadLocationService) {
            _vmp4Service = vmp4Service;
            _nonVmp4Service = nonVMP4Service;
            _downloadLocationService = downloadLocationService;
            _vmp4Service.FileComplete += (sender, args) => { FileComplete?.Invoke(sender, args); }; 
            _nonVmp4Service.FileComplete += (sender, args) => { FileComplete?.Invoke(sender, args); };           
        }

        private bool IsVMP4Download(int downloadJobID, Uri uri) {
            if (uri.AbsolutePath.StartsWith("/clip/")) {
                var location = _downloadLocationService.GetLocation(downloadJobID);
                // check if folder exists and there are files and the not doing a continutation
                var tempOutputDirectory = Path.Combine(location,"temp");
                // Directory.GetFiles lists only top-level files, so a location that holds only
                // subfolders counts as empty here.
                if (Directory.Exists(location) && Directory.GetFiles(location).Length !=0 && !Directory.Exists(tempOutputDirectory)) {
                    return false;
                }

                return true;
            }
            return false;
        }
        public IDownloadFileService Get(int downloadJobID,Uri uri) {
            if (!IsVMP4Download(downloadJobID, uri))
                return _nonVmp4Service;
            return _vmp4Service;
        }
    }
}
