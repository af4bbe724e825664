/*
 * Queues HTTP requests as JSON lines in per-day files under a base directory and replays them one
 * at a time. A bookmark file stores the data file path and byte offset to resume from.
 * LoadRequestAsync gets the resume point from GetNextBookmark, reads one line there and returns
 * the request with an advanced bookmark. That bookmark is saved only when the caller passes it to
 * CommitBookmarkAsync. One semaphore guards the data files and another the bookmark file;
 * GetNextBookmark takes the bookmark lock before the file lock.
 */
using Newtonsoft.Json;
using Serilog;
using Pelberia.Client.Extensions;

namespace Pelberia.Client.Telemetry;

public class HttpLocalStorageProvider : IHttpLocalStorageProvider {

    public record Bookmark(string File, int Position);

    private readonly IFileSystemHelper _fileSystemHelper;
    private readonly string _basePath;
    private readonly string _baseUri;
    private readonly SemaphoreSlim _fileLock = new(1, 1);
    private readonly SemaphoreSlim _bookmarkLock = new(1, 1);

    public HttpLocalStorageProvider(string basePath, string baseUri, IFileSystemHelper fileSystemHelper) {
        _fileSystemHelper = fileSystemHelper;
        _basePath = basePath;
        _baseUri = baseUri;
    }

    private string BookmarkPath => Path.Combine(_basePath, "bookmark.txt");
    /// <summary>
    /// Zero-padding month and day keeps the names equal in length, so the ordinal sort in
    /// GetNextBookmark follows date order.
    /// </summary>
    private string GetFileName(DateTime date) => Path.Combine(_basePath, $"tele-{date.Year}{date.Month:00}{date.Day:00}.jsonl");

    public async Task StoreRequestAsync(HttpRequestMessage request) {
        try {
            EnsureBasePathExists();
            var data = new HttpRequestStorageData(request);
            var jsonLine = JsonConvert.SerializeObject(data);
            var fileName = GetFileName(DateTime.Today);
            // Appends go through the same lock as ReadLine's exclusive stream and the size check,
            // so readers never see a half-written line.
            await _fileLock.WaitAsync();
            try {
                await _fileSystemHelper.AppendAllTextAsync(fileName, jsonLine + Environment.NewLine);
            } finally {
                _fileLock.Release();
            }
        } catch (Exception ex) {
            // Failures are only logged, so that request is dropped.
            Log.Error(ex, "Failed to save HTTP request");
        }
    }
    public async Task<(HttpRequestMessage, Bookmark)?> LoadRequestAsync() {
        var bookmark = await GetNextBookmark();
        if (bookmark == null) {
            return null;
        }
        try {
            // The bookmark is not saved here; if CommitBookmarkAsync is not called, the next load
            // returns the same line again.
            var (line, newBookmark) = await ReadLine(bookmark);
            var storageData = JsonConvert.DeserializeObject<HttpRequestStorageData>(line);
            var result = storageData.ToHttpRequestMessage(_baseUri);
            return (result, newBookmark);
        } catch (Exception ex) {
            Log.Error(ex, "Failed to load HTTP request");
            // Any read or parse error deletes the whole data file and the bookmark, discarding the
            // rest of that file, so the next load moves on to the next file.
            _fileSystemHelper.FileDelete(bookmark.File);
            _fileSystemHelper.FileDelete(BookmarkPath);
            return null;
        }
    }
    public async Task CommitBookmarkAsync(Bookmark bookmark) {
        try {
            EnsureBasePathExists();
            await _bookmarkLock.WaitAsync();
            try {
                await _fileSystemHelper.WriteAllLinesAsync(BookmarkPath, new[] { bookmark.File, bookmark.Position.ToString() });
            } finally {
                _bookmarkLock.Release();
            }
        } catch (Exception ex) {
            Log.Error(ex, "Failed to commit bookmark");
        }
    }
    private async Task<(string Line, Bookmark Bookmark)> ReadLine(Bookmark bookmark) {
        await _fileLock.WaitAsync();
        try {
            await using var fileStream = _fileSystemHelper.CreateFileStream(bookmark.File, FileMode.Open, FileAccess.Read, FileShare.None);
            fileStream.Seek(bookmark.Position, SeekOrigin.Begin);
            var (line, newPosition) = await FileStreamExtensions.ReadLineAsync(fileStream);
            // The second value is added to the old offset, so it counts what the read consumed
            // from the seek point; for example, offset 100 plus 40 gives 140.
            var newBookmark = bookmark with { Position = bookmark.Position + newPosition };
            return new(line, newBookmark);
        } finally {
            _fileLock.Release();
        }
    }
    internal async Task<Bookmark> GetNextBookmark() {
        await _bookmarkLock.WaitAsync();
        try {
            var bookmarkFile = BookmarkPath;
            if (_fileSystemHelper.FileExists(bookmarkFile)) {
                var lines = await _fileSystemHelper.ReadAllLinesAsync(bookmarkFile);
                // The first line is the path and the second the offset; a missing or non-numeric
                // line throws, and the catch below resets the bookmark.
                var bookmark = new Bookmark(lines[0], int.Parse(lines[1]));
                if (_fileSystemHelper.FileExists(bookmark.File)) {
                    await _fileLock.WaitAsync();
                    try {
                        // An offset before the end means unread data remains; otherwise the file
                        // is used up, so it and the bookmark are deleted.
                        if (_fileSystemHelper.GetFileSize(bookmark.File) > bookmark.Position) {
                            return bookmark;
                        }
                        _fileSystemHelper.FileDelete(bookmark.File);
                    } finally {
                        _fileLock.Release();
                    }
                    _fileSystemHelper.FileDelete(bookmarkFile);
                }
            }
            // The earliest day's file comes first in the sort, and reading starts at offset 0.
            var nextFile = _fileSystemHelper.EnumerateFiles(_basePath, "*.jsonl", SearchOption.TopDirectoryOnly).Select(f => f.FullName).Order().FirstOrDefault();
            return nextFile == null ? null : new(nextFile, 0);
        } catch (Exception ex) {
            Log.Error(ex, "Failed to load bookmark, resetting it");
            _fileSystemHelper.FileDelete(BookmarkPath);
            return null;
        } finally {
            _bookmarkLock.Release();
        }
    }
    private void EnsureBasePathExists() {
        try {
            _fileSystemHelper.DirectoryEnsureExists(_basePath);
        } catch (Exception ex) {
            Log.Error(ex, "Failed to create base path");
            // Rethrows so the caller's own catch logs it and the write is skipped.
            throw;
        }
    }
}
