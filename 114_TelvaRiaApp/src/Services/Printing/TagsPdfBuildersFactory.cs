/*
 * Adds page builder access to the document builder factory; each call asks the dependency resolver
 * for an ITaggingPdfPageBuilder.
 */
using Avalonia.Controls;
using Avalonia.Media;
using TelvaRia.Core.Services;
using TelvaRia.Core.ViewModels.Printing;
using Splat;
using Pelberia.Pdf;

namespace TelvaRia.App.Services.Printing;

public class TagsPdfBuildersFactory : PdfDocumentBuilderFactory, ITagsPdfBuildersFactory
{
    public TagsPdfBuildersFactory(IReadonlyDependencyResolverEx dependencyResolver)
        : base(dependencyResolver)
    {
    }

    public ITaggingPdfPageBuilder GetPageBuilder()
    {
        return DependencyResolver.GetService<ITaggingPdfPageBuilder>();
    }
}
