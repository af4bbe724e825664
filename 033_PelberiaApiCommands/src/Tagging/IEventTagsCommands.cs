/*
 * Declares event tag commands on top of the generic read-only commands for EventTag, adding its
 * own create, update and delete members instead of inheriting a write interface. Create and Update
 * each come as single-item and sequence overloads. A single create returns one ID string, and a
 * batch create returns a sequence of strings. Update and Create both take a createProxyTags flag
 * defaulting to false.
 */
using LanvaLix;
using LanvaLix.Sport;
using LanvaLix.Tagging;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Api.Commands.Tagging
{
    public interface IEventTagsCommands : IReadOnlyCommands<EventTag>
    {
        /// <summary>
        /// Events can be named either by SportEventRef or by unsigned integer IDs; the two
        /// overloads differ only in element type.
        /// </summary>
        Task<PagedResponse<EventTag>> GetByEvents(ICollection<SportEventRef> eventRefs, int? skip = default, int? take = default, CancellationToken cancellationToken = default);
        Task<PagedResponse<EventTag>> GetByEvents(ICollection<uint> eventIids, int? skip = default, int? take = default, CancellationToken cancellationToken = default);
        /// <summary>
        /// updatedSince is nullable and defaults to null, leaving that filter unset.
        /// </summary>
        Task<PagedResponse<EventTag>> GetByOwnerTeam(string ownerTeamId, DateTime? updatedSince = default, int? skip = default, int? take = default, CancellationToken cancellationToken = default);

        Task<Response> Update(EventTag item,
          bool createProxyTags = false, bool ignoreExistingUpdatePolicy = false,
          CancellationToken cancellationToken = default);
        Task<Response> Update(IEnumerable<EventTag> items,
          bool createProxyTags = false, bool ignoreExistingUpdatePolicy = false,
          CancellationToken cancellationToken = default);

        Task<Response<string>> Create(EventTag item,
          bool createProxyTags = false,
          CancellationToken cancellationToken = default);
        Task<Response<IEnumerable<string>>> Create(IEnumerable<EventTag> items,
          bool createProxyTags = false,
          CancellationToken cancellationToken = default);
        Task<Response> DeleteByEvents(ICollection<SportEventRef> eventRefs, CancellationToken cancellationToken = default);

        /// <summary>
        /// Unlike DeleteByEvents, both Delete overloads return a bare Task with no Response.
        /// </summary>
        Task Delete(string id, CancellationToken cancellationToken = default);
        Task Delete(IEnumerable<string> ids, CancellationToken cancellationToken = default);
    }
}
