/*
 * Serves user lookups and posts a device fingerprint through the web client's security endpoints.
 * SendFingerprint reads a file version from this library's assembly and a product name from the
 * entry assembly. It also hashes the user and machine names, then sends everything as one
 * Fingerprint.
 */
using System.Diagnostics;
using System.Reflection;
using System.Security.Cryptography;

using Pelberia.Client;
using LanvaLix;
using LanvaLix.Baseball;
using LanvaLix.Security;

namespace Pelberia.Baseball.Data.Provider.Web;

internal sealed class WebSecurityDataProvider : WebDataProviderBase, ISecurityDataProvider, ISecurityWebDataProvider
{
	internal WebSecurityDataProvider(ISynergyClient webClient)
		: base(webClient) { }

	/// <summary>
	/// Local throws, while Web returns this instance, so calls made through Web land on these same
	/// methods.
	/// </summary>
	ISecurityDataProvider ISecurityDataProvider.Local => throw new InvalidOperationException();

	ISecurityWebDataProvider ISecurityDataProvider.Web => this;

	public Task<IEnumerable<UserRef>> GetTeamUsers(UserStatus userStatus, CancellationToken cancellation = default)
		=> _webClient.GetAll<UserRef>(async o => await _webClient.Security.Users.GetTeamUsers(userStatus, o.Skip, o.Take, cancellation));

	public Task SendFingerprint()
	{
		// Executable fingerprint
		var executingAssembly = Assembly.GetExecutingAssembly();
		// GetEntryAssembly can be null when hosted from unmanaged code, so no product name is read
		// in that case.
		var entryAssembly = Assembly.GetEntryAssembly();
		var fileVersionInfo = FileVersionInfo.GetVersionInfo(executingAssembly.Location);
		var entryLocation = entryAssembly?.Location;
		// Location can also be an empty string, as for an assembly loaded from bytes, so that case
		// skips the product name too.
		var rootFileVersionInfo = string.IsNullOrEmpty(entryLocation) ? null : FileVersionInfo.GetVersionInfo(entryLocation);

		var appVersion = fileVersionInfo.FileVersion;
		var appName = rootFileVersionInfo?.ProductName;

		// User names fingerprint
		using var sha256 = SHA256.Create();
		var usernameHash = HashString(sha256, Environment.UserName);
		var machineNameHash = HashString(sha256, Environment.MachineName);

		var fingerprint = new Fingerprint {
			AppName = appName,
			AppVersion = appVersion,
			Fragments = new Dictionary<string, string> {
				{ "UserNameHash", usernameHash },
				{ "MachineNameHash", machineNameHash },
			},
		};

		return _webClient.Security.Fingerprints.Create(fingerprint);
	}

	/// <summary>
	/// The UTF-8 bytes are hashed and shown by BitConverter.ToString, so a 32-byte SHA-256 digest
	/// becomes 95 characters: 64 uppercase hex digits joined by 31 hyphens.
	/// </summary>
	private static string HashString(HashAlgorithm alg, string str)
		=> BitConverter.ToString(alg.ComputeHash(System.Text.Encoding.UTF8.GetBytes(str)));

	public async Task<User> GetMeUser(bool syncToOffline = false, CancellationToken cancellation = default)
	{
		var response = await _webClient.Security.Users.GetMeUser(cancellation);
		return response.Result;
	}

	Task ISecurityDataProvider.SaveMeUser(User user) => throw new InvalidOperationException();

	/// <summary>
	/// This interface's GetMeUser forwards with syncToOffline false.
	/// </summary>
	Task<User> ISecurityWebDataProvider.GetMeUser(CancellationToken cancellation) => GetMeUser(false, cancellation);
}
