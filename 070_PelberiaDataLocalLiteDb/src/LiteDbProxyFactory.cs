/*
 * Builds LiteDB database proxies from a base path plus an app suffix. It can optionally seed a
 * missing current file by copying the first existing legacy file. After a successful copy, the
 * legacy suffix's last character is read as the old version and passed to ApplyDataMigration,
 * which for version 6 rewrites values in four named collections. If migration throws, the new
 * database is disposed, its file deleted and a fresh empty one opened. An IO failure while copying
 * surfaces as DatabaseAlreadyInUseException; other legacy errors are logged and ignored.
 */
using Serilog;
using Pelberia.Data;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Polly;
using Polly.Retry;
using LiteDB;

namespace Pelberia.Data.Local.LiteDb
{
    public class LiteDbProxyFactory : IDatabaseProxyFactory
    {
        private static readonly string DbSuffix = ".db";
        private readonly bool _sharedMode;

        public LiteDbProxyFactory(bool sharedMode = false)
        {
            _sharedMode = sharedMode;
        }

        /// <summary>
        /// The store-neutral entry point: LiteDB opens every file for reading and writing, so the
        /// connection mode does not change how it is opened, and no legacy file is looked for.
        /// </summary>
        public IDatabaseProxy Create(string dbPath, string appSuffix, ConnectionMode connectionMode) =>
            Create(dbPath, appSuffix, false, Array.Empty<string>());

        /// <summary>
        /// A null or empty path throws ArgumentNullException. dbVersion stays -1 unless a legacy
        /// copy succeeded, so migration runs only on a file just copied. A suffix ending in a
        /// letter parses to 0, which also skips migration.
        /// </summary>
        public IDatabaseProxy Create(string dbPath, string appSuffix, bool useLegacyDb, IEnumerable<string> legacyAppSuffixes)
        {
            if (string.IsNullOrEmpty(dbPath))
            {
                throw new ArgumentNullException(nameof(dbPath));
            }

            var dbVersion = -1;
            // For example, data.db with suffix v7 gives data.v7.db.
            var currentVersionDBPath = ApplySuffix(dbPath, appSuffix);

            if (useLegacyDb && !File.Exists(currentVersionDBPath))
            {
                // If the current version didn't exist, check prior versions
                try
                {
                    // Legacy suffixes are tried in the caller's order, and the first one whose
                    // file exists is used.
                    var previousVersionAppSuffix = legacyAppSuffixes.FirstOrDefault(n => File.Exists(ApplySuffix(dbPath, n)));
                    if (previousVersionAppSuffix != null)
                    {
                        var previousVersionDBPath = ApplySuffix(dbPath, previousVersionAppSuffix);
                        if (!string.IsNullOrEmpty(previousVersionDBPath))
                        {
                            // The current file is known not to exist here, so the copy creates it.
                            // A locked or otherwise unreadable source is reported as
                            // DatabaseAlreadyInUseException.
                            if (CopyDatabase(previousVersionDBPath, currentVersionDBPath))
                            {
                                // Used to upgrade data from the previous version to the current
                                int.TryParse(previousVersionAppSuffix.Last().ToString(), out dbVersion);
                            }
                        }
                    }
                }
                catch (DatabaseAlreadyInUseException)
                {
                    // Rethrown so the caller learns the file is in use, unlike other legacy
                    // errors, which are only logged before a new database is opened.
                    throw;
                }
                catch (Exception ex)
                {
                    Log.Warning(ex, "Error using the legacy database");
                }
            }

            var db = new LiteDbDatabaseProxy(currentVersionDBPath, _sharedMode);
            if (dbVersion > 0)
            {
                try
                {
                    ApplyDataMigration(db, dbVersion);
                }
                catch (Exception ex)
                {
                    // log the error and just proceed
                    Log.Warning(ex, "Error migrating the old database");
                    try
                    {
                        // Disposing first releases the file so it can be deleted. If either step
                        // throws, the exception is logged and propagates, and no database is
                        // returned.
                        db.Dispose();
                        File.Delete(currentVersionDBPath);
                    }
                    catch (Exception e)
                    {
                        Log.Warning(e, "Error deleting the old database");
                        throw;
                    }
                    // re-open a new one and proceed
                    db = new LiteDbDatabaseProxy(currentVersionDBPath, _sharedMode);
                }
            }

            return db;
        }

