/*
 * Declares two legacy calls that fetch play-by-play data from a link query.
 */
using LanvaLix;
using LanvaLix.OperationsLegacy.WebDataImporter;
using System.Threading.Tasks;

namespace Pelberia.Api.Commands.OperationsLegacy
{
    public interface IWebDataImporterCommands
    {
        /// <summary>
        /// Both methods take the same query and return the same GameInsertResults in a Response.
        /// </summary>
        Task<Response<GameInsertResults>> FetchPlayByPlayLink(FetchPlayByPlayLinkQuery query);
        Task<Response<GameInsertResults>> ParserFetchPlayByPlayLink(FetchPlayByPlayLinkQuery query);
    }
}
