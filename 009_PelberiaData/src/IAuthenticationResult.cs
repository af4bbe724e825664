/*
 * Outcome of a login: success and offline flags, tokens, error text and optional email.
 */
namespace Pelberia.Data;

public interface IAuthenticationResult
{
	bool IsSuccess { get; }

    bool IsOffline { get; }
        
    ILoginTokenSet Tokens { get; }

	string Error { get; }

	string? Email { get; }
}
