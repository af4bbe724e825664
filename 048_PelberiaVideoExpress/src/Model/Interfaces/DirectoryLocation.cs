namespace Pelberia.VideoExpress.Model.Interfaces
{
	/// <summary>
	/// Levels climbed by IFileService.DirectoryExists(path, parent) before checking.
	/// </summary>
	public static class DirectoryLocation
	{
		/// <summary>
		/// The directory that holds path.
		/// </summary>
		public const int Parent = 1;
	}
}
