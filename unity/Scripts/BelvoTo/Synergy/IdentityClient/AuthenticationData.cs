using UnityEngine;

namespace BelvoTo.Synergy.IdentityClient
{
    /// <summary>
    /// What the app asks an identity provider for: the scope of its tokens ("{clientId}" in it
    /// stands for the provider's client id).
    /// </summary>
    public class AuthenticationData : ScriptableObject
    {
        public string Scope;
    }
}
