namespace Pelberia.VideoExpress.Model.Models
{
	/// <summary>
	/// Upload Status of a Game Video object.
	/// </summary>
	public enum GameVideoStatus
	{
		/// <summary>
		/// Default value when the status is not known.
		/// </summary>
		Unknown = 0,
		Scheduled = 1,
		InProgress = 2,
		Done = 3,
	}
}
