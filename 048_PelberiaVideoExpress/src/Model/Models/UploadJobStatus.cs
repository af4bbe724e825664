namespace Pelberia.VideoExpress.Model.Models
{
	/// <summary>
	/// How an upload job ended, for its last progress report.
	/// </summary>
	public enum UploadJobStatus
	{
		Complete,
		Failed,
	}
}
