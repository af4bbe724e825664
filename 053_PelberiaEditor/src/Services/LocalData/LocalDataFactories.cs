/*
 * Builds the local database factory from services in the global dependency resolver, so it must
 * run after those are registered; the container calls it on first resolve of
 * ILocalDatabaseFactory.
 */
using Pelberia.Client;
using Pelberia.Data;
using Pelberia.Data.Local.Sqlite;
using Pelberia.Data.Local;
using Pelberia.Data.OfflineSupport;
using Pelberia.Editor.Model;
using Pelberia.Editor.Services.Interfaces;

using System;
using Pelberia.Client.CowboyRemote.Interfaces;
using Pelberia.Editor.Infrastructure.Services.CowboyRemote;
using Pelberia.Client.CowboyRemote.Managed;

namespace Pelberia.Editor.Services.LocalData
{
    public static class LocalDataFactories
    {

        // Local database.
        public static ILocalDatabaseFactory SetupLocalDatabaseFactory()
        {
            var userContext = DependencyResolver.Get<IUserContext>();
            var storageLocator = DependencyResolver.Get<IStorageLocator>();
            var configurationService = DependencyResolver.Get<IAppConfigurationService>();
            var localDbConfigurator = DependencyResolver.Get<LocalDatabaseConfigurator>();
            var collectionNamer = DependencyResolver.Get<ICollectionNamer>();

            var proxyFactory = new SqliteDatabaseProxyFactory();
            var pathHelper = new PathHelper();
            // Public configurations get an empty environment and UseLegacyDb true; others get the
            // first three characters of the environment name, e.g. "staging" gives "sta", so that
            // name needs at least three characters.
            var hostVersionInfo = new AppHostVersionInfo(configurationService.IsPublic ? string.Empty : configurationService.Environment[..3], configurationService.IsPublic);

            // The directory lambda reads the user context's current profile each time, so it
            // follows sign-in changes and gives null for the no-user profile.
            return new LocalDatabaseFactory(userContext, uc => storageLocator.GetOfflineDatabaseDirectory(uc.Current), proxyFactory,
                pathHelper, hostVersionInfo, localDbConfigurator, collectionNamer);
        }
    }
}
