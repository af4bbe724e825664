using TelvaRia.Core.Services;
using Pelberia.Pdf;
using Splat;

namespace TelvaRia.App.Services.Printing;

/// <summary>
/// The multi-game report's builders, resolved anew on each call like the tag reports' factory.
/// </summary>
public class MultigamePdfBuildersFactory : PdfDocumentBuilderFactory, IMultigamePdfBuildersFactory
{
    public MultigamePdfBuildersFactory(IReadonlyDependencyResolverEx dependencyResolver)
        : base(dependencyResolver)
    {
    }

    public IMultigamePdfPageBuilder GetPageBuilder()
    {
        return DependencyResolver.GetService<IMultigamePdfPageBuilder>();
    }

    IMultigamePdfDocumentBuilder IMultigamePdfBuildersFactory.GetDocumentBuilder(PdfDocumentSettings settings)
    {
        return DependencyResolver.GetService<IMultigamePdfDocumentBuilder, PdfDocumentSettings>(settings);
    }
}
