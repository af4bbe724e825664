/*
 * Reads an edit archive written by EditFileWriter: a zip whose "Index" entry holds the edit
 * description as base64 text, next to one entry per media asset. GetEdit loads the index, clears
 * the edit's folder, checks that each listed asset has a matching entry, and keeps the result in
 * Index. GetContent reopens the archive and streams the assets lazily. Each call opens the file on
 * its own, so they can be called in either order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using LanvaLix.Editor;

namespace Pelberia.Editor.Services.Content.Export;

public class EditFileReader(string filePath)
{
	private readonly string _filePath = filePath;

	/// <summary>
	/// Set by whichever of GetEdit or GetContent last read the index; it is null before either
	/// runs.
	/// </summary>
	public Index Index { get; private set; }

	public Index GetEdit()
	{
		try
		{
			using var archiveStream = File.OpenRead(_filePath);
			using var zipArchive = new ZipArchive(archiveStream, ZipArchiveMode.Read);
			// GetFileNameWithoutExtension("Index") yields "Index", the same entry name the writer
			// uses.
			var indexEntry = zipArchive.GetEntry(Path.GetFileNameWithoutExtension("Index"));

			if (indexEntry == null)
			{
				throw new DataCorruptionException("Index file not present");
			}

			Index = ReadIndex(indexEntry);
			FixAndMigrate(Index);

			var entries = zipArchive.Entries;
			Validate(Index, entries);

			return Index;
		}
		catch (OperationCanceledException)
		{
			// Cancellation and corruption errors pass through unchanged; any other failure, such
			// as bad base64 or JSON, is wrapped together with the archive path.
			throw;
		}
		catch (DataCorruptionException)
		{
			throw;
		}
		catch (Exception ex)
		{
			throw new DataCorruptionException($"Error reading archive {_filePath}", ex);
		}
	}

	private static void FixAndMigrate(Index index)
	{
		// As EditFileWriter.Save does when writing, the edit's folder is cleared on load.
		index.Edit.Folder = null;
	}

	private static Index ReadIndex(ZipArchiveEntry indexEntry)
	{
		using var innerStream = indexEntry.Open();
		using var sr = new StreamReader(innerStream, System.Text.Encoding.Unicode);
		var indexBase64 = sr.ReadToEnd();
		// Undoes the writer's encoding: the entry is UTF-16 text of base64, and the decoded bytes
		// are UTF-16 JSON.
		var indexJson = System.Text.Encoding.Unicode.GetString(Convert.FromBase64String(indexBase64));

		return indexJson.AsIndex();
	}

	public IEnumerable<(AssetFile asset, Stream stream)> GetContent()
	{
		// As an iterator, this body runs only when enumerated, and the archive is disposed when
		// enumeration ends or is abandoned, so each yielded stream must be read before then.
		using var archiveStream = File.OpenRead(_filePath);
		using var zipArchive = new ZipArchive(archiveStream, ZipArchiveMode.Read);
		var indexEntry = zipArchive.GetEntry(Path.GetFileNameWithoutExtension("Index"));
		Index = ReadIndex(indexEntry);
		var entries = zipArchive.Entries.ToDictionary(e => Path.GetFullPath(e.FullName));

		foreach (var asset in Index.Assets)
		{
			var entry = entries[Path.GetFullPath(asset.RelativePath)];
			// Converts the separator recorded in the header to the current platform's, so
			// "clips\a.mp4" written on Windows becomes "clips/a.mp4" on Linux; this runs after the
			// lookup, which uses the stored path.
			asset.RelativePath = asset.RelativePath.Replace(Index.Header.DirectorySeparatorChar, Path.DirectorySeparatorChar.ToString());

			yield return (asset, entry.Open());
		}
	}

	private static void Validate(Index value, IList<ZipArchiveEntry> fileEntries)
	{
		// Asset paths must match entry names exactly; the first missing one throws.
		var fileEntriesMap = new HashSet<string>(fileEntries.Select(f => f.FullName));

		value.Assets.ForEach(a =>
		{
			if (!fileEntriesMap.Contains(a.RelativePath))
			{
				throw new DataCorruptionException($"Missing file {a.RelativePath}");
			}
		});
	}
}
