/*
 * Hands out PDF document builders by asking the dependency resolver for an IPdfDocumentBuilder,
 * and passes the given settings as an argument to that lookup.
 */
using TelvaRia.Core.Services;
using Pelberia.Pdf;

namespace TelvaRia.App.Services.Printing;

public class PdfDocumentBuilderFactory : IPdfDocumentBuilderFactory
{
    public PdfDocumentBuilderFactory(IReadonlyDependencyResolverEx dependencyResolver)
    {
        DependencyResolver = dependencyResolver;
    }

    protected IReadonlyDependencyResolverEx DependencyResolver { get; }

    public IPdfDocumentBuilder GetDocumentBuilder(PdfDocumentSettings settings)
    {
        return DependencyResolver.GetService<IPdfDocumentBuilder, PdfDocumentSettings>(settings);
    }
}
