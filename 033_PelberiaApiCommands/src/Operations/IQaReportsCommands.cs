/*
 * Declares QA report commands: paged search, get by id, create and update.
 */
using LanvaLix;
using LanvaLix.Operations.QaReports;
using System.Threading.Tasks;

namespace Pelberia.Api.Commands.Operations
{
    public interface IQaReportsCommands
    {
        Task<PagedResponse<QaReport>> Search(QaReportSearchQuery searchParams);

        Task<Response<QaReport>> GetById(string id);

        /// <summary>
        /// Returns the new report's id as a string in a Response.
        /// </summary>
        Task<Response<string>> Create(QaReport qaReport);

        /// <summary>
        /// Takes the whole report and returns only a status Response.
        /// </summary>
        Task<Response> Update(QaReport qaReport);
    }
}
