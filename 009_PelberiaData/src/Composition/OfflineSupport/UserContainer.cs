/*
 * Wraps a User as a storable entity whose Id is always Constants.UserKey, so all instances share
 * that key.
 */
using Pelberia.Data.Local.Storage;
using LanvaLix.Security;
using System.Text.Json.Serialization;

namespace Pelberia.Data.Composition.OfflineSupport;

public class UserContainer : IDataEntity
{
	public UserContainer() { }
	public UserContainer(User payload) => Payload = payload;

	[JsonIgnore] public string Id => Constants.UserKey;

	/// <summary>
	/// A null Payload produces "User Id:''".
	/// </summary>
	public string GetDescriptor() => $"User Id:'{Payload?.Id}'";

	public User? Payload { get; set; }
}
