/*
 * Collects the outcome of importing one game: play-by-play, box score and lineup rows split into
 * inserted and skipped lists, plus errors, a fetch result string and a completeness flag that
 * starts true. Every list is created empty up front, so callers can add to it without a null
 * check.
 */
using System.Collections.Generic;

namespace LanvaLix.OperationsLegacy.WebDataImporter
{
	public class GameInsertResults
    {
        public List<PlayByPlayRow> insertedPbpRows = new List<PlayByPlayRow>();
        public List<BoxScorePlayer> insertedBoxScoreRows = new List<BoxScorePlayer>();
        public string strFetchResult = "";
        public List<PlayByPlayRow> skippedPbpRows = new List<PlayByPlayRow>();
        public List<BoxScorePlayer> skippedBoxScoreRows = new List<BoxScorePlayer>();
        public List<FetchError> errors = new List<FetchError>();
        public List<PlayByPlayRow> insertedLineupRows = new List<PlayByPlayRow>();
        public List<PlayByPlayRow> skippedLineupRows = new List<PlayByPlayRow>();
        public bool bBoxScoresComplete = true;
    }
}
