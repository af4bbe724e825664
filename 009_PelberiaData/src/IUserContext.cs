/*
 * Authentication state and nullable current profile, with Changed and Loaded events.
 */
namespace Pelberia.Data;

public interface IUserContext
{
	bool IsAuthenticated { get; }

	IUserProfile? Current { get; }

	event Action? Changed;
	event Action Loaded;
}
