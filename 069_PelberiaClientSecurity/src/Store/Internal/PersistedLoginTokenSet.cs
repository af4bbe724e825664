/*
 * Mutable token set used for storage. LoginTokenSetJsonConverter creates it when reading, and uses
 * its property names as JSON keys.
 */
using Pelberia.Data;
using System;

namespace Pelberia.Client.Security.Store.Internal
{
    internal class PersistedLoginTokenSet : ILoginTokenSet
    {
        public string AccessToken { get; set; }

        public string IdToken { get; set; }

        public string RefreshToken { get; set; }

        /// <summary>
        /// Null when no expiry was stored.
        /// </summary>
        public DateTimeOffset? AccessTokenExpiresAt { get; set; }

        public DateTimeOffset? RefreshTokenExpiresAt { get; set; }

        public DateTimeOffset? AuthenticationTime { get; set; }
    }
}
