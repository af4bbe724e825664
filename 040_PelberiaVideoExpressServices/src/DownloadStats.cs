/*
 * Accumulates counters for one download stream and then writes a single structured Serilog event
 * with derived throughput figures. Record is called once per read to add to the totals. Log is
 * called afterwards and writes the event only for a DownloadJobFile range that actually received
 * bytes. Timing starts when the object is constructed, so it should be created just before the
 * first read.
 */
using Serilog;
using Pelberia.VideoExpress.Model.Models;
using System;
using System.IO;

namespace Pelberia.VideoExpress.Services
{
    public class DownloadStats
    {
        public long TotalBytesRead => totalRead;

        /// <summary>
        /// Measured from construction to the current time, not to stopTime, so it keeps growing
        /// after Log has run.
        /// </summary>
        public double TotalSeconds => startTime.HasValue ? (DateTime.UtcNow - startTime.Value).TotalSeconds : 0;

        private DateTime? startTime = DateTime.UtcNow;
        private DateTime? stopTime; 
        
        private int reads;
        private int smallReads;
        private long totalRead;
        /// <summary>
        /// Holds int.MaxValue until the first Record call lowers it.
        /// </summary>
        private int minRead = int.MaxValue;

        public void Record(int read)
        {
            reads += 1;
            totalRead += read;
            minRead = Math.Min(minRead, read);
            // A read under 4096 bytes counts as small, so a 1000-byte read adds one here and a
            // 4096-byte read does not.
            if (read < 4096) smallReads += 1;
        }

        public void Log(IDownloadRange r, Stream output, long totalLeft)
        {
            try
            {
                // Other range types, and downloads that read no bytes, produce no event at all.
                if (!(r is DownloadJobFile file)) return;
                if (totalRead <= 0) return;

                stopTime = DateTime.UtcNow;

                // Rounded to two decimals, so an elapsed 3.456 s becomes 3.46.
                double totalSeconds = Math.Round((stopTime.Value - startTime.Value).TotalSeconds, 2, MidpointRounding.AwayFromZero);
                // Runs shorter than half a second report -1 instead of a rate; for example, 120
                // reads over 2.5 s give 48.0.
                double readsPerSecond = totalSeconds < 0.5 ? -1 : Math.Round(reads / totalSeconds, 1, MidpointRounding.AwayFromZero);

                var host = file?.Uri?.Host;
                var fileName = file?.LocalName;
                var fileSize = file?.RemoteBytes ?? 0;
                // Integer division, so 10,000 bytes over 3 reads gives 3333.
                var bytesPerRead = reads == 0 ? 0 : (totalRead) / reads;
                var streamPosition = output.Position;

                // Decimal megabits per second: 25,000,000 bytes in 10 s is 25 MB × 8 / 10 = 20
                // Mbps.
                var mbps = totalSeconds < 0.5 ? -1 : Math.Round(((totalRead / 1000000d) * 8d) / totalSeconds, 2, MidpointRounding.AwayFromZero);

                var downloadJobID = file?.Job?.Config?.DownloadJobID ?? 0;
                Serilog.Log.ForContext("Host", host)
                    .ForContext("DownloadJobID", downloadJobID)
                    .ForContext("FileName", fileName)
                    .ForContext("FileSize", fileSize)
                    .ForContext("StreamPosition", streamPosition)
                    .ForContext("BytesRead", totalRead)
                    .ForContext("BytesLeft", totalLeft)
                    .ForContext("StartTime", startTime)
                    .ForContext("StopTime", stopTime)
                    .ForContext("TotalSeconds", totalSeconds)
                    .ForContext("TotalReads", reads)
                    .ForContext("Mbps", mbps)
                    .ForContext("ReadsPerSecond", readsPerSecond)
                    .ForContext("BytesPerRead", bytesPerRead)
                    .ForContext("MinBytesRead", minRead)
                    .ForContext("ReadsUnder4K", smallReads)
                    .Information($"DownloadFileService: {downloadJobID}/{fileName}: ReadStream: Complete (size {fileSize}, stream at {streamPosition}, left {totalLeft} bytes, duration {totalSeconds} s, read {totalRead} bytes, {reads} reads, {readsPerSecond} reads/s, {bytesPerRead} bytes/read, {minRead} min bytes read, {smallReads} small reads)");
            }
            catch (Exception)
            {
                /* Don't want Stats to fail and cause catch up to be re-run. */
            }
        }
    }
}
