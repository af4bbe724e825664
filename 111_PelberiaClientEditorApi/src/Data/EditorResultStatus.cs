/*
 * Result codes for editor calls; Success is declared first, so it has value 0 and is what an
 * uninitialized status holds.
 */
namespace Pelberia.Client.Editor.Api.Data
{
	// Web service status
	public enum EditorResultStatus
	{
		Success,
		ServerError,
		AuthenticationFailed,
		NoSession,
		Failed,
		NoLicense,
		NoPermission,
		LocalStoreError,
		OnlineOnlyFeatureError,
		RefreshError,
		UnableToAccessFile,
		GenericAuthError,
		RemoteStoreError
	}
}
