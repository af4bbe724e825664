using System.IO;

namespace Pelberia.VideoExpress.Model.Interfaces
{
	/// <summary>
	/// Manages file system access.
	/// </summary>
	public interface IFileService
	{
		/// <summary>
		/// Creates directory relative to the app data folder.
		/// </summary>
		/// <param name="path">Path to create, relative to the app data folder.</param>
		void CreateDirectory(string path);
		/// <summary>
		/// Removes any content at path.
		/// </summary>
		/// <param name="path">Path to delete, relative ot the app data folder.</param>
		void Delete(string path);
		/// <summary>
		/// Writes contents to file path.
		/// </summary>
		/// <param name="path">Path to write file, relative to the app data folder.</param>
		/// <param name="contents">File contents to write.</param>
		void WriteAllText(string path, string contents);
		/// <summary>
		/// Writes a stream to path.
		/// </summary>
		/// <param name="path">Path to create, relative to the app data folder.</param>
		/// <param name="create">Create a file stream even if no data is physically written.</param>
		/// <returns>Open stream created.</returns>
		Stream Write(string path, bool create = false);
		/// <summary>
		/// Reads a file stream from path.
		/// </summary>
		/// <param name="path">Path to file, relative to the app data folder.</param>
		/// <param name="shared">Read only shared locked stream.</param>
		/// <param name="seekable">The stream must support seeking.</param>
		/// <param name="blocking">False to open the stream for asynchronous reads.</param>
		/// <returns>File to the path.</returns>
		Stream Read(string path, bool shared = true, bool seekable = false, bool blocking = true);
		/// <summary>
		/// Gets the file at path.
		/// </summary>
		/// <param name="path">Path to file, relative to the app data folder.</param>
		/// <returns>Metadata for the path.</returns>
		IFile GetFile(string path);
		/// <summary>
		/// Gets all files for a directory
		/// </summary>
		/// <param name="path">Directory to get all filess in, relative to the app data folder.</param>
		/// <returns>Relative paths to files within the folder.</returns>
		string[] GetFiles(string path);
		/// <summary>
		/// Gets directories for a directory
		/// </summary>
		/// <param name="path">Directory to get all directories in, relative to the app data folder.</param>
		/// <returns>Relative paths to directories within the folder.</returns>
		string[] GetDirectories(string path);
		/// <summary>
		/// Combines paths.
		/// </summary>
		/// <param name="args">Path joins.</param>
		/// <returns>Combined path.</returns>
		string Combine(params string[] args);
		/// <summary>
		/// Gets a name for a file.  This name is not guaranteed to be unique.
		/// </summary>
		/// <param name="name">Name of the file.</param>
		/// <param name="ext">True to get the extension only, false to get path only (no ext).</param>
		/// <returns>Whether or not to append the file extension.</returns>
		string GetFileName(string name, bool ext = true);
		/// <summary>
		/// True if a directory exists.
		/// </summary>
		/// <param name="path">Path to the directory.</param>
		/// <param name="parent">Number of parent characters to include when checking if the directory exists.  For example we used to store paths like VideoExpress/Uploads and VideoExpress/Downloads, but now we simply store Uploads and Downloads.  The parent characters would be "VideoExpress/".</param>
		/// <returns>True if the directory exists at path.</returns>
		bool DirectoryExists(string path, int parent = 0);
		/// <summary>
		/// True if a file exists.
		/// </summary>
		/// <param name="path">Path to file, relative to the app data folder.</param>
		bool FileExists(string path);
		/// <summary>
		/// True if the directory is empty.
		/// </summary>
		/// <param name="path">Path to file, relative to the app data folder.</param>
		bool DirectoryEmpty(string path);
		/// <summary>
		/// Moves a file or folder to destination.
		/// </summary>
		/// <param name="source">Path to move, relative to the app data folder.</param>
		/// <param name="destination">Path to move to, relative to the app data folder.</param>
		void Move(string source, string destination);
	}
}
