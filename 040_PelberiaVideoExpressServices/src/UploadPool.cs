/*
 * Throttles uploads with two semaphores, one sized to the configured maximum readers and one to
 * the maximum upload threads. It records each file part being read in a dictionary keyed by (file
 * id, part index). WaitToRead registers the part and takes a read slot, WaitToUpload takes an
 * upload slot, and each returns a lock whose Dispose releases what was taken. A lock with no
 * release action reports Failed; callers get one when the file is cancelled, or for a read, when
 * the ripped file is missing or the part cannot be registered.
 */
using Pelberia.VideoExpress.Model;
using Pelberia.VideoExpress.Model.Extensions;
using Pelberia.VideoExpress.Model.Interfaces;
using Pelberia.VideoExpress.Model.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.VideoExpress.Services
{
    public class UploadPool : IUploadPool
    {
        private SemaphoreSlim uploadLock;
        private SemaphoreSlim readLock;
        private int maxReaders;

        public async Task WaitForIdle(UploadFileJob file)
        {
            while (!file.Cancelled()
                && active.LockAndCount(x => x.Item1 == file.UploadFileID) > 0)
            {
                // Polls every 500 ms until no part of this file is in the active set or the file
                // is cancelled; cancelling the token ends the delay with an exception.
                await Task.Delay(500, file.CancellationToken);
            }
        }

        public async Task WaitForTasks(UploadFileJob file)
        {
            await Task.Delay(100, file.CancellationToken);

            if (active.LockAndCount() < maxReaders)
                return;

            // There are no free readers, so we will wait till one becomes free
            await readLock.WaitAsync(file.CancellationToken);
            // The slot is released straight away, because this call only waits for a reader to
            // free up and does not keep one.
            readLock.Release();
        }

        public async Task<IUploadLock> WaitToRead(UploadFileJob file, UploadFilePart part)
        {
            var item = Tuple.Create(file.UploadFileID, part.Index);

            if (file.Cancelled()
                || !file.RippedFile.Exists
                || !active.LockAndAdd(item))
                return new Lock();

            try
            {
                await readLock.WaitAsync(file.CancellationToken);
            }
            catch
            {
                // If the wait fails or is cancelled, the part is unregistered so that it does not
                // stay counted as active.
                active.LockAndRemove(item);
                throw;
            }
            return new Lock(() => { readLock.Release(); active.LockAndRemove(item); });
        }

        public async Task<IUploadLock> WaitToUpload(UploadFileJob file, UploadFilePart part)
        {
            if (file.Cancelled())
                return new Lock();

            await uploadLock.WaitAsync(file.CancellationToken);
            return new Lock(() => { uploadLock.Release(); });
        }

        public bool MaxUploads => uploadLock.CurrentCount == 0;

        private class Lock : IUploadLock
        {
            public bool Failed => action == null;
            public Action action { get; set; }

            public Lock(Action action = null)
            {
                this.action = action;
            }

            public void Dispose()
            {
                action?.Invoke();
            }
        }

        private Dictionary<Tuple<int, int>, DateTime> active = new Dictionary<Tuple<int, int>, DateTime>();

        public UploadPool(IConfigurationService config)
        {
            uploadLock = new SemaphoreSlim(config.UploadMaxThreads);
            readLock = new SemaphoreSlim(maxReaders = config.UploadMaxReaders);
        }

        public override string ToString()
        {
            var active = ""; var stale = ""; var oldest = "";

            lock (this.active)
            {
                var cutoff = DateTime.UtcNow.AddMinutes(-10);
                active = this.active.Where(x => x.Value >= cutoff).Select(x => x.Key).JoinWith(",");
                stale = this.active.Where(x => x.Value < cutoff).Select(x => x.Key).JoinWith(",");
                // With no entries, the oldest time shown is the default DateTime value.
                oldest = this.active.OrderBy(x => x.Value).FirstOrDefault().Value.ToString(CultureInfo.InvariantCulture) ?? "";
            }

            return $"UploadPool(Open:R={readLock.CurrentCount}/{maxReaders},U={uploadLock.CurrentCount}, Active={active}, Stale={stale}, oldest={oldest})";
        }
    }
}
