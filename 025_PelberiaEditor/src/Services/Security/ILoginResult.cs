namespace Pelberia.Editor.Services.Security
{
	/// <summary>
	/// Outcome of a login: whether it succeeded, whether the user may run the application, whether
	/// it failed for lack of connectivity, and the error otherwise.
	/// </summary>
	public interface ILoginResult
	{
		bool IsSuccess { get; }

		bool IsAuthorized { get; }

		bool IsOffline { get; }

		bool ConfigLoadedSuccessfull { get; }

		string? Error { get; }
	}
}
