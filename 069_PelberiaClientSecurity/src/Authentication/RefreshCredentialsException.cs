/*
 * Exception for a failed credential refresh that can also hand the catcher the authentication
 * result available at that point.
 */
using Pelberia.Data;
using System;

namespace Pelberia.Client.Security.Authentication
{
    public class RefreshCredentialsException : Exception
    {
        public RefreshCredentialsException()
        {
        }

        public RefreshCredentialsException(string message) : base(message)
        {
        }

        public RefreshCredentialsException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Stays null unless the thrower sets it; none of the constructors assign it.
        /// </summary>
        public IAuthenticationResult AuthenticationResult { get; set; }
    }
}
