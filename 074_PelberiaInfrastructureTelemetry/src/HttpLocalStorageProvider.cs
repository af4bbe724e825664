/*
 * Persists HTTP requests as JSON lines in per-day files under a base directory and replays them in
 * order, using a bookmark file that holds the current file path and byte offset. StoreRequestAsync
 * appends one entry. LoadRequestAsync finds the next bookmark, reads one line and returns the
 * rebuilt request together with an advanced bookmark. The caller passes that bookmark to
 * CommitBookmarkAsync only after the request has been handled, so an uncommitted entry is read
 * again on the next load. One semaphore guards the data files and another guards the bookmark
 * file. Errors are logged and swallowed rather than thrown.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Serilog;

namespace Pelberia.Infrastructure.Telemetry;

public sealed class HttpLocalStorageProvider : IHttpLocalStorageProvider
{
	private readonly ITelemetryFileSystem _fileSystem;
	private readonly string _basePath;
	private readonly string _baseUri;
	private readonly SemaphoreSlim _fileLock = new(1, 1);
	private readonly SemaphoreSlim _bookmarkLock = new(1, 1);

	public HttpLocalStorageProvider(string basePath, string baseUri, ITelemetryFileSystem fileSystem)
	{
		_fileSystem = fileSystem;
		_basePath = basePath;
		_baseUri = baseUri;
	}

	private string BookmarkPath => Path.Combine(_basePath, "bookmark.txt");
	/// <summary>
	/// The name is tele-YYYYMMDD.jsonl with a zero-padded month and day, so ordinal name order
	/// matches date order, which GetNextBookmark relies on.
	/// </summary>
	private string GetFileName(DateTime date) => Path.Combine(_basePath, $"tele-{date.Year}{date.Month:00}{date.Day:00}.jsonl");

	//save request data
	public async Task StoreRequestAsync(HttpRequestStorageData requestData)
	{
		try
		{
			EnsureBasePathExists();
			var json = JsonConvert.SerializeObject(requestData);
			var file = GetFileName(DateTime.Today);
			await _fileLock.WaitAsync();
			try
			{
				// The trailing newline keeps each entry on a single line, which is the unit that
				// ReadLine consumes.
				await _fileSystem.AppendAllTextAsync(file, json + Environment.NewLine);
			}
			finally
			{
				_fileLock.Release();
			}
		}
		catch (Exception e)
		{
			Log.Error(e, "Failed to save HTTP request");
		}
	}

	public async Task<(HttpRequestMessage request, Bookmark newBookmark)?> LoadRequestAsync()
	{
		var bookmark = await GetNextBookmark();
		if (bookmark is null)
		{
			return null;
		}
		try
		{
			var (json, newBookmark) = await ReadLine(bookmark);
			var requestData = JsonConvert.DeserializeObject<HttpRequestStorageData>(json);
			var request = requestData!.ToHttpRequestMessage(_baseUri);
			return (request, newBookmark);
		}
		catch (Exception e)
		{
			Log.Error(e, "Failed to load HTTP request");
			// After a read or parse failure, the whole current file and the bookmark are deleted,
			// so every remaining entry in that file is dropped and the next load starts at the
			// oldest remaining file.
			_fileSystem.FileDelete(bookmark.File);
			_fileSystem.FileDelete(BookmarkPath);
		}

		return null;
	}

	public async Task CommitBookmarkAsync(Bookmark bookmark)
	{
		try
		{
			EnsureBasePathExists();
			await _bookmarkLock.WaitAsync();
			try
			{
				// The format is two lines, the path first and then the byte offset, which
				// GetNextBookmark parses back in that order.
				var lines = new[] { bookmark.File, bookmark.Position.ToString() };
				await _fileSystem.WriteAllLinesAsync(BookmarkPath, lines);
			}
			finally
			{
				_bookmarkLock.Release();
			}
		}
		catch (Exception e)
		{
			Log.Error(e, "Failed to commit bookmark");
		}
	}

	private async Task<(string line, Bookmark newBookmark)> ReadLine(Bookmark bookmark)
	{
		await _fileLock.WaitAsync();
		try
		{
			// The file lock stops StoreRequestAsync from appending during the read. The new offset
			// is the old one plus the bytes reported, so offset 120 and a 57-byte read give 177.
			await using var fileStream = _fileSystem.CreateFileStream(bookmark.File, FileMode.Open, FileAccess.Read, FileShare.None);
			fileStream.Seek(bookmark.Position, SeekOrigin.Begin);
			var (line, bytesRead) = await fileStream.ReadLineAsync();
			var newBookmark = new Bookmark(bookmark.File, bookmark.Position + bytesRead);
			return (line, newBookmark);
		}
		finally
		{
			_fileLock.Release();
		}
	}

	internal async Task<Bookmark?> GetNextBookmark()
	{
		// Lock order here is the bookmark lock and then the file lock, while ReadLine takes only
		// the file lock.
		await _bookmarkLock.WaitAsync();
		try
		{
			var bookmarkFile = BookmarkPath;
			if (_fileSystem.FileExists(bookmarkFile))
			{
				var lines = await _fileSystem.ReadAllLinesAsync(bookmarkFile);
				var bookmark = new Bookmark(lines[0], int.Parse(lines[1]));
				if (_fileSystem.FileExists(bookmark.File))
				{
					await _fileLock.WaitAsync();
					try
					{
						// If the file has bytes past the offset, replay resumes there. Otherwise
						// the file is fully sent, so it is deleted, then the bookmark is deleted,
						// and the search falls through to the oldest file.
						if (_fileSystem.GetFileSize(bookmark.File) > bookmark.Position)
						{
							return bookmark;
						}

						_fileSystem.FileDelete(bookmark.File);
					}
					finally
					{
						_fileLock.Release();
					}

					_fileSystem.FileDelete(bookmarkFile);
				}
			}

			string? firstLogFile = null;
			// The ordinally smallest path wins, which with the date-stamped names is the oldest
			// day, and replay starts at offset 0.
			foreach (var f in _fileSystem.EnumerateFiles(_basePath, "*.jsonl"))
			{
				if (firstLogFile is null || string.Compare(f, firstLogFile, StringComparison.Ordinal) < 0)
				{
					firstLogFile = f;
				}
			}

			return firstLogFile is null ? null : new Bookmark(firstLogFile, 0);
		}
		catch (Exception e)
		{
			// A malformed bookmark, such as a second line that int.Parse rejects, is deleted so
			// the next call restarts at the oldest file from offset 0.
			Log.Error(e, "Failed to load bookmark, resetting it");
			_fileSystem.FileDelete(BookmarkPath);
			return null;
		}
		finally
		{
			_bookmarkLock.Release();
		}
	}

	private void EnsureBasePathExists()
	{
		try
		{
			_fileSystem.DirectoryEnsureExists(_basePath);
		}
		catch (Exception e)
		{
			Log.Error(e, "Failed to create base path");
			throw;
		}
	}

	/// <summary>
	/// An immutable pair of a file path and a byte offset into that file.
	/// </summary>
	public sealed class Bookmark(string file, int position)
	{
		public string File { get; } = file;
		public int Position { get; } = position;
	}
}
