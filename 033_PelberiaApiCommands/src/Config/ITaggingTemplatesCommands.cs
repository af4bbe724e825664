/*
 * Reads, creates, updates and deletes tagging templates; both lists return lightweight
 * TaggingTemplateRef items, while Get returns a full template.
 */
using System.Threading;
using System.Threading.Tasks;

using LanvaLix;
using LanvaLix.Config;

namespace Pelberia.Api.Commands.Config
{
	public interface ITaggingTemplatesCommands
	{
		Task<Response<TaggingTemplate>> Get(string id, CancellationToken cancellationToken = default);

		/// <summary>
		/// Takes no team argument; only paging and cancellation are passed.
		/// </summary>
		Task<PagedResponse<TaggingTemplateRef>> GetByUserTeam(int? skip = default, int? take = default, CancellationToken cancellationToken = default);
		
		Task<PagedResponse<TaggingTemplateRef>> GetSystemTemplates(int? skip = default, int? take = default, CancellationToken cancellationToken = default);

		/// <summary>
		/// Create yields a string, while Update and DeleteForTeam yield no value.
		/// </summary>
		Task<string> Create(TaggingTemplate template, CancellationToken cancellationToken = default);

		Task Update(TaggingTemplate template, CancellationToken cancellationToken = default);

		Task DeleteForTeam(string id, CancellationToken cancellationToken = default);
	}
}
