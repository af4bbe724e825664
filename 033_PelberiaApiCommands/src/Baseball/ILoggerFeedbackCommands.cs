/*
 * Logger feedback contract with an expression-based summary report that takes optional sort text,
 * and a descriptor-based details report returned as LoggerFeedbackDetailsGroup entries.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LanvaLix;
using LanvaLix.Baseball;

namespace Pelberia.Api.Commands.Baseball
{
    public interface ILoggerFeedbackCommands
    {
        /// <summary>
        /// No Source parameter is taken here, and sort defaults to null.
        /// </summary>
        Task<PagedResponse<LoggerFeedbackReport>> PostLoggerFeedbackReport(List<string> expressions, string sort = null, int? skip = default, int? take = default, CancellationToken cancellationToken = default);
        Task<PagedResponse<LoggerFeedbackDetailsGroup>> PostLoggerFeedbackDetailsReport(LoggerFeedbackDetailsDescriptor descriptor, int? skip = default, int? take = default, CancellationToken cancellationToken = default);
    }
}
