/*
 * Search criteria for a game tracker listing. An instance is made either empty, with properties
 * set afterwards, or through one constructor that copies each argument onto a property. Job
 * statuses and video sources arrive as nullable integers and are converted on the way in; only job
 * statuses are checked against their enum. Both conversions turn a null array into an empty one,
 * so after the full constructor JobStatuses and VideoSources are never null, while the other
 * arrays keep whatever was passed, null included.
 */
using System;
using System.Linq;

namespace LanvaLix.Operations
{
    public class SearchGameTrackerParams
    {
        /// <summary>
        /// Each argument lands on the property of the same name, except gameOwner, which goes to
        /// GameOwnerType; only jobStatuses and videoSources are transformed.
        /// </summary>
        public SearchGameTrackerParams(
            string sportId,
            string[] leagueIds,
            string[] divisionIds,
            string[] conferenceIds,
            string[] teamIds,
            string[] competitionIds,
            string[] seasonIds,
            JobType?[] jobTypes,
            int?[] jobStatuses,
            GameJobChainFilter? gameJobChainFilter,
            string assignee,
            int? lineup,
            DateTime? beginDate,
            DateTime? endDate,
            int? dateInterval,
            string tzShortName,
            int? gameOwner,
            string sortField,
            string sortOrder,
            string name,
            int? priority,
            DateTime? date,
            string[] homeTeamIds,
            string[] awayTeamIds,
            DateTime? dueDate,
            string[] p1LoggerIds,
            string[] p2LoggerIds,
            string[] p3LoggerIds,
            string[] p4LoggerIds,
            string loggerId,
            int?[] videoSources,
            bool? hasAllUploads,
            bool? onlyCustomerGames,
            bool? trainingGames,
            int? skip,
            int? take)
        {
            SportId = sportId;
            LeagueIds = leagueIds;
            DivisionIds = divisionIds;
            ConferenceIds = conferenceIds;
            TeamIds = teamIds;
            CompetitionIds = competitionIds;
            SeasonIds = seasonIds;
            JobTypes = jobTypes;
            // Throws NotSupportedException when any number is not a defined JobStatus, so one bad
            // value stops the whole construction.
            JobStatuses = ConvertJobStatuses(jobStatuses);
            GameJobChainFilter = gameJobChainFilter;
            Assignee = assignee;
            Lineup = lineup;
            BeginDate = beginDate;
            EndDate = endDate;
            DateInterval = dateInterval;
            TzShortName = tzShortName;
            GameOwnerType = gameOwner;
            SortField = sortField;
            SortOrder = sortOrder;
            Name = name;
            Priority = priority;
            Date = date;
            HomeTeamIds = homeTeamIds;
            AwayTeamIds = awayTeamIds;
            DueDate = dueDate;
            P1LoggerIds = p1LoggerIds;
            P2LoggerIds = p2LoggerIds;
            P3LoggerIds = p3LoggerIds;
            P4LoggerIds = p4LoggerIds;
            LoggerId = loggerId;
            // Numbers are cast with no enum check, so a value with no named VideoSource member is
            // kept as it is.
            VideoSources = ConvertVideoSources(videoSources);
            HasAllUploads = hasAllUploads;
            TrainingGames = trainingGames;
            OnlyCustomerGames = onlyCustomerGames;
            Skip = skip;
            Take = take;
        }

        /// <summary>
        /// Leaves every property at its default, so JobStatuses and VideoSources stay null here,
        /// unlike after the full constructor.
        /// </summary>
        public SearchGameTrackerParams()
        {
        }

        public string SportId { get; set; }

        public string[] LeagueIds { get; set; }

        public string[] DivisionIds { get; set; }

        public string[] ConferenceIds { get; set; }

        public string[] TeamIds { get; set; }

        public string[] CompetitionIds { get; set; }
        public string[] SeasonIds { get; set; }

        public JobType?[] JobTypes { get; set; }

        public JobStatus?[] JobStatuses { get; set; }

        public GameJobChainFilter? GameJobChainFilter { get; set; }

        public string Assignee { get; set; }

        public int? Lineup { get; set; }

        public DateTime? BeginDate { get; set; }

        public DateTime? EndDate { get; set; }

        public int? DateInterval { get; set; }

        public string TzShortName { get; set; }

        public int? GameOwnerType { get; set; }

        public string SortField { get; set; }

        public string SortOrder { get; set; }

        public string Name { get; set; }

        public int? Priority { get; set; }

        public DateTime? Date { get; set; }

        public string[] HomeTeamIds { get; set; }

        public string[] AwayTeamIds { get; set; }

        public DateTime? DueDate { get; set; }

        public string[] P1LoggerIds { get; set; }

        public string[] P2LoggerIds { get; set; }

        public string[] P3LoggerIds { get; set; }

        public string[] P4LoggerIds { get; set; }

        public string LoggerId { get; set; }

        public VideoSource?[] VideoSources { get; set; }

        public bool? HasAllUploads { get; set; }

        public bool? TrainingGames { get; set; }

        public bool? OnlyCustomerGames { get; set; }

        public int? Skip { get; set; }

        public int? Take { get; set; }

        /// <summary>
        /// Maps each entry through GetJobStatusFromParam in order and keeps null entries; a null
        /// input array gives an empty array, not null. For example, [1, null] gives [(JobStatus)1,
        /// null] when 1 is a defined member.
        /// </summary>
        private JobStatus?[] ConvertJobStatuses(int?[] jobStatuses)
        {
            var converted = jobStatuses?.Select(GetJobStatusFromParam).ToArray();
            return converted ?? new JobStatus?[] { };
        }

        private JobStatus? GetJobStatusFromParam(int? jobStatus)
        {
            // A null entry stays null in the output and is not validated.
            if (!jobStatus.HasValue)
            {
                return null;
            }

            // Checked before the cast because casting an int to an enum never fails by itself;
            // without this check any integer would become a JobStatus.
            if(!Enum.IsDefined(typeof(JobStatus), jobStatus))
            {
                throw new NotSupportedException();
            }

            return (JobStatus?)jobStatus;
        }

        /// <summary>
        /// Builds the result in a list so that a null input gives an empty array; each element
        /// becomes a VideoSource or stays null, in the same order.
        /// </summary>
        private VideoSource?[] ConvertVideoSources(int?[] videoSources)
        {

            var converted = new System.Collections.Generic.List<VideoSource?>();
            if (videoSources != null)
            {
                converted.AddRange(videoSources.Select(x => x.HasValue ? (VideoSource?)x : null));
            }
            return converted.ToArray();
        }
    }
}
