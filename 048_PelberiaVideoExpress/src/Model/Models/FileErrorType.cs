namespace Pelberia.VideoExpress.Model.Models
{
	/// <summary>
	/// Why a file of an upload job failed.
	/// </summary>
	public enum FileErrorType
	{
		Unknown,
	}
}
