/*
 * Checks that the offline data provider stores cameras in a local LiteDB file with their address
 * encrypted for the signed-in user, and decrypts the address when reading them back. Every store
 * the provider asks its faked store factory for is built by StoreFor over the same database proxy.
 * A store opened directly on that proxy can therefore see the raw record the provider wrote.
 * Temporary database and key files are made for each run and deleted at the end.
 */
using Pelberia.Baseball.Data.Offline;
using Pelberia.Baseball.Security;
using Pelberia.Client;
using Pelberia.Common;
using Pelberia.Data;
using Pelberia.Data.Local;
using Pelberia.Data.Local.LiteDb;
using Pelberia.Data.Local.Storage;
using Pelberia.Data.OfflineSupport;
using LanvaLix.Local;

using static Pelberia.Tests.VideoExpress.LoginViewModelTests;
using IUserContext = Pelberia.Baseball.Data.Offline.IUserContext;
using IUserProfile = Pelberia.Baseball.Data.Offline.IUserProfile;

namespace Pelberia.Tests.Baseball;

public class OfflineCamerasTests
{
    // Any store the provider asks for, on the test database.
    private static object? StoreFor(Type type, Func<ILocalDatabase> database)
    {
        // Non-generic return types, and every other faked member, answer null.
        if (!type.IsGenericType) return null;
        // The stored item type is the store interface's single type argument, for example Camera
        // for IPermanentStore<Camera>.
        var item = type.GenericTypeArguments[0];
        // A plain permanent store over the test database is built for every generic request, and
        // is then either returned or wrapped.
        var store = Activator.CreateInstance(typeof(PermanentStore<>).MakeGenericType(item), database);
        var definition = type.GetGenericTypeDefinition();
        // IPermanentStore<T> gets the plain store and ISearchPermanentStore<T> gets it wrapped in
        // a SearchPermanentStore with its other three arguments null. Any other generic interface
        // gets null.
        return definition == typeof(IPermanentStore<>) ? store
            : definition == typeof(ISearchPermanentStore<>) ? Activator.CreateInstance(typeof(SearchPermanentStore<>).MakeGenericType(item), store, null, null, null)
            : null;
    }

    // The offline data provider keeps the cameras on the local side with their address encrypted
    // for the user, and reads them back with the address in plain.
    [Fact]
    public async Task Cameras_are_stored_with_their_address_encrypted_and_read_back_in_plain()
    {
        // A fresh GUID in both file names keeps runs from sharing a database or a key.
        var path = Path.Combine(Path.GetTempPath(), $"offline-cameras-{Guid.NewGuid():N}.db");
        var keyPath = Path.Combine(Path.GetTempPath(), $"offline-cameras-{Guid.NewGuid():N}.key");
        using var proxy = new LiteDbDatabaseProxy(path);
        try
        {
            // The name the program's start gives the cameras' collection.
            CollectionNamer.RegisterSharedName(typeof(Camera), "Cameras");
            // Every LocalDatabase made here reuses the one proxy, so the provider and the direct
            // store read and write the same file.
            Func<ILocalDatabase> database = () => new LocalDatabase(new CollectionNamer(), _ => proxy);
            // Reads camera records as stored, without the provider's decryption.
            var store = new PermanentStore<Camera>(database);
            // The factory's handler gets the called method and returns a store built for that
            // method's return type.
            var stores = Fake<IPermanentStoreFactory>(out _, (m, _) => StoreFor(m.ReturnType, database));
            // The user profile answers "u1" for UserId and "coach" for UserName; the key used for
            // the address is tied to this user.
            var user = Fake<IUserProfile>(out _, (m, _) => m.Name switch { "get_UserId" => "u1", "get_UserName" => "coach", _ => null });
            var users = Fake<IUserContext>(out _, (m, _) => m.Name == "get_Current" ? user : null);
            var provider = new OfflineBaseballDataProvider(users, Fake<ISynergyClient>(out _), Fake<IOfflineConfiguration>(out _),
                Fake<ITimeZonesProvider>(out _), stores, Fake<IChangesStoreFactory>(out _), Fake<ILocalDatabaseFactory>(out _),
                new KeyFileEncryptionService(keyPath));

            var camera = provider.Cameras.Create();
            camera.Name = "Mound";
            camera.Address = "rtsp://mound-camera/stream";
            await provider.Cameras.Replace([camera]);

            // The raw record's Address is null, so the plain address is not kept in that member.
            Assert.Null(((Pelberia.Baseball.Model.ICamera)Assert.Single(await store.Query())).Address);
            var read = Assert.Single(await provider.Cameras.Get());
            // Reading through the provider gives back the name and the full plain address.
            Assert.Equal(("Mound", "rtsp://mound-camera/stream"), (read.Name, read.Address));
        }
        finally
        {
            // The proxy is released before its file is deleted.
            proxy.Dispose();
            File.Delete(path);
            File.Delete(keyPath);
        }
    }
}
