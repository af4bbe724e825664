/*
 * Keeps the user's cameras in a local permanent store, encrypted at rest. Get reads all of them
 * and decrypts each for the current user; Replace makes the store match a given list by removing
 * absent cameras, filling in missing ids, encrypting and refreshing the rest.
 */
using System.Linq.Expressions;
using Pelberia.Baseball.Model;
using Pelberia.Data;
using Pelberia.Data.OfflineSupport;
using LanvaLix.Local;
using IUserContext = Pelberia.Baseball.Data.Offline.IUserContext;

namespace Pelberia.Baseball.Data.Provider.Local;

public sealed class LocalCamerasDataProvider : ILocalDataProvider, ICameraDataProvider
{
	private readonly IPermanentStore<Camera> _store;
	private readonly IdFactory _idFactory;
	private readonly IUserContext _userContext;
	private readonly Common.Security.IEncryptionService _encryption;

	internal LocalCamerasDataProvider(IPermanentStore<Camera> store, IdFactory idFactory, IUserContext userContext, Common.Security.IEncryptionService encryption)
	{
		_store = store;
		_idFactory = idFactory;
		_userContext = userContext;
		_encryption = encryption;
	}

	public ICamera Create()
		=> new Camera();

	/// <summary>
	/// A null filter reads every stored camera, and each one is decrypted with the current user
	/// context before the sequence is returned.
	/// </summary>
	public async Task<IEnumerable<ICamera>> Get(CancellationToken cancellation = default)
	{
		var result = await _store.QueryAsync(null, cancellation);
		foreach(Camera camera in result)
		{
			camera.Decrypt(_encryption, _userContext.Current);
		}

		return result;
	}

	public async Task Replace(IEnumerable<ICamera> cameras)
	{
		var oldCameras = await _store.QueryAsync();

		// Stored cameras whose CameraId is not in the input are deleted; for example stored {A, B}
		// and input {B, new} removes only A.
		var cameraIdsToDelete = oldCameras
			.Except(cameras.Cast<Camera>(), a => a.CameraId)
			.Select(c => c.CameraId)
			.ToArray();

		if(cameraIdsToDelete.Any())
		{
			_store.Remove(cameraIdsToDelete);
		}

		// An empty input therefore only clears the store.
		if(!cameras.Any())
		{
			return;
		}

		foreach(Camera camera in cameras.Cast<Camera>())
		{
			// A camera without an id gets a fresh one before it is encrypted and saved.
			if(string.IsNullOrEmpty(camera.CameraId))
			{
				camera.CameraId = _idFactory.CreateId();
			}

			camera.Encrypt(_encryption, _userContext.Current);
		}

		_store.Refresh(cameras.Cast<Camera>());
	}
}
