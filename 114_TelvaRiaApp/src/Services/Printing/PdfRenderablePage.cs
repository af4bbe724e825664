/*
 * Groups the items that make up one PDF page. The array passed to the constructor or to Create is
 * stored as given and exposed through a get-only property.
 */
namespace TelvaRia.App.Services.Printing;

public class PdfRenderablePage
{
    public PdfRenderablePage(PdfRenderableItem[] renderableItems)
    {
        RenderableItems = renderableItems;
    }

    public PdfRenderableItem[] RenderableItems { get; }

    public static PdfRenderablePage Create(params PdfRenderableItem[] renderableItems)
    {
        return new PdfRenderablePage(renderableItems);
    }
}
