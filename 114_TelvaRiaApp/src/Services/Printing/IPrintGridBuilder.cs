/*
 * Sets the first page number and vertical page count of a print grid.
 */
namespace TelvaRia.App.Services.Printing;

public interface IPrintGridBuilder
{
    void WithFirstPageNo(int firstPageNo);
    void WithVerticalPageCount(int pageCount);
}
