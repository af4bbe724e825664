namespace Pelberia.VideoExpress.Model.Interfaces
{
	/// <summary>
	/// The upload process of the legacy upload system (UploadSystem.Legacy), registered apart from
	/// the upload-service process so UploadService can take both.
	/// </summary>
	public interface ILegacyUploadProcess : IUploadProcess
	{
	}
}
