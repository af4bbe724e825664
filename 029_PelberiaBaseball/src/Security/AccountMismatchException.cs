/*
 * Sealed exception with a parameterless constructor and a message-only one; it adds no members.
 */
namespace Pelberia.Baseball.Security;

public sealed class AccountMismatchException : Exception
{
    public AccountMismatchException()
    {
    }

    public AccountMismatchException(string message)
        : base(message)
    {
    }
}
