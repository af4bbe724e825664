/*
 * Adds a template-filtered query to the read-write commands for UserTag.
 */
using LanvaLix;
using LanvaLix.Editor;

namespace Pelberia.Api.Commands.Editor
{
    using System.Threading;
    using System.Threading.Tasks;

    public interface IUserTagsCommands : IReadWriteCommands<UserTag>
    {
        /// <summary>
        /// skip and take default to null, so both may be omitted.
        /// </summary>
        Task<PagedResponse<UserTag>> GetByTemplate(string templateId, int? skip = null, int? take = null, CancellationToken cancellationToken = default);
    }
}
