/*
 * PDF arguments made of two strings: a source and a summary.
 */
namespace TelvaRia.Core.ViewModels.Printing
{
    public interface IPdfArgs
    {
        string Source { get; }

        string Summary { get; }
    }
}
