namespace TelvaRia.Core.ViewModels.Printing;

/// <summary>
/// Footer text for a printed page.
/// </summary>
public class PageFooterViewModel
{
    public PageFooterViewModel(string copyrightText, string text)
    {
        CopyrightText = copyrightText;
        Text = text;
    }

    public string CopyrightText { get; }
    public string Text { get; }
}
