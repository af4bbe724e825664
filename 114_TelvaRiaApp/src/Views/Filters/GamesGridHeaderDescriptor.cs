/*
 * Holds a header's bold part and its plain text as two settable strings.
 */
namespace TelvaRia.App.Views.Filters;

public class GamesGridHeaderDescriptor
{
    public string BoldText { get; set; }

    public string Text { get; set; }
}
