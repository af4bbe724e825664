/*
 * Builds one renderable PDF page from a title, a numbering label and items.
 */
namespace TelvaRia.App.Services.Printing;

public interface IMultigamePdfPageBuilder
{
    IMultigamePdfPageBuilder WithTitle(string printTitle);
    PdfRenderablePage BuildPage(string pageNumberingLabel, params PdfRenderableItem[] renderableContent);
}