        /// <summary>
        /// Only version 6 has steps; any other version keeps the copied data as is. Collection
        /// names are read once and shared by all four passes. The first two passes rename values in
        /// top-level documents, and the last two apply matching renames inside each change record's
        /// Entity subdocument.
        /// </summary>
        private void ApplyDataMigration(LiteDbDatabaseProxy db, int version)
        {
            if (version == 6)
            {
                var collections = db.GetCollectionNames();
                ApplyDataMigrationPerCollection(db,
                    collections,
                    "CustomerEdits",
                    doc =>
                    {
                        var et = doc["EditType"];
                        if (et.AsString == "ClipByClip") doc["EditType"] = "CustomEdit";
                        if (et.AsString == "BasketballFullGame") doc["EditType"] = "SynergySourceEdit";
                    }
                );
                ApplyDataMigrationPerCollection(db,
                    collections,
                    "EditsOrder",
                    doc =>
                    {
                        // Changing _id means Update finds no document under the new id, so the
                        // helper inserts the document under it and deletes the old id.
                        var id = doc["_id"];
                        if (id.AsString == "ClipByClip") doc["_id"] = "CustomEdit";
                        if (id.AsString == "BasketballFullGame") doc["_id"] = "SourceEdit";
                    }
                );
                ApplyDataMigrationPerCollection(db,
                    collections,
                    "CustomerEditChanges",
                    doc =>
                    {
                        // AsDocument assumes Entity holds a subdocument, and the rename is made on
                        // that child in place.
                        var child = doc["Entity"].AsDocument;
                        var et = child["EditType"];
                        if (et.AsString == "ClipByClip") child["EditType"] = "CustomEdit";
                        if (et.AsString == "BasketballFullGame") child["EditType"] = "SynergySourceEdit";
                    }
                );
                ApplyDataMigrationPerCollection(db,
                    collections,
                    "EditsOrderChanges",
                    doc =>
                    {
                        var child = doc["Entity"].AsDocument;
                        var id = child["_id"];
                        // For this id, both the entity's Type and its _id are set to the new
                        // value.
                        if (id.AsString == "ClipByClip")
                        {
                            child["Type"] = "CustomEdit";
                            child["_id"] = "CustomEdit";
                        }
                    }
                );
            }
        }

        /// <summary>
        /// Returns at once when the collection does not exist. Otherwise it reads documents as
        /// BsonDocument through the async proxy and blocks on each task.
        /// </summary>
        private void ApplyDataMigrationPerCollection(LiteDbDatabaseProxy db, IEnumerable<string> collections, string collectionName, Action<BsonDocument> recordModification)
        {
            if (!collections.Contains(collectionName)) return;
            var dataCollection = db.GetCollection<BsonDocument>(collectionName);
            // The whole collection is read before any write, so documents inserted under new ids
            // are not visited again in this pass.
            var all = dataCollection.Query().GetAwaiter().GetResult();
            foreach (var doc in all)
            {
                var id = doc["_id"];
                recordModification(doc);
                // Each document is written back even when the callback changed nothing; one whose
                // id the callback changed is stored under the new id in place of the old one.
                if (!db.Update(collectionName, doc))
                {
                    dataCollection.Insert(doc).GetAwaiter().GetResult();
                    dataCollection.Delete(id).GetAwaiter().GetResult();
                }
            }
        }

        /// <summary>
        /// Acts only when the suffix is not empty and the path ends in .db. Dots around the suffix
        /// are trimmed, so data.db with .v6. gives data.v6.db. Any other path is returned
        /// unchanged.
        /// </summary>
        private string ApplySuffix(string dbPath, string suffix)
        {
            if (!string.IsNullOrEmpty(suffix) && dbPath.EndsWith(DbSuffix))
            {
                dbPath = dbPath.Substring(0, dbPath.LastIndexOf(DbSuffix)) + "." + suffix.Trim('.') + DbSuffix;
            }
            return dbPath;
        }

        /// <summary>
        /// A missing source returns false. Any other IOException, such as a locked source or an
        /// existing target, becomes DatabaseAlreadyInUseException; other exception types propagate.
        /// </summary>
        private bool CopyDatabase(string previousVersionDBPath, string currentVersionDBPath)
        {
            try
            {
                // Attempt to copy the database file
                File.Copy(previousVersionDBPath, currentVersionDBPath);
                return true;
            }
            catch (FileNotFoundException)
            {
                // The database not found, the original exception can be ignored
                return false;
            }
            catch (IOException ex)
            {
                throw new DatabaseAlreadyInUseException("Database is already in use", ex);
            }
        }
    }
}
