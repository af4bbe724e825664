/*
 * A game with its league, date and two teams, upload-state flags, per-angle upload progress, chart
 * workflow flags and the ids of its box-score upload jobs.
 */
using System;
using System.Collections.Generic;

namespace Pelberia.Video.Express.Models
{
    public class Game
    {
        public uint Id { get; set; }
        public uint LeagueId { get; set; }
        public DateTime Date { get; set; }
        public string Name { get; set; }
        public bool VideoUploadCompleted { get; set; }
        public bool HasDataUploads { get; set; }
        public bool HasFullGameUploads { get; set; }
        /// <summary>
        /// TeamA and TeamB are reference types and stay null until assigned.
        /// </summary>
        public Team TeamA { get; set; }
        public Team TeamB { get; set; }
        public List<AngleUploadProgress> AnglesUploadProgress { get; set; }
        /// <summary>
        /// Also a reference, so it is null unless assigned.
        /// </summary>
        public GameTrackerWorkflowFlags GameTrackerWorkflowFlags { get; set; }
        public List<uint> BoxScoreUploadJobIds { get; set; }
    }
}
