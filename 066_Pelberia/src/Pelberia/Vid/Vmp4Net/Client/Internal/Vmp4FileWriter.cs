/*
 * Rebuilds an MP4 file on disk from HLS segment data. The file is sized up front, the moov header
 * is written at offset 0, and each frame's payload is pulled from its TS segment and written at
 * that frame's precomputed Mp4Pos. Write builds a queue of segment start points for frames whose
 * status bit is unset. It then runs the moov task beside MaxParallelSegmentDownloads worker tasks
 * that drain that queue. All tasks share one FileStream, guarded by _fileWriteSemaphore so each
 * Seek stays paired with its write, and workers mark finished frames in _frameStatus, which is
 * flushed with the data on a timer and at the end.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Vid.Vmp4Net.Client.Internal.Utils;
using Pelberia.Vid.Vmp4Net.Core;
using Pelberia.Vid.Vmp4Net.Core.Abstractions;
using Pelberia.Vid.Vmp4Net.Core.Utils;

namespace Pelberia.Vid.Vmp4Net.Client.Internal
{
    internal class Vmp4FileWriter : Vmp4WriterBase
    {
        private readonly FileStream _stream;
        private readonly IHlsContext _hlsContext;
        private readonly Vmp4Context _vmp4Context;
        /// <summary>
        /// One bit per frame index; a set bit means that frame's bytes were written, so FillQueue
        /// skips it, and workers set it after each write.
        /// </summary>
        private readonly BitArrayFile _frameStatus;
        private readonly SegmentDownloadControl _segmentDownloadControl;
        private readonly AsyncManualResetEvent _pauseControl;
        private readonly TimeSpan _flushToDiskInterval;
        /// <summary>
        /// Serialises every use of _stream: writers seek and then write, and the shared position
        /// would be corrupted if two did so at once.
        /// </summary>
        private readonly SemaphoreSlim _fileWriteSemaphore = new SemaphoreSlim(1);
        /// <summary>
        /// Shared by all workers: set to true after any failed attempt so the next entry checks
        /// network availability, and cleared once an entry goes ahead.
        /// </summary>
        private Boolean _checkNetwork = true;
        /// <summary>
        /// Measures time since the last FlushToDisk; started in Write and restarted by each flush.
        /// </summary>
        private readonly Stopwatch _flushWatch = new Stopwatch();

        public event Action OnFrameCompleted;
        public event Action<Exception> OnError;

        public Vmp4FileWriter(FileStream stream, IHlsContext hlsContext, Vmp4Context vmp4Context,
            BitArrayFile frameStatus, SegmentDownloadControl segmentDownloadControl,
            AsyncManualResetEvent pauseControl, TimeSpan flushToDiskInterval)
        {
            _stream = stream;
            _hlsContext = hlsContext;
            _vmp4Context = vmp4Context;
            _frameStatus = frameStatus;
            _segmentDownloadControl = segmentDownloadControl;
            _pauseControl = pauseControl;
            _flushToDiskInterval = flushToDiskInterval;
        }

        public async Task Write(CancellationToken cancellationToken)
        {
            // Sizing the file to TotalSize first lets the moov and frame writes land at fixed
            // offsets in any order.
            _stream.SetLength(_vmp4Context.TotalSize);
            // Each item names a segment URL, the frame index to start from and the track; workers
            // dequeue concurrently, so each item is taken by one worker.
            var queue = new ConcurrentQueue<(String Url, Int32 StartFrameIndex, bool IsVideo)>();
            FillQueue(queue);
            // Slot 0 holds the moov task, so the header is written alongside the downloads rather
            // than before them.
            var tasks = new Task[_segmentDownloadControl.MaxParallelSegmentDownloads + 1];
            tasks[0] = WriteMoov(cancellationToken);
            _flushWatch.Start();
            for (var i = 1; i <= _segmentDownloadControl.MaxParallelSegmentDownloads; i++)
            {
                tasks[i] = SegmentDownloader(queue, cancellationToken);
            }

            await Task.WhenAll(tasks);
            // Persists whatever was written since the last timed flush.
            FlushToDisk();
        }

        private async Task WriteMoov(CancellationToken cancellationToken)
        {
            var moovBuffer = new SharedArrayOwner<byte>(_vmp4Context.MoovSize);
            try
            {
                // The owner's array is sliced to MoovSize so exactly the header bytes are written
                // at offset 0.
                var moovSlice = moovBuffer.Array.Slice(0, _vmp4Context.MoovSize);
                _vmp4Context.WriteMoov(moovSlice);
                using (await _fileWriteSemaphore.EnterAsync(cancellationToken))
                {
                    _stream.Seek(0, SeekOrigin.Begin);
                    await _stream.WriteAsync(moovSlice, cancellationToken);
                }
            }
            finally
            {
                moovBuffer.Dispose();
            }
        }

        /// <summary>
        /// Video and audio frames are interleaved, so each track keeps its own last-seen segment
        /// URL and enqueues a new item whenever that URL changes, starting at the first unwritten
        /// frame. For example, unwritten frames V(a), A(x), V(a), V(b) at indexes 0 to 3 yield
        /// (a,0,video), (x,1,audio), (b,3,video).
        /// </summary>
        private void FillQueue(ConcurrentQueue<(String Url, Int32 StartFrameIndex, bool IsVideo)> queue)
        {
            var frames = _vmp4Context.Frames.Span;
            var audioSegmentUrl = String.Empty;
            var videoSegmentUrl = String.Empty;
            for (Int32 i = 0; i < frames.Length; i++)
            {
                if (_frameStatus[i])
                {
                    continue;
                }

                var frame = frames[i];

                if (frame.IsVideo)
                {
                    if (videoSegmentUrl != frame.SegmentFullPath)
                    {
                        videoSegmentUrl = frame.SegmentFullPath;
                        queue.Enqueue((videoSegmentUrl, i, frame.IsVideo));
                    }
                }
                else
                {
                    if (audioSegmentUrl != frame.SegmentFullPath)
                    {
                        audioSegmentUrl = frame.SegmentFullPath;
                        queue.Enqueue((audioSegmentUrl, i, frame.IsVideo));
                    }
                }
            }
        }

        private async Task SegmentDownloader(ConcurrentQueue<(string Url, int StartFrameIndex, bool IsVideo)> queue,
            CancellationToken cancellationToken)
        {
            // Each worker owns its buffers: 81920 bytes for buffered segment reads, 188 bytes for
            // one MPEG-TS packet, and a payload buffer that grows to the largest frame seen and is
            // otherwise reused.
            var fileBufferOwner = new SharedArrayOwner<byte>(81920);
            var tsBufferOwner = new SharedArrayOwner<byte>(188);
            var tsBuf = tsBufferOwner.Array.Slice(0, 188);
            SharedArrayOwner<byte> tsPayload = null;

            try
            {
                // Runs until the queue is empty; each item runs under the retry policy, so a
                // failure retries the same segment.
                while (queue.TryDequeue(out var item))
                {
                    await _segmentDownloadControl.RetryPolicy.ExecuteAsync(async ct =>
                    {
                        try
                        {
                            // Holding the returned entry keeps one shared download slot until this
                            // segment is done.
                            using (await EntrySegmentDownload(ct))
                            {
                                // Opening at the TsPos of item.StartFrameIndex means a retry
                                // resumes at the frame that failed, because StartFrameIndex is
                                // advanced below.
                                var tsPos = _vmp4Context.Frames.Span[item.StartFrameIndex].TsPos;
                                var segmentFileStream = await _hlsContext.GetFile(item.Url, tsPos, null, ct);
                                using (var segmentStream = new ReadBufferedStream(segmentFileStream, fileBufferOwner.Array, tsPos))
                                {
                                    segmentStream.ReadTimeout = _segmentDownloadControl.ReadTimeout;
                                    // A segment stream was obtained, so the next entries skip the
                                    // network check.
                                    _checkNetwork = false;
                                    // Frames of the other track are skipped; the first frame of
                                    // this track with a different segment path ends this segment.
                                    for (var i = item.StartFrameIndex; i < _vmp4Context.Frames.Length; i++)
                                    {
                                        ct.ThrowIfCancellationRequested();
                                        var frame = _vmp4Context.Frames.Span[i];
                                        if (frame.IsVideo != item.IsVideo)
                                        {
                                            continue;
                                        }

                                        if (frame.SegmentFullPath != item.Url)
                                        {
                                            break;
                                        }

                                        // Recording progress in the captured item lets a retry of
                                        // this lambda restart at frame i rather than at the
                                        // segment start; frame i is marked done only after its
                                        // write, so it is redone.
                                        item.StartFrameIndex = i;
                                        if (tsPayload == null)
                                        {
                                            tsPayload = new SharedArrayOwner<byte>(frame.TsSize);
                                        }
                                        else if (tsPayload.Array.Length < frame.TsSize)
                                        {
                                            tsPayload.Dispose();
                                            tsPayload = new SharedArrayOwner<byte>(frame.TsSize);
                                        }

                                        // The payload is extracted from TS packets before the
                                        // write lock is taken, so downloads overlap and only the
                                        // file write is serialised.
                                        var fileData = await ReadTsPayload(segmentStream, frame, tsBuf, tsPayload.Array, ct);
                                        using (await _fileWriteSemaphore.EnterAsync(ct))
                                        {
                                            _stream.Seek(frame.Mp4Pos, SeekOrigin.Begin);
                                            // Video payloads are converted from Annex B and audio
                                            // payloads from ADTS as they are written at Mp4Pos.
                                            if (item.IsVideo)
                                            {
                                                Annexb2Mp4(fileData);
                                            }
                                            else
                                            {
                                                Adts2Mp4(fileData);
                                            }

                                            // The status bit is set under the same lock as the
                                            // write, and a timed flush here also runs while no
                                            // other writer is active.
                                            _frameStatus[i] = true;
                                            if (_flushWatch.Elapsed > _flushToDiskInterval)
                                            {
                                                FlushToDisk();
                                            }
                                        }

                                        OnFrameCompleted?.Invoke();
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any failure forces a network check on the next entry, reports the
                            // error, and rethrows so the retry policy decides whether to try
                            // again.
                            _checkNetwork = true;
                            OnError?.Invoke(ex);
                            throw;
                        }
                    }, cancellationToken);
                }
            }
            finally
            {
                // Buffers are released even when the retry policy gives up and the exception
                // leaves the worker.
                tsPayload?.Dispose();
                tsBufferOwner.Dispose();
                fileBufferOwner.Dispose();
            }
        }

        /// <summary>
        /// FileStream.Flush(true) pushes data through to the disk; the data is flushed before the
        /// status bits so saved status does not get ahead of saved bytes.
        /// </summary>
        private void FlushToDisk()
        {
            _stream.Flush(true);
            _frameStatus.Flush(true);
            _flushWatch.Restart();
        }

        /// <summary>
        /// Writes at the stream's current position, which in this class is set by a Seek made under
        /// _fileWriteSemaphore.
        /// </summary>
        protected override void Write(ArraySlice<byte> data)
        {
            _stream.Write(data.Array, data.Offset, data.Length);
        }


        protected override ValueTask SkipAsync(Stream stream, Int32 count, CancellationToken cancellationToken)
        {
            return stream.SkipAsync(count, cancellationToken);
        }

        protected override ValueTask<Int32> FillBufferAsync(Stream stream, ArraySlice<byte> buffer,
            CancellationToken cancellationToken)
        {
            return stream.FillBufferAsync(buffer, cancellationToken);
        }

        /// <summary>
        /// Returns a held download slot that the caller disposes to release it. It waits for the
        /// pause event and, when _checkNetwork is set, for the network, then takes the slot and
        /// checks again, because pausing or another worker's failure may have happened while it
        /// waited; in that case it releases the slot and loops.
        /// </summary>
        private async Task<IDisposable> EntrySegmentDownload(CancellationToken ct)
        {
            while (true)
            {
                ct.ThrowIfCancellationRequested();
                await _pauseControl.WaitAsync(ct);
                if (_checkNetwork && !await _segmentDownloadControl.GetIsNetworkAvailable())
                {
                    OnError?.Invoke(new NetworkNotAvailableException("No available network interface"));
                    await _segmentDownloadControl.WaitForNetwork(ct);
                }

                // Clearing the flag before waiting on the semaphore means the recheck below
                // queries the network only if another worker failed meanwhile.
                _checkNetwork = false;
                var segmentEntry = await _segmentDownloadControl.Semaphore.EnterAsync(ct);
                try
                {
                    if (_pauseControl.IsSet && (!_checkNetwork || await _segmentDownloadControl.GetIsNetworkAvailable()))
                    {
                        return segmentEntry;
                    }

                    segmentEntry.Dispose();
                }
                catch (Exception)
                {
                    // Releases the slot if the recheck throws, so no slot is held by a failed
                    // entry.
                    segmentEntry.Dispose();
                    throw;
                }
            }
        }
    }
}
