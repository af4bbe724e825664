/*
 * Wraps a SessionAccess as a storable entity. Every instance reports the same Id,
 * Constants.SessionKey, so they all share one key.
 */
using Pelberia.Data.Local.Storage;
using LanvaLix.Security;
using System.Text.Json.Serialization;

namespace Pelberia.Data.Composition.OfflineSupport;

public class SessionContainer : IDataEntity
{
	public SessionContainer() { }
	public SessionContainer(SessionAccess payload) => Payload = payload;

	/// <summary>
	/// Id is computed and excluded from JSON, so only Payload is serialised.
	/// </summary>
	[JsonIgnore]
	public string Id => Constants.SessionKey;

	/// <summary>
	/// When Payload is null this yields "User Id:''".
	/// </summary>
	public string GetDescriptor() => "User Id:'" + Payload?.UserId + "'";

	public SessionAccess? Payload { get; set; }
}
