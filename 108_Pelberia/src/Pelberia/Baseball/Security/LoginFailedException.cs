/*
 * Exception for failed logins. Every public constructor uses or prefixes the message "Login
 * failed", and only the AuthenticationError overload fills Error.
 */
using System;
using System.Runtime.Serialization;
using Pelberia.Common.Security;

namespace Pelberia.Baseball.Security
{
    [Serializable]
    public sealed class LoginFailedException : Exception
    {
        public LoginFailedException()
            : base("Login failed")
        {
        }

        public LoginFailedException(string message)
            : base("Login failed: " + message)
        {
        }

        public LoginFailedException(Exception inner)
            : base("Login failed", inner)
        {
        }

        public LoginFailedException(AuthenticationError error, Exception inner = null)
            : base("Login failed", inner)
        {
            // Instances built by the other constructors keep Error at its default value.
            Error = error;
        }

        private LoginFailedException(
            SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        {
        }

        public AuthenticationError Error { get; }
    }
}
