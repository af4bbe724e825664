/*
 * Login message kinds; None is the enum's default value, 0.
 */
namespace Pelberia.Baseball.Core.ViewModels;

public enum LoginErrorMessageType
{
	None,
	Unknown,
	LoginError,
	NoPermission,
	Response,
	InvalidState,
	AccessToken,
	InfoLoginInProgress
}
