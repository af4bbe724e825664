/*
 * Request to ingest files from one or more upload jobs into a game, with a data source and flags
 * for skipping errors and for auto-ingest mode.
 */
using LanvaLix.Baseball.Consolidated.Source;
using System.Collections.Generic;

namespace LanvaLix.Operations
{
    public class IngestFilesRequest
    {
        public List<string> UploadJobIds { get; set; }

        public string GameId { get; set; }

        public bool SkipErrors { get; set; }

        public Datasource Source { get; set; }

        public bool AutoIngestMode { get; set; }
    }
}
