/*
 * Assigns and removes loggers for each game phase, updates a game's priority and reports the
 * status of a POI job.
 */
using System.Threading.Tasks;
using LanvaLix;
using LanvaLix.Operations;

namespace Pelberia.Api.Commands.Operations
{
    public interface IBasketballGamePipelineCommands 
    {
        /// <summary>
        /// Games are identified here by a uint IID, while POIUpdateStatus takes string game and job
        /// ids.
        /// </summary>
        Task<Response> LoggerAssignment(uint gameIid, uint loggerId, int phase);
        Task<Response> LoggerDeassignment(uint gameIid, int phase);
        Task<Response> UpdateGamePriority(uint gameIid, int priority);
        Task<Response> POIUpdateStatus(string gameId, string jobId, JobStatus poiJobStatus ,string statusMessage);
    }
}
