/*
 * Declares annotation commands that add lookups by parent document id to the read-write commands,
 * each in a generic form and in a form picked by an API type name that returns an untyped object.
 */
using LanvaLix;
using LanvaLix.Annotation;

using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Api.Commands
{
	public interface IAnnotationCommands<T> : IReadWriteCommands<T> where T : Annotation
	{
		Task<Response<V>> GetByParent<V>(string documentId, CancellationToken cancellationToken = default) where V : T;
		Task<object> GetByParentAndType(string apiTypeName, string documentId, CancellationToken cancellationToken = default);

		/// <summary>
		/// Batched form over several parent ids, with optional skip and take paging like the other
		/// paged Get calls.
		/// </summary>
		Task<PagedResponse<V>> GetByParents<V>(IEnumerable<string> documentIds, int? skip = null, int? take = null, CancellationToken cancellationToken = default) where V : T;
		Task<object> GetByParentsAndType(string apiTypeName, IEnumerable<string> documentIds, int? skip = null, int? take = null, CancellationToken cancellationToken = default);
	}
}
