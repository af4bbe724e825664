/*
 * Declares paged annotation lookups by category in two overloads, the second adding optional
 * annotator and status filters.
 */
using System.Threading;
using System.Threading.Tasks;
using LanvaLix;
using LanvaLix.VideoAnalysis;

namespace Pelberia.Api.Commands.VideoAnalysis
{
    public interface IVideoAnalysisAnnotationCommands
    {
        Task<PagedResponse<Annotation>> GetAnnotations(string category, int? skip = default, int? take = default, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// A positional int after category binds to the first overload, because annotatorId here is
        /// a string; status is a nullable AnnotationStatus that defaults to null.
        /// </summary>
        Task<PagedResponse<Annotation>> GetAnnotations(string category, 
                                                        string annotatorId = null, 
                                                        AnnotationStatus? status = null,
                                                        int? skip = default, 
                                                        int? take = default, 
                                                        CancellationToken cancellationToken = default(CancellationToken));
    }
}
