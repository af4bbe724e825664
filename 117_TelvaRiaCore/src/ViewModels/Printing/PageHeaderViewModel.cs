/*
 * Holds the single line of text printed in a page header.
 */
namespace TelvaRia.Core.ViewModels.Printing;

public class PageHeaderViewModel
{
    public PageHeaderViewModel(string text)
    {
        Text = text;
    }

    public string Text { get; }
}
