/*
 * Builds an edit archive: a zip holding one uncompressed entry per media file plus an "Index"
 * entry describing the edit, its clips, the playlist type and the asset list. Save and AddMedia
 * only fill the in-memory index, apart from the media bytes that AddMedia copies straight into the
 * zip. Dispose serializes the index, closes the archive, and deletes the file if the token was
 * cancelled.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Serilog;
using Pelberia.Data;
using Pelberia.Data.Utils;
using LanvaLix.Editor;
using LanvaLix.Tagging;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Extensions;

namespace Pelberia.Editor.Services.Content.Export;

/// <summary>
/// Call Open, then Save and AddMedia, then Dispose; the index entry is written on Dispose, so assets
/// added after Save are listed in it.
/// </summary>
public class EditFileWriter : IDisposable
{
	/// <summary>
	/// Filled in memory by Save and AddMedia and written only on Dispose.
	/// </summary>
	private readonly Index _index;
	private readonly string _archiveFilePath;
	private ZipArchive _archive;
	private CancellationToken _token;
	/// <summary>
	/// Set by Save; while it is false, Dispose writes no index entry.
	/// </summary>
	private bool _indexPending;

	/// <summary>
	/// The version goes into the header; the header's separator is taken from the platform at
	/// construction.
	/// </summary>
	public EditFileWriter(string archiveFilePath, CancellationToken token, string version = "2.0")
	{
		_archiveFilePath = archiveFilePath;
		_token = token;
		_index = new Index
		{
			Header = new Header { Version = version },
		};
	}

	public void Open()
	{
		var dir = Path.GetDirectoryName(_archiveFilePath);
		Directory.CreateDirectory(dir);
		// FileMode.Create overwrites any existing archive at this path.
		var file = new FileStream(_archiveFilePath, FileMode.Create, FileAccess.Write, FileShare.None);
		_archive = new ZipArchive(file, ZipArchiveMode.Create);
	}

	public void Save(CustomerEdit edit, IEnumerable<EditorClip> clips, PlaylistType playlistType)
	{
		// The folder and both share lists are emptied before the edit is stored in the index.
		edit = edit.CloneJson();
		edit.Folder = null;
		edit.SharedWithUsersReadOnly = new List<string>();
		edit.SharedWithUsersReadWrite = new List<string>();
		
		_index.Edit = edit;
		
		_index.Clips = clips
			.Select(c => new CustomerClipState(c).Clone(true).Data)
			.Tap(c =>
			{
				// Sport event tags are removed from each clip before export.
				c.Tags = c.Tags.Where(t => t is not SportEventTag).ToList();
			})
			.ToList();
		_index.PlaylistType = playlistType;
		
		_indexPending = true;
	}

	private void WriteIndex()
	{
		var indexJson = _index.AsJson();
		// For example, the JSON "{}" is 4 UTF-16 bytes, then 8 base64 characters, then 16 bytes in
		// the entry; EditFileReader.ReadIndex reverses each step.
		var bytes = Encoding.Unicode.GetBytes(Convert.ToBase64String(Encoding.Unicode.GetBytes(indexJson)));

		using var entryStream = _archive.CreateEntry("Index", CompressionLevel.Optimal).Open();
		entryStream.Write(bytes, 0, bytes.Length);
	}

	public bool AddMedia(MediaFile media, string filePath, CancellationToken cancellation = default)
	{
		// Separators at both ends are removed, so "\clips\a.mp4" becomes "clips\a.mp4" on Windows;
		// this trimmed path is both the entry name and the duplicate check key.
		media.RelativePath = media.RelativePath.Trim(Path.DirectorySeparatorChar);
		
		// Verify we didn't already add this media file
		if (_index.Assets.Any(af => af.RelativePath == media.RelativePath))
			return true;
		
		try
		{
			// Stored without compression; the source file is read a second time below to compute
			// the hash.
			_archive.CreateEntryFromFile(filePath, media.RelativePath, CompressionLevel.NoCompression);

			using var md5 = MD5.Create();
			using var file = File.OpenRead(filePath);
			var hash = md5.ComputeHash(file);
			// BitConverter produces upper-case hex pairs joined by hyphens, such as "0A-1B-...".
			media.Md5 = BitConverter.ToString(hash);
		}
		catch (Exception ex)
		{
			Log.Logger.Warning($@"Failed to import media - {ex.Message}");
			// A failed copy or hash is logged and reported as false, and the media is not listed
			// in the index.
			return false;
		}

		_index.Assets.Add(media);
		return true;
	}

	public void Dispose()
	{
		// The index is written only when both Open and Save have run, and it becomes the archive's
		// last entry.
		if (_archive != null && _indexPending)
			WriteIndex();
		_indexPending = false;
		_archive?.Dispose();
		_archive = null;

		// Checked after the archive is closed, so the file is no longer held open when it is
		// deleted.
		if (_token.IsCancellationRequested)
		{
			// Don't keep a partial file around on cancellation
			try
			{
				if (File.Exists(_archiveFilePath))
					File.Delete(_archiveFilePath);
			}
			catch
			{
				// Best-effort cleanup
			}
		}
	}
}
