/*
 * Adds a tagging page builder getter to the PDF document builder factory.
 */
namespace TelvaRia.App.Services.Printing;

public interface ITagsPdfBuildersFactory : IPdfDocumentBuilderFactory
{
    ITaggingPdfPageBuilder GetPageBuilder();
}
