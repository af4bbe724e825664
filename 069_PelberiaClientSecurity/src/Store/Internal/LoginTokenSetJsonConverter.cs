/*
 * Converts stored login tokens between JSON and ILoginTokenSet. Reading builds a
 * PersistedLoginTokenSet from properties looked up by name, or returns null for a JSON null.
 * Writing serializes the runtime object's public properties, so the property names written must
 * match those the reader looks up.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Pelberia.Data;
using System;

namespace Pelberia.Client.Security.Store.Internal
{
    internal class LoginTokenSetJsonConverter : JsonConverter<ILoginTokenSet>
    {
        public override ILoginTokenSet ReadJson(JsonReader reader, Type objectType, ILoginTokenSet existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            // Loads the whole value as a token tree so each property can be picked out by name.
            var jToken = JToken.ReadFrom(reader);

            if (jToken.Type == JTokenType.Null)
            {
                return null;
            }

            // JSON keys come from nameof, so renaming a PersistedLoginTokenSet property changes
            // the key that is read. Timestamps are read as DateTime and converted implicitly to
            // DateTimeOffset.
            var loginTokens = new PersistedLoginTokenSet
            {
                AccessToken = jToken[nameof(PersistedLoginTokenSet.AccessToken)].Value<string>(),
                IdToken = jToken[nameof(PersistedLoginTokenSet.IdToken)].Value<string>(),
                RefreshToken = jToken[nameof(PersistedLoginTokenSet.RefreshToken)].Value<string>(),
                AccessTokenExpiresAt = jToken[nameof(PersistedLoginTokenSet.AccessTokenExpiresAt)].Value<DateTime?>(),
            };

            var refreshTokenExpiresAt = jToken[nameof(PersistedLoginTokenSet.RefreshTokenExpiresAt)].Value<DateTime?>();

            loginTokens.RefreshTokenExpiresAt = refreshTokenExpiresAt.HasValue ? refreshTokenExpiresAt : null;

            var authenticationTime = jToken[nameof(PersistedLoginTokenSet.AuthenticationTime)].Value<DateTime?>();

            loginTokens.AuthenticationTime = authenticationTime.HasValue ? authenticationTime : null;

            return loginTokens;
        }

        public override void WriteJson(JsonWriter writer, ILoginTokenSet value, JsonSerializer serializer)
        {
            // Uses FromObject with a default serializer rather than the serializer passed in, so
            // that serializer's settings do not apply here.
            JToken.FromObject(value).WriteTo(writer);
        }
    }
}
