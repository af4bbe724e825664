/*
 * Stores each entry as a Lucene document with an untokenized, stored Id and an analyzed, stored
 * Name in the folder at IndexPath. Writes go through ExecuteWithIndexWriter, which opens a new
 * writer each time; if the first attempt hits a FormatException, it deletes the folder's files and
 * tries once more. Search turns the input's words into prefix terms that must all match Name, and
 * returns the matching Ids.
 */
using Lucene.Net.Analysis.Standard;
using Lucene.Net.Documents;
using Lucene.Net.Index;
using Lucene.Net.QueryParsers.Classic;
using Lucene.Net.Search;
using Lucene.Net.Store;
using Lucene.Net.Util;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Directory = System.IO.Directory;

namespace Pelberia.Data.OfflineSupport {

	/// <summary>
	/// Provides storage for and interaction with the index for searching.
	/// This index uses Lucene.NET and the generated index is just a folder containing index files.
	/// Each entry stores its Id together with the searchable name, so search results can be identified by Id.
	/// </summary>
	internal sealed class FullTextSearch : IFullTextSearch {

		/// <summary>
		/// FullTextSearchFactory writes this value to lucene-version.txt and deletes all indexes
		/// when it changes.
		/// </summary>
		internal const LuceneVersion AppLuceneVersion = LuceneVersion.LUCENE_48;
		/// <summary>
		/// While this file exists, FullTextSearchFactory treats the index as unfinished and
		/// rebuilds it.
		/// </summary>
		private const string InProgressMarkerFile = "save_in_progress.marker";

		public FullTextSearch(string indexPath) {
			IndexPath = indexPath;
		}

		internal string IndexPath { get; }

		internal string MarkerFilePath => Path.Combine(IndexPath, InProgressMarkerFile);

		public void Save(IReadOnlyDictionary<string, string> searchTextById, CancellationToken cancellation = default) {
			// An empty map returns before the writer opens, so no folder is created.
			if (searchTextById.Count == 0) {
				return;
			}

			ExecuteWithIndexWriter((writer, _) => {

				foreach (KeyValuePair<string, string> kvp in searchTextById) {
					var doc = new Document() {
						new StringField("Id", kvp.Key, Field.Store.YES),
						new TextField("Name", kvp.Value, Field.Store.YES)
					};
					// UpdateDocument deletes any document with the same Id term and then adds the
					// new one, so saving an existing id replaces its text.
					writer.UpdateDocument(new Term("Id", kvp.Key), doc);
				}

				// Cancellation is checked only after all documents have been added.
				cancellation.ThrowIfCancellationRequested();

				writer.Flush(true, false);
				cancellation.ThrowIfCancellationRequested();

				writer.Commit();
			});
		}

		public IEnumerable<string> Search(string searchText, int? maxResults = null) {
			// These checks come before the null check, so a null text with maxResults 0 or a
			// missing folder returns empty without throwing.
			if (maxResults == 0 || !Directory.Exists(IndexPath)) {
				return Enumerable.Empty<string>();
			}

			if (string.IsNullOrEmpty(searchText)) {
				throw new ArgumentNullException(nameof(searchText));
			}

			string[] files = Directory.GetFiles(IndexPath);
			switch (files.Length) {
				case 0:
					return Enumerable.Empty<string>();
				// A folder holding only the marker has no index to open, so the result is empty.
				case 1 when files[0] == MarkerFilePath || Path.GetFileName(files[0]) == InProgressMarkerFile:
					return Enumerable.Empty<string>();
			}

			// For example, "smith, jo" splits into ["smith", "jo"] and becomes "smith* jo*"; under
			// AND, both prefixes must match Name. Escape keeps query syntax characters literal.
			string[] terms = searchText.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
			if (terms.Length == 0) {
				return Enumerable.Empty<string>();
			}

			// search for all terms autocompleted
			searchText = string.Join(" ", terms.Select(w => $"{QueryParserBase.Escape(w)}*"));

			try {
				using (var analyzer = new StandardAnalyzer(AppLuceneVersion))
				using (var dir = FSDirectory.Open(IndexPath))
				using (var reader = DirectoryReader.Open(dir)) {

					// force the "AND" operator
					var parser = new QueryParser(AppLuceneVersion, "Name", analyzer) { DefaultOperator = Operator.AND };

					Query query = parser.Parse(searchText);
					var searcher = new IndexSearcher(reader);

					// A null maxResults means no cap, and hits come back in score order.
					TopDocs docResults = searcher.Search(query, maxResults ?? int.MaxValue);
					// ToArray reads the Ids before the reader is disposed.
					return docResults.ScoreDocs.Select(hit => searcher.Doc(hit.Doc)).Select(doc => doc.GetValues("Id")[0]).ToArray();
				}
			} catch (FormatException) {
				return Enumerable.Empty<string>();
			}
		}

		public void Delete(IEnumerable<string> ids) {
			// Empty ids return before the writer opens.
			if (!ids.Any()) {
				return;
			}

			ExecuteWithIndexWriter((writer, _) => {
				foreach (string id in ids) {
					writer.DeleteDocuments(new Term("Id", id));
				}

				writer.Flush(true, true);
				writer.Commit();
			});
		}

		public void Clear() {
			ExecuteWithIndexWriter((writer, _) => {
				writer.DeleteAll();
				writer.Flush(true, true);
				writer.Commit();
			});
		}

		private void ExecuteWithIndexWriter(Action<IndexWriter, StandardAnalyzer> callback) {
			Directory.CreateDirectory(IndexPath);

			// At most two attempts are made. Because of the when filter, a FormatException on the
			// second attempt propagates, and other exceptions propagate on either attempt.
			for (int i = 0; i < 2; i++) {
				try {
					using (var indexAnalyzer = new StandardAnalyzer(AppLuceneVersion))
					using (var indexDirectory = FSDirectory.Open(IndexPath))
					using (var indexWriter = new IndexWriter(indexDirectory, new IndexWriterConfig(AppLuceneVersion, indexAnalyzer))) {

						callback(indexWriter, indexAnalyzer);
					}

					return;
				} catch (FormatException) when (i == 0) {
					// Every file directly in IndexPath is deleted, the marker included, so the
					// second attempt starts on an empty folder.
					ClearIndexDirectory();
				}
			}
		}

		private void ClearIndexDirectory() {
			if (!Directory.Exists(IndexPath)) {
				return;
			}

			foreach (string f in Directory.EnumerateFiles(IndexPath)) {
				File.Delete(f);
			}
		}

	}

}
