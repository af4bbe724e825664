/*
 * Shapes for publishing a game: the published game with its publish date and a free-form event
 * summary, and a result with the publish job id and counts by key.
 */
using System;
using System.Collections.Generic;
using LanvaLix.Sport;

namespace LanvaLix.Operations
{
    public class PublishedGame
    {
        public DateTime PublishDate { get; set; }

        public Game Game { get; set; }

        public Dictionary<string, object> EventSummary { get; set; }
    }

    public class PublishGameResult
    {
        public string PublishJobId { get; set; }

        public IDictionary<string, long> EventStats { get; set; }
    }
}
