namespace Pelberia.VideoExpress.Model.Interfaces
{
	/// <summary>
	/// IFile Represents a system node.
	/// </summary>
	public interface IFile
	{
		/// <summary>
		/// Name of the file or directory.
		/// </summary>
		string Name { get; }
		/// <summary>
		/// Full path from the root.
		/// </summary>
		string FullName { get; }
		/// <summary>
		/// Length in bytes.
		/// </summary>
		long Length { get; }
		/// <summary>
		/// True if the path exists.
		/// </summary>
		bool Exists { get; }
	}
}
