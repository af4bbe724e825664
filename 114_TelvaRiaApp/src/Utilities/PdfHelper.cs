/*
 * Formats the page numbering labels used in PDF output.
 */
namespace TelvaRia.App.Utilities
{
    public static class PdfHelper
    {

        public static string GetPageNumberingLabel(
            int verticalPage, int verticalPagesCount,
            int horizontalPage, int hortizontalPagesCount)
        {
            // The horizontal part is dropped only when there is a single horizontal page. For
            // example, vertical 2 of 5 with horizontal 1 of 1 gives "Page 2 of 5", while
            // horizontal 2 of 3 gives "Page 2 of 5 x 2 of 3".
            if (horizontalPage == 1 && hortizontalPagesCount == 1)
            {
                return GetPageNumberingLabel(verticalPage, verticalPagesCount);
            }

            return $"{GetPageNumberingLabel(verticalPage, verticalPagesCount)} x {horizontalPage} of {hortizontalPagesCount}";
        }

        public static string GetPageNumberingLabel(int page, int pagesCount)
        {
            return $"Page {page} of {pagesCount}";
        }

    }
}
