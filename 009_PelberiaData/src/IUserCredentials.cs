/*
 * Credentials that offer an optional token set and an optional user name.
 */
namespace Pelberia.Data;

public interface IUserCredentials
{
	ILoginTokenSet? Tokens { get; }

	string? UserName { get; }
}
