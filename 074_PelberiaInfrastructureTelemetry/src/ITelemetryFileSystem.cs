/*
 * Puts the file and directory operations telemetry code needs behind one interface: async text and
 * line I/O, existence checks, deletion, directory creation, raw streams, pattern-based listing and
 * file sizes.
 */
using System.IO;
using System.Threading.Tasks;

#nullable enable

namespace Pelberia.Infrastructure.Telemetry;

public interface ITelemetryFileSystem
{
	Task AppendAllTextAsync(string path, string contents);

	Task<string[]> ReadAllLinesAsync(string path);

	Task WriteAllLinesAsync(string path, string[] contents);

	void FileDelete(string path);

	bool FileExists(string path);

	void DirectoryEnsureExists(string path);

	/// <summary>
	/// Takes the standard System.IO mode, access and share enums, so the caller decides how the
	/// file is opened and shared.
	/// </summary>
	Stream CreateFileStream(string path, FileMode fileMode, FileAccess fileAccess, FileShare fileShare);

	System.Collections.Generic.IEnumerable<string> EnumerateFiles(string path, string searchPattern);

	long GetFileSize(string path);
}
