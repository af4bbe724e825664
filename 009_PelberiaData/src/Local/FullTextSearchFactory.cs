/*
 * Maps each collection name to its own Lucene index folder under DbFolderPath/FullTextSearch, and
 * checks those indexes at startup. CheckIndexes first wipes every index when the saved Lucene
 * version text differs from FullTextSearch.AppLuceneVersion, then rebuilds the Player and
 * BaseballTeamRoster indexes concurrently where needed. A marker file is created before each
 * rebuild and deleted after it, so a rebuild that was interrupted or cancelled is repeated on the
 * next check. DbFolderPath must be set before either method is called, because Path.Combine throws
 * on null.
 */
using Lucene.Net.Util;
using Pelberia.Data.OfflineSupport;
using LanvaLix.Sport;
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Data.Local {

	internal sealed class FullTextSearchFactory : IFullTextSearchFactory {

		private readonly IPermanentStoreFactory _store;

		internal FullTextSearchFactory(IPermanentStoreFactory permanentStoreFactory) {
			_store = permanentStoreFactory;
		}

		internal string DbFolderPath { get; set; }

		private string FullTextSearchFolderPath => Path.Combine(DbFolderPath, "FullTextSearch");

		public IFullTextSearch GetFullTextSearch(string collectionName) {

			string collectionSearchPath = Path.Combine(FullTextSearchFolderPath, collectionName);
			return new FullTextSearch(collectionSearchPath);

		}

		/// <summary>
		/// The version check must come before the rebuild checks, because deleting the folder also
		/// removes every collection's index and marker.
		/// </summary>
		internal Task CheckIndexes(CancellationToken cancellation = default) {
			string versionFilePath = Path.Combine(FullTextSearchFolderPath, "lucene-version.txt");

			// if lucene.net major versions don't match clear the index directory
			if (File.Exists(versionFilePath)) {
				string savedVersion = File.ReadAllText(versionFilePath);
				if (savedVersion != FullTextSearch.AppLuceneVersion.ToString()) {
					Directory.Delete(FullTextSearchFolderPath, true);
				}
			}

			// we do not have a version file, so have to write it now
			if (!File.Exists(versionFilePath)) {
				Directory.CreateDirectory(FullTextSearchFolderPath);
				File.WriteAllText(versionFilePath, FullTextSearch.AppLuceneVersion.ToString());
			}

			Task[] updateIndexTasks = new ISearchPermanentStore[]
			{
				_store.CreateSearch<Player>(),
				_store.CreateSearch<BaseballTeamRoster>()
			}.Select(async store => {

				// The cast requires each store's FullTextSearch to be the concrete FullTextSearch
				// class; it throws InvalidCastException otherwise.
				var search = (FullTextSearch)store.FullTextSearch;
				// A rebuild is skipped only when the folder exists, has no marker and holds at
				// least one file.
				if (Directory.Exists(search.IndexPath)
					&& !File.Exists(search.MarkerFilePath)
					&& Directory.EnumerateFiles(search.IndexPath).Any()) {
					return;
				}

				// Any error while creating the folder or the marker is ignored, and the rebuild
				// still runs.
				try {
					Directory.CreateDirectory(search.IndexPath);
					using var f = File.Create(search.MarkerFilePath);
				} catch { }

				// On cancellation the marker is left in place, so the index is rebuilt on the next
				// check.
				try {
					await store.RebuildIndex(cancellation);
				} catch (OperationCanceledException ex) when (cancellation.IsCancellationRequested || ex.CancellationToken.IsCancellationRequested) {
					return;
				}

				try {
					File.Delete(search.MarkerFilePath);
				} catch { }

			}).ToArray();

			return Task.WhenAll(updateIndexTasks);
		}

	}

}
