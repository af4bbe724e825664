/*
 * Declares one legacy call that creates basketball auto-ingest scraping jobs for a game.
 */
using System.Threading.Tasks;
using System;
using System.Collections.Generic;
using LanvaLix;

namespace Pelberia.Api.Commands.OperationsLegacy
{
    public interface IBasketballAutoIngestCommands
    {              
        /// <summary>
        /// Returns a list of uint values in a Response for the given game iid.
        /// </summary>
        Task<Response<IList<UInt32>>> CreateAutoIngestScrapingJobs(UInt32 GameIid);
    }
}
